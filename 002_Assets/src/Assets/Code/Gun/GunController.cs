using System;
using System.Linq;
using Assets.Code.Core;
using Assets.Code.Core.Buff;
using Assets.Code.Gun;
using UnityEngine;
using UnityEngine.UI;
using Stateless;
using Assets.Code.Gun.SpecialSkill;
using Assets.Code.Models;
using Assets.Code.Utils;
using Code.Gun;
using Code.Gun.Bullet;
using Code.Settings;
using Code.TemplateData;
using Code.Views.Emotion;
using CodeStage.AntiCheat.ObscuredTypes;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;

namespace Assets.Code.Gun
{
    /// <summary>
    /// 枪支控制器，包含射击，换弹等逻辑。
    /// </summary>
    public class GunController : MonoBehaviour
    {
        public enum GunState
        {
            Invalid,
            ReloadNextBulletState,

            ReloadState,
            Ready,
            ReplaceState,
        }

        public enum GunTrigger
        {
            StartReload,
            /// <summary>
            /// Reload and Triggered share StartReload's value. Configuring or firing either of them
            /// acts exactly as StartReload.
            /// </summary>
            Reload = StartReload,
            Triggered = StartReload,
            FinishReload,
            ClipEmpty,
            BulletShot,
            FinishNextBulletReload,
            Replace
        }

        public FrontSightContorller GunSightController;

        public Text ClipText;

        [NonSerialized]
        protected int _itemId;

        /// <summary>
        /// 真正击中物体的位置。
        /// </summary>
        public GameObject RealShotPosition;

        public GunViewController GunViewer;
        /// <summary>
        /// voice of fire.
        /// </summary>
        public AudioClip ClipFire;

        /// <summary>
        /// voice of clipin.
        /// </summary>
        public AudioClip ClipClipIn;

        /// <summary>
        /// voice of clip out.
        /// </summary>
        public AudioClip ClipClipOut;

        private AudioClip _clipOut;
        private AudioClip _clipIn;

        private AudioClip _clipDraw;

        /// <summary>
        /// used for testing.
        /// </summary>
        public bool UnlimitedClip = false;

        protected AudioSource _gunFireAudioSource;

        public PlayerModel _playerModel;

        /// <summary>
        /// 无限子弹会被影响的属性，我们假定双枪的加成为0，也不会被武器暗器影响，只和升级，符卡，药塔有关。
        /// </summary>
        public static float UnitPerSpread = 0.0005f;

        /// <summary>
        /// 模板数据
        /// </summary>
        private GunTemplateData _templateData;

        protected BulletTemplateData _bulletTemplateData;
        /// <summary>
        /// 射击间隔
        /// </summary>
        private float _shootInterval;

        protected float _reloadInterval;

        public ObscuredInt PrevClipSize = 0;

        public ObscuredInt TempAmmunitionCount = 60;

        protected ObscuredIntAttribute<GunAttribute> _currentAttribute = new ObscuredIntAttribute<GunAttribute>();

        public string GunModelSuffixName = "";

        public float ScreenShakeDuration = 0.2f;

        public bool UseRayCastAim = true;

        /// <summary>
        /// 这个枪支特有的属性修正，比如给石化冰冻子弹这些属性。
        /// </summary>
        public IntAttribute<PlayerAttribute> SpecialAttribute = new IntAttribute<PlayerAttribute>();

        private float _shootCd;

        private bool _autoShoot;
        private Vector3 _fireAimOffset;

        /// <summary>
        /// 解决播放间隔太快的问题
        /// </summary>
        private float _lastPlayTime;

        private AudioClip _dryFire;

        /// <summary>
        ///     Gun Fire!
        /// </summary>
        protected bool _fire;

        public Vector3 AimPosition;
        
        /// <summary>
        /// 枪支特效管理
        /// </summary>
        private SpeicalSkillManager _speicalSkillManager = new SpeicalSkillManager();

        
        [HideInInspector]
        [Tooltip("这个选项只是用来方便编辑枪支")]
        public string GunModelName;

        [HideInInspector]
        public GameObject GunModel;

        public bool IsReplaced;

        public bool IsTempGun;

        /// <summary>
        /// 射击精准度辅助类
        /// </summary>
        protected AccuracyInfo _accuracyInfo;

        private StateMachine<GunState, GunTrigger> _stateMachine;


        public Vector3 MaxShakeRotation;

        private float _currentShakeTime;

        protected int HitObjectCount;

        /// <summary>
        /// is in test scene?
        /// </summary>
        public bool IgnoreGameState = false;

        public bool AlwaysFire = false;

        /// <summary>
        /// the ray cast layer
        /// </summary>
        public int _raycastLayerMask;

        internal BuffHelper BuffManager = new BuffHelper();
        private GameObject _castIndicator;

        /// <summary>
        /// 特殊功能按钮，只有有特殊功能的枪才显示
        /// </summary>
        protected Button SpecialButton;

        public int ItemId
        {
            get
            {
                return _itemId;
            }
        }

        public GunState State
        {
            get
            {
                if (_stateMachine == null)
                {
                    return GunState.Invalid;
                }
                return _stateMachine.State;
            }
        }

        public GunTemplateData Data
        {
            get { return _templateData; }
        }

        public SpeicalSkillManager SkillManager
        {
            get { return _speicalSkillManager; }
        }

        /// <summary>
        /// 换弹时间，秒
        /// </summary>
        public float ReloadInterval
        {
            get { return _reloadInterval; }
        }

        /// <summary>
        /// 上一次开枪是否震动了镜头
        /// </summary>
        public bool IsLastFireShake { get; private set; }

        /// <summary>
        /// 当前武器的属性，包含当前弹匣什么的。
        /// </summary>
        /// <returns></returns>
        public virtual ObscuredIntAttribute<GunAttribute> CurrentAttribute()
        {
            return _currentAttribute;
        }

        public event Action<GunController, StateMachine<GunState, GunTrigger>.Transition> OnStateChangeEvent;

        public void InvokeGunStateChange(GunController arg1, StateMachine<GunState, GunTrigger>.Transition arg2)
        {
            // Copying the handler first keeps the null check and the call on the same delegate.
            var handler = OnStateChangeEvent;
            if (handler != null) handler(arg1, arg2);
        }

        /// <summary>
        /// 设置物品id，读取物品信息。
        /// </summary>
        /// <param name="id"></param>
        public virtual void SetItemId(int id)
        {
            // The template is reloaded only when the id changes. _itemId starts at 0, so on a
            // fresh gun SetItemId(0) leaves the template unset. This must happen before Start,
            // because LoadGun reads the template.
            if (_itemId != id)
            {
                _itemId = id;
                _templateData = TemplateDataManager.GunDataManager.Get(_itemId);
                TempAmmunitionCount = _templateData.TempAmmuniationCount;
            }
        }

        public BulletTemplateData BulletTemplateData
        {
            get { return _bulletTemplateData; }
        }

        /// <summary>
        /// 获取当前枪支的子弹数，这个函数应该考虑子弹总数，我们不考虑这么复杂的情况。
        /// </summary>
        /// <returns></returns>
        public virtual int GetClipCount()
        {
            return CurrentAttribute()[GunAttribute.ClipSize];
        }

        public virtual int GetMaxClipCount()
        {
            return _templateData.Attribute[GunAttribute.ClipSize];
        }
        /// <summary>
        /// 加载枪支数据信息
        /// </summary>
        private void LoadGun()
        {
            _bulletTemplateData = TemplateDataManager.BulletDataManager.Get(_templateData.BulletId);

            ClipFire = MyUtils.LoadClip("Weapon/" + _templateData.FireSound);
            _clipOut = MyUtils.LoadClip("Weapon/" + _templateData.ClipOutSound);
            _clipIn = MyUtils.LoadClip("Weapon/" + _templateData.ClipInSound);
            _clipDraw = MyUtils.LoadClip("Weapon/" + _templateData.DrawSound);
            _dryFire = MyUtils.LoadClip("Weapon/dryfire_rifle");

            // The state machine exists only after Start calls LoadGun. Until then State reports
            // Invalid and Shoot returns early.
            _stateMachine = new StateMachine<GunState, GunTrigger>(GunState.Ready);
            _stateMachine.OnTransitioned(OnStateTransition);

            _stateMachine.Configure(GunState.Ready)
                .OnEntry(OnReadyEntry)
                .Permit(GunTrigger.StartReload, GunState.ReloadState)
                .Permit(GunTrigger.BulletShot, GunState.ReloadNextBulletState)
                .Permit(GunTrigger.ClipEmpty, GunState.ReloadState);

            _stateMachine.Configure(GunState.ReloadState)
                .OnEntry(OnReloadEntry)
                .Permit(GunTrigger.FinishReload, GunState.Ready)
                .Permit(GunTrigger.Replace, GunState.ReplaceState);

            _stateMachine.Configure(GunState.ReloadNextBulletState)
                .OnEntry(OnReloadNextBulletEntry)
                .Permit(GunTrigger.FinishNextBulletReload, GunState.Ready)
                .Permit(GunTrigger.StartReload, GunState.ReloadState);

            _stateMachine.Configure(GunState.ReplaceState)
                .OnEntry(OnReplaceEntry);

            // This swallows every trigger the current state does not permit. Without it Stateless
            // throws, for example on the BulletShot that follows ClipEmpty, or on StartReload
            // during ReloadState. ReplaceState has no exits, so once a gun enters it every trigger
            // is ignored from then on.
            _stateMachine.OnUnhandledTrigger((state, value) => {});

            _currentAttribute.Copy(_templateData.Attribute);

            // This comes after Copy, which has just reset the clip to full. A replaced temp gun
            // starts empty, a normal one gets its previous count back, and both are then topped up
            // from the player's ammunition.
            if(IsReplaced)
            {
                if(IsTempGun)
                {
                    _currentAttribute[GunAttribute.ClipSize] = 0;
                }
                else
                {
                    _currentAttribute[GunAttribute.ClipSize] = PrevClipSize;
                }
                CalculateReload();
            }

            _shootCd = 0;

            LoadSpeicalSkill();
            RecalculateAttribute();
        }

        internal virtual void RecalculateAttribute()
        {
            // Shots per minute become seconds per shot, shortened by both percent bonuses. With
            // RoundPerMin 600 and bonuses summing to 0.2, this gives 60 / 1.2 / 600 ≈ 0.083 s.
            _shootInterval = 60f / (1 + _playerModel.TotalAttribute.GetPercentValue(PlayerAttribute.ShootSpeedIncreasePercent) + SpecialAttribute.GetPercentValue(PlayerAttribute.ShootSpeedIncreasePercent)) / _templateData.Attribute[GunAttribute.RoundPerMin];

            _accuracyInfo.SpreadBase = _templateData.Attribute[GunAttribute.SpreadStand];
            // The cooldown is stored in milliseconds and used in seconds.
            _accuracyInfo.MaxCoolDownTime = _currentAttribute[GunAttribute.SpreadCoolDownTime] / 1000f;

            _autoShoot = _currentAttribute[GunAttribute.AutoShoot] > 0;
            // ReloadTime is in milliseconds. With 2000 ms and a 0.25 bonus, this gives 2000 / 1000
            // / 1.25 = 1.6 s.
            _reloadInterval = _currentAttribute[GunAttribute.ReloadTime] / 1000f /(1 + _playerModel.TotalAttribute.GetPercentValue(PlayerAttribute.ReloadSpeedExtraPercent) + SpecialAttribute.GetPercentValue(PlayerAttribute.ReloadSpeedExtraPercent));
        }

        public virtual Vector3 AdvancedAim(Vector2 aimPosition, out RaycastHit? rayCastHit, float maxDistance = 500)
        {
            var ray = Camera.main.ScreenPointToRay(aimPosition);
            RaycastHit hit;
            if(Physics.SphereCast(ray.origin, GameConfig.Instance.SphereCastRadius, ray.direction, out hit, maxDistance, _raycastLayerMask))
            {
                Debug.DrawLine(GunViewer.FireEffect.transform.position, hit.point, Color.red);
                Logger.LogFormat("raycast item, object name={0}, point={1}, dir={2}", hit.transform.root.name, hit.point, (hit.point - GunViewer.FireEffect.transform.position));

                // This is the sphere centre at contact, which lies on the camera ray. Unlike
                // hit.point, it stays under the cursor on screen.
                var castPosition = ray.origin + ray.direction * hit.distance;
                Debug.DrawLine(GunViewer.FireEffect.transform.position, castPosition, Color.yellow);

                rayCastHit = hit;

                if(_castIndicator != null)
                {
                    _castIndicator.transform.position = castPosition;
                    _castIndicator.transform.localScale = Vector3.one * GameConfig.Instance.SphereCastRadius;
                    if(GameConfig.Instance.DebugBreak)
                    {
                        Debug.Break();
                    }
                }

                return castPosition;
            }
            else
            {
                rayCastHit = null;
                // On a miss, the aim point is maxDistance along the camera ray and rayCastHit is
                // null.
                return ray.GetPoint(maxDistance);
            }
        }

        /// <summary>
        /// 射击，从物理意义上来说，由于镜头是近大远小，所以镜头上任意一个锚点，射出来的对应的镜头看到的点都不相同。
        /// 所以想要射击自动吸附，就需要考虑，是从射击者的枪口射出，还是从摄像机发射出一条射线
        /// 这部分代码需要注意
        /// </summary>
        /// <param name="aimPos">An AimPosition.</param>
        public virtual void Shoot(Vector3 aimPos)
        {
            Shoot(aimPos, Vector3.zero, null);
        }

        public virtual void Shoot(Vector3 aimPos, Vector3 aimOffset, Action beforeShakeCallback)
        {
            // No shooting during Start, Reborn or Pause unless IgnoreGameState is set for test
            // scenes.
            if (!IgnoreGameState 
                && (GameController.Instance.State == GameState.Start || GameController.Instance.State == GameState.Reborn || GameController.Instance.State == GameState.Pause))
            {
                return;
            }
            // Only Ready can shoot. This blocks shooting during reloads and during the wait
            // between shots.
            if (State != GunState.Ready)
            {
                return;
            }

            //调整当前视角上方偏移量
            var shootPosition = Input.mousePosition + aimOffset;

            //子弹数量
            var clipSize = 0;
            // Under UnlimitedClip the player's total ammunition acts as the clip. Otherwise each
            // gun keeps its own loaded count.
            if(GameConfig.Instance.UnlimitedClip)
            {
                clipSize = _playerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount];
            }
            else
            {
                clipSize = _currentAttribute[GunAttribute.ClipSize];
            }

            if (UseRayCastAim)
            {
                // mouse position

                // 计算射线点
                if(GameConfig.Instance.AimMethod == GameConfig.AimMethodType.PositionOnGenerateZPlane || GameConfig.Instance.AimMethod == GameConfig.AimMethodType.EqualizeAim)
                {
                    //从摄像机焦点射出一条射线，射出的射线会击中前面出现的一个射线命中点，然后使用这个点计算在玩家平面上镜头看到的点。
                    //根据实际经验，这个是最理想的点
                    aimPos = MyUtils.GetWorldPositionOnPlane(Camera.main, new Vector3(shootPosition.x, shootPosition.y), ItemGenerator.Instance.ItemGenerateZ);
                }
                else if(GameConfig.Instance.AimMethod == GameConfig.AimMethodType.RayCastOnAutoPlane)
                {
                    RaycastHit? hit = null;
                    aimPos = AdvancedAim(shootPosition, out hit);
                    // If the sphere cast finds nothing, fall back to the spawn plane instead of
                    // the far point on the ray.
                    if(hit == null)
                    {
                        aimPos = MyUtils.GetWorldPositionOnPlane(Camera.main, new Vector3(shootPosition.x, shootPosition.y), ItemGenerator.Instance.ItemGenerateZ);
                    }
                }
                else
                {
                    //从摄像机焦点射出一条射线，射出的射线会击中前面出现的一个射线命中点，然后使用这个点计算在玩家平面上镜头看到的点。
                    //根据实际经验，这个是最理想的点
                    RaycastHit? hit;
                    aimPos = AdvancedAim(shootPosition, out hit);
                }
            }

            // 若为打空子弹导致CD未结束
            if (GameController.Instance.State == GameState.Running &&
                clipSize <= 0)
            {
                // play sound effect
                if (Time.time - _lastPlayTime >= 0.3f)
                {
                    // With an empty clip, the dry-fire sound and emotion play at most once every
                    // 0.3 s while firing is held.
                    PlayOneShot(_dryFire);
                    _lastPlayTime = Time.time;
                    IsLastFireShake = false;

                    var emController = EmotionController.Instance;
                    if(emController != null)
                    {
                        emController.Play(EmotionController.EmotionType.NoBullet, 1f);
                    }
                }

                // The sight still follows the aim and the view plays a non-firing shot. Returning
                // here leaves the gun in Ready, so nothing waits on a state change.
                GunSightController.MovePosition(aimPos);
                GunViewer.PlayFireAt(aimPos, _currentAttribute, false);

                return;
            }

            _shootCd = _shootInterval;
            HittedController target = null;
            var bestPos = aimPos;
            // Auto-aim first picks by distance from the aim point, then by angle from the gun. A
            // found target replaces the aim point.
            if (GameConfig.Instance.AutoAimInDistance)
            {
                target = ItemGenerator.Instance.GetBestAim(aimPos);
            }

            if (target == null && GameConfig.Instance.AutoAimAngle)
            {
                target = ItemGenerator.Instance.GetBestAim(transform.position, aimPos);
                if (target != null)
                {
                    bestPos = target.transform.position;
                }
            }
            Rigidbody targetPhysics = null;

            if (target != null)
            {
                bestPos = target.transform.position;

                targetPhysics = target.GetComponent<Rigidbody>();
            }

            // Spread is added before FireBullet, so this shot already includes its own spread.
            _accuracyInfo.AddSpread(_currentAttribute[GunAttribute.Spread]);
            _accuracyInfo.CoolDownTime = _currentAttribute[GunAttribute.SpreadCoolDownTime] / 1000f;
            GunViewer.PlayFireAt(bestPos, _currentAttribute);

            AimPosition = aimPos;
            //游戏内子弹射出的效果
            HitObjectCount = 0;
            // HitObjectCount is reset just above and FireBullet adds each bullet's hits to it.
            // More than one hit counts as a double shot.
            var bulletHitTargetPos = FireBullet(bestPos, targetPhysics);

            if (HitObjectCount > 1)
            {
                // 这里有较高的概率出现空指针异常，因为gameController.Instance为null，因为gameController子物体的awake会在父物体前执行
                GameController.Instance.MyGameViewer.OnDoubleShot(bulletHitTargetPos, HitObjectCount);
            }

            GunSightController.MovePosition(bestPos);

            //用于瞄准镜移动
            if (RealShotPosition != null)
            {
                RealShotPosition.transform.position = bulletHitTargetPos;
            }

            // Ammunition is spent only while Running. Shots allowed in other states through
            // IgnoreGameState cost nothing.
            if (GameController.Instance.State == GameState.Running)
            {
                // 区分可耗尽子弹和无限子弹的逻辑
                //子弹减1
                if (GameConfig.Instance.UnlimitedClip)
                {
                    if(!GameConfig.Instance.UnlimitedAmmo)
                    {
                        _playerModel.UpdateAttributeBy(PlayerAttribute.AmmunitionCount,
                            _playerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount] - _bulletTemplateData.Attribute[BulletAttribute.AmmunitionCost]);
                        UpdateClipSizeUi();
                    }
                }
                else
                {
                    clipSize--;
                    _currentAttribute[GunAttribute.ClipSize] = clipSize;
                    if (clipSize <= 0)
                    {
                        // ClipEmpty has to fire before the BulletShot trigger further down. From
                        // Ready it moves the gun into ReloadState, and the later BulletShot is
                        // then dropped as an unhandled trigger. In the other order the gun would
                        // sit in ReloadNextBulletState, where ClipEmpty has no transition, so the
                        // automatic reload would never start.
                        _stateMachine.Fire(GunTrigger.ClipEmpty);
                    }

                    UpdateClipSizeUi();
                }
            }
            //瞄准后抖动加深
            if (beforeShakeCallback != null)
            {
                beforeShakeCallback();
            }

            // Each shot adds 2.5 shot intervals of shake time, kept between 0.4 and 1.5 s, and
            // Update decays it. At a 0.1 s interval each shot adds 0.25, and the first shot is
            // raised to 0.4.
            _currentShakeTime += _shootInterval * 2.5f;
            _currentShakeTime = Mathf.Clamp(_currentShakeTime, 0.4f, 1.5f);

            // 镜头震动
            ShakeCamera(bestPos);
            PlayOneShot(ClipFire);
            // From Ready this enters ReloadNextBulletState for _shootInterval. That wait, together
            // with the Ready check at the top, is what limits the fire rate.
            _stateMachine.Fire(GunTrigger.BulletShot);
        }

        /// <summary>
        /// 镜头震动，再次震动上一枪的镜头（比如狙击镜复位后）也用这个
        /// </summary>
        public void ShakeCamera(Vector3 aimPosition)
        {
            // Set even when the shake setting is off, because it records that the shot would have
            // shaken the camera.
            IsLastFireShake = true;
            CameraShake(aimPosition);
        }

        protected virtual void CameraShake(Vector3 aimPosition)
        {
            var recoilDirection = (aimPosition - transform.position).normalized;
            // Recoil scales the shake but is capped at MaxScreenShakeStrength.
            var recoil = Mathf.Min(_currentAttribute[GunAttribute.Recoil] * GameConfig.Instance.CameraShakeStrengthPerRecoil, GameConfig.Instance.MaxScreenShakeStrength);
            // The camera tilts toward the side the shot went, based on the sign of the horizontal
            // direction.
            var rotationDirection = new Vector3(-1, 0, recoilDirection.x > 0 ? 0.2f : -0.2f);
            if (GameSettings.Instance.PlayerSaveData.MyRecordData.IsShakeScreenOn)
            {
                ProCamera2DShake.Instance.Shake(ScreenShakeDuration, recoilDirection * recoil * _currentShakeTime, 1, 0.1f,
                    -1f, rotationDirection * recoil * _currentShakeTime, 0.1f);
            }
        }

        /// <summary>
        /// 子弹射击
        /// </summary>
        /// <param name="bestPos">Best position.</param>
        /// <param name="target">Target.</param>
        protected virtual Vector3 FireBullet(Vector3 bestPos, Rigidbody target = null)
        {
            var bullet = Bullet.CreateBullet(_bulletTemplateData, this);
            _speicalSkillManager.BeforeBulletFire(bullet);
            _playerModel.PlayerSkillManager.SpecialSkillManager.BeforeBulletFire(bullet);
            // Total spread is turned into an accuracy value through the shared UnitPerSpread. For
            // example, a spread of 100 gives 0.05.
            var acc = _accuracyInfo.GetTotalSpread() * UnitPerSpread;
            
            
            var gunFirePos = GunViewer.FireEffect.transform.position;
            var gunFireDirection = bestPos - gunFirePos;
            // predict aim!
            if(GameConfig.Instance.PredictAim && target != null)
            {
                Logger.LogFormat("predict target position");
                
                // one for distance / v
                var tickCount = gunFireDirection.magnitude /
                                _bulletTemplateData.Attribute.GetPercentValue(BulletAttribute.Speed);
                // Flight time is distance over bullet speed, capped at 0.2 s. For example, 30
                // units at speed 100 gives 0.3, which is capped to 0.2.
                tickCount = Mathf.Min(tickCount, 0.2f);
                
                // 1/2 * g * t^2
                var gravityOffset = Vector3.zero;
                if (target.useGravity)
                {
                    // This is ½·g·t². With t = 0.2 and standard gravity it drops the predicted
                    // point by about 0.2 units.
                    gravityOffset = Physics.gravity / 2 * tickCount * tickCount;
                }
                // select v * t + 1/2 g *t^2 + pos, plus the gravity?
                var predictPost = target.velocity * tickCount + gravityOffset + target.position;
                // The predicted position is p + v·t + ½·g·t². The gun aims there instead of at
                // bestPos, but bestPos is still what gets returned.
                gunFireDirection = predictPost - gunFirePos;
            }
            

            // acc / AnglePerAccuracy is treated as radians and converted to degrees. The bullet is
            // then turned by an independent random amount within ±angle on each axis. For example,
            // a total spread of 100 gives acc 0.05, which is about 2.9° when AnglePerAccuracy is
            // 1.
            var angle = acc / GameConfig.Instance.AnglePerAccuracy * 57.29578f;
            var q = Quaternion.Euler(UnityEngine.Random.Range(-angle, angle), UnityEngine.Random.Range(-angle, angle),
                UnityEngine.Random.Range(-angle, angle));
            gunFireDirection = q * gunFireDirection; //这个师傅是在加一个随机角度

            bullet.Fire(gunFirePos, gunFireDirection);
            HitObjectCount += bullet.HitCount;

            // The aimed point is returned, not where the bullet landed. The double-shot effect and
            // RealShotPosition use this point.
            return bestPos;
        }

        /// <summary>
        /// 发射一枚指定类型的子弹
        /// </summary>
        /// <param name="bulletId"></param>
        public void FireBulletWithGunAim(int bulletId)
        {
            var template = TemplateDataManager.BulletDataManager.Get(bulletId);
            if (template == null)
            {
                Logger.LogErrorFormat("bullet id not found, id={0}", bulletId);
                return;
            }
            // Unlike FireBullet, this uses the gun's forward direction. It runs no skill hooks,
            // prediction or hit counting, and changes no clip or state.
            var bullet = Bullet.CreateBullet(template, this);
            var acc = _accuracyInfo.GetTotalSpread() * UnitPerSpread;

            var angle = acc / GameConfig.Instance.AnglePerAccuracy * 57.29578f;
            var q = Quaternion.Euler(UnityEngine.Random.Range(-angle, angle), UnityEngine.Random.Range(-angle, angle),
                UnityEngine.Random.Range(-angle, angle));
            var direction = q * transform.forward; //这个师傅是在加一个随机角度

            bullet.Fire(GunViewer.FireEffect.transform.position, direction);
        }

        private void PlayOneShot(AudioClip clip)
        {
            // Sound names that fail to load leave the clip null, and such clips are skipped.
            if (clip != null)
            {
                _gunFireAudioSource.PlayOneShot(clip);
            }
        }

        /// <summary>
        /// The subscription keeps _playerModel pointing at the current model when it is replaced.
        /// GameController.Instance must exist by the time Awake runs.
        /// </summary>
        private void Awake()
        {
            _speicalSkillManager.SpecialAttribute = SpecialAttribute;
            _playerModel = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel;
            GameController.Instance.ViewWrapper.MyGameModel.OnPlayerModelChanged += MyGameModel_OnPlayerModelChanged;
        }

        private void OnDestroy()
        {
            GameController.Instance.ViewWrapper.MyGameModel.OnPlayerModelChanged -= MyGameModel_OnPlayerModelChanged;
            if(_castIndicator != null)
            {
                Destroy(_castIndicator);
            }
            _speicalSkillManager.Clear();
        }

        // Use this for initialization
        void Start()
        {
            LoadGun();
            GunViewer.ItemModel = _templateData.ItemModel + GunModelSuffixName;

            _gunFireAudioSource = GetComponent<AudioSource>();

            // Output goes to the GunSfx mixer group when it exists. Otherwise the source keeps its
            // own output.
            var groups = SoundManager.Instance.MasterAudioMixer.FindMatchingGroups("Master/SoundEffect/GunSfx");
            if (groups.Length > 0)
            {
                _gunFireAudioSource.outputAudioMixerGroup = groups[0];
            }

            _raycastLayerMask = LayerMask.GetMask("GunRayCast", "Item");
        }

        // Update is called once per frame
        void Update()
        {
            // AlwaysFire skips the held-button and auto checks, but Shoot still requires the Ready
            // state.
            if (AlwaysFire || (_autoShoot && _fire && State == GunState.Ready))
            {
                Shoot(AimPosition, _fireAimOffset, null);
            }
            
            // Shake time decays here and may end slightly below zero. The next shot clamps it back
            // to at least 0.4.
            if (_currentShakeTime > 0)
            {
                _currentShakeTime -= Time.deltaTime;
            }

            _accuracyInfo.Update();

            if (GunSightController != null && GunSightController.isActiveAndEnabled)
            {
                GunSightController.UpdateSpread(_accuracyInfo.GetTotalSpread());
            }

            BuffManager.UpdateBuffList(Time.deltaTime);
            _speicalSkillManager.Update(Time.deltaTime);

        }

        /// <summary>
        /// 显示剩余的子弹数
        /// </summary>
        private void UpdateClipSizeUi()
        {
            if (ClipText)
            {
                // This shows the player's total ammunition, not the gun's clip.
                ClipText.text = _playerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount].ToString();
            }
        }

        /// <summary>
        /// 手指移动时瞄准：准星移到手指对应的瞄准点
        /// </summary>
        public virtual void AimByMouse(Vector2 mousePosition, Vector2? aimOffset = null)
        {
            if (aimOffset != null)
            {
                // The offset is applied in screen space before the point is projected into the
                // world.
                mousePosition += aimOffset.Value;
            }

            Vector3 aimPos = mousePosition;
            if (UseRayCastAim)
            {
                if (GameConfig.Instance.AimMethod == GameConfig.AimMethodType.PositionOnGenerateZPlane || GameConfig.Instance.AimMethod == GameConfig.AimMethodType.EqualizeAim)
                {
                    aimPos = MyUtils.GetWorldPositionOnPlane(Camera.main, mousePosition, ItemGenerator.Instance.ItemGenerateZ);
                }
                else
                {
                    RaycastHit? hit;
                    aimPos = AdvancedAim(mousePosition, out hit);
                    if (hit == null && GameConfig.Instance.AimMethod == GameConfig.AimMethodType.RayCastOnAutoPlane)
                    {
                        aimPos = MyUtils.GetWorldPositionOnPlane(Camera.main, mousePosition, ItemGenerator.Instance.ItemGenerateZ);
                    }
                }
            }

            AimPosition = aimPos;
            GunSightController.MovePosition(aimPos);
        }

        /// <summary>
        /// 切换到射击状态
        /// </summary>
        public virtual void StartFire(Vector3 aimOffset, Action beforeShakeCallback = null)
        {
            // This is the only shot for non-automatic guns. Automatic guns keep firing from Update
            // and OnReadyEntry while _fire stays true.
            _fire = true;
            _fireAimOffset = aimOffset;
            GunViewer.BeginFire();

            GunSightController.SetVisible(true);

            Shoot(AimPosition, aimOffset, beforeShakeCallback);
        }

        /// <summary>
        /// 进入射击状态，也可以按射击键射击
        /// </summary>
        private void OnFireEntry()
        {
            Shoot(AimPosition);
        }

        private void OnReloadNextBulletEntry()
        {
            // stop to reload
            if (GameController.Instance.TimeScaleType.Has(TimeScaleType.Player))
            {
                // When player time scaling applies, Invoke runs in scaled time, so slow motion
                // also slows the fire rate. Otherwise a real-time coroutine keeps the rate fixed.
                // Invoke finds the method by its name string, so EndReloadNextBulletEntry cannot
                // be renamed alone.
                Invoke("EndReloadNextBulletEntry", _shootInterval);
            }
            else
            {
                MyUtils.InvokeRealTimeCoroutine(GameController.Instance, EndReloadNextBulletEntry, _shootInterval);
            }
        }

        private void OnReplaceEntry()
        {
            if(GameController.Instance.ViewWrapper.MyViewController != null)
            {
                GameController.Instance.ViewWrapper.MyViewController.DestroyAllSpecialEvent();
            }
        }

        private void EndReloadNextBulletEntry()
        {
            _stateMachine.Fire(GunTrigger.FinishNextBulletReload);
        }

        /// <summary>
        /// 装弹结束
        /// </summary>

        private void OnReadyEntry()
        {
            // Returning to Ready after the inter-shot wait or a reload fires the next automatic
            // shot at once, without waiting for the next Update.
            if (AlwaysFire || (_fire && _autoShoot))
            {
                Shoot(AimPosition, _fireAimOffset, null);
            }
        }

        /// <summary>
        /// 结束射击
        /// </summary>
        public virtual void EndFire()
        {
            _fire = false;
            if(GunViewer != null)
            {
                GunViewer.EndFire();
            }
                
            if(GunSightController != null)
            {
                GunSightController.SetVisible(false);   
            }
            
            // A short cooldown after release lets the spread recover quickly.
            _accuracyInfo.CoolDownTime = 0.2f;
        }

        private void OnStateTransition(StateMachine<GunState, GunTrigger>.Transition transition)
        {
            if (OnStateChangeEvent != null)
            {
                OnStateChangeEvent(this, transition);
            }
        }

        /// <summary>
        /// 开始换弹
        /// </summary>
        public virtual void StartReload()
        {
            //切换游戏状态时直接开枪会导致BUG
            if(GameController.Instance.State != GameState.Running)
            {
                return;
            }

            // A reload is skipped when the clip already holds the template size or the reserve is
            // empty.
            if (_currentAttribute[GunAttribute.ClipSize] == _templateData.Attribute[GunAttribute.ClipSize] || GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount] == 0)
            {
                return;
            }
            // From ReloadState or ReplaceState this trigger is ignored.
            _stateMachine.Fire(GunTrigger.StartReload);
            PlayOneShot(ClipClipIn);
        }

        public virtual void ResetGunClips()
        {
            _currentAttribute[GunAttribute.ClipSize] = _templateData.Attribute[GunAttribute.ClipSize];
            // Special bonuses are cleared before recalculating, so shoot and reload intervals
            // return to the player-only values.
            SpecialAttribute.Clear();
            RecalculateAttribute();
        }

        public virtual void AddSpecialEffect(GameObject go)
        {
            go.transform.SetParent(transform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// 开始换弹
        /// </summary>
        private void OnReloadEntry()
        {
            if (ClipText)
            {
                ClipText.text = "Reloading";
            }

            // With no reserve ammunition, a temp gun moves to ReplaceState. A normal gun returns
            // to Ready with an empty clip, so further shots take the dry-fire path.
            if (GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount] == 0)
            {
                GameController.Instance.ViewWrapper.MyViewController.StartGunClipEmpty();
                if(IsTempGun)
                {
                    _stateMachine.Fire(GunTrigger.Replace);
                }
                else
                {
                    _stateMachine.Fire(GunTrigger.FinishReload);
                }
            }
            else
            {
                // The reload timer runs on GameController in real time, so time scale does not
                // stretch it. It also outlives this gun, which is why EndReload checks for
                // destruction.
                MyUtils.InvokeRealTimeCoroutine(GameController.Instance, this.EndReload, _reloadInterval);
                PlayOneShot(_clipOut);
            }
        }

        /// <summary>
        /// 换弹结束
        /// </summary>
        public virtual void EndReload()
        {
            // 换弹协程挂在GameController上，枪被换掉销毁后不能再扣弹药
            if (this == null)
            {
                // Unity's overloaded == treats a destroyed component as null even while the C#
                // object is still referenced by the coroutine.
                return;
            }

            // The clip is refilled before FinishReload. OnReadyEntry can shoot straight away for
            // automatic guns, and it must see the new clip.
            CalculateReload();

            Logger.LogFormat("Clip size {0} total size {1}", _currentAttribute[GunAttribute.ClipSize],
                GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount]);

            _stateMachine.Fire(GunTrigger.FinishReload);

            UpdateClipSizeUi();

            CheckEvent(GlobalEvent.GunReloadFinish, GlobalEventArgs.DefaultNothing);

            PlayOneShot(_clipIn);
        }

        /// <summary>
        /// 计算换弹，这里的计算可能与装备属性有关系
        /// </summary>
        public void CalculateReload()
        {
            // CalculateReload is public and may run before LoadGun has filled this in.
            if(_bulletTemplateData == null)
            {
                _bulletTemplateData = TemplateDataManager.BulletDataManager.Get(_templateData.BulletId);    
            }
            
            // Worked example for a normal reload. A 30-round clip holding 10 with an
            // AmmunitionCost of 2 gives passableCount 20 and passCost 40. If the player has 25
            // ammo, trueCost is 25 and trueAdded is 25 / 2 = 12. That deducts 24, leaving 1 ammo
            // and a clip of 22.
            int passableCount = _templateData.Attribute[GunAttribute.ClipSize] - _currentAttribute[GunAttribute.ClipSize];
            int passCost = passableCount * _bulletTemplateData.Attribute[BulletAttribute.AmmunitionCost]; 
            // With UnlimitedAmmo a normal gun refills for free. Temp guns always pay from the
            // player's ammunition.
            if (GameConfig.Instance.UnlimitedAmmo && !IsTempGun)
            {
                _currentAttribute[GunAttribute.ClipSize] = _templateData.Attribute[GunAttribute.ClipSize];
            }
            else
            {
                int trueCost = Mathf.Min(passCost,_playerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount]);
                // Integer division, so any leftover that cannot pay for a whole round stays in the
                // reserve. If the clip is above its template size, passableCount is negative and
                // this becomes negative too. The surplus then goes back to the reserve and the
                // clip drops to its template size.
                int trueAdded = trueCost / _bulletTemplateData.Attribute[BulletAttribute.AmmunitionCost];
                // Edge case where the reserve is less than one round's cost, for example 1 ammo
                // against a cost of 2. trueAdded rounds down to 0, so the reserve is raised to the
                // cost here and then spent. The final partial cost still loads one round and
                // leaves the reserve at 0.
                if(trueAdded == 0 && passableCount > 0 && _playerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount] > 0)
                {
                    _playerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount] = Mathf.Max(_playerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount], _bulletTemplateData.Attribute[BulletAttribute.AmmunitionCost]);
                    trueAdded = 1;    
                }
                _playerModel.UpdateAttributeBy(PlayerAttribute.AmmunitionCount, _playerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount] - trueAdded *_bulletTemplateData.Attribute[BulletAttribute.AmmunitionCost]);
                _currentAttribute[GunAttribute.ClipSize] += trueAdded;
            }
        }

        public void OnSwitchGun()
        {
            PlayOneShot(_clipDraw);
        }

        /// <summary>
        /// 换成临时枪时，把手里的枪扔出去
        /// </summary>
        public void ThrowGunAway()
        {
            // Stops firing before the view throws the model, so no automatic shot follows.
            EndFire();
            GunViewer.ThrowGunAway();
        }

        public virtual void OnBulletSpawned(BaseBulletController bulletController)
        {
            GunViewer.ShowBulletAt(bulletController.Direction);
        }

        /// <summary>
        /// 子弹回收前，给记着自己子弹的枪用
        /// </summary>
        public virtual void OnBulletBeforeDespawned(BaseBulletController bulletController)
        {
        }

        public void SetSpecialButton(Button button)
        {
            SpecialButton = button;
            OnSpecialButtonSet(button);
        }

        /// <summary>
        /// 普通枪没有特殊功能，隐藏按钮
        /// </summary>
        protected virtual void OnSpecialButtonSet(Button button)
        {
            SetSpecialButtonActive(false);
        }

        /// <summary>
        /// 特殊功能，普通枪没有
        /// </summary>
        public virtual void OnSpecialButtonClick()
        {
        }

        public void SetSpecialButtonActive(bool active)
        {
            if (SpecialButton != null)
            {
                SpecialButton.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// 特殊按钮冷却，毫秒
        /// </summary>
        public void SpecialButtonStartCd(int cdMs)
        {
            if (SpecialButton == null)
            {
                return;
            }
            var button = SpecialButton;
            button.interactable = false;
            // The coroutine runs on GameController and the button is captured locally. It is
            // re-enabled after cdMs milliseconds even if this gun is gone.
            GameController.Instance.StartCoroutine(MyUtils.DelayTask(cdMs / 1000f, () => { button.interactable = true; }));
        }

        public virtual void SetLookAtPosition(Vector3 position)
        {
            AimPosition = position;
            transform.LookAt(position);
        }

        public virtual void SetParam(bool useRayCast, bool ignoreState, bool alwaysFire)
        {
            UseRayCastAim = useRayCast;
            IgnoreGameState = ignoreState;
            AlwaysFire = alwaysFire;
        }

        private void MyGameModel_OnPlayerModelChanged(PlayerModel obj)
        {
            _playerModel = obj;
        }

        /// <summary>
        /// 这个弹片，是指弹匣。
        /// </summary>
        /// <param name="count"></param>
        public void AddClip(int count)
        {
            // Under UnlimitedClip the clip is the player's ammunition, so that count grows instead
            // of the gun's own clip.
            if(GameConfig.Instance.UnlimitedClip)
            {
                _playerModel.AddAttributeBy(PlayerAttribute.AmmunitionCount, count);
            }
            else{
                CurrentAttribute()[GunAttribute.ClipSize] += count;
            }
        }

        public void AddAmmo(int count)
        {
            _playerModel.AddAttributeBy(PlayerAttribute.AmmunitionCount, count);
        }

        private void LoadSpeicalSkill()
        {
            // A SpecialSkillId of 0 means the gun has no special skill.
            if(_templateData.SpecialSkillId == 0)
            {
                return;
            }

            var skill = GameConfig.Instance.SpecialSkillConfig.CreateById(_templateData.SpecialSkillId);
            if(skill == null)
            {
                Logger.LogWarningFormat("fail to load special skill, id={0}, get null skill", _templateData.SpecialSkillId);
                return;
            }
            Logger.LogFormat("load special skill, id={0}", _templateData.SpecialSkillId);
            skill.Gun = this;
            _speicalSkillManager.Add(skill);
            // Runs before RecalculateAttribute in LoadGun, so intervals are computed without
            // leftover special bonuses.
            SpecialAttribute.Clear();
        }

        public void CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            _speicalSkillManager.CheckEvent(e, args);
            _playerModel.PlayerSkillManager.SpecialSkillManager.CheckEvent(e, args);
        }
    }
}
