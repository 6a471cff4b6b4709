// Unity engine stand-in: the transform hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 LocalPosition = Vector3.zero;
        internal Quaternion LocalRotation = Quaternion.identity;
        internal Vector3 LocalScale = Vector3.one;
        [NonSerialized] private Transform _parent;
        [NonSerialized] internal readonly List<Transform> Children = new List<Transform>();

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return _parent == null ? this : _parent.root; }
        }

        public int childCount
        {
            get { return Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return Children.ToList().GetEnumerator();
        }

        public Transform Find(string path)
        {
            var current = this;
            foreach (var part in path.Split('/'))
            {
                current = current.Children.FirstOrDefault(c => c.name == part);
                if (current == null) return null;
            }
            return current;
        }

        internal IEnumerable<Transform> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in Children.ToList())
            {
                foreach (var t in child.SelfAndDescendants()) yield return t;
            }
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == _parent) return;
            var go = gameObject;
            var wasActive = SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy).Select(t => t.gameObject).ToList();
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            if (_parent != null) _parent.Children.Remove(this);
            _parent = newParent;
            if (newParent != null)
            {
                newParent.Children.Add(this);
                if (!go.IsAsset) go.MoveToScene(newParent.gameObject.SceneOwner);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = newParent == null ? Vector3.one : newParent.lossyScale;
                LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (go.IsAsset) return;
            foreach (var t in SelfAndDescendants().ToList())
            {
                var o = t.gameObject;
                var now = o.activeInHierarchy;
                if (now && !wasActive.Contains(o)) Engine.Activate(o);
                else if (!now && wasActive.Contains(o)) Engine.Deactivate(o);
            }
        }

        private static float Div(float a, float b)
        {
            return Math.Abs(b) < 1e-12f ? a : a / b;
        }

        public void DetachChildren()
        {
            foreach (var child in Children.ToList()) child.SetParent(null, true);
        }

        public void SetAsLastSibling()
        {
            // Root transforms are left unchanged by this method and by SetAsFirstSibling in this
            // stub, whereas Unity reorders them among the root objects of their scene.
            if (_parent == null) return;
            _parent.Children.Remove(this);
            _parent.Children.Add(this);
        }

        public void SetAsFirstSibling()
        {
            if (_parent == null) return;
            _parent.Children.Remove(this);
            _parent.Children.Insert(0, this);
        }

        public int GetSiblingIndex()
        {
            // A root transform reports 0 in this stub, whereas Unity returns its position among
            // the root objects of its scene.
            return _parent == null ? 0 : _parent.Children.IndexOf(this);
        }

        public Vector3 localPosition
        {
            get { return LocalPosition; }
            set { LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return LocalRotation; }
            set { LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return LocalScale; }
            set { LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return LocalRotation.eulerAngles; }
            set { LocalRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return _parent == null ? LocalPosition : _parent.TransformPoint(LocalPosition); }
            set { LocalPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? LocalRotation : _parent.rotation * LocalRotation; }
            set { LocalRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            // Ancestor scales are multiplied component by component while ancestor rotations are
            // ignored. Unity's lossyScale takes rotated parents with non-uniform scale into
            // account and returns an approximation in that case.
            get { return _parent == null ? LocalScale : Vector3.Scale(_parent.lossyScale, LocalScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 up
        {
            // Unity also allows up and right to be assigned, which rotates the transform; both are
            // read-only in this stub.
            get { return rotation * Vector3.up; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            // The world rotation is applied to the point after it is scaled component by component
            // by lossyScale. This loses the shear that Unity's full local-to-world matrix gives to
            // a rotated child under a parent with non-uniform scale.
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = Quaternion.Inverse(rotation) * (point - position);
            var s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z), Space.Self);
        }

        public void Rotate(Vector3 eulers)
        {
            Rotate(eulers, Space.Self);
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) LocalRotation = LocalRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float x, float y, float z)
        {
            Rotate(new Vector3(x, y, z), Space.Self);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            Rotate(axis, angle, Space.Self);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            if (relativeTo == Space.Self) LocalRotation = LocalRotation * q;
            else rotation = q * rotation;
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }

    /// <summary>The transform of a UI element: its layout values are kept; nothing is laid out or drawn.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        public Vector2 anchoredPosition
        {
            get { return new Vector2(LocalPosition.x, LocalPosition.y); }
            set { LocalPosition = new Vector3(value.x, value.y, LocalPosition.z); }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y); }
            set
            {
                var d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += new Vector2(d.x * (1f - pivot.x), d.y * (1f - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + new Vector2(sizeDelta.x * (1f - pivot.x), sizeDelta.y * (1f - pivot.y)); }
            set
            {
                var d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }
    }
}
