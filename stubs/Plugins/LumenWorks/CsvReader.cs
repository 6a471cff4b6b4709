// Stand-in for LumenWorks' fast CSV reader (LumenWorks.Framework.IO.Csv): reads records one at a time, fields by
// index or by header name; the parsing is done by the CsvHelper package.
using System;
using System.Collections.Generic;
using System.IO;
using CsvHelperReader = CsvHelper.CsvReader;
using CsvHelperOptions = CsvHelper.CsvReaderOptions;

namespace LumenWorks.Framework.IO.Csv
{
    public class CsvReader : IDisposable
    {
        private readonly CsvHelperReader _reader;
        private readonly string[] _headers;
        private readonly Dictionary<string, int> _headerIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private string[] _record;
        private long _recordNumber;

        /// <summary>Comma separated, '#' starts a comment line, blank lines skipped, unquoted values trimmed.</summary>
        public CsvReader(TextReader reader, bool hasHeaders)
        {
            var options = new CsvHelperOptions();
            SetOption(options, "Separator", (char?)',');
            SetOption(options, "HasHeader", hasHeaders);
            SetOption(options, "CommentPrefix", (char?)'#');
            SetOption(options, "TrimWhitespace", (bool?)true);
            SetOption(options, "SkipEmptyLines", true);
            _reader = CsvHelperReader.Create(reader, options, false);
            _headers = new string[_reader.Headers.Count];
            for (var i = 0; i < _headers.Length; i++)
            {
                _headers[i] = i == 0 ? _reader.Headers[i].TrimStart('\uFEFF') : _reader.Headers[i];
                if (!_headerIndex.ContainsKey(_headers[i])) _headerIndex.Add(_headers[i], i);
            }
        }

        // CsvHelper's options are init-only properties, which C# 7.3 cannot set directly.
        private static void SetOption(CsvHelperOptions options, string name, object value)
        {
            typeof(CsvHelperOptions).GetProperty(name).SetValue(options, value);
        }

        /// <summary>The number of fields: of the header, or (without one) of the current record.</summary>
        public int FieldCount
        {
            get { return _headers.Length > 0 ? _headers.Length : _record == null ? 0 : _record.Length; }
        }

        public string[] GetFieldHeaders()
        {
            return (string[])_headers.Clone();
        }

        /// <summary>Moves to the next record; false at the end. A record whose field count differs from the
        /// header's is malformed.</summary>
        public bool ReadNextRecord()
        {
            if (!_reader.Read())
            {
                _record = null;
                return false;
            }
            _recordNumber++;
            var record = new string[_reader.FieldCount];
            for (var i = 0; i < record.Length; i++) record[i] = _reader.GetString(i);
            if (_headers.Length > 0 && record.Length != _headers.Length)
            {
                throw new InvalidDataException("CSV record " + _recordNumber + " has " + record.Length + " fields; the header has " + _headers.Length + ".");
            }
            _record = record;
            return true;
        }

        public string this[int field]
        {
            get
            {
                if (_record == null) throw new InvalidOperationException("No current record: call ReadNextRecord first.");
                if (field < 0 || field >= _record.Length) throw new ArgumentOutOfRangeException("field", field, "No such field in the record.");
                return _record[field];
            }
        }

        public string this[string field]
        {
            get
            {
                int index;
                if (!_headerIndex.TryGetValue(field, out index)) throw new ArgumentException("'" + field + "' field header not found.", "field");
                return this[index];
            }
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
