// Stand-in for CodeStage AntiCheat's ObscuredString: a string kept in memory XOR-ed with a random key, used like a
// string; it reads and writes JSON as a plain string.
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public sealed class ObscuredString
    {
        private readonly int _key;
        private readonly char[] _hidden;

        private ObscuredString(string value)
        {
            _key = ObscuredKeys.NextInt();
            _hidden = Xor(value.ToCharArray(), _key);
        }

        private string Value
        {
            get { return new string(Xor((char[])_hidden.Clone(), _key)); }
        }

        private static char[] Xor(char[] chars, int key)
        {
            for (var i = 0; i < chars.Length; i++) chars[i] = (char)(chars[i] ^ (char)((key >> (i % 4 * 8)) + i));
            return chars;
        }

        public static implicit operator ObscuredString(string value)
        {
            return value == null ? null : new ObscuredString(value);
        }

        public static implicit operator string(ObscuredString value)
        {
            return ReferenceEquals(value, null) ? null : value.Value;
        }

        public static bool operator ==(ObscuredString a, ObscuredString b)
        {
            return (string)a == (string)b;
        }

        public static bool operator !=(ObscuredString a, ObscuredString b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ObscuredString;
            return !ReferenceEquals(other, null) && other.Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
