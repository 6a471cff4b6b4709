using UnityEngine;
using UnityEngine.UI;
using Code.Settings;
using Assets.Code.Utils;
using Code.TemplateData;

namespace Assets.Code.Views.SceneMap
{
    public class SceneMapPanelContext
    {
        public int SceneId;
        public string Description;
    }
    public class SceneMapPanelController : MonoBehaviour
    {
        public Transform IconParent;
        public Text SceneDescription;
        public GameObject ButtonPrefab;
        public void UpdateBy(SceneMapPanelContext context)
        {
            var gunConfig = GameConfig.Instance.SceneConfig.Get(context.SceneId);
            // Old icons are cleared first so repeated calls don't stack them. When no config is
            // found, the panel shows no icons, only the description.
            MyUtils.DestroyChild(IconParent);
            if (gunConfig!=null)
            {
                var gunlist = gunConfig.GunIdList;
                foreach (var id in gunlist)
                {
                    var itemdata = TemplateDataManager.ItemTemplateManager.Get(id);
                    var iconImage = Resources.Load<Image>("Prefabs/UIPrefabs/Common/" + itemdata.Icon);
                    var icon = Instantiate(ButtonPrefab);
                    icon.transform.SetParent(IconParent);
                    // SetParent keeps world transform by default, so scale and position are reset
                    // to sit inside the parent.
                    icon.transform.localScale = Vector3.one;
                    icon.transform.localPosition = Vector3.zero;
                    icon.GetComponent<Image>().sprite = iconImage.sprite;
                    // Each listener captures the id of its own iteration, so every button opens
                    // its own weapon.
                    icon.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        WindowManager.Instance.OpenWindow("Weapon", null, null,
                             new WeaponViewContext()
                             {
                                 TargetId = id
                             });
                    });
                }
            }
            SceneDescription.text = context.Description;
        }
    }
}
