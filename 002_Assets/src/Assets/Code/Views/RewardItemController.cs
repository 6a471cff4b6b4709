using System;
using Assets.Code.Models.Task;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using Code.TemplateData;
using Code.Settings.PlayerData;

namespace Assets.Code.Views
{
    public class RewardItemController : MonoBehaviour
    {
        public Sprite ReceivedSprite;

        public Image BackgroundImage;
        public Sprite CanRecieveBackgroundSprite;
        public Sprite NotRecieveBackgroundSprite;

        public Image CheckImage;

        /// <summary>
        /// Static, so all instances share it; it is loaded by the first Awake only.
        /// </summary>
        static Image CurrentImage;

        static Image NormalImage;

        public RewardItemContext Context;

        public Text Title;

        public Text NumberText;
        public Image OtherImage;

        public Color ReceivedColor = Color.white;
        public Color NotReceiveColor = Color.white;
        public Button ReceiveButton;

        public GameObject MaskLayer;

        public Action OnReceive;
        private Image Bg;

        // Use this for initialization
        void Awake()
        {
            if (CurrentImage == null)
            {
                CurrentImage = Resources.Load<Image>("Prefabs/UIPrefabs/Common/ItemSelectedImage");
            }
            if(NormalImage==null)
            {
                NormalImage = Resources.Load<Image>("Prefabs/UIPrefabs/Common/ItemNormalImage");
            }

            Bg = GetComponent<Image>();
        }

        void Start()
        {
            // OnReceive must be assigned before the button is clicked.
            ReceiveButton.onClick.AddListener
                (
                delegate ()
                {
                    OnReceive();
                }
                );
        }

        public void UpdateBy(RewardItemContext context)
        {
            Context = context;
            // The localized text is a format string that takes DayId as {0}.
            Title.text = string.Format(LanguageManager.Instance.GetTextValue(context.Title), context.DayId);

            // Every state starts from these values; only CannotRecieve hides the button and swaps
            // the background.
            ReceiveButton.gameObject.SetActive(true);

            BackgroundImage.sprite = CanRecieveBackgroundSprite;

            // Only CanReceive is unmasked, framed as selected and given a yellow title.
            if (context.State == RewardItemState.CanReceive)
            {
                MaskLayer.SetActive(false);
                Bg.sprite = CurrentImage.sprite;
                Title.color = Color.yellow;
            }
            else
            {
                Bg.sprite = NormalImage.sprite;

                MaskLayer.SetActive(true);
                Image mask = MaskLayer.GetComponent<Image>();

                //设置面板颜色
                if (context.State == RewardItemState.CannotRecieve)
                {
                    mask.color = NotReceiveColor;
                    BackgroundImage.sprite = NotRecieveBackgroundSprite;
                    ReceiveButton.gameObject.SetActive(false);
                }
                else
                {
                    //通过当前的状态改变RecieveButton的图片
                    ReceiveButton.GetComponent<Image>().sprite = ReceivedSprite;
                    mask.color = ReceivedColor;
                }
            }

            //设置是否呗选中
            if(context.State==RewardItemState.Received)
            {
                CheckImage.enabled = true;
                // A received item keeps its button visible, showing ReceivedSprite, but clicks are
                // disabled.
                ReceiveButton.enabled = false;
            }
            else
            {
                CheckImage.enabled = false;
            }

            var template = TemplateDataManager.ItemTemplateManager.Get(context.ItemId);

            //加载图片和文字
            if(template.Type==ItemType.Money)
            {
                NumberText.text = context.ItemNum.ToString();
                if (context.ItemId == (int)ItemId.Gold) //符合金币类型
                {
                    // The icon depends on the amount: under 1000 uses coin2, 1000 to 1499 uses
                    // coin3, and 1500 or more uses coin4. For example, 1200 uses coin3.
                    if (context.ItemNum < 1000)
                    {
                        OtherImage.sprite = Resources.Load<Image>("Prefabs/UIPrefabs/Shop/Shop_coin2").sprite;
                    }
                    else if (context.ItemNum >= 1000 && context.ItemNum < 1500)
                    {
                        OtherImage.sprite = Resources.Load<Image>("Prefabs/UIPrefabs/Shop/Shop_coin3").sprite;
                    }
                    else
                    {
                        OtherImage.sprite = Resources.Load<Image>("Prefabs/UIPrefabs/Shop/Shop_coin4").sprite;
                    }
                }
                else
                {
                    OtherImage.sprite = Resources.Load<Image>("Prefabs/UIPrefabs/Common/" + template.Icon).sprite;
                }
            }
            else
            {
                // Non-money items show their name instead of a count, and take the icon from the
                // context's IconPath rather than the template's.
                NumberText.text = template.Name;
                OtherImage.sprite = Resources.Load<Image>("Prefabs/UIPrefabs/Common/" + Context.IconPath).sprite;
            }
        }

    }
}
