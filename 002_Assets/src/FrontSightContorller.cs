using UnityEngine;

/// <summary>
/// The gun's sight on the screen canvas: follows the aim point and opens with the gun's spread.
/// </summary>
public class FrontSightContorller : MonoBehaviour
{
    public float ScalePerSpread = 0.02f;

    private Vector3 _baseScale;

    void Awake()
    {
        _baseScale = transform.localScale;
    }

    public void MovePosition(Vector3 worldPosition)
    {
        transform.position = Camera.main.WorldToScreenPoint(worldPosition);
    }

    public void UpdateSpread(float spread)
    {
        transform.localScale = _baseScale * (1 + spread * ScalePerSpread);
    }

    public void SetVisible(bool visible)
    {
        gameObject.SetActive(visible);
    }
}
