using System;
using Assets.Code.Core;
using Code.Settings.PlayerData;
using Newtonsoft.Json;

namespace Assets.Code.Settings
{
    /// <summary>
    /// Buys in the app store and hands what was bought to the player's data.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class StoreManager : BaseDataSave
    {
        public event Action<IAPState, string> OnPurchaseStateChanged;

        public void Purchase(string productId)
        {
            IAPManager.Instance.Purchase(productId);
        }

        public void OnPurchaseResult(IAPState state, string productId)
        {
            global::Code.Settings.GameSettings.Instance.PlayerSaveData.MyStoreData.OnPurchaseCallback(state, productId);
            if (OnPurchaseStateChanged != null)
            {
                OnPurchaseStateChanged(state, productId);
            }
        }
    }
}
