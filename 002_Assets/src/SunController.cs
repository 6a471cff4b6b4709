using Assets.Code.Utils;
using UnityEngine;

public class SunController : MonoBehaviour
{
    public enum SunState
    {
        Set,
        Rise
    }

    public float DownPointY = -0.2f;
    public Gradient DayNightColor;

    public bool IsSun = false;

    public Vector3 OriginalPoint;
    public float MaxIntensity = 1f;
    public float MinIntensity;
    public float DayRotateSpeed = 4.0f;
    public float NightRotateSpeed = 10.0f;
    public float DayAngle = 120.0f;
    private Vector2 _axisXDirection;
    private Light _light;
    public Light[] NightLights;
    private float _dayStartAngle;
    private float _dayEndAngle;
    private SunState _state;

    public SunState State
    {
        get { return _state; }
        set
        {
            // Returning early means the night lights are toggled only when the state changes, not
            // on every frame.
            if (_state == value)
                return;

            _state = value;

            if (_state == SunState.Set)
            {
                SunSet();
            }
            else
            {
                SunRise();
            }
        }
    }

    void Start()
    {
        _axisXDirection = new Vector2(1, DownPointY).normalized;
        _light = GetComponent<Light>();

        // With the default DayAngle of 120, the day window runs from 30 to 150 degrees, centred on
        // 90.
        _dayStartAngle = 90f - DayAngle / 2;
        _dayEndAngle = 90f + DayAngle / 2;

        transform.LookAt(OriginalPoint);
    }

    void Update()
    {
        Vector2 mySrcPoint = transform.position;
        float signChange = MyUtils.SignAngleBetweenVector2(_axisXDirection, mySrcPoint);

        float signedAngleRad = signChange * Mathf.Deg2Rad;
        // Negative angles are shifted up by 360 so they can be compared against the day window. A
        // zero angle becomes 360.
        float changeAngle = (signChange > 0) ? signChange : (signChange + 360);

        // Examples: 0 degrees gives 0, 45 gives 0.5, and 90 gives 1. The curve repeats every 180
        // degrees, so only the branch below keeps it at 0 below DownPointY.
        float dayCurve = (1 + Mathf.Sin(2 * signedAngleRad - Mathf.PI / 2f)) / 2f;
        float intensity = Mathf.Lerp(MinIntensity, MaxIntensity, dayCurve);
        if (transform.position.y >= DownPointY)
        {
            _light.intensity = intensity;
        }
        else
        {
            _light.intensity = MinIntensity;
            // Forcing 0 here also selects the night sky colour and NightRotateSpeed further down.
            dayCurve = 0;
        }

        if (changeAngle > _dayStartAngle && changeAngle < _dayEndAngle)
        {
            State = SunState.Rise;
        }
        else
        {
            State = SunState.Set;
        }

        if (IsSun)
        {
            Color _color = DayNightColor.Evaluate(dayCurve);
            if (RenderSettings.skybox.HasProperty("_Tint"))
            {
                RenderSettings.skybox.SetColor("_Tint", _color);
            }
            RenderSettings.ambientLight = _color;
        }

        float rotSpeed = DayRotateSpeed;
        if (dayCurve <= 0)
        {
            rotSpeed = NightRotateSpeed;
        }
        transform.RotateAround(OriginalPoint, Vector3.forward, rotSpeed * Time.deltaTime);
    }

    private void SunSet()
    {
        if (!IsSun)
            return;

        if (NightLights != null)
        {
            foreach (var nightLight in NightLights)
            {
                nightLight.enabled = true;
            }
        }
    }

    private void SunRise()
    {
        if (!IsSun)
            return;
        if (NightLights != null)
        {
            foreach (var nightLight in NightLights)
            {
                nightLight.enabled = false;
            }
        }
    }
}
