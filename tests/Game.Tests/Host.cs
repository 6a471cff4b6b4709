using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Boots the engine stand-in on the game's own data, as example/Player does, with a fresh persistent folder.</summary>
    public static class Host
    {
        public const float Step = 1f / 30f;

        public static string DataPath
        {
            get
            {
                var dir = AppContext.BaseDirectory;
                while (!Directory.Exists(Path.Combine(dir, "002_Assets"))) dir = Path.GetDirectoryName(dir.TrimEnd('/'));
                return Path.Combine(dir, "002_Assets");
            }
        }

        public static string Boot(string firstScene, string persistent = null)
        {
            persistent = persistent ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Debug.Output = TextWriter.Null;
            Engine.Boot(DataPath, persistent, firstScene);
            Frames(1);
            return persistent;
        }

        public static void Frames(int n)
        {
            for (var i = 0; i < n; i++) Engine.Frame(Step);
        }
    }
}
