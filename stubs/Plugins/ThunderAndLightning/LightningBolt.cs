// Stand-in for DigitalRuby's Thunder and Lightning: lightning scripts that fire bolts along a path, on their own at
// random intervals or, in manual mode, only when triggered; each bolt is kept as its points; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    [Serializable]
    public struct RangeOfFloats
    {
        public float Minimum;
        public float Maximum;
    }

    [Serializable]
    public class GameObjectList
    {
        public List<GameObject> List = new List<GameObject>();
    }

    public class LightningBoltPrefabScriptBase : MonoBehaviour
    {
        // In manual mode bolts fire only through Trigger().
        public bool ManualMode;
        public RangeOfFloats IntervalRange = new RangeOfFloats { Minimum = 0.05f, Maximum = 0.1f };

        private float _untilNext;

        /// <summary>How many bolts have fired, the points of the last one and when it fired.</summary>
        public int BoltCount { get; private set; }
        public Vector3[] LastBolt { get; private set; }
        public float LastBoltTime { get; private set; }

        private void Update()
        {
            if (ManualMode) return;
            _untilNext -= Time.deltaTime;
            if (_untilNext > 0f) return;
            Trigger();
            _untilNext = UnityEngine.Random.Range(IntervalRange.Minimum, IntervalRange.Maximum);
        }

        /// <summary>Fires one bolt along the script's path (if it has one of two points or more).</summary>
        public void Trigger()
        {
            var points = BoltPath();
            if (points.Count < 2) return;
            LastBolt = points.ToArray();
            LastBoltTime = Time.time;
            BoltCount++;
        }

        protected virtual List<Vector3> BoltPath()
        {
            return new List<Vector3>();
        }
    }

    /// <summary>A bolt from the source object to the destination object.</summary>
    public class LightningBoltPrefabScript : LightningBoltPrefabScriptBase
    {
        public GameObject Source;
        public GameObject Destination;

        protected override List<Vector3> BoltPath()
        {
            var points = new List<Vector3>();
            if (Source != null && Destination != null)
            {
                points.Add(Source.transform.position);
                points.Add(Destination.transform.position);
            }
            return points;
        }
    }

    /// <summary>A bolt through the objects of the path, in order (missing or inactive ones are skipped).</summary>
    public class LightningBoltPathScript : LightningBoltPrefabScriptBase
    {
        public GameObjectList LightningPath = new GameObjectList();

        protected override List<Vector3> BoltPath()
        {
            var points = new List<Vector3>();
            foreach (var go in LightningPath.List)
            {
                if (go != null && go.activeInHierarchy) points.Add(go.transform.position);
            }
            return points;
        }
    }
}
