using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Core.Window;
using Assets.Code.Gun;
using Assets.Code.Utils;
using Assets.Code.Views;
using CodeStage.AntiCheat.ObscuredTypes;
using Code.Settings;
using Code.TemplateData;
using DG.Tweening;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using PlayerData = Code.Settings.PlayerData;

namespace Assets.Code.Views
{
    /// <summary>
    /// Context handed to the NewWeapon window when it opens: whether to show a weapon model or a
    /// suit prefab named by SuitIcon.
    /// </summary>
    public class NewWeaponContext
    {
        public enum ContentType
        {
            Weapon,
            GunSuit,
        }
        public ContentType Type;
        public string SuitIcon;
        public Queue<int> WeaponId = new Queue<int>();
    }

    /// <summary>
    /// Shows newly gained weapons one at a time and grants a gold reward for sharing.
    /// </summary>
    public class NewWeaponController : MonoBehaviour
    {
        public AudioClip NewGunSound;
        public AudioSource StarSound;
        public Transform GunModelParent;
        public Transform SuitModelParent;
        public Text WeaponName;
        public Text WeaponDescription;
        public GameObject ShareButtonObj;
        public NumberLabelController NumberController;

        protected NewWeaponContext _context;
        /// <summary>
        /// Gold granted on share and shown by NumberController, held as an ObscuredInt rather than
        /// a plain int.
        /// </summary>
        private ObscuredInt ShareGainCoinCount = 50;

        protected GameObject _currentGun;

        /// <summary>
        /// Start reads _context, so this init event has to deliver it before Start runs, or Start
        /// throws on null.
        /// </summary>
        void Awake()
        {
            WindowContextInitializer initializer = GetComponent<WindowContextInitializer>();
            initializer.OnWindowInit += WindowInit_OnWindowInit;

        }

        /// <summary>
        /// Unsubscribes the same handler added in Awake.
        /// </summary>
        void OnDestroy()
        {
            WindowContextInitializer initializer = GetComponent<WindowContextInitializer>();
            initializer.OnWindowInit -= WindowInit_OnWindowInit;
        }

        /// <summary>
        /// The back button is registered only while enabled; OnDisable removes it again.
        /// </summary>
        private void OnEnable()
        {
            GameController.Instance.RegisterBackButton(OnBack);
        }

        private void OnDisable()
        {
            GameController.Instance.UnRegisterBackButton(OnBack);
        }

        // Use this for initialization
        void Start ()
        {
            StarSound.Play();

            // Weapon mode takes its ids from GameController.Instance.NewWeaponId; the suit path
            // uses only SuitIcon.
            if (_context.Type == NewWeaponContext.ContentType.Weapon)
            {
                ShowNewWeapon();
            }
            else
            {
                // Resources.Load returns null for an unknown SuitIcon, and Instantiate then
                // throws.
                GameObject model = Resources.Load<GameObject>("Prefabs/UIPrefabs/Shop/" + _context.SuitIcon);
                GameObject suitObj = Instantiate(model) as GameObject;
                suitObj.transform.SetParent(SuitModelParent);
                suitObj.transform.localScale = Vector3.one;
                suitObj.transform.localPosition = Vector3.zero;
                suitObj.transform.localRotation = Quaternion.identity;
            }

            NumberController.UpdateBy((int)ShareGainCoinCount, (int)PlayerData.ItemId.Gold);

            WindowManager.Instance.CloseWindow("7DaysReward");
        }

        private void WindowInit_OnWindowInit(object obj)
        {
            _context = obj as NewWeaponContext;
        }

        /// <summary>
        /// Each call dequeues exactly one id, so the queue must not be empty here or Dequeue
        /// throws. OnBack calls it again while ids remain.
        /// </summary>
        void ShowNewWeapon()
        {
            // Re-shown for every weapon, so the share reward can be claimed once per weapon shown.
            ShareButtonObj.SetActive(true);
            SoundManager.Instance.PlaySingleSfxOneShot(NewGunSound);
            var propId = GameController.Instance.NewWeaponId.Dequeue();
            var info = TemplateDataManager.ItemTemplateManager.Get(propId);
            var resPath = info.Model;
            var propName = info.Name;
            // A gun entry's ItemModel overrides the item's Model path.
            var gun = TemplateDataManager.GunDataManager.Get(propId);
            if (gun != null)
            {
                resPath = gun.ItemModel;
            }
            // Removes the previous model before the next weapon is shown.
            MyUtils.DestroyChild(GunModelParent);
            GunModelParent.localRotation = Quaternion.Euler(new Vector3(0, -130, 0));
            GameObject model = Resources.Load<GameObject>("Prefabs/ItemPrefabs/" + resPath);
            _currentGun = GameObject.Instantiate(model) as GameObject;
            _currentGun.transform.SetParent(GunModelParent.transform);
            _currentGun.transform.localScale = Vector3.one;
            _currentGun.transform.localPosition = Vector3.zero;
            _currentGun.transform.localRotation = Quaternion.identity;
            // Only the root and its direct children are moved to NewGunUI; deeper descendants keep
            // their layer.
            _currentGun.layer = LayerMask.NameToLayer("NewGunUI");
            var childCount = _currentGun.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                _currentGun.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("NewGunUI");
            }
            var gunItemController = _currentGun.transform.GetComponentInChildren<GunItemViewModeController>();            
            if (gunItemController != null)
            {
                gunItemController.ShowSubItem("NewGunUI");
            }
            WeaponName.text = propName;
            // The description key is "itemdes" plus the id, e.g. id 1005 gives "itemdes1005".
            WeaponDescription.text = SmartLocalization.LanguageManager.Instance.GetTextValue("itemdes" + propId);
            // Stops any running tween first so a quick next weapon does not stack punches on the
            // scale.
            GunModelParent.DOKill();
            GunModelParent.DOPunchScale(Vector3.one * 0.5f, 0.5f, 10, 1f);
        }

        /// <summary>
        /// Puts the model's layers back to WeaponUI, then shows the next queued weapon or closes
        /// the window.
        /// </summary>
        public void OnBack()
        {
            if (_currentGun)
            {
                _currentGun.layer = LayerMask.NameToLayer("WeaponUI"); 
                var childCount = _currentGun.transform.childCount;
                for (int i = 0; i < childCount; i++)
                {
                    _currentGun.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("WeaponUI");
                }
                if (GameController.Instance.NewWeaponId.Count > 0)
                {
                    ShowNewWeapon();
                }
                else
                {
                    WindowManager.Instance.CloseWindow("NewWeapon");
                }
            }
            else
            {
                WindowManager.Instance.CloseWindow("NewWeapon");
            }
        }


        /// <summary>
        /// Gold is added and saved before sharing starts, whatever the share outcome is.
        /// </summary>
        public void OnShare()
        {
            ShareButtonObj.SetActive(false);
            GameSettings.Instance.PlayerSaveData.Inventory.Add(PlayerData.ItemId.Gold, (int)ShareGainCoinCount, "share");
            GameSettings.ScheduleSave();
            WindowManager.Instance.OpenWindow("Waiting", null, null, null, UnityEngine.SceneManagement.LoadSceneMode.Additive);
            Umeng.Analytics.Event("clk_share", "NewWeapon");
            StartCoroutine(DoShare());
        }

        IEnumerator DoShare()
        {
            // The text's {0} is filled with GameSettings.ShortUrl.
            string content =
                string.Format(LanguageManager.Instance.GetTextValue("Share_Content_Home"), GameSettings.ShortUrl);
            Logger.Log(content);
            yield return NativeShare.Instance.ShareScreenshotWithImage("Gain New Weapon!", content, string.Empty);
        }

    }
}
