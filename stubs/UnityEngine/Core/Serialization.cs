// Unity engine stand-in: reads scenes (002_Assets/Scenes/NAME.json: {"objects": [OBJECT, ...]}) and prefabs
// (002_Assets/Resources/PATH.json: one OBJECT) into asset trees. OBJECT:
//   {"name": "Start", "active": true, "tag": "Item", "layer": "Item" or 8, "ui": true (RectTransform),
//    "pos": [x, y, z], "rot": [x, y, z] (euler degrees), "scale": [x, y, z],
//    "prefab": "Prefabs/X" (start from a copy of that prefab, then apply the rest),
//    "components": [{"type": "TypeName", "enabled": true, "Field": value, ...}], "children": [OBJECT, ...]}
// Field values: numbers, strings, booleans, enum names, [x, y(, z, w)] for vectors and colors, arrays for lists,
// {"Field": ...} for nested serializable objects; links to objects: "@Root/Child/Grandchild" (the component of the
// field's type on that object), to assets: "res:Path" (Resources.Load); UnityEvents: [{"target": "@Path",
// "method": "Name", "arg": value (a "@Path" link: that object)}].
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Serialization
    {
        private static readonly Dictionary<string, List<GameObject>> Files = new Dictionary<string, List<GameObject>>();
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();
        private static readonly Dictionary<Type, FieldInfo[]> Fields = new Dictionary<Type, FieldInfo[]>();

        internal static void Reset()
        {
            Files.Clear();
        }

        /// <summary>The asset trees of a scene or prefab file, read once.</summary>
        internal static List<GameObject> ReadFile(string path)
        {
            List<GameObject> roots;
            if (Files.TryGetValue(path, out roots)) return roots;
            var json = JToken.Parse(File.ReadAllText(path));
            var objects = json is JObject && json["objects"] != null ? (JArray)json["objects"] : new JArray(json);
            var links = new List<Action<List<GameObject>>>();
            roots = objects.Select(o => Build((JObject)o, null, links)).ToList();
            Files[path] = roots;
            foreach (var link in links) link(roots);
            return roots;
        }

        private static GameObject Build(JObject data, Transform parent, List<Action<List<GameObject>>> links)
        {
            GameObject go;
            var prefab = (string)data["prefab"];
            if (prefab != null)
            {
                var source = Resources.Load<GameObject>(prefab);
                if (source == null) throw new FileNotFoundException("prefab not found: " + prefab);
                go = Cloner.CloneTrees(new[] { source }, null, true)[0];
            }
            else
            {
                go = new GameObject((string)data["name"] ?? "GameObject", true, (bool?)data["ui"] ?? false);
            }
            if (data["name"] != null) go.name = (string)data["name"];
            if (parent != null) go.transform.SetParent(parent, false);
            if (data["active"] != null) go.ActiveSelf = (bool)data["active"];
            if (data["tag"] != null) go.tag = (string)data["tag"];
            if (data["layer"] != null) go.layer = data["layer"].Type == JTokenType.Integer ? (int)data["layer"] : LayerMask.NameToLayer((string)data["layer"]);
            var t = go.transform;
            if (data["pos"] != null) t.LocalPosition = (Vector3)Convert(data["pos"], typeof(Vector3), null);
            if (data["rot"] != null) t.LocalRotation = (Quaternion)Convert(data["rot"], typeof(Quaternion), null);
            if (data["scale"] != null) t.LocalScale = (Vector3)Convert(data["scale"], typeof(Vector3), null);
            foreach (var c in (data["components"] as JArray ?? new JArray()).Cast<JObject>())
            {
                var type = FindType((string)c["type"]);
                var component = type == typeof(Transform) || type == typeof(RectTransform) ? t : go.GetComponent(type) ?? go.AddComponent(type);
                SetDefaults(component);
                links.Add(roots => Assign(component, c, roots));
            }
            foreach (var child in (data["children"] as JArray ?? new JArray()).Cast<JObject>())
            {
                Build(child, t, links);
            }
            return go;
        }

        /// <summary>As Unity's serializer does, a serialized string, list, array or serializable object is never null.</summary>
        private static void SetDefaults(object target)
        {
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null || f.FieldType.IsValueType || typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                if (f.FieldType == typeof(string)) f.SetValue(target, "");
                else if (f.FieldType.IsArray) f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.GetConstructor(Type.EmptyTypes) != null) f.SetValue(target, Activator.CreateInstance(f.FieldType));
            }
        }

        private static void Assign(object target, JObject values, List<GameObject> roots)
        {
            foreach (var p in values.Properties())
            {
                if (p.Name == "type") continue;
                var type = target.GetType();
                var prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (prop != null && prop.CanWrite)
                {
                    prop.SetValue(target, Convert(p.Value, prop.PropertyType, roots));
                    continue;
                }
                var field = SerializedFields(type).FirstOrDefault(f => f.Name == p.Name);
                if (field == null) throw new InvalidDataException(type.Name + " has no serialized field " + p.Name);
                field.SetValue(target, Convert(p.Value, field.FieldType, roots));
            }
        }

        internal static object Convert(JToken value, Type type, List<GameObject> roots)
        {
            if (value == null || value.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type) || type.IsInterface) return Link((string)value, type, roots);
            var a = value as JArray;
            if (type == typeof(Vector3)) return new Vector3((float)a[0], (float)a[1], a.Count > 2 ? (float)a[2] : 0f);
            if (type == typeof(Vector2)) return new Vector2((float)a[0], (float)a[1]);
            if (type == typeof(Quaternion)) return a.Count == 4 ? new Quaternion((float)a[0], (float)a[1], (float)a[2], (float)a[3]) : Quaternion.Euler((float)a[0], (float)a[1], (float)a[2]);
            if (type == typeof(Color)) return new Color((float)a[0], (float)a[1], (float)a[2], a.Count > 3 ? (float)a[3] : 1f);
            if (type == typeof(LayerMask)) return (LayerMask)(a != null ? LayerMask.GetMask(a.Select(x => (string)x).ToArray()) : (int)value);
            if (type.IsEnum) return value.Type == JTokenType.String ? Enum.Parse(type, (string)value) : Enum.ToObject(type, (int)value);
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                var ev = (UnityEventBase)Activator.CreateInstance(type);
                foreach (var call in a.Cast<JObject>())
                {
                    var arg = call["arg"];
                    var argument = arg == null ? null : arg.Type == JTokenType.String && ((string)arg).StartsWith("@") ? Link((string)arg, typeof(GameObject), roots) : arg.ToObject<object>();
                    ev.AddPersistent(Link((string)call["target"], typeof(GameObject), roots), (string)call["method"], argument);
                }
                return ev;
            }
            if (type.IsArray)
            {
                var array = Array.CreateInstance(type.GetElementType(), a.Count);
                for (var i = 0; i < a.Count; i++) array.SetValue(Convert(a[i], type.GetElementType(), roots), i);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in a) list.Add(Convert(item, type.GetGenericArguments()[0], roots));
                return list;
            }
            var obj = value as JObject;
            if (obj != null && !type.IsPrimitive && type != typeof(string))
            {
                var instance = Activator.CreateInstance(type, true);
                Assign(instance, obj, roots);
                return instance;
            }
            return value.ToObject(type);
        }

        private static object Link(string link, Type type, List<GameObject> roots)
        {
            if (link.StartsWith("res:")) return Resources.Load(link.Substring(4), type);
            if (!link.StartsWith("@") || roots == null) throw new InvalidDataException("not a link: " + link);
            var parts = link.Substring(1).Split(new[] { '/' }, 2);
            var root = roots.FirstOrDefault(r => r.name == parts[0]);
            var t = root == null ? null : parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
            if (t == null) throw new InvalidDataException("link not found: " + link);
            if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
            var c = t.gameObject.GetComponent(type);
            if (c == null) throw new InvalidDataException("no " + type.Name + " on " + link);
            return c;
        }

        internal static Type FindType(string name)
        {
            Type type;
            if (Types.TryGetValue(name, out type)) return type;
            type = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(asm =>
                {
                    try { return asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); }
                })
                .Where(x => typeof(Component).IsAssignableFrom(x) && (x.FullName == name || x.Name == name))
                .OrderBy(x => x.FullName == name ? 0 : 1)
                .FirstOrDefault();
            if (type == null) throw new InvalidDataException("unknown component type " + name);
            Types[name] = type;
            return type;
        }

        /// <summary>The fields Unity would serialize: the engine's own components keep all their state; scripts
        /// their public fields of serializable types.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (Fields.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                var engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
                    // Private and protected script fields are always skipped, so a field marked
                    // [SerializeField] is not set from the file here, while Unity's serializer
                    // stores it.
                    if (!engineType && (!f.IsPublic || !Serializable(f.FieldType))) continue;
                    list.Add(f);
                }
            }
            fields = list.ToArray();
            Fields[type] = fields;
            return fields;
        }

        private static bool Serializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(type) || typeof(UnityEventBase).IsAssignableFrom(type)) return true;
            // The element check recurses, so jagged arrays and lists of lists count as
            // serializable here, though Unity's serializer does not store nested containers.
            if (type.IsArray) return Serializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(type.GetGenericArguments()[0]);
            if (type.Assembly == typeof(Object).Assembly && type.IsValueType) return true;
            return type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && !type.IsGenericType;
        }
    }
}
