// Stand-in for PathologicalGames PoolManager: the spawn pools of the loaded scenes, by name.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public sealed class SpawnPoolsDict : IEnumerable<KeyValuePair<string, SpawnPool>>
    {
        private readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();

        internal SpawnPoolsDict()
        {
        }

        public SpawnPool this[string poolName]
        {
            get
            {
                SpawnPool pool;
                if (!_pools.TryGetValue(poolName, out pool) || pool == null)
                {
                    throw new KeyNotFoundException("A Pool with the name '" + poolName + "' not found.");
                }
                return pool;
            }
        }

        internal void Add(SpawnPool pool)
        {
            _pools[pool.poolName] = pool;
        }

        internal void Remove(SpawnPool pool)
        {
            SpawnPool current;
            if (_pools.TryGetValue(pool.poolName, out current) && ReferenceEquals(current, pool)) _pools.Remove(pool.poolName);
        }

        public IEnumerator<KeyValuePair<string, SpawnPool>> GetEnumerator()
        {
            return _pools.Where(p => p.Value != null).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
