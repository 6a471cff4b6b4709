/*
 * Detects device shakes and raises OnShakeEvent once per shake. Each frame the accelerometer
 * reading is low-pass filtered, and its difference from that smoothed value is compared with a
 * squared threshold. Start must run before Update, because it sets the filter factor and squares
 * the threshold.
 */
using System;
using UnityEngine;

public class AccelerometerManager : MonoBehaviour
{
    public static AccelerometerManager Instance;

    public event Action OnShakeEvent;

    private float accelerometerUpdateInterval = 1.0f / 60.0f;
    private float lowPassKernelWidthInSeconds = 1.0f;
    private float shakeDetectionThreshold = 2.0f;

    private float lowPassFilterFactor;
    private Vector3 lowPassValue;

    private bool _isShaking;
    private float _waitLeftTime = 0;
    private float _maxWaitTime = 0.2f;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        lowPassFilterFactor = accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
        // Squared once so that Update can compare sqrMagnitude without a square root: the default
        // 2 becomes 4, which is a jolt of magnitude 2.
        shakeDetectionThreshold *= shakeDetectionThreshold;
        lowPassValue = Input.acceleration;
    }

    void Update()
    {
        Vector3 acceleration = Input.acceleration;
        // With the defaults the factor is (1/60)/1 ≈ 0.0167, so the smoothed value moves about
        // 1.7% toward each new reading.
        lowPassValue = Vector3.Lerp(lowPassValue, acceleration, lowPassFilterFactor);
        Vector3 deltaAcceleration = acceleration - lowPassValue;

        if (_isShaking)
        {
            _waitLeftTime -= Time.unscaledDeltaTime;
            // A shake ends only after 0.2 s of unscaled time has passed and the movement has
            // dropped below the threshold, so one long shake raises a single event.
            if (_waitLeftTime <= 0)
            {
                if (deltaAcceleration.sqrMagnitude < shakeDetectionThreshold)
                {
                    _waitLeftTime = _maxWaitTime;
                    _isShaking = false;
                }
            }
        }

        if (!_isShaking)
        {
            if (deltaAcceleration.sqrMagnitude >= shakeDetectionThreshold)
            {
                _isShaking = true;
                _waitLeftTime = _maxWaitTime;
                if (OnShakeEvent != null)
                {
                    OnShakeEvent();
                }
                Debug.Log("Shake event detected at time " + Time.time);
            }
        }
    }
}
