using Assets.Code.Gun;
using Assets.Code.Settings;
using Code.Settings;
using Code.TemplateData;
using Com.LuisPedroFonseca.ProCamera2D;
using PathologicalGames;
using UnityEngine;

    public class GunViewController : MonoBehaviour
    {
        // 枪口的位置
        public Transform MuzzleFlashPosition;
        public Transform MuzzleFlash2Position;
        [HideInInspector]
        public ParticleSystem FireEffect;
        [HideInInspector]
        public ParticleSystem FireEffect2;
        public GameObject MuzzleFlashPrefab2;
        public GameObject MuzzleFlashPrefab;
        public GameObject TargetObject;
        public GameObject BulletShellEmitter;

        public Vector3 BackForce = new Vector3(0f, 0f, -1);
        public Vector3 BackForceRotation = new Vector3(0f, 0f, -10);
        public string BulletModelPrefabPath = "Prefabs/GunPrefabs/BulletShell";

        public Animator MyAnimator;
        public Texture NormalTexture;
        public Texture RampageTexture;
        protected string _itemModel = string.Empty;
        protected Light _muzzleFlash;
        protected GameObject _bulletShellPrefab;
        protected Vector3 _originalPosition;
        protected float _maxBackForceTime = 0.2f;
        protected float _backForceTime;
        protected GameObject _gunItem;
        private bool _isFever;
        /// <summary>
        /// Shared by all instances and loaded only once.
        /// </summary>
        protected static GameObject _feverEffectPrefab;
        protected SpawnPool _bulletShellPool;
        private GameObject _feverEffect;
        protected Vector3 _gunUp = new Vector3(0, 1, -0.1f);

        public virtual string ItemModel
        {
            get { return _itemModel; }
            set
            {
                if (value != null)
                {
                    _itemModel = value;
                    if (_gunItem != null)
                    {
                        // Removed at once, so the old and new models never coexist. A null value
                        // is ignored.
                        DestroyImmediate(_gunItem);
                    }

                    var model = Resources.Load<GameObject>("Prefabs/ItemPrefabs/" + _itemModel);
                    var scale = model.transform.lossyScale;
                    _gunItem = Instantiate(model);
                    // SetParent keeps the world transform, so the local values are overwritten
                    // afterwards.
                    _gunItem.transform.SetParent(transform);
                    _gunItem.transform.localPosition = Vector3.zero;
                    _gunItem.transform.localScale = scale;
                    _gunItem.transform.localRotation = Quaternion.identity;
                    _gunItem.layer = LayerMask.NameToLayer("Item");
                    // Taken from the new model so that leaving fever restores this model's
                    // texture.
                    NormalTexture = _gunItem.GetComponent<Renderer>().material.mainTexture;
                    MyAnimator = _gunItem.GetComponent<Animator>();
                    
                }
            }
        }

        public virtual void Start()
        {
            if (_feverEffectPrefab == null)
            {
                _feverEffectPrefab = Resources.Load<GameObject>("Prefabs/EffectPrefabs/FeverEffect");
            }

            _bulletShellPool = PoolManager.Pools["BulletShell"];
            if (!string.IsNullOrEmpty(BulletModelPrefabPath))
            {
                _bulletShellPrefab = Resources.Load<GameObject>(BulletModelPrefabPath);
            }

            //枪火效果
            var fireEffectPrefab = Instantiate(MuzzleFlashPrefab, MuzzleFlashPosition);
            fireEffectPrefab.transform.localPosition = Vector3.zero;
            fireEffectPrefab.transform.localScale = Vector3.one;
            fireEffectPrefab.transform.localRotation = MuzzleFlashPrefab.transform.localRotation;
            FireEffect = fireEffectPrefab.GetComponent<ParticleSystem>();
            // Includes inactive children so a disabled light is still found. It stays off until a
            // shot.
            _muzzleFlash = FireEffect.GetComponentInChildren<Light>(true);
            if (_muzzleFlash != null)
                _muzzleFlash.gameObject.SetActive(false);

            if (MuzzleFlashPrefab2 != null)
            {
                var fireEffectPrefab2 = Instantiate(MuzzleFlashPrefab2, MuzzleFlash2Position);
                fireEffectPrefab2.transform.localPosition = Vector3.zero;
                fireEffectPrefab2.transform.localScale = Vector3.one;
                fireEffectPrefab2.transform.localRotation = Quaternion.identity;
                FireEffect2 = fireEffectPrefab2.GetComponent<ParticleSystem>();
            }
            // Recoil offsets are applied relative to this position.
            _originalPosition = transform.localPosition;

            GameController.Instance.OnGameStateChanged += Instance_OnGameStateChanged;


        }

        protected void Instance_OnGameStateChanged(GameState obj)
        {
            if (obj == GameState.Start)
            {
                // Removing the handler before adding it keeps it attached once when the Start
                // state is raised more than once.
                LevelController.Instance.FeverModel.OnFeverStateChange -= OnFeverStateChange;
                LevelController.Instance.FeverModel.OnFeverStateChange += OnFeverStateChange;
            }
        }

        private void OnDestroy()
        {
            GameController.Instance.OnGameStateChanged -= Instance_OnGameStateChanged;
            // LevelController may already be destroyed during teardown.
            if (LevelController.Instance)
            {
                LevelController.Instance.FeverModel.OnFeverStateChange -= OnFeverStateChange;
            }


        }
        public virtual void PlayFireAt(Vector3 aimPos, ObscuredIntAttribute<GunAttribute> attribute, bool hasClip = true)
        {
            transform.LookAt(aimPos, _gunUp);
            if (hasClip)
            {
                if (_muzzleFlash)
                {
                    _muzzleFlash.gameObject.SetActive(true);
                }
                EmitBulletShell();
                FireEffect.Play();
                if (FireEffect2 != null)
                {
                    FireEffect2.Play();
                }
                int randomRotation = 15;
                var recoil = Quaternion.Euler(Random.Range(-randomRotation, randomRotation), Random.Range(-randomRotation, randomRotation), Random.Range(-randomRotation, randomRotation));

                // Pushes the gun back along a forward direction tilted by up to ±15° on each axis.
                // The push is Recoil / RecoilPerForce units: a Recoil of 10 with RecoilPerForce 20
                // adds 0.5. Shots add up until the decay in Update shrinks the offset.
                BackForce += -(recoil * Vector3.forward * (int)attribute[GunAttribute.Recoil] / GameConfig.Instance.RecoilPerForce);
                // Only z is clamped, so a run of shots pushes back at most 0.5 units. The x and y
                // drift from the tilt is not limited.
                if (BackForce.z < -0.5f)
                {
                    BackForce.z = -0.5f;
                }

                // Each shot restarts the full decay window.
                _backForceTime = _maxBackForceTime;
            }
        }

        public virtual void ShowBulletAt(Vector3 dir)
        {
        }

        public virtual void BeginFire()
        {
            if (MyAnimator != null)
            {
                MyAnimator.SetBool("Shoot", true);
            }
        }

        public virtual void EndFire()
        {
            if (_muzzleFlash)
            {
                _muzzleFlash.gameObject.SetActive(false);
            }
            if (MyAnimator != null)
            {
                MyAnimator.SetBool("Shoot", false);
            }
        }

        void CancelForce()
        {

        }

        private void EmitBulletShell()
        {

            if (_bulletShellPrefab == null)
            {
                return;
            }
            Transform bulletShell = _bulletShellPool.Spawn(_bulletShellPrefab);
            bulletShell.transform.position = BulletShellEmitter.transform.position;
            bulletShell.transform.rotation = BulletShellEmitter.transform.rotation;
            bulletShell.transform.localScale = Vector3.one;
            Rigidbody body = bulletShell.GetComponent<Rigidbody>();

            // Integer Random.Range excludes its maximum, so y is 4 or 5 and z is -3 to 2. Scaling
            // by mass gives the same speed change for any shell mass. The same vector doubles as
            // the torque.
            Vector3 force = new Vector3(0, Random.Range(4, 6), Random.Range(-3, 3)) * body.mass;
            body.AddRelativeForce(force, ForceMode.Impulse);
            body.AddTorque(force, ForceMode.Impulse);

            // Returns the shell to the pool after 5 seconds.
            _bulletShellPool.Despawn(bulletShell, 5f);
        }

        public virtual void Update()
        {
            if (_backForceTime > 0)
            {
                _backForceTime -= Time.deltaTime;
                // Multiplies the offset by a factor that falls from 1 to 0 as the window runs out,
                // and does so every frame, so the total decay depends on frame rate. With the 0.2
                // s window and 0.1 s left, the factor is sin(π/4) ≈ 0.71. Once the timer reaches
                // zero, the position is left at its last offset.
                BackForce *= Mathf.Sin(Mathf.PI / 2 * _backForceTime / _maxBackForceTime);
                transform.localPosition = _originalPosition + transform.rotation * BackForce;
            }
        }

        public void SwitchTexture(bool isFever)
        {
            _isFever = isFever;
            if (_isFever)
            {
                // Created on the first fever, then only toggled.
                if (_feverEffect == null)
                {
                    _feverEffect = Instantiate(_feverEffectPrefab);
                    _feverEffect.transform.SetParent(transform);
                    _feverEffect.transform.localScale = Vector3.one;
                    _feverEffect.transform.localPosition = Vector3.zero;
                }
                else
                {
                    _feverEffect.SetActive(true);
                }

                // SetTexture ignores null, so without a RampageTexture the model keeps its current
                // texture.
                SetTexture(RampageTexture);
            }
            else
            {
                SetTexture(NormalTexture);
                if (_feverEffect != null)
                {
                    _feverEffect.SetActive(false);
                }
            }
        }

        private void SetTexture(Texture tex)
        {
            if (tex != null)
            {
                var model = _gunItem.GetComponent<Renderer>();
                model.material.mainTexture = tex;
            }
        }

        private void OnFeverStateChange(global::Assets.Code.Models.FeverModel o,
            global::Assets.Code.Models.FeverModel.FeverState destination,
            global::Assets.Code.Models.FeverModel.FeverTrigger trigger)
        {
            if (destination == global::Assets.Code.Models.FeverModel.FeverState.Fever)
            {
                SwitchTexture(true);
            }
            else
            {
                SwitchTexture(false);
            }
        }

        public virtual void OnBulletFired(GunController controller)
        {

        }

        public virtual void ThrowGunAway()
        {
            if (!_gunItem)
            {
                return;
            }

            var boxCollider = _gunItem.AddComponent<BoxCollider>();
            var rig = _gunItem.AddComponent<Rigidbody>();

            _gunItem.transform.SetParent(null);
            // Forward is doubled before adding a random unit vector, so the throw leans forward at
            // a strength of 10 to 14.
            rig.AddForce((Vector3.forward * 2 + Random.onUnitSphere).normalized * Random.Range(10, 15), ForceMode.Impulse);
            rig.AddTorque(Random.onUnitSphere * Random.Range(10, 15), ForceMode.Impulse);

            GameController.Instance.ThrowedWeapons.Add(_gunItem);
            // Cleared so a later model change won't destroy the thrown gun.
            _gunItem = null;
        }
    }
