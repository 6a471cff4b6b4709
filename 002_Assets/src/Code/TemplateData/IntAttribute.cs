/*
 * Holds two enum-keyed integer tables. IntAttribute holds plain values read from template columns.
 * ObscuredIntAttribute holds runtime values as ObscuredInt from the anti-cheat library, which can
 * be copied or summed from either kind. Neither indexer throws on an absent key; both return the
 * default value, so callers need no key check.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using LumenWorks.Framework.IO.Csv;
using Newtonsoft.Json;

namespace Code.TemplateData
{
    /// <summary>
    /// 以枚举为键的整数属性表, 没有设置的属性为0
    /// </summary>
    public class IntAttribute<T>
    {
        /// <summary>
        /// Although the field is internal, Json.NET still serializes it under the name Values
        /// because of the attribute.
        /// </summary>
        [JsonProperty("Values")]
        internal Dictionary<T, int> Values = new Dictionary<T, int>();

        public int this[T key]
        {
            get
            {
                int value;
                // When the key is absent, TryGetValue sets value to 0, so reading never adds the
                // key.
                Values.TryGetValue(key, out value);
                return value;
            }
            set { Values[key] = value; }
        }

        /// <summary>
        /// 百分比属性: 20 -> 0.2
        /// </summary>
        public float GetPercentValue(T key)
        {
            return this[key] / 100f;
        }

        public void Clear()
        {
            Values.Clear();
        }

        /// <summary>
        /// 读取与属性同名的列, 空格子不设置
        /// </summary>
        internal static IntAttribute<T> ParseFromCsv(CsvReader reader)
        {
            var attribute = new IntAttribute<T>();
            // Headers are checked first because indexing the reader with an unknown column name
            // throws. The set is rebuilt on every call, that is, once per row.
            var headers = new HashSet<string>(reader.GetFieldHeaders());
            // T must be an enum for Enum.GetValues to work. Each member's name is the column
            // looked up, so a member named Damage reads the Damage column.
            foreach (T key in System.Enum.GetValues(typeof(T)))
            {
                var name = key.ToString();
                if (!headers.Contains(name) || string.IsNullOrEmpty(reader[name]))
                {
                    continue;
                }
                attribute[key] = int.Parse(reader[name]);
            }
            return attribute;
        }
    }

    /// <summary>
    /// 运行时的属性表, 数值加密保存
    /// </summary>
    public class ObscuredIntAttribute<T>
    {
        private readonly Dictionary<T, ObscuredInt> _values = new Dictionary<T, ObscuredInt>();

        public ObscuredInt this[T key]
        {
            get
            {
                ObscuredInt value;
                _values.TryGetValue(key, out value);
                return value;
            }
            set { _values[key] = value; }
        }

        public float GetPercentValue(T key)
        {
            return this[key] / 100f;
        }

        public void Copy(IntAttribute<T> other)
        {
            _values.Clear();
            foreach (var pair in other.Values)
            {
                _values[pair.Key] = pair.Value;
            }
        }

        public void Copy(ObscuredIntAttribute<T> other)
        {
            _values.Clear();
            foreach (var pair in other._values)
            {
                _values[pair.Key] = pair.Value;
            }
        }

        public void Add(IntAttribute<T> other)
        {
            foreach (var pair in other.Values)
            {
                // Keys present only in other are added, and keys present only in this table keep
                // their value.
                this[pair.Key] = this[pair.Key] + pair.Value;
            }
        }

        public void Add(ObscuredIntAttribute<T> other)
        {
            foreach (var pair in other._values)
            {
                this[pair.Key] = this[pair.Key] + pair.Value;
            }
        }

        public void ResetZero()
        {
            // Keys are copied to a list first because assigning through the indexer while
            // enumerating the dictionary's own keys throws. The keys stay in place with value 0,
            // unlike Clear.
            var keys = new List<T>(_values.Keys);
            foreach (var key in keys)
            {
                _values[key] = 0;
            }
        }
    }
}
