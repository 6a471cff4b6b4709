/*
 * Turns a hittable object into a button. Every hit stamps a pooled hole on the object's face. If
 * the shared hit gate is open, the hit is marked explosive, the gate closes, and the configured
 * window opens additively with the bottom canvas hidden until the window callback reopens the
 * gate. Awake resolves the controller, hole prefab, collider and pool. Start subscribes to the hit
 * event and OnDestroy unsubscribes.
 */
using UnityEngine;
using PathologicalGames;
using UnityEngine.SceneManagement;
using Assets.Code.Core.Window;

	public class HitButtonController : MonoBehaviour
	{
	
		public HittedController HitController;
        public GameObject BottomCanvas;
		private GameObject _holePrefab;
        private BoxCollider _boxColllider;
        public string OpenWindowName = string.Empty;

        public string HolePrefabName = "Hole1";

        protected SpawnPool ParticlePool;

        private bool _isWindowOpened;

        public virtual void Awake()
		{

			// Falls back to a controller on this object when none is assigned; Start and OnDestroy
			// use it without a null check.
			if (HitController == null) {
				HitController = GetComponent<HittedController> ();
			}
		
			// An empty HolePrefabName leaves _holePrefab null, and hits then leave no hole.
			if (_holePrefab == null && !string.IsNullOrEmpty(HolePrefabName)) {
				_holePrefab = Resources.Load<GameObject>("Prefabs/HolePrefabs/"+HolePrefabName);
			}
            _boxColllider = gameObject.GetComponent<BoxCollider>();

            ParticlePool = PoolManager.Pools["Particles"];

        }

        public virtual void Start()
		{
			HitController.OnHitEvent += OnHitEvent;
        }

        public virtual void OnDestroy()
        {
            HitController.OnHitEvent -= OnHitEvent;
        }

        void OnHitEvent (Vector3 hitPoint)
		{
            if (_holePrefab != null)
            {
                float holeZMargin = 0.3f;
                if (_boxColllider != null)
                {
                    // Puts the hole just past half the box depth on local z: a box of depth 1
                    // gives 0.6. Without a box collider, 0.3 is used.
                    holeZMargin = _boxColllider.size.z / 2.0f + 0.1f;
                }
                var hole = ParticlePool.Spawn(_holePrefab);
                // The hole is parented first so the world hit point becomes a local position, of
                // which only z is replaced.
                hole.transform.SetParent(transform);
                hole.transform.position = hitPoint;
                var localPostion = hole.transform.localPosition;
                localPostion.z = holeZMargin;
                hole.transform.localPosition = localPostion;
                // The prefab's world scale is applied as local scale, so this object's own scale
                // still affects the hole.
                hole.transform.localScale = _holePrefab.transform.lossyScale;

            }

            // While the gate is closed, a hit still leaves a hole but is marked non-explosive.
            if (!_canHit)
            {
                HitController.CanExplosive = false;
                return;
            }
            HitController.CanExplosive = true;
            _canHit = false;
            HandleHitEvent();


        }

        public virtual void HandleHitEvent()
        {
         
            // Without a window name, nothing in this method reopens the gate.
            if (OpenWindowName != string.Empty)
            {
                BottomCanvas.SetActive(false);

                Umeng.Analytics.Event("clk_button",OpenWindowName);

                // The callback passed here reopens the gate and shows the bottom canvas again.
                WindowManager.Instance.OpenWindow(OpenWindowName, null, (window, o) =>
                {
                    SetCanHit(true);
                    BottomCanvas.SetActive(true);
                }, null, LoadSceneMode.Additive);
            }
        }

        /// <summary>
        /// This field is static, so every button shares one gate: after any button is hit, all
        /// buttons give non-explosive hits until SetCanHit(true) is called.
        /// </summary>
        private static bool _canHit = true;
        public static void SetCanHit(bool v)
        {
            _canHit = v;
        }
    }
