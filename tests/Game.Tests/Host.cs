using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Boots the engine stand-in on the game's own data, as example/Player does, with a fresh persistent folder.</summary>
    public static class Host
    {
        /// <summary>
        /// Each frame advances the game by a fixed 1/30 s, whatever the real time taken.
        /// </summary>
        public const float Step = 1f / 30f;

        public static string DataPath
        {
            get
            {
                // The search climbs from the test binaries towards the root. TrimEnd lets the
                // first step reach the parent, since the base directory ends in a separator.
                var dir = AppContext.BaseDirectory;
                while (!Directory.Exists(Path.Combine(dir, "002_Assets"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
                return Path.Combine(dir, "002_Assets");
            }
        }

        public static string Boot(string firstScene, string persistent = null)
        {
            // A unique temporary folder per boot, unless one is passed in, means each boot starts
            // with no save.
            persistent = persistent ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Debug.Output = TextWriter.Null;
            // a fresh process: no singleton of the last boot (a game config that mode 3 changed, a notifier with its listeners),
            // and the start screen's buttons take hits until one is hit
            foreach (var type in typeof(GameController).Assembly.GetTypes().Concat(typeof(SmartLocalization.LanguageManager).Assembly.GetTypes()))
            {
                // Every private static _instance field is cleared, so singletons from the last
                // boot are gone.
                var instance = type.GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                // Fields of open generic types are skipped, because FieldInfo.SetValue cannot set
                // them.
                if (instance != null && !type.ContainsGenericParameters) instance.SetValue(null, null);
            }
            HitButtonController.SetCanHit(true);
            Engine.Boot(DataPath, persistent, firstScene);
            // The seed is set after the engine boots, so that random spawns repeat from run to
            // run.
            UnityEngine.Random.InitState(7);
            Frames(1);
            return persistent;
        }

        public static void Frames(int n)
        {
            for (var i = 0; i < n; i++) Engine.Frame(Step);
        }

        /// <summary>Runs frames (at most a simulated minute and a half) until the condition holds.</summary>
        public static void FramesUntil(Func<bool> condition, string what)
        {
            // 2700 frames at 1/30 s is 90 simulated seconds. The condition is checked once more
            // for the assert.
            for (var i = 0; i < 2700 && !condition(); i++) Frames(1);
            Assert.True(condition(), what);
        }

        /// <summary>Runs frames until the condition holds, giving real time to what runs beside the engine (HTTP).</summary>
        public static void FramesUntilAnswered(Func<bool> condition, string what)
        {
            // This is a limit of 20 real seconds. Each sleep gives the HTTP work time to answer.
            var until = DateTime.Now.AddSeconds(20);
            while (!condition() && DateTime.Now < until)
            {
                Frames(1);
                System.Threading.Thread.Sleep(5);
            }
            Assert.True(condition(), what);
        }

        public static void Type(string path, string text)
        {
            var field = Find(path).GetComponent<UnityEngine.UI.InputField>();
            field.text = text;
            // Setting text alone does not raise onEndEdit, so it is raised here as the end of an
            // edit would.
            field.onEndEdit.Invoke(text);
            Frames(1);
        }

        /// <summary>Starts the game as a player does (splash, then the start screen) and waits for the start screen.</summary>
        public static string StartGame(string persistent = null)
        {
            persistent = Boot("SplashWindow", persistent);
            // 300 frames is 10 simulated seconds.
            for (var i = 0; i < 300 && !WindowLoaded("Start"); i++) Frames(1);
            Assert.True(WindowLoaded("Start"), "the start screen did not open");
            return persistent;
        }

        public static bool WindowLoaded(string windowId)
        {
            // WindowManager does not exist before the engine has built it.
            if (WindowManager.Instance == null) return false;
            var window = WindowManager.Instance.GetWindowBy(windowId);
            return window != null && window.WindowStatus == Assets.Code.Core.Window.WindowStatus.Loaded;
        }

        /// <summary>The active object at a path from a scene root, as the Player finds it.</summary>
        public static GameObject Find(string path)
        {
            // The path is split into the root name and the rest of the path.
            var parts = path.Split(new[] { '/' }, 2);
            for (var i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
            {
                foreach (var root in UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).GetRootGameObjects())
                {
                    if (root.name != parts[0]) continue;
                    var t = root.transform;
                    foreach (var part in parts.Length == 1 ? new string[0] : parts[1].Split('/'))
                    {
                        // A "#n" suffix picks the nth child with that name. A name that starts
                        // with '#' is kept whole, and int.Parse throws on a suffix that is not a
                        // number.
                        var hash = part.LastIndexOf('#');
                        var name = hash > 0 ? part.Substring(0, hash) : part;
                        // Once one step is not found, the result stays null to the end of the
                        // path.
                        t = t == null ? null : t.Cast<Transform>().Where(c => c.name == name).ElementAtOrDefault(hash > 0 ? int.Parse(part.Substring(hash + 1)) : 0);
                    }
                    // A match that is inactive is passed over, and the search goes on through the
                    // other roots and scenes.
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>Presses the UI Button or Toggle at the path, then runs a few frames.</summary>
        public static void Click(string path, int frames = 10)
        {
            var go = Find(path);
            Assert.True(go != null, "nothing active at " + path);
            var button = go.GetComponent<UnityEngine.UI.Button>();
            var toggle = go.GetComponent<UnityEngine.UI.Toggle>();
            // && binds tighter than ||, so either a button or a toggle has to accept the click.
            Assert.True(button != null && button.HostClick() || toggle != null && toggle.HostClick(), path + " is not clickable");
            Frames(frames);
        }

        public static string Text(string path)
        {
            var go = Find(path);
            Assert.True(go != null, "nothing active at " + path);
            return go.GetComponent<UnityEngine.UI.Text>().text;
        }

        /// <summary>A finger on the screen where the object shows, released next frame.</summary>
        public static void Tap(string path)
        {
            var target = Find(path);
            Assert.True(target != null, "nothing active at " + path);
            Tap(target);
        }

        public static void Tap(GameObject target)
        {
            var screen = Camera.main.WorldToScreenPoint(target.transform.position);
            Input.HostTouch(screen.x, screen.y);
            Frames(1);
            Input.HostRelease();
            Frames(1);
        }
    }
}
