/*
 * Shows one collectible in a list and reports when it is selected. UpdateBy fills the view from a
 * context, translating the name and description and loading the icon. When the toggle turns on, a
 * newly owned item is marked as checked in the save data and saved. It is then set to Owned before
 * OnCheck receives the context.
 */
using UnityEngine;
using UnityEngine.UI;
using Code.Settings;
using SmartLocalization;
using System;

public class CollectionItemContext
{
    public int ItemId;
    public string Name;
    public string Description;
    public CollectionState State;
    public string IconPath;
    public string ModelPath;
}

public class CollectionItemController : MonoBehaviour {

	public Toggle CheckButton;
    public GameObject NewLabel;

    public Image ItemIcon;

    public CollectionItemContext Context;

    public Text Name;
    public Image Sign;

    public Action<CollectionItemContext > OnCheck;
    
	// Use this for initialization
    void Start ()
    {
        Sign.gameObject.SetActive(false);
        CheckButton.onValueChanged.AddListener(isOn =>
        {
            if (isOn)
            {
                // Only the first check of a new item touches the save data; later checks only call
                // OnCheck.
                if (Context.State == CollectionState.NewOwned)
                {
                    GameSettings.Instance.PlayerSaveData.ItemCollectionData.CheckItem(Context.ItemId);
                    GameSettings.ScheduleSave();
                    NewLabel.SetActive(false);
                    Context.State = CollectionState.Owned;
                }
                
                OnCheck(Context);
            }
        });
    }

    public void UpdateBy(CollectionItemContext item)
    {
        Context = item;
        Name.text = LanguageManager.Instance.GetTextValue(item.Name);
                
        // The translated description is written back into the passed object, so the caller's
        // context changes too.
        Context.Description = LanguageManager.Instance.GetTextValue(item.Description);
        
        // The icon is taken from the Image component of a prefab under Resources; only its sprite
        // is used.
        ItemIcon.sprite = Resources.Load<Image> ("Prefabs/UIPrefabs/Common/" + item.IconPath).sprite;
        ItemIcon.SetNativeSize();
        if (item.State == CollectionState.NewOwned)
        {
            
        }
        else
        {
            NewLabel.SetActive(false);
            // Items that are not yet owned show a black icon, and the name "???" appears both in
            // the label and in the context.
            if (item.State == CollectionState.NotOwnedWithCondition)
            {
                ItemIcon.color = Color.black;
                Name.text = "???";
                Context.Name = "???";
            }
        }        
    }
}
