// Unity engine stand-in: a pinhole camera. Screen pixels have their origin at the bottom left; the camera looks
// along its transform's forward with a vertical field of view.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.LiveObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        /// <summary>
        /// Always the screen's ratio, and every mapping below covers the whole screen; Unity uses
        /// the camera's aspect property and its pixel rect.
        /// </summary>
        private float Aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        private float HalfHeightAt(float depth)
        {
            return orthographic ? orthographicSize : depth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var h = HalfHeightAt(local.z);
            if (Math.Abs(h) < 1e-9f) h = 1e-9f;
            var nx = local.x / (h * Aspect);
            var ny = local.y / h;
            return new Vector3((nx + 1f) / 2f * Screen.width, (ny + 1f) / 2f * Screen.height, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var h = HalfHeightAt(position.z);
            var nx = position.x / Screen.width * 2f - 1f;
            var ny = position.y / Screen.height * 2f - 1f;
            var local = new Vector3(nx * h * Aspect, ny * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var nx = position.x / Screen.width * 2f - 1f;
            var ny = position.y / Screen.height * 2f - 1f;
            if (orthographic)
            {
                var origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
                return new Ray(origin, transform.forward);
            }
            var t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            var dir = transform.rotation * new Vector3(nx * t * Aspect, ny * t, 1f);
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }
    }
}
