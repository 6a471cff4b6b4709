// Unity engine stand-in: Instantiate. Copies a tree of objects with its serialized fields (Unity's rule: public
// fields of serializable types; the engine's own components keep all their state) and points references
// inside the tree at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var sourceGo = original as GameObject ?? ((Component)original).gameObject;
            var target = parent != null ? parent.gameObject.SceneOwner : SceneManager.ActiveData;
            Dictionary<Object, Object> map;
            var copy = CloneTrees(new[] { sourceGo }, target, false, out map)[0];
            copy.name = sourceGo.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            Engine.Register(copy);
            return map[original];
        }

        internal static List<GameObject> CloneTrees(IList<GameObject> roots, SceneData scene, bool asAsset)
        {
            Dictionary<Object, Object> map;
            return CloneTrees(roots, scene, asAsset, out map);
        }

        /// <summary>Copies the trees without running any life cycle; the caller registers live copies.</summary>
        internal static List<GameObject> CloneTrees(IList<GameObject> roots, SceneData scene, bool asAsset, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var result = new List<GameObject>();
            foreach (var root in roots)
            {
                result.Add(CopyObject(root, null, map, pairs));
            }
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            if (!asAsset)
            {
                foreach (var go in map.Values.OfType<GameObject>()) go.IsAsset = false;
                foreach (var go in result) go.MoveToScene(scene);
            }
            return result;
        }

        private static GameObject CopyObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name, true, src.transform is RectTransform);
            go.tag = src.tag;
            go.layer = src.layer;
            go.ActiveSelf = src.ActiveSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add(new KeyValuePair<Component, Component>(src.transform, go.transform));
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var c in src.AllComponents)
            {
                if (c is Transform || c.Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in src.transform.Children.ToList())
            {
                CopyObject(child.gameObject, go.transform, map, pairs);
            }
            return go;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in Serialization.SerializedFields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            var obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            var type = value.GetType();
            // Structs are returned as they are, so an object reference held inside a serialized
            // struct still points at the original, unlike Unity, which points it at the copy.
            if (type.IsPrimitive || type.IsEnum || type.IsValueType || value is string) return value;
            var ev = value as UnityEventBase;
            if (ev != null) return ev.CopyPersistent(o => (Object)CopyValue(o, map));
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            var list = value as IList;
            if (list != null)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            var instance = Activator.CreateInstance(type, true);
            CopyFields(value, instance, map);
            return instance;
        }
    }
}
