/*
 * Shows a timed achievement popup. Awake subscribes to the window initializer, and its init
 * callback stores the context. Start fills the text and icon from that context and runs a
 * coroutine. The coroutine keeps the popup hidden for DelayStart seconds, shows it for WaitTimeOut
 * seconds, then asks the window manager to close this window.
 */
using Assets.Code.Core.Window;
using Assets.Code.Settings;
using Assets.Code.Utils;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Code.Views.AchieveFloatingWindow
{
    /// <summary>
    /// 成就悬浮框控制器
    /// </summary>
    public class AchieveFloatingWindowController : MonoBehaviour
    {
        public Text ContentText;

        public Image IconImage;

        public Image BackgroundImage;

        WindowContextInitializer _windowIniter;

        AchieveFloatingWindowContext _context;


        private void Awake()
        {
            _windowIniter = GetComponent<WindowContextInitializer>();

            // Start dereferences _context, so this init event must fire between Awake and Start,
            // or Start throws a NullReferenceException.
            _windowIniter.OnWindowInit += OnWindowInited;
        }

        // Use this for initialization
        void Start()
        {
            MyUtils.UpdateTextFont(ContentText);

            ContentText.text = _context.Content;

            // The sprite is copied from the Image component of a prefab loaded from Resources
            // under the achievement folder plus IconPath.
            IconImage.sprite = Resources.Load<Image>("Prefabs/UIPrefabs/Achievement/" + _context.IconPath).sprite;

            StartCoroutine(DelayStart());
        }

        /// <summary>
        /// 延迟开始
        /// </summary>
        IEnumerator DelayStart()
        {
            // The components are disabled first so nothing shows during the DelayStart wait.
            Hide(true);

            yield return new WaitForSeconds(_context.DelayStart);

            Hide(false);

            yield return new WaitForSeconds(_context.WaitTimeOut);

            BackgroundImage.sprite = null;

            //结束后关闭窗口
            WindowManager.Instance.CloseWindow(_windowIniter.TargetWindowId);
        }

        /// <summary>
        /// 隐藏
        /// </summary>
        void Hide(bool needHide)
        {
            IconImage.enabled = !needHide;
            ContentText.enabled = !needHide;
            BackgroundImage.enabled = !needHide;
        }

        /// <summary>
        /// 简单的悬浮提示
        /// </summary>
        public static void SimpleFloatPrompt(string content, string iconPath)
        {
            var achieveContext = new AchieveFloatingWindowContext();

            achieveContext.IconPath = iconPath;
            achieveContext.Content = content;
            achieveContext.FloatingSpeed = 10.0f;
            // DelayStart keeps its default of 0, so the popup shows almost at once and closes
            // about 2.5 seconds later.
            achieveContext.WaitTimeOut = 2.5f;

            //打开悬浮弹窗
            WindowManager.Instance.OpenWindow("AchieveFloatingWindow", rawContext: achieveContext);
        }

        private void OnWindowInited(object context)
        {
            // The as-cast leaves _context null when any other context type is passed.
            _context = context as AchieveFloatingWindowContext;
        }
    }

}
