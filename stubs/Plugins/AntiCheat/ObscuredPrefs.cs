// Stand-in for CodeStage AntiCheat's ObscuredPrefs: player prefs with the key and the value scrambled, stored
// through UnityEngine.PlayerPrefs.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        private const string CryptoKey = "obscured-prefs";

        /// <summary>
        /// No alteration or device-lock check is made here, unlike ACTk's ObscuredPrefs.
        /// </summary>
        public static string GetString(string key, string defaultValue = "")
        {
            var stored = PlayerPrefs.GetString(Scramble(key, CryptoKey), null);
            return stored == null ? defaultValue : Unscramble(stored, key + CryptoKey);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(Scramble(key, CryptoKey), Scramble(value ?? "", key + CryptoKey));
        }

        private static string Scramble(string text, string key)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text), key));
        }

        private static string Unscramble(string text, string key)
        {
            return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(text), key));
        }

        private static byte[] Xor(byte[] bytes, string key)
        {
            var k = Encoding.UTF8.GetBytes(key);
            for (var i = 0; i < bytes.Length; i++) bytes[i] ^= k[i % k.Length];
            return bytes;
        }
    }
}
