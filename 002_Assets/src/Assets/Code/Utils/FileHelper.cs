using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Assets.Code.Utils
{
    /// <summary>
    /// Files of the game: saved ones in the persistent folder (plain or encrypted), shipped ones in Resources.
    /// </summary>
    public static class FileHelper
    {
        public const string ResourceConfigPath = "Configs/";

        private const string BackupSuffix = "_backup";
        private const string AppKey = "GunsGuns.PlayerSave.v1";

        public static string CombinePersistPath(string file)
        {
            return Path.Combine(Application.persistentDataPath, file);
        }

        /// <summary>
        /// The text of the file in the persistent folder, decrypted when encrypted; null when there is no such file.
        /// </summary>
        public static string ReadFileInPersistentOrDefault(string file, bool encrypted = false)
        {
            var path = CombinePersistPath(file);
            if (!File.Exists(path))
            {
                return null;
            }
            var text = File.ReadAllText(path, Encoding.UTF8);
            return encrypted ? Decrypt(text) : text;
        }

        /// <summary>
        /// Writes the text (encrypted when asked) to the file in the persistent folder; the file it replaces is kept
        /// as FILE_backup.
        /// </summary>
        public static void WriteFileInPersistent(string file, string text, bool encrypted = false)
        {
            var path = CombinePersistPath(file);
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }

            var tempPath = path + ".tmp";
            File.WriteAllText(tempPath, encrypted ? Encrypt(text) : text, new UTF8Encoding(false));
            if (File.Exists(path))
            {
                File.Copy(path, path + BackupSuffix, true);
            }
            File.Copy(tempPath, path, true);
            File.Delete(tempPath);
        }

        /// <summary>
        /// The text of a shipped file in Resources, the path given with its extension (e.g. "Configs/x.json").
        /// </summary>
        public static string SimpleLoad(string path)
        {
            var extension = Path.GetExtension(path);
            var resourcePath = string.IsNullOrEmpty(extension) ? path : path.Substring(0, path.Length - extension.Length);
            var asset = Resources.Load<TextAsset>(resourcePath);
            if (asset == null)
            {
                Logger.LogErrorFormat("config file not found, path={0}", path);
                return null;
            }
            return asset.text;
        }

        // AES with the app's key; a fresh IV leads the cipher bytes, all in Base64
        private static string Encrypt(string text)
        {
            using (var aes = CreateAes())
            {
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var plain = Encoding.UTF8.GetBytes(text);
                    var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    var data = new byte[aes.IV.Length + cipher.Length];
                    Buffer.BlockCopy(aes.IV, 0, data, 0, aes.IV.Length);
                    Buffer.BlockCopy(cipher, 0, data, aes.IV.Length, cipher.Length);
                    return Convert.ToBase64String(data);
                }
            }
        }

        private static string Decrypt(string text)
        {
            var data = Convert.FromBase64String(text.Trim());
            using (var aes = CreateAes())
            {
                var iv = new byte[aes.BlockSize / 8];
                Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    var plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static Aes CreateAes()
        {
            var aes = Aes.Create();
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(AppKey));
            }
            return aes;
        }
    }
}
