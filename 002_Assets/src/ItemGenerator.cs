using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Utils;
using Code.Item;
using Code.TemplateData;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Throws the battle's items (scene Game): each wave in bursts from the spawn points its Position names,
/// keeps the items in play, and answers the guns' auto-aim questions.
/// </summary>
public class ItemGenerator : MonoBehaviour
{
    private const string ItemPrefabPath = "Prefabs/ItemPrefabs/HitItems/";
    private const string GeneratePointTag = "ItemGeneratePoint";

    // auto aim: how far (world units) from the aim point an item may be, and how many degrees off the aim line
    private const float BestAimDistance = 1.5f;
    private const float BestAimAngle = 10f;

    public static ItemGenerator Instance { get; private set; }

    /// <summary>
    /// The depth of the plane the items fly in.
    /// </summary>
    public float ItemGenerateZ = 6f;

    /// <summary>
    /// The sum of the positions of the items destroyed since the last combo ended.
    /// </summary>
    [NonSerialized]
    public Vector3 LastDestroyItemPos;

    /// <summary>
    /// Places and launches a new item from a spawn point (the digit of the wave's Position).
    /// </summary>
    public Action<Rigidbody, int> ItemGeneratePosVelDelegate;

    public float GroundHeight { get; private set; }
    public Vector3 TopYGeneratePoint { get; private set; }
    public Vector3 LeftHalfYGeneratePoint { get; private set; }
    public Vector3 RightHalfYGeneratePoint { get; private set; }

    private readonly List<HittedController> _items = new List<HittedController>();
    private readonly List<int> _additionalItems = new List<int>();
    private readonly Dictionary<string, ItemGenerateInfo> _generatePoints = new Dictionary<string, ItemGenerateInfo>();

    void Awake()
    {
        Instance = this;
        ItemGeneratePosVelDelegate = LaunchFromGeneratePoint;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Measures the screen's edges on the item plane.
    /// </summary>
    public void ReCaliberateByCamera()
    {
        var camera = Camera.main;
        TopYGeneratePoint = MyUtils.GetWorldPositionOnPlane(camera, new Vector3(Screen.width / 2f, Screen.height), ItemGenerateZ);
        LeftHalfYGeneratePoint = MyUtils.GetWorldPositionOnPlane(camera, new Vector3(0, Screen.height / 2f), ItemGenerateZ);
        RightHalfYGeneratePoint = MyUtils.GetWorldPositionOnPlane(camera, new Vector3(Screen.width, Screen.height / 2f), ItemGenerateZ);
        GroundHeight = MyUtils.GetWorldPositionOnPlane(camera, new Vector3(Screen.width / 2f, 0), ItemGenerateZ).y;
    }

    /// <summary>
    /// Stops the waves and takes every item out of play.
    /// </summary>
    public void ClearUp()
    {
        StopAllCoroutines();
        _additionalItems.Clear();
        if (_items.Count == 0)
        {
            return;
        }
        foreach (var item in _items)
        {
            if (item != null)
            {
                Destroy(item.gameObject);
            }
        }
        _items.Clear();
        NotifyItemNum();
    }

    /// <summary>
    /// Throws TotalCount items of the list (taken from its front) in bursts of MinBurst..MaxBurst, one burst
    /// each GenerateIntervalMs; items added by AddAdditionalItem come with the bursts.
    /// </summary>
    public void GenerateWave(WaveGenerateInfo info, List<int> itemList, ItemGenerateExtraInfo extraInfo = null)
    {
        FindGeneratePoints();
        StartCoroutine(GenerateWaveRoutine(info, itemList, extraInfo == null ? 0 : extraInfo.ExtraHp));
    }

    private IEnumerator GenerateWaveRoutine(WaveGenerateInfo info, List<int> itemList, int extraHp)
    {
        var data = info.Data;
        var left = info.TotalCount;
        var interval = data.GenerateIntervalMs / 1000f;
        while (left > 0 && itemList.Count > 0)
        {
            var burst = Mathf.Min(Mathf.Max(Random.Range(data.MinBurst, data.MaxBurst + 1), 1), left);
            for (var i = 0; i < burst && itemList.Count > 0; i++)
            {
                GenerateItem(itemList[0], RandomGeneratePoint(data.Position), extraHp);
                itemList.RemoveAt(0);
                left--;
            }
            if (_additionalItems.Count > 0)
            {
                GenerateItem(_additionalItems[0], RandomGeneratePoint(data.Position), extraHp);
                _additionalItems.RemoveAt(0);
            }
            if (left > 0)
            {
                yield return new WaitForSeconds(interval);
            }
        }

        var level = LevelController.Instance;
        if (level != null)
        {
            level.CurrentLevel.OnWaveGenerateFinish(data);
        }
    }

    /// <summary>
    /// Items thrown with the next bursts, beyond the wave's count (e.g. the skill pack).
    /// </summary>
    public void AddAdditionalItem(int itemId, int count)
    {
        for (var i = 0; i < count; i++)
        {
            _additionalItems.Add(itemId);
        }
    }

    private void FindGeneratePoints()
    {
        _generatePoints.Clear();
        foreach (var point in GameObject.FindGameObjectsWithTag(GeneratePointTag))
        {
            var info = point.GetComponent<ItemGenerateInfo>();
            if (info != null)
            {
                _generatePoints[point.name] = info;
            }
        }
    }

    private static int RandomGeneratePoint(string positions)
    {
        if (string.IsNullOrEmpty(positions))
        {
            return 0;
        }
        return positions[Random.Range(0, positions.Length)] - '0';
    }

    private void GenerateItem(int itemId, int generatePoint, int extraHp)
    {
        var template = TemplateDataManager.HitItemTemplateDataManager.Get(itemId);
        var itemInfo = TemplateDataManager.ItemTemplateManager.Get(itemId);
        if (template == null || itemInfo == null)
        {
            Logger.LogErrorFormat("hit item not found, id={0}", itemId);
            return;
        }
        var prefab = ResourceCache.Load<GameObject>(ItemPrefabPath + itemInfo.Model);
        if (prefab == null)
        {
            Logger.LogErrorFormat("hit item prefab not found, path={0}", ItemPrefabPath + itemInfo.Model);
            return;
        }

        var item = Instantiate(prefab);
        var controller = item.GetComponent<HittedController>();
        controller.Init(template, extraHp);
        _items.Add(controller);
        ItemGeneratePosVelDelegate(controller.Body, generatePoint);
        NotifyItemNum();
    }

    private void LaunchFromGeneratePoint(Rigidbody item, int generatePoint)
    {
        ItemGenerateInfo info;
        if (!_generatePoints.TryGetValue(generatePoint.ToString(), out info))
        {
            Logger.LogErrorFormat("item generate point not found, name={0}", generatePoint);
            if (_generatePoints.Count == 0)
            {
                return;
            }
            info = new List<ItemGenerateInfo>(_generatePoints.Values).RandomOne();
        }

        var position = info.transform.position;
        position.z = ItemGenerateZ;
        var speed = Mathf.Min(info.Speed, info.MaxSpeed);
        var rotation = Quaternion.Euler(
            Random.Range(info.RandomDirectionRotation1.x, info.RandomDirectionRotation2.x),
            Random.Range(info.RandomDirectionRotation1.y, info.RandomDirectionRotation2.y),
            Random.Range(info.RandomDirectionRotation1.z, info.RandomDirectionRotation2.z));
        var velocity = rotation * info.transform.forward * speed;
        velocity.z = 0;

        item.constraints = RigidbodyConstraints.FreezePositionZ;
        item.transform.position = position;
        item.velocity = velocity;
        item.angularVelocity = Random.insideUnitSphere * speed;
    }

    /// <summary>
    /// An item leaves play (destroyed or fallen).
    /// </summary>
    public void RemoveItem(HittedController item)
    {
        if (_items.Remove(item))
        {
            NotifyItemNum();
        }
    }

    private void NotifyItemNum()
    {
        var level = LevelController.Instance;
        if (level != null)
        {
            level.CurrentLevel.OnItemNumChange(_items.Count);
        }
    }

    /// <summary>
    /// The item nearest to the aim point, if one is close enough.
    /// </summary>
    public HittedController GetBestAim(Vector3 aimPosition)
    {
        HittedController best = null;
        var bestDistance = BestAimDistance;
        foreach (var item in _items)
        {
            if (!CanAim(item))
            {
                continue;
            }
            var distance = (item.transform.position - aimPosition).magnitude;
            if (distance <= bestDistance)
            {
                bestDistance = distance;
                best = item;
            }
        }
        return best;
    }

    /// <summary>
    /// The item nearest to the line from the gun through the aim point, within BestAimAngle degrees.
    /// </summary>
    public HittedController GetBestAim(Vector3 from, Vector3 aimPosition)
    {
        return GetBestAim(new Ray(from, aimPosition - from), BestAimAngle);
    }

    /// <summary>
    /// The item nearest to the ray's direction, within maxAngle degrees.
    /// </summary>
    public HittedController GetBestAim(Ray ray, float maxAngle)
    {
        HittedController best = null;
        var bestAngle = maxAngle;
        foreach (var item in _items)
        {
            if (!CanAim(item))
            {
                continue;
            }
            var angle = Vector3.Angle(ray.direction, item.transform.position - ray.origin);
            if (angle <= bestAngle)
            {
                bestAngle = angle;
                best = item;
            }
        }
        return best;
    }

    /// <summary>
    /// Auto aim goes for the live items on screen (a bomb too: a shot at a bomb sets it off).
    /// </summary>
    private bool CanAim(HittedController item)
    {
        if (item == null || item.IsDestroy)
        {
            return false;
        }
        return item.transform.position.y > GroundHeight;
    }
}
