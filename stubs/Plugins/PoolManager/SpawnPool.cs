// Stand-in for PathologicalGames PoolManager's SpawnPool: a scene object that spawns copies of prefabs and takes
// them back (deactivated, under the pool) to hand them out again.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        private sealed class Instance
        {
            public Transform Prefab;
            public Transform Item;
            public bool Spawned;
            public int Serial;
        }

        private sealed class PendingDespawn
        {
            public Instance Instance;
            public int Serial;
            public float Due;
        }

        public string poolName = "";

        private readonly List<Instance> _instances = new List<Instance>();
        private readonly List<PendingDespawn> _pending = new List<PendingDespawn>();

        private void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name;
            PoolManager.Pools.Add(this);
        }

        private void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }

        private void Update()
        {
            if (_pending.Count == 0) return;
            foreach (var p in _pending.FindAll(x => x.Due <= Time.time))
            {
                _pending.Remove(p);
                if (p.Instance.Spawned && p.Instance.Serial == p.Serial) DespawnNow(p.Instance);
            }
        }

        /// <summary>Spawns under the pool, placed as the prefab is.</summary>
        public Transform Spawn(GameObject prefab)
        {
            return Spawn(prefab.transform, transform, null, null);
        }

        public Transform Spawn(GameObject prefab, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefab.transform, transform, pos, rot);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefab, transform, pos, rot);
        }

        /// <summary>Spawns under the given parent, placed locally as the prefab is.</summary>
        public Transform Spawn(GameObject prefab, Transform parent)
        {
            return Spawn(prefab.transform, parent, null, null);
        }

        private Transform Spawn(Transform prefab, Transform parent, Vector3? pos, Quaternion? rot)
        {
            _instances.RemoveAll(i => i.Item == null);
            var inst = _instances.Find(i => !i.Spawned && i.Prefab == prefab);
            if (inst == null)
            {
                var copy = pos.HasValue
                    ? Instantiate(prefab.gameObject, pos.Value, rot.Value, parent)
                    : Instantiate(prefab.gameObject, parent);
                inst = new Instance { Prefab = prefab, Item = copy.transform };
                _instances.Add(inst);
            }
            else
            {
                inst.Item.SetParent(parent, false);
                if (pos.HasValue)
                {
                    inst.Item.position = pos.Value;
                    inst.Item.rotation = rot.Value;
                }
                else
                {
                    inst.Item.localPosition = prefab.localPosition;
                    inst.Item.localRotation = prefab.localRotation;
                }
            }
            inst.Spawned = true;
            inst.Serial++;
            inst.Item.gameObject.SetActive(true);
            return inst.Item;
        }

        /// <summary>Takes the instance back after the given (scaled) seconds, unless it was taken back and
        /// spawned again meanwhile.</summary>
        public void Despawn(Transform instance, float seconds)
        {
            var inst = _instances.Find(i => i.Item == instance && i.Item != null);
            if (inst == null || !inst.Spawned)
            {
                Debug.LogWarning(poolName + ": " + (instance == null ? "null" : instance.name) + " was not spawned by this pool.");
                return;
            }
            if (seconds <= 0f) DespawnNow(inst);
            else _pending.Add(new PendingDespawn { Instance = inst, Serial = inst.Serial, Due = Time.time + seconds });
        }

        private void DespawnNow(Instance inst)
        {
            if (inst.Item == null) return;
            inst.Spawned = false;
            inst.Item.gameObject.SetActive(false);
            inst.Item.SetParent(transform, false);
        }

        /// <summary>Destroys the instances that are despawned (waiting to be reused).</summary>
        public void ClearAllDespawns()
        {
            foreach (var inst in _instances.FindAll(i => !i.Spawned))
            {
                _instances.Remove(inst);
                if (inst.Item != null) Destroy(inst.Item.gameObject);
            }
        }
    }
}
