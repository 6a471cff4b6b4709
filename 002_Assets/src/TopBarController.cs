/*
 * Keeps the top bar's gold label in step with the saved inventory, shows or hides the top canvas
 * and shop button on global game events, and opens the shop window. Start publishes the static
 * instance, registers the coin icon, subscribes to inventory changes and global events, and starts
 * a repeating shop-button tween. OnDestroy clears the static reference and removes both
 * subscriptions. The remote config's CanBuy flag decides whether the shop button appears, and it
 * is checked at start, on game finish and on every shop request.
 */
using Assets.Code.Conditions;
using Assets.Code.Core;
using Assets.Code.Settings;
using Assets.Code.Utils;
using Assets.Code.Views.FloatingWindow;
using CodeStage.AntiCheat.ObscuredTypes;
using Code.Core;
using Code.Settings;
using UnityEngine;
using UnityEngine.UI;
using PlayerPrefs = UnityEngine.PlayerPrefs;
using PlayerData = Code.Settings.PlayerData;

public class TopBarController : MonoBehaviour
{

    public static TopBarController Instance;
	public GameObject TopCanvas;
	public Text CoinText;
	public GameObject CoinImage;
	public GameObject ShopShownButton;
    public Transform ShopTransform;
	public DG.Tweening.DOTweenAnimation MyTweenAnimation;

    private void Start()
    {
        Instance = this;

        int coins =  GameSettings.Instance.PlayerSaveData.Inventory.GetNum(PlayerData.ItemId.Gold);
        CoinText.text = coins.ToString();

		UiPosition.Instance.CoinIndicator = CoinImage;
        //订阅数据更新事件
        GameSettings.Instance.PlayerSaveData.Inventory.OnDataChangeEvent += OnDataChange;

        GlobalNofitier.Instance.OnEvent += HandleGlobalEvent;

	    // Restarts the shop-button tween right away and then every 10 seconds to keep drawing
	    // attention to it.
	    InvokeRepeating("ShopAnimate",0,10f);

	    if (!WebConfigManager.Instance.Config.OtherConfig.CanBuy)
	    {
		    ShopShownButton.SetActive(false);
	    }
    }

	private void ShopAnimate()
	{
		MyTweenAnimation.DORestart(false);
	}

    private void HandleGlobalEvent(GlobalEvent arg1, GlobalEventArgs arg2)
    {
        switch (arg1)
        {
			case GlobalEvent.UITopCanvasHideEvent:
				TopCanvas.SetActive(false);
                break;
			case GlobalEvent.UITopCanvasShowEvent:
				TopCanvas.SetActive(true);
                break;
            case GlobalEvent.GameStartEvent:
            case GlobalEvent.GameLevelStartEvent:
                ShopShownButton.SetActive(false);
                break;
            case GlobalEvent.GameFinishEvent:
	            // On finish the button comes back only when buying is allowed, so a disabled shop
	            // stays hidden for the whole session.
	            if (!WebConfigManager.Instance.Config.OtherConfig.CanBuy)
	            {
		            return;
	            }
		        ShopShownButton.SetActive(true);
                break;
        }
    }

    private void OnDestroy()
    {
        Instance = null;
        GlobalNofitier.Instance.OnEvent -= HandleGlobalEvent;
        GameSettings.Instance.PlayerSaveData.Inventory.OnDataChangeEvent -= OnDataChange;
    }

    /// <summary>
    /// 背包数据改变
    /// </summary>
    /// <param name="inv"></param>
    private void OnDataChange(PlayerData.IDataSave inv)
    {
        Inventory inventory = inv as Inventory;

        int coins = inventory.GetNum(PlayerData.ItemId.Gold);
        CoinText.text = coins.ToString();
    }

    public void OnShowShop()
    {
	    if (!WebConfigManager.Instance.Config.OtherConfig.CanBuy)
	    {
		    return;
	    }

		Umeng.Analytics.Event("clk_button", "Shop");
	    // The shop opens only outside active play, in the Finish or Idle state; a tap in any other
	    // state is ignored.
	    if (GameController.Instance.State == GameState.Finish || GameController.Instance.State == GameState.Idle)
	    {
		    // The bottom canvas is hidden when the shop opens and shown again when it closes, both
		    // through global events.
		    WindowManager.Instance.OpenWindow("Shop",(obj =>
		    {
				GlobalNofitier.Instance.Send(GlobalEvent.UIBottomCanvasHideEvent, GlobalEventArgs.DefaultNothing);
		    }),
		    (arg1, arg2) =>
		    {
				GlobalNofitier.Instance.Send(GlobalEvent.UIBottomCanvasShowEvent, GlobalEventArgs.DefaultNothing);
		    });
		}
    }
}
