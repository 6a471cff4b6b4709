/*
 * Extends Vector2 with rotation about the origin by an angle given in degrees.
 */
using UnityEngine;


namespace Assets.Code.Utils
{
    public static class VectorExtension
    {
        public static Vector2 Rotate(this Vector2 v, float degrees)
        {
            float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
            float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);

            float tx = v.x;
            float ty = v.y;

            // Applies the 2D rotation matrix; for example, rotating (1,0) by 90 degrees gives
            // about (0,1).
            return new Vector2(cos * tx - sin * ty, sin * tx + cos * ty);
        }
    }
}
