using Assets.Code.Gun;
using Assets.Code.Utils;
using Code.TemplateData;
using Code.Views;
using UnityEngine;

public class BowViewController : GunViewController
{
    [Header("Bow view controller Properties")]
    public Transform ArrowPosition;

    public GameObject ArrowObject;
    #region 属性

    /// <summary>
    /// 枪械模型名
    /// </summary>
    public override string ItemModel
    {
        get
        {
            return _itemModel;
        }
        set
        {
            // A null model name keeps the current model.
            if (value != null)
            {
                _itemModel = value;
                if (_gunItem != null)
                {
                    // The old model is destroyed at once so only one remains under this transform.
                    DestroyImmediate(_gunItem);
                }
                GameObject res = Resources.Load<GameObject>("Prefabs/ItemPrefabs/" + _itemModel);
                // The prefab's world scale becomes the new child's local scale.
                Vector3 localScale = res.transform.lossyScale;
                _gunItem = GameObject.Instantiate(res);
                _gunItem.transform.SetParent(transform);
                //修改枪械模型的位置
                _gunItem.transform.localPosition = Vector3.zero;
                _gunItem.transform.localScale = localScale;
                _gunItem.transform.localRotation = Quaternion.identity;
                _gunItem.layer = LayerMask.NameToLayer("Item");
                NormalTexture = _gunItem.GetComponent<Renderer>().material.mainTexture;
                MyAnimator = _gunItem.GetComponent<Animator>();//用于弓射击的动画
                //弓箭位置
                ArrowPosition = _gunItem.transform.GetChild(0).Find("bow1a");
                // SetParent keeps world orientation by default, so the arrow's local rotation is
                // saved and restored.
                var la = ArrowObject.transform.localRotation;//使用当前物体的rotation
                ArrowObject.transform.SetParent(ArrowPosition);
                ArrowObject.transform.localRotation = la;
                ArrowObject.transform.localPosition = Vector3.zero;
                ArrowObject.SetActive(true);
            }
        }
    }

    #endregion

    #region MonoBehaviour
    void Awake()
    {
        if (_feverEffectPrefab == null)
        {
            _feverEffectPrefab = Resources.Load<GameObject>("Prefabs/EffectPrefabs/FeverEffect");
        }
    }
    // Use this for initialization
    public override void Start()
    {
        //prefab赋值
        GameObject muzzleFlashPrefab = GameObject.Instantiate(MuzzleFlashPrefab, MuzzleFlashPosition);
        muzzleFlashPrefab.transform.localPosition = Vector3.zero;
        muzzleFlashPrefab.transform.localScale = Vector3.one;
        muzzleFlashPrefab.transform.localRotation = MuzzleFlashPrefab.transform.localRotation;
        FireEffect = muzzleFlashPrefab.GetComponent<ParticleSystem>();
        _muzzleFlash = FireEffect.GetComponentInChildren<Light>(true);
        //闪烁关闭
        if (_muzzleFlash != null)
            _muzzleFlash.gameObject.SetActive(false);
        _originalPosition = transform.localPosition;

        GameController.Instance.OnGameStateChanged += Instance_OnGameStateChanged;
    }

    #endregion

    public override void BeginFire()
    {
        if (MyAnimator != null)
        {
            // Clear both triggers first so a pending one cannot play after the new one.
            MyAnimator.ResetTrigger("Pull");
            MyAnimator.ResetTrigger("Shoot");
            MyAnimator.SetTrigger("Pull");  //拉弓动画
        }
    }

    public override void EndFire()
    {
        if (MyAnimator != null)
        {
            MyAnimator.ResetTrigger("Pull");
            MyAnimator.ResetTrigger("Shoot");
            MyAnimator.SetTrigger("Shoot"); //射击动画
        }
    }

    public override void OnBulletFired(GunController controller)
    {
        ArrowObject.SetActive(false);
        // The arrow stays hidden for one reload interval, then reappears.
        StartCoroutine(MyUtils.DelayTask(controller.ReloadInterval, () =>
        {
            ArrowObject.SetActive(true);
        }));
    }
}
