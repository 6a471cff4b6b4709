// Unity UI stand-in (UnityEngine.UI): graphics (Text, Image, RawImage). They keep what they would show; nothing is drawn.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        private Color _color = Color.white;

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }

    public class Text : Graphic
    {
        private string _text = "";
        private int _fontSize = 14;
        private Font _font;

        protected Text()
        {
            color = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
        }

        public string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public int fontSize
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        public Font font
        {
            get { return _font; }
            set { _font = value; }
        }
    }

    public class Image : Graphic
    {
        private Sprite _sprite;
        private float _fillAmount = 1f;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }

        /// <summary>Sizes the element to its sprite's pixel size.</summary>
        public void SetNativeSize()
        {
            var rect = transform as RectTransform;
            if (_sprite == null || rect == null) return;
            // This stub only sets sizeDelta; Unity also sets anchorMax to anchorMin and divides by
            // pixelsPerUnit.
            rect.sizeDelta = _sprite.Size;
        }
    }

    public class RawImage : Graphic
    {
        private Texture _texture;

        public Texture texture
        {
            get { return _texture; }
            set { _texture = value; }
        }
    }
}
