using Assets.Code.Core.Window;
using Assets.Code.Utils;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Code.Views.FloatingWindow
{
    /// <summary>
    /// A floating prompt: a short text on the background color of its type; it closes itself after a while.
    /// </summary>
    public class FloatingWindowController : MonoBehaviour
    {
        private const string WindowId = "FloatingWindow";
        private const float ShowTimeS = 2f;

        public Text ContentText;

        public Image BackgroundImage;

        WindowContextInitializer _windowIniter;

        FloatingWindowContext _context;

        private void Awake()
        {
            _windowIniter = GetComponent<WindowContextInitializer>();

            _windowIniter.OnWindowInit += OnWindowInited;
        }

        void Start()
        {
            MyUtils.UpdateText(ContentText, _context.Content);

            BackgroundImage.color = GetColor(_context.Type);

            var rectTransform = (RectTransform)BackgroundImage.transform;
            rectTransform.anchoredPosition += new Vector2(0, rectTransform.sizeDelta.y * _context.Offset);

            StartCoroutine(DelayClose());
        }

        /// <summary>
        /// Closes the window after the prompt has shown; in real time, since prompts also show while the game is paused.
        /// </summary>
        IEnumerator DelayClose()
        {
            yield return new WaitForSecondsRealtime(ShowTimeS);

            WindowManager.Instance.CloseWindow(_windowIniter.TargetWindowId);
        }

        static Color GetColor(FloatingWindowType type)
        {
            switch (type)
            {
                case FloatingWindowType.Green:
                    return new Color(0.2f, 0.6f, 0.2f, 0.8f);
                case FloatingWindowType.Red:
                    return new Color(0.8f, 0.2f, 0.2f, 0.8f);
                default:
                    return new Color(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Opens a floating prompt with the text on the background of the type, offset prompt heights upwards.
        /// </summary>
        public static void SimpleFloatPrompt(string content, FloatingWindowType type, float offset = 0)
        {
            var context = new FloatingWindowContext();

            context.Content = content;
            context.Type = type;
            context.Offset = offset;

            WindowManager.Instance.OpenWindow(WindowId, rawContext: context);
        }

        private void OnWindowInited(object context)
        {
            _context = context as FloatingWindowContext;
        }
    }

}
