using UnityEngine;

/// <summary>
/// An item that shows bullet holes and splits into pieces when it breaks.
/// </summary>
public class HitSplitItemController : HittedController
{
    public GameObject HolePrefab;
    public GameObject SplitPrefab;
    public float SplitForce = 3f;
    public float PieceLifeTime = 2f;

    /// <summary>
    /// Sticks a hole on the item; its position is the offset from the hit point (the prefab's own position).
    /// </summary>
    public GameObject ShowHole(GameObject item)
    {
        if (HolePrefab == null || IsDestroy)
        {
            return null;
        }
        var hole = Instantiate(HolePrefab, item.transform);
        hole.transform.position = HolePrefab.transform.position;
        return hole;
    }

    protected override void OnBreak(Vector3 hitPoint)
    {
        if (SplitPrefab == null)
        {
            return;
        }
        var pieces = Instantiate(SplitPrefab, transform.position, transform.rotation);
        foreach (var piece in pieces.GetComponentsInChildren<Rigidbody>())
        {
            piece.velocity = Body.velocity;
            piece.AddExplosionForce(SplitForce, hitPoint, 2f, 0.5f, ForceMode.Impulse);
        }
        Destroy(pieces, PieceLifeTime);
    }
}
