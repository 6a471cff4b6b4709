using System;

namespace Assets.Code.Models
{
    /// <summary>
    /// Whose time a time-scale change slows: the player's own (a scope) or everything (an ice grenade).
    /// </summary>
    [Flags]
    public enum TimeScaleType
    {
        None = 0,
        Player = 1,
        All = 0xFF,
    }
}
