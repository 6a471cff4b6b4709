/*
 * Keeps an optional sub-object hidden from Awake until ShowSubItem moves it onto a named layer and
 * activates it; when SubItem is unset, both steps do nothing.
 */
using UnityEngine;

namespace Assets.Code.Gun
{
    public class ModeSpecificData
    {
        public int ClipSize;
    }

    public class GunItemViewModeController : MonoBehaviour
    {
        public GameObject SubItem;

        void Awake()
        {
            if (SubItem != null)
            {
                SubItem.SetActive(false);
            }
        }

        public void ShowSubItem(string layerName)
        {
            if (SubItem != null) { SubItem.layer = LayerMask.NameToLayer(layerName); SubItem.SetActive(true); }
        }
    }
}
