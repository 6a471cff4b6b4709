// Unity engine stand-in: the player loop. Not a Unity API: the host (example/Player, the tests) boots the
// engine, feeds input and runs frames through this class; the game's scripts never call it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private sealed class InvokeCall
        {
            public MonoBehaviour Target;
            public string Method;
            public float Due;
            public float Repeat;
            public bool Unscaled;

            public float Now
            {
                get { return Unscaled ? Time.unscaledTime : Time.time; }
            }
        }

        private static readonly List<InvokeCall> Invokes = new List<InvokeCall>();
        private static readonly List<KeyValuePair<Object, float>> PendingDestroy = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> Messages = new Dictionary<string, MethodInfo>();
        internal static bool InEndOfFrame;

        /// <summary>Resets the engine and loads the first scene (from dataPath/Scenes/NAME.json).</summary>
        public static void Boot(string dataPath, string persistentDataPath, string firstScene, int screenWidth = 1280, int screenHeight = 720)
        {
            foreach (var scripts in new[] { "Assembly-CSharp", "Plugins" })
            {
                try { Assembly.Load(scripts); }
                catch (System.IO.IOException) { }
            }
            Invokes.Clear();
            PendingDestroy.Clear();
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            Screen.width = screenWidth;
            Screen.height = screenHeight;
            Application.dataPath = dataPath;
            Application.persistentDataPath = persistentDataPath;
            PlayerPrefs.Reset();
            SceneManager.LoadScene(firstScene);
        }

        /// <summary>Runs one frame of dt seconds (real time): fixed steps and physics, Start, Update, coroutines, LateUpdate, end of frame.</summary>
        public static void Frame(float dt)
        {
            Time.BeginFrame(dt);
            Input.BeginFrame();
            SceneManager.ProcessPending();
            RunStarts();
            while (Time.NextFixedStep())
            {
                ForEachScript(mb => mb.Call("FixedUpdate"));
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.EndFixedSteps();
            RunStarts();
            ForEachScript(mb => mb.Call("Update"));
            RunInvokes();
            RunCoroutines(false);
            ForEachScript(mb => mb.Call("LateUpdate"));
            InEndOfFrame = true;
            RunCoroutines(true);
            InEndOfFrame = false;
            RunDestroys();
        }

        /// <summary>The application closes: each active script gets OnApplicationQuit.</summary>
        public static void Quit()
        {
            foreach (var mb in Scripts()) mb.Call("OnApplicationQuit");
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Run(float seconds, float dt = 1f / 30f)
        {
            for (var t = 0f; t < seconds; t += dt) Frame(dt);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return SceneManager.AllScenes().SelectMany(s => s.Objects).Where(o => o.IsLive).ToList();
        }

        private static List<MonoBehaviour> Scripts()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.AllComponents)
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && !mb.Destroyed && mb.Enabled) list.Add(mb);
                }
            }
            return list;
        }

        private static void ForEachScript(Action<MonoBehaviour> action)
        {
            foreach (var mb in Scripts())
            {
                if (mb.Destroyed || !mb.Started || !mb.isActiveAndEnabled) continue;
                action(mb);
            }
        }

        private static void RunStarts()
        {
            for (var guard = 0; guard < 100; guard++)
            {
                var pending = Scripts().Where(mb => !mb.Started).ToList();
                if (pending.Count == 0) return;
                foreach (var mb in pending)
                {
                    if (mb.Started || mb.Destroyed || !mb.isActiveAndEnabled) continue;
                    mb.Started = true;
                    mb.Call("Start");
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            var scripts = LiveObjects().Where(o => o.activeInHierarchy).SelectMany(o => o.AllComponents.OfType<MonoBehaviour>()).ToList();
            foreach (var mb in scripts)
            {
                foreach (var co in mb.Coroutines.ToList())
                {
                    if (!mb.Destroyed && co.Ready(endOfFrame)) co.Resume();
                }
            }
        }

        // ---- life cycle ----

        /// <summary>A tree of objects has become live (scene load, Instantiate): components attach, active scripts wake.</summary>
        internal static void Register(GameObject root)
        {
            var objects = root.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
            foreach (var go in objects)
            {
                foreach (var c in go.AllComponents.ToList()) c.OnEngineAttach();
            }
            foreach (var go in objects)
            {
                if (go.activeInHierarchy) Activate(go);
            }
        }

        internal static void Added(Component c)
        {
            c.OnEngineAttach();
            var mb = c as MonoBehaviour;
            if (mb != null && c.gameObject.activeInHierarchy) Wake(mb);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var mb in go.AllComponents.OfType<MonoBehaviour>().ToList())
            {
                if (!mb.Destroyed && go.activeInHierarchy) Wake(mb);
            }
            foreach (var animator in go.AllComponents.OfType<Animator>().ToList()) animator.Play("");
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.Awoken)
            {
                mb.Awoken = true;
                mb.Call("Awake");
            }
            if (mb.Enabled && !mb.EnableCalled && !mb.Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.EnableCalled = true;
                mb.Call("OnEnable");
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var mb in go.AllComponents.OfType<MonoBehaviour>().ToList())
            {
                mb.StopAllCoroutines();
                Disable(mb);
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb.EnableCalled) return;
            mb.EnableCalled = false;
            mb.Call("OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (mb == null) return;
            if (mb.Enabled) Wake(mb);
            else Disable(mb);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj.DestroyQueued) return;
            if (obj is GameObject && ((GameObject)obj).IsAsset || obj is Component && ((Component)obj).gameObject.IsAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (delay <= 0f) obj.DestroyQueued = true;
            PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void RunDestroys()
        {
            var due = PendingDestroy.Where(p => p.Value <= Time.time).ToList();
            foreach (var p in due)
            {
                PendingDestroy.Remove(p);
                if (!p.Key.Destroyed) DestroyNow(p.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                var tree = go.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
                foreach (var o in tree)
                {
                    if (o.IsLive && o.activeInHierarchy) Deactivate(o);
                }
                foreach (var o in tree)
                {
                    foreach (var c in o.AllComponents.ToList()) DestroyComponent(c, o.IsLive);
                    o.Destroyed = true;
                }
                if (go.transform.parent != null) go.transform.parent.Children.RemoveAll(t => ReferenceEquals(t, go.transform));
                foreach (var o in tree) o.MoveToScene(null);
                return;
            }
            var comp = obj as Component;
            if (comp == null || comp is Transform)
            {
                obj.Destroyed = true;
                return;
            }
            if (comp.gameObject.IsLive && comp is MonoBehaviour) Disable((MonoBehaviour)comp);
            DestroyComponent(comp, comp.gameObject.IsLive);
            comp.gameObject.AllComponents.Remove(comp);
        }

        private static void DestroyComponent(Component c, bool live)
        {
            if (c.Destroyed) return;
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
                if (live && mb.Awoken) mb.Call("OnDestroy");
                CancelInvoke(mb, null);
            }
            if (live) c.OnEngineDetach();
            c.Destroyed = true;
        }

        // ---- reflection helpers ----

        internal static MethodInfo FindMessage(Type type, string name)
        {
            var key = type.FullName + "::" + name;
            MethodInfo m;
            if (Messages.TryGetValue(key, out m)) return m;
            m = FindMethod(type, name);
            Messages[key] = m;
            return m;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                    .OrderBy(x => x.GetParameters().Length)
                    .FirstOrDefault();
                if (m != null) return m;
            }
            return null;
        }

        internal static string RoutineName(IEnumerator routine)
        {
            var n = routine.GetType().Name;
            if (n.StartsWith("<"))
            {
                var end = n.IndexOf('>');
                if (end > 1) return n.Substring(1, end - 1);
            }
            return n;
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat, bool unscaled = false)
        {
            Invokes.Add(new InvokeCall { Target = target, Method = method, Due = (unscaled ? Time.unscaledTime : Time.time) + delay, Repeat = repeat, Unscaled = unscaled });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            Invokes.RemoveAll(i => i.Target == (object)target && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return Invokes.Any(i => i.Target == (object)target && i.Method == method);
        }

        private static void RunInvokes()
        {
            foreach (var call in Invokes.Where(i => i.Due <= i.Now).OrderBy(i => i.Due).ToList())
            {
                if (!Invokes.Contains(call)) continue;
                if (call.Target.Destroyed)
                {
                    Invokes.Remove(call);
                    continue;
                }
                if (call.Repeat > 0f) call.Due += call.Repeat;
                else Invokes.Remove(call);
                var m = FindMethod(call.Target.GetType(), call.Method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + call.Target.GetType().Name + "." + call.Method + " couldn't be called.");
                    continue;
                }
                call.Target.Call(call.Method);
            }
        }
    }
}
