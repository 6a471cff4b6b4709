// Stand-in for CodeStage AntiCheat's ObscuredInt: an int kept in memory XOR-ed with a random key, used like an int;
// it reads and writes JSON (save data, scene data) as a plain number.
using System;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        private int _key;
        private int _hidden;

        private ObscuredInt(int value)
        {
            _key = ObscuredKeys.NextInt();
            _hidden = value ^ _key;
        }

        private int Value
        {
            // The value is read back with no tamper check, unlike ACTk, which can report altered
            // values through its ObscuredCheatingDetector.
            get { return _hidden ^ _key; }
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.Value;
        }

        public static ObscuredInt operator ++(ObscuredInt value)
        {
            return new ObscuredInt(value.Value + 1);
        }

        public static ObscuredInt operator --(ObscuredInt value)
        {
            return new ObscuredInt(value.Value - 1);
        }

        public bool Equals(ObscuredInt other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt && Equals((ObscuredInt)obj);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    internal static class ObscuredKeys
    {
        // Not UnityEngine.Random: the keys must not change the game's random sequence.
        private static readonly Random Rng = new Random();

        internal static int NextInt()
        {
            lock (Rng) return Rng.Next(int.MinValue, int.MaxValue);
        }
    }

    /// <summary>Reads and writes the obscured types as their plain values.</summary>
    internal sealed class ObscuredJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredString);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is ObscuredInt) writer.WriteValue((int)(ObscuredInt)value);
            else writer.WriteValue((string)(ObscuredString)value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType == typeof(ObscuredInt)) return (ObscuredInt)Convert.ToInt32(reader.Value);
            return (ObscuredString)(reader.Value == null ? null : Convert.ToString(reader.Value));
        }
    }
}
