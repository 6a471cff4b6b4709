using UnityEngine;

namespace Assets.Code.Core
{
    /// <summary>
    /// Where the UI shows the player's coins, ammo, hp and next gun: what is won flies to these places.
    /// The views set them when they start.
    /// </summary>
    public class UiPosition : MonoBehaviour
    {
        public static UiPosition Instance { get; private set; }

        public GameObject CoinIndicator;
        public GameObject AmmoIndicator;
        public GameObject HpIndicator;
        public GameObject RandomGunIndicator;

        private void Awake()
        {
            Instance = this;
        }
    }
}
