/*
 * Caches Resources.Load results by type and path, so each asset is loaded only once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Utils
{
    /// <summary>
    /// Resources.Load, each asset loaded once.
    /// </summary>
    public static class ResourceCache
    {
        private static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            var key = typeof(T).FullName + ":" + path;
            Object asset;
            // A cached asset that has since been destroyed compares equal to null, so it is loaded
            // again.
            if (Cache.TryGetValue(key, out asset) && asset != null)
            {
                return (T)asset;
            }

            var loaded = Resources.Load<T>(path);
            // A failed load is not cached, so it is retried on every call.
            if (loaded != null)
            {
                Cache[key] = loaded;
            }
            return loaded;
        }
    }
}
