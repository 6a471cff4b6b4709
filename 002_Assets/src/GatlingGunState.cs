/*
 * Enumerates three named states, with Idle as the default zero value.
 */
using UnityEngine;

public enum GatlingGunState
{
    Idle,
    BeginRotate,
    BeginEndRotate
}
