// Unity engine stand-in: a game object holds a transform and components, and lives in a scene
// (or, as a prefab asset, in none: assets get no life-cycle calls).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> AllComponents = new List<Component>();
        [NonSerialized] internal SceneData SceneOwner;
        [NonSerialized] internal bool IsAsset;
        [NonSerialized] private Transform _transform;
        internal bool ActiveSelf = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, bool asset, bool rect)
        {
            this.name = name;
            IsAsset = asset;
            _transform = rect ? new RectTransform() : new Transform();
            Attach(_transform);
            if (!asset) MoveToScene(SceneManager.ActiveData);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Scene scene
        {
            get { return new Scene(SceneOwner); }
        }

        public bool activeSelf
        {
            get { return ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (IsAsset || Destroyed) return false;
                for (var t = _transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.ActiveSelf) return false;
                }
                return true;
            }
        }

        internal bool IsLive
        {
            get { return !IsAsset && !Destroyed; }
        }

        public void SetActive(bool value)
        {
            if (ActiveSelf == value) return;
            var before = _transform.SelfAndDescendants().Where(t => t.gameObject.activeInHierarchy).Select(t => t.gameObject).ToList();
            ActiveSelf = value;
            if (IsAsset) return;
            if (value)
            {
                foreach (var t in _transform.SelfAndDescendants().ToList())
                {
                    var go = t.gameObject;
                    if (!before.Contains(go) && go.activeInHierarchy) Engine.Activate(go);
                }
            }
            else
            {
                foreach (var go in before)
                {
                    if (!go.activeInHierarchy) Engine.Deactivate(go);
                }
            }
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        internal void MoveToScene(SceneData sceneData)
        {
            if (SceneOwner == sceneData) return;
            if (SceneOwner != null) SceneOwner.Objects.Remove(this);
            SceneOwner = sceneData;
            if (sceneData != null) sceneData.Objects.Add(this);
            foreach (Transform child in _transform) child.gameObject.MoveToScene(sceneData);
        }

        internal void Attach(Component c)
        {
            c.Owner = this;
            AllComponents.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return _transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            foreach (var required in type.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>())
            {
                if (required.m_Type0 != null && GetComponent(required.m_Type0) == null) AddComponent(required.m_Type0);
            }
            if (!IsAsset) Engine.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in AllComponents)
            {
                if (!c.Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return AllComponents.Where(c => !c.Destroyed).OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (var t in _transform.SelfAndDescendants())
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy && !IsAsset) continue;
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            foreach (var t in _transform.SelfAndDescendants())
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy && !IsAsset) continue;
                result.AddRange(t.gameObject.GetComponents<T>());
            }
            return result.ToArray();
        }

        /// <summary>
        /// Searches inactive objects too; Unity's GetComponentInParent without includeInactive
        /// returns components from active objects only.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        /// <summary>
        /// Matches the object's name only; Unity also accepts a hierarchy path with '/' separators.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.LiveObjects())
            {
                if (go.activeInHierarchy && go.name == name) return go;
            }
            return null;
        }

        /// <summary>
        /// An undefined tag gives null here, and an empty array from FindGameObjectsWithTag; Unity
        /// throws a UnityException when the tag is not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.LiveObjects().Where(go => go.activeInHierarchy && go.tag == tag).ToArray();
        }

        /// <summary>Calls the named method on every script of this object (physics callbacks reach disabled ones too).</summary>
        internal void Dispatch(string method, object arg)
        {
            foreach (var c in AllComponents.ToList())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.Destroyed) continue;
                mb.Call(method, arg);
            }
        }
    }
}
