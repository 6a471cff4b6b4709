using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Utils
{
    public static class MyUtils
    {
        public static System.Random Random = new System.Random();

        // fonts of the languages that the default font cannot show
        private const string DefaultFontPath = "Fonts/Default";
        private static readonly Dictionary<string, string> LanguageFontPaths = new Dictionary<string, string>
        {
            { "zh-CN", "Fonts/ChineseSimplified" },
            { "ja", "Fonts/Japanese" },
            { "ko", "Fonts/Korean" },
        };

        /// <summary>
        /// Sets every shown text to the font of the current language.
        /// </summary>
        public static void UpdateTextFont()
        {
            var font = GetLanguageFont();
            foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                text.font = font;
            }
        }

        public static void UpdateTextFont(Text text)
        {
            text.font = GetLanguageFont();
        }

        public static void UpdateText(Text text, string content)
        {
            UpdateTextFont(text);
            text.text = content;
        }

        private static Font GetLanguageFont()
        {
            var culture = LanguageManager.Instance.CurrentlyLoadedCulture;
            string path;
            if (culture == null || !LanguageFontPaths.TryGetValue(culture.languageCode, out path))
            {
                path = DefaultFontPath;
            }
            return ResourceCache.Load<Font>(path);
        }

        /// <summary>
        /// True with the probability (0 to 1).
        /// </summary>
        public static bool IsHappen(float probability)
        {
            return UnityEngine.Random.value < probability;
        }

        /// <summary>
        /// True with the probability in percent (0 to 100).
        /// </summary>
        public static bool IsHappenPercent(int percent)
        {
            return UnityEngine.Random.Range(0, 100) < percent;
        }

        public static T RandomOne<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0)
            {
                return default(T);
            }
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>
        /// One of the items, each with the chance of its weight among the total.
        /// </summary>
        public static T WeightRandomOne<T>(this IList<T> list) where T : IWeightItem
        {
            var total = 0;
            foreach (var item in list)
            {
                total += Mathf.Max(item.Weight, 0);
            }
            if (total <= 0)
            {
                return default(T);
            }

            var point = UnityEngine.Random.Range(0, total);
            foreach (var item in list)
            {
                point -= Mathf.Max(item.Weight, 0);
                if (point < 0)
                {
                    return item;
                }
            }
            return list[list.Count - 1];
        }

        /// <summary>
        /// Shuffles the list in place.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (var i = list.Count - 1; i > 0; i--)
            {
                var j = UnityEngine.Random.Range(0, i + 1);
                var tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }

        /// <summary>
        /// The multiple for a value raised by the percent, e.g. 20 -> 1.2.
        /// </summary>
        public static float GetIncreasePercent(int percent)
        {
            return 1f + percent / 100f;
        }

        /// <summary>
        /// The multiple for a value lowered by the percent, e.g. 20 -> 0.8, never below 0.
        /// </summary>
        public static float GetDecreasePercent(int percent)
        {
            return Mathf.Max(0f, 1f - percent / 100f);
        }

        /// <summary>
        /// Where the camera ray through the screen point meets the plane at the given z.
        /// </summary>
        public static Vector3 GetWorldPositionOnPlane(Camera camera, Vector3 screenPosition, float z)
        {
            var ray = camera.ScreenPointToRay(screenPosition);
            if (Mathf.Approximately(ray.direction.z, 0f))
            {
                return new Vector3(ray.origin.x, ray.origin.y, z);
            }
            var distance = (z - ray.origin.z) / ray.direction.z;
            return ray.origin + ray.direction * distance;
        }

        public static Vector3 ClampPointInScreen(Vector3 screenPoint)
        {
            screenPoint.x = Mathf.Clamp(screenPoint.x, 0f, Screen.width);
            screenPoint.y = Mathf.Clamp(screenPoint.y, 0f, Screen.height);
            return screenPoint;
        }

        /// <summary>
        /// The angle in degrees (-180 to 180) that turns from onto to, counterclockwise positive.
        /// </summary>
        public static float SignAngleBetweenVector2(Vector2 from, Vector2 to)
        {
            var cross = from.x * to.y - from.y * to.x;
            var dot = from.x * to.x + from.y * to.y;
            return (float)Math.Atan2(cross, dot) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Waits the seconds (game time, or real time when isRealTime) and runs the action; start it as a coroutine.
        /// </summary>
        public static IEnumerator DelayTask(float seconds, Action action, bool isRealTime = false)
        {
            if (isRealTime)
            {
                yield return new WaitForSecondsRealtime(seconds);
            }
            else
            {
                yield return new WaitForSeconds(seconds);
            }
            action();
        }

        /// <summary>
        /// Runs the action after the seconds of real time (not slowed by the time scale), on the host's coroutines.
        /// </summary>
        public static void InvokeRealTimeCoroutine(MonoBehaviour host, Action action, float seconds)
        {
            host.StartCoroutine(DelayTask(seconds, action, true));
        }

        public static void DestroyChild(this Transform parent)
        {
            for (var i = parent.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
            }
        }

        public static void SetLayerWithChildren(GameObject go, int layer)
        {
            foreach (var child in go.GetComponentsInChildren<Transform>(true))
            {
                child.gameObject.layer = layer;
            }
        }

        public static AudioClip LoadClip(string name)
        {
            return ResourceCache.Load<AudioClip>("Sound/" + name);
        }

        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            dictionary.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// True when all bits of the flag are set in the value.
        /// </summary>
        public static bool Has<T>(this T value, T flag) where T : struct, Enum
        {
            var bits = Convert.ToInt64(flag);
            return (Convert.ToInt64(value) & bits) == bits;
        }

        public static string GenerateUID()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// The MD5 of the UTF-8 text as 32 lower-case hex digits.
        /// </summary>
        public static string Md5Sum(string text)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }
}
