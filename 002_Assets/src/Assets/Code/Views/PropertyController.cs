/*
 * Fills the attribute-upgrade window with one item per attribute in the template data, pairing
 * each with the player's saved level. While the window is enabled, the game's back button closes
 * it. ProprtyItemContext carries each item's data to PropertyItemController.UpdateBy.
 */
using Assets.Code.Models;
using Assets.Code.Utils;
using Assets.Code.Views;
using Code.Settings;
using Code.TemplateData;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Code.Views
{
    public class ProprtyItemContext
    {
        public PlayerAttribute Attr;
        public int Level;
        public string Name;
        public string Description;
        public string IconPath;
    }
}

public class PlayerPropertyController : MonoBehaviour {

    public GameObject PropertyParent;
    /// <summary>
    /// Static, so the prefab is loaded once and shared by every instance of this controller.
    /// </summary>
    private static GameObject _propertyPrefab;

    private void Start()
    {
        if (_propertyPrefab == null)
        {
            _propertyPrefab =
                Resources.Load<GameObject>("Prefabs/UIPrefabs/Property/PropertyItem");
        }
        Load();
        // Runs after Load, so the items Load created are already in the hierarchy.
        MyUtils.UpdateTextFont();
    }

    private void OnEnable()
    {
        // Registered only while enabled; OnDisable removes it again.
        GameController.Instance.RegisterBackButton(OnBack);
    }

    private void OnDisable()
    {
        GameController.Instance.UnRegisterBackButton(OnBack);
    }

    private void Load()
    {
        var allKeys = TemplateDataManager.AttributeLevelDataManager.DataDictionary.Keys;
        var playerAttributeLevel = GameSettings.Instance.PlayerSaveData.PlayerAttributeLevelData;
        foreach (var key in allKeys)
        {
            var propertyGo = Instantiate(_propertyPrefab);
            propertyGo.transform.SetParent(PropertyParent.transform);
            // SetParent keeps the world transform by default, so scale and position are reset to
            // the parent's local space.
            propertyGo.transform.localScale = Vector3.one;
            propertyGo.transform.localPosition = Vector3.zero;
            var controller = propertyGo.GetComponent<PropertyItemController>();
            int level = 0;
            // Attributes absent from the save data show as level 0.
            if (!playerAttributeLevel.PlayerAttributeLevel.TryGetValue(key, out level))
            {
                level = 0;
            }
            var context = new ProprtyItemContext
            {
                Attr = key,
                Level = level,
                Name = key.ToString(),
                Description = key.ToString() + "_des"
            };
            controller.UpdateBy(context);
        }
    }

    public void OnBack()
    {
        WindowManager.Instance.CloseWindow("Property");
    }

}
