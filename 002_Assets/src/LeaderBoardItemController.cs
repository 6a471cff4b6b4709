/*
 * Fills one leaderboard row's texts, gun icon and own-row highlight from a LeaderBoardItemContext.
 * Gun icon clicks are forwarded to OnGunIconClick with that context; when the row has no known
 * gun, a localized red prompt is shown instead. UpdateBy must run before a click so that _gunId
 * and _context are set.
 */
using System;
using Assets.Code.Core;
using Assets.Code.Views.FloatingWindow;
using Code.TemplateData;
using Code.TemplateData.DataManager;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

    public class LeaderBoardItemController : MonoBehaviour
    {
        public Text Rank;
        public Text Name;
        public Text Score;
        public Image GunIcon;
        public Image Bg;

        private LeaderBoardItemContext _context;
        public Action<LeaderBoardItemContext> OnGunIconClick;
        /// <summary>
        /// Stays 0 until UpdateBy finds a gun item whose icon loads; a click then treats 0 as
        /// having no weapon info.
        /// </summary>
        private int _gunId ;
        private void Start()
        {
            if (GunIcon)
            {
                GunIcon.GetComponent<Button>().onClick.AddListener(OnGunButtonClick);
            }
           
        }
        public void UpdateBy(LeaderBoardItemContext context, bool isSelf=false)
        {

            _context = context;
            Rank.text = context.Rank.ToString();
            Name.text = context.Name;
            Score.text = context.Score.ToString();
            if (context.Extra!=null)
            {
                if ( GunIcon != null)
                {
                    var item = TemplateDataManager.ItemTemplateManager.Get(context.Extra.GunId);
                    if (item != null)
                    {
                        // Loads an Image from a prefab path built from the item's icon name and
                        // uses only its sprite.
                        var icon = Resources.Load<Image>("Prefabs/UIPrefabs/Common/" + item.Icon);
                        if (icon != null)
                        {
                            _gunId = item.ItemId;
                            GunIcon.sprite = icon.sprite;
                        }

                    }
                }
            }

            // Bg is only changed for the player's own row.
            if (isSelf)
            {
                Bg.color= Color.yellow;
            }

        }

        public void OnGunButtonClick()
        {
            // Also reached when UpdateBy never ran, the row had no Extra, or the icon failed to
            // load.
            if (_gunId==0)
            {
                FloatingWindowController.SimpleFloatPrompt(LanguageManager.Instance.GetTextValue("Error_no_weapon_info"),FloatingWindowType.Red,0);
                return;
            }
            if (OnGunIconClick != null)
            {
                OnGunIconClick(_context);
            }
        }
    }
