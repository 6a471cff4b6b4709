// Stand-in for CloudOnce (the cross-platform game services wrapper). A stand-in: it does not reach the real
// service; achievement progress is kept, and each call is recorded and logged.
using System.Collections.Generic;
using UnityEngine;

namespace CloudOnce
{
    public static class Achievements
    {
        // The real class is generated from the game's CloudOnce configuration, which is not part of the sources;
        // the stand-in has 64 achievements, ids 0 to 63.
        public static readonly UnifiedAchievement[] All = Create(64);

        /// <summary>The calls made, in order (stand-in only).</summary>
        public static readonly List<string> Calls = new List<string>();

        private static UnifiedAchievement[] Create(int count)
        {
            var all = new UnifiedAchievement[count];
            for (var i = 0; i < count; i++) all[i] = new UnifiedAchievement("Achievement" + i);
            return all;
        }
    }

    public class UnifiedAchievement
    {
        internal UnifiedAchievement(string id)
        {
            ID = id;
        }

        public string ID { get; private set; }

        /// <summary>Progress in percent (0..100).</summary>
        public double Progress { get; private set; }

        /// <summary>Reports progress of current out of total (progress never goes back).</summary>
        public void Increment(double current, double total)
        {
            var percent = total <= 0 ? 100.0 : System.Math.Min(100.0, current / total * 100.0);
            if (percent > Progress) Progress = percent;
            var call = ID + " Increment " + current + "/" + total + " -> " + Progress + "%";
            Achievements.Calls.Add(call);
            Debug.Log("[CloudOnce stand-in] " + call);
        }
    }
}
