using UnityEngine;
using UnityEngine.UI;
using Code.TemplateData;
using Code.Settings;
using Code.Settings.ItemCollection;
using Assets.Code.Utils;
using System;
using System.Linq;

public class CollectionViewController : MonoBehaviour {

	/// <summary>
	/// Cached once for every instance of this view; only the first Start that finds it null loads
	/// it.
	/// </summary>
	private static GameObject _prefab;
    
    /// <summary>
    /// target view
    /// </summary>
	public GameObject CollectionShowPos;
	public Transform CollectionParent;
    public Text Title;
    public Text Description;
    public Texture BlackTexture;
    public Text Count;
    

	void Start ()
	{
	    if (_prefab == null)
	    {
	        _prefab = Resources.Load<GameObject> ("Prefabs/UIPrefabs/Collection/CollectionItem");
	    }
	    Load();
        MyUtils.UpdateTextFont();
	}

    public void OnBack()
    {
        WindowManager.Instance.CloseWindow("Collection");
    }
    private void OnEnable()
    {
        GameController.Instance.RegisterBackButton(OnBack);
    }

    private void OnDisable()
    {
        GameController.Instance.UnRegisterBackButton(OnBack);
    }
    
    /// <summary>
    /// Builds one entry per HittedItem. An item counts as owned when it has a collection record,
    /// and the first entry is selected and previewed.
    /// </summary>
    private void Load()
    {
        var count = 0;
        var totalCount = 0;
        var isHead = true;
        var itemCollectionData = GameSettings.Instance.PlayerSaveData.ItemCollectionData;
        var list =
            TemplateDataManager.ItemTemplateManager.ItemDictionary.Values.Where(x => x.Type == ItemType
                .HittedItem)
                    .ToList();
        // Ascending by Position, so the first entry is the lowest Position.
        list.Sort((a, b) => { return a.Position - b.Position; });
        totalCount = list.Count;
        var group =  CollectionParent.GetComponent<ToggleGroup>();
        foreach (var item in list)
        {
            var obj = GameObject.Instantiate(_prefab, Vector3.zero, Quaternion.identity) as GameObject; 
			obj.transform.SetParent(CollectionParent);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            
			var controller = obj.GetComponent<CollectionItemController>();
            controller.CheckButton.group = group;
            ItemCollectInfo itemCollectionInfo;
            // A missing record leaves itemCollectionInfo null, so the item stays
            // NotOwnedWithCondition and is not counted.
            itemCollectionData.CollectionDatas.TryGetValue(item.ItemId, out itemCollectionInfo);  
            
            var state = CollectionState.NotOwnedWithCondition;
            if (itemCollectionInfo != null)
            {
                if (itemCollectionInfo.IsChecked == false )
                {
                    state = CollectionState.NewOwned;
                }
                else
                {
                    state = CollectionState.Owned;
                }
                count++;
            }
            CollectionItemContext context = new CollectionItemContext()
            {
                ItemId = item.ItemId,
                Name = item.Name,
                Description = item.Description,
                ModelPath = item.Model,
                IconPath = item.Icon,
                State = state
            };
            controller.OnCheck = OnCheck;
            controller.UpdateBy(context);
            // Only the first entry is switched on and previewed. With no HittedItem nothing is
            // previewed and Count reads "0/0".
            if (isHead)
            {
                isHead = false;
                controller.CheckButton.isOn = true;
                OnCheck(context);                
            }
            
        }
        // Owned over total, e.g. 3 owned of 10 shows "3/10".
        Count.text = string.Format("{0}/{1}", count, totalCount);
	}
	private void OnCheck(CollectionItemContext context)
	{
        SoundManager.Instance.PlaySingleSfxOneShot(SoundType.NormalSound);
        Description.text = context.Description;
        // DestroyImmediate removes the old model at once, so the new one below is the only child.
        // Only child 0 is removed.
        if(CollectionShowPos.transform.childCount > 0)
        {
            var child = CollectionShowPos.transform.GetChild(0);
			GameObject.DestroyImmediate(child.gameObject);
        }

        var prefab = Resources.Load<GameObject>("Prefabs/ItemPrefabs/ItemModels/" + context.ModelPath);
        var obj = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.SetParent(CollectionShowPos.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.identity;
        obj.layer = LayerMask.NameToLayer("WeaponUI");
        // Each renderer's own material instance gets BlackTexture, so the shared material of the
        // prefab is left alone.
        if(context.State == CollectionState.NotOwnedWithCondition)
        {
            var renderers = obj.GetComponentsInChildren<Renderer>();
            foreach (var itemRenderer in renderers)
            {
                itemRenderer.material.mainTexture = BlackTexture;
            }
        }
        // Only direct children are moved to WeaponUI; deeper descendants keep their layer.
        var count = obj.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            obj.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("WeaponUI");
        }

	}

}
