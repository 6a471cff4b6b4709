/*
 * Shows a gun whose shot is drawn as a lightning bolt between two marker transforms. Start limits
 * the range to 20 units outside skeet levels, loads the fever and shell resources, creates the
 * muzzle flash effects under their mount points, and subscribes to game-state changes. PlayFireAt
 * aims the gun and adds recoil. ShowBulletAt raycasts along the shot to place the bolt's endpoints
 * and lets the lightning script run for a short moment. BeginFire and EndFire start and stop the
 * energy sound and the second effect.
 */
using Assets.Code.Gun;
using Assets.Code.Utils;
using Code.TemplateData;
using Code.Views;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// 枪物体显示
/// </summary>
public class GravityGunViewController : GunViewController
{
    [Header("Gravity Gun view controller Properties")]
    public GameObject FireEffect2Object;
    //raycast layer
    protected int _raycastLayerMask;

    public Transform StartObject;
    public Transform EndObject;
    public DigitalRuby.ThunderAndLightning.LightningBoltPrefabScriptBase LightningController;
    public AudioSource EnergySoundSource;

    private Vector3 startPos = Vector3.zero;
    private Vector3 endPos = Vector3.zero;
    /// <summary>
    /// Length of the raycast and of the bolt in world units; Start keeps 100 only on skeet levels.
    /// </summary>
    private float maxDist=100;
    // Use this for initialization
    public override void Start()
    {
        //非飞碟射击关卡，距离为20
        if(GameController.Instance.LevelType !=Code.Settings.PlayLevelType.SkeetLevel)
        {
            maxDist = 20;
        }
        if (_feverEffectPrefab == null)
        {
            _feverEffectPrefab = Resources.Load<GameObject>("Prefabs/EffectPrefabs/FeverEffect");
        }
        _bulletShellPool = PoolManager.Pools["BulletShell"];
        if (!string.IsNullOrEmpty(BulletModelPrefabPath))
        {
            _bulletShellPrefab = Resources.Load<GameObject>(BulletModelPrefabPath);
        }
        //prefab赋值
        GameObject muzzleFlashPrefab = GameObject.Instantiate(MuzzleFlashPrefab, MuzzleFlashPosition);
        muzzleFlashPrefab.transform.localPosition = Vector3.zero;
        muzzleFlashPrefab.transform.localScale = Vector3.one;
        // Takes the prefab's own local rotation, while the second flash below is reset to
        // identity.
        muzzleFlashPrefab.transform.localRotation = MuzzleFlashPrefab.transform.localRotation;
        FireEffect = muzzleFlashPrefab.GetComponent<ParticleSystem>();
        _muzzleFlash = FireEffect.GetComponentInChildren<Light>(true);
        //闪烁关闭
        if (_muzzleFlash != null)
            _muzzleFlash.gameObject.SetActive(false);

        if (MuzzleFlashPrefab2 != null)
        {
            GameObject muzzleFlashPrefab2 = GameObject.Instantiate(MuzzleFlashPrefab2, MuzzleFlash2Position);
            muzzleFlashPrefab2.transform.localPosition = Vector3.zero;
            muzzleFlashPrefab2.transform.localScale = Vector3.one;
            muzzleFlashPrefab2.transform.localRotation = Quaternion.identity;
            // The second effect stays hidden until BeginFire switches it on.
            FireEffect2Object = muzzleFlashPrefab2;
            if (FireEffect2Object != null)
                FireEffect2Object.SetActive(false);
        }

        _originalPosition = transform.localPosition;

        // The ray only hits colliders on these three layers.
        _raycastLayerMask = LayerMask.GetMask("GunRayCast", "Item", "ItemBullet");

        GameController.Instance.OnGameStateChanged += Instance_OnGameStateChanged;
    }

    #region 抽象函数实现
    public override void PlayFireAt(Vector3 aimPos, ObscuredIntAttribute<GunAttribute> attribute, bool hasClip = true)
    {
        transform.LookAt(aimPos, _gunUp);
        if (hasClip)
        {
            //闪光出现
            if (_muzzleFlash)
            {
                _muzzleFlash.gameObject.SetActive(true);
            }
            FireEffect.Play();

            // The integer overload of Random.Range excludes its upper bound, so each axis jitters
            // between -15 and 14 degrees.
            int deviation = 15;
            Quaternion rotatedDir = Quaternion.Euler(
                Random.Range(-deviation, deviation), Random.Range(-deviation, deviation), Random.Range(-deviation, deviation)
                );

            // Pushes back along the jittered direction, scaled by the gun's Recoil over
            // RecoilPerForce, and adds to what earlier shots left, so rapid shots build up more
            // kick.
            BackForce += -(rotatedDir * Vector3.forward) * (int)attribute[GunAttribute.Recoil] / Code.Settings.GameConfig.Instance.RecoilPerForce;
            // Only the backward z part is capped at -0.5; the sideways and vertical parts are not
            // limited.
            if (BackForce.z < -0.5f)
            {
                BackForce.z = -0.5f;
            }
            // Each shot resets the recoil timer to its full length.
            _backForceTime = _maxBackForceTime;
        }
    }

    public override void ShowBulletAt(Vector3 dir)
    {
        startPos = transform.position;
        endPos = transform.position + dir.normalized * maxDist;
        RaycastHit hit;
        Vector3 hitPoint = transform.position;
        Debug.DrawLine(startPos,endPos,Color.red);
        // endPos - startPos equals dir.normalized * maxDist, so the ray is cast with the same
        // reach as the visual range.
        if (Physics.Raycast(startPos, endPos- startPos, out hit, maxDist, _raycastLayerMask))
        {
            // The bolt ends at the pivot of the hit object, not at the exact surface point of the
            // hit.
            hitPoint = hit.transform.position;
            Logger.LogFormat("Hit Object at {0}", hitPoint);
            endPos = hitPoint;
            EndObject.position = endPos;
        }
        else
        {
            // On a miss the bolt runs the full range, for example 20 units ahead on a normal
            // level.
            EndObject.position = endPos = startPos + dir.normalized * maxDist;
        }
        // The start marker moves to the muzzle only after the raycast, so the ray comes from the
        // gun's own position while the bolt is drawn from the muzzle.
        StartObject.position = startPos = MuzzleFlashPosition.transform.position;

        // The bolt is shown while ManualMode is off for 0.2 seconds; each call starts its own
        // delay, so an earlier coroutine can switch it back on while a newer shot's window is
        // still open.
        LightningController.ManualMode = false;
        StartCoroutine(MyUtils.DelayTask(0.2f, () =>
       {
           LightningController.ManualMode = true;
       }));
    }

    public override void BeginFire()
    {
        // The base class handles its own fire state before the sound and effect start.
        base.BeginFire();

        EnergySoundSource.Play();
        if (FireEffect2Object != null)
            FireEffect2Object.SetActive(true);

    }

    public override void EndFire()
    {
        base.EndFire();
        EnergySoundSource.Stop();
        if (FireEffect2Object != null)
            FireEffect2Object.SetActive(false);
    }

    #endregion
}
