// Unity engine stand-in: scenes. A scene is read from Application.dataPath/Scenes/NAME.json (see Serialization.cs)
// and loads at the start of the next frame, as Unity's do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        private static int _nextHandle = 1;
        public readonly int Handle = _nextHandle++;
        public string Name;
        public bool Loaded;
        public readonly List<GameObject> Objects = new List<GameObject>();
    }

    public struct Scene
    {
        internal readonly SceneData Data;

        internal Scene(SceneData data)
        {
            Data = data;
        }

        public string name
        {
            get { return Data == null ? null : Data.Name; }
        }

        public bool isLoaded
        {
            get { return Data != null && Data.Loaded; }
        }

        public int handle
        {
            get { return Data == null ? 0 : Data.Handle; }
        }

        public bool IsValid()
        {
            return Data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            return Data == null ? new GameObject[0] : Data.Objects.Where(o => o.transform.parent == null && !o.Destroyed).ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.Data == b.Data;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.Data != b.Data;
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).Data == Data;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public static class SceneManager
    {
        private sealed class Pending
        {
            public string Name;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
        }

        private static readonly List<SceneData> Scenes = new List<SceneData>();
        private static readonly List<Pending> PendingLoads = new List<Pending>();
        internal static SceneData ActiveData;
        internal static SceneData DontDestroyScene;

        internal static void Reset()
        {
            foreach (var s in Scenes.ToList()) DestroyScene(s);
            Scenes.Clear();
            PendingLoads.Clear();
            ActiveData = new SceneData { Name = "Untitled", Loaded = true };
            DontDestroyScene = new SceneData { Name = "DontDestroyOnLoad", Loaded = true };
            Scenes.Add(ActiveData);
            Scenes.Add(DontDestroyScene);
        }

        internal static IEnumerable<SceneData> AllScenes()
        {
            return Scenes.ToList();
        }

        public static int sceneCount
        {
            get { return Scenes.Count(s => s != DontDestroyScene); }
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(Scenes.Where(s => s != DontDestroyScene).ElementAt(index));
        }

        public static Scene GetActiveScene()
        {
            return new Scene(ActiveData);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.Data == null || !scene.Data.Loaded || !Scenes.Contains(scene.Data)) return false;
            ActiveData = scene.Data;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(Scenes.FirstOrDefault(s => s.Name == name && s != DontDestroyScene));
        }

        private static string ScenePath(string name)
        {
            return Path.Combine(Application.dataPath, "Scenes", name + ".json");
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!File.Exists(ScenePath(sceneName)))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            // Progress jumps straight to 0.9 and stays there until the load runs at the next
            // frame, where Unity's rises as the scene loads.
            var op = new AsyncOperation { Progress = 0.9f };
            PendingLoads.Add(new Pending { Name = sceneName, Mode = mode, Operation = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var scene = Scenes.FirstOrDefault(s => s.Name == sceneName && s != DontDestroyScene);
            if (scene == null) return null;
            // The scene's objects are destroyed during this call and the operation is done on
            // return, while Unity unloads over later frames and refuses to unload the last loaded
            // scene; here that is allowed and can leave no active scene.
            var op = new AsyncOperation();
            DestroyScene(scene);
            op.Finish();
            return op;
        }

        private static void DestroyScene(SceneData scene)
        {
            foreach (var root in scene.Objects.Where(o => o.transform.parent == null).ToList())
            {
                if (!root.Destroyed) Engine.DestroyNow(root);
            }
            scene.Loaded = false;
            Scenes.Remove(scene);
            if (ActiveData == scene) ActiveData = Scenes.FirstOrDefault(s => s != DontDestroyScene);
        }

        /// <summary>Loads the scenes asked for, in order; one that may not activate yet holds back those after it.</summary>
        internal static void ProcessPending()
        {
            while (PendingLoads.Count > 0)
            {
                var p = PendingLoads[0];
                if (!p.Operation.allowSceneActivation) return;
                PendingLoads.RemoveAt(0);
                Load(p.Name, p.Mode);
                p.Operation.Finish();
            }
        }

        private static void Load(string name, LoadSceneMode mode)
        {
            var roots = Serialization.ReadFile(ScenePath(name));
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in Scenes.Where(s => s != DontDestroyScene).ToList()) DestroyScene(s);
            }
            var scene = new SceneData { Name = name, Loaded = true };
            Scenes.Add(scene);
            if (mode == LoadSceneMode.Single || ActiveData == null) ActiveData = scene;
            var live = Cloner.CloneTrees(roots, scene, false);
            foreach (var root in live) Engine.Register(root);
        }
    }
}
