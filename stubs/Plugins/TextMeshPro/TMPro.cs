// Stand-in for TextMeshPro (TMPro): text components that keep their text and font material; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string m_text = "";
        public Material m_fontMaterial;

        public string text
        {
            get { return m_text; }
            // Only stored; TextMeshPro also rebuilds the mesh.
            set { m_text = value; }
        }

        public Material fontMaterial
        {
            get { return m_fontMaterial; }
            set { m_fontMaterial = value; }
        }
    }

    /// <summary>Text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>Text in the 3D world.</summary>
    public class TextMeshPro : TMP_Text
    {
    }
}
