using Billing;
using Code.TemplateData;

namespace Assets.Code.Core
{
    /// <summary>
    /// The game's side of the phone's app store: buys products and restores the ones bought before.
    /// </summary>
    public class IAPManager
    {
        private static IAPManager _instance;

        public static IAPManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new IAPManager();
                }
                return _instance;
            }
        }

        public void Purchase(string productId)
        {
            Logger.LogFormat("iap purchase, id={0}", productId);
            BillingService.Purchase(productId, (paid, id) => Report(paid ? IAPState.Success : IAPState.Failed, id));
        }

        public void RestorePurchases()
        {
            Logger.Log("iap restore purchases");
            BillingService.Restore(id =>
            {
                var data = TemplateDataManager.ShopDataManager.Get(id);
                if (data != null && data.Type == ShopDataType.Nonconsumable)
                {
                    Report(IAPState.Success, id);
                }
            });
        }

        /// <summary>
        /// Each purchase that ends, and each product a restore gives back, goes to the player's store data.
        /// </summary>
        private void Report(IAPState state, string productId)
        {
            Logger.LogFormat("iap result, id={0}, state={1}", productId, state);
            global::Code.Settings.GameSettings.Instance.PlayerSaveData.MyStoreManager.OnPurchaseResult(state, productId);
        }
    }
}
