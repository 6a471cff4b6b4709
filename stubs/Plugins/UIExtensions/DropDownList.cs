// Stand-in for Unity UI Extensions' DropDownList (UnityEngine.UI.Extensions): keeps the selected item and tells the
// listener when the selection is set.
using System;

namespace UnityEngine.UI.Extensions
{
    public class DropDownList : MonoBehaviour
    {
        public int SelectedIndex = -1;
        public Action<int> OnSelectionChanged;

        /// <summary>Selects the item and calls OnSelectionChanged with its index.</summary>
        public void UpdateSelectedItem(int index)
        {
            SelectedIndex = index;
            if (OnSelectionChanged != null) OnSelectionChanged(index);
        }
    }
}
