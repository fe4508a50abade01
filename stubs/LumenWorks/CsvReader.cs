// Stand-in for the LumenWorks CSV reader (LumenWorks.Framework.IO.Csv): reads comma-separated records per RFC 4180
// (quoted fields may hold delimiters, doubled quotes and line breaks), for the data layer's CSV tables. Empty lines
// are skipped and a leading byte-order mark is dropped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
    public class CsvReader : IDisposable
    {
        private readonly TextReader reader;
        private readonly bool hasHeaders;
        private readonly char delimiter;
        private string[] headers;
        private string[] record;
        private bool started;

        public CsvReader(TextReader reader, bool hasHeaders) : this(reader, hasHeaders, ',') { }

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
        {
            this.reader = reader ?? throw new ArgumentNullException(nameof(reader));
            this.hasHeaders = hasHeaders;
            this.delimiter = delimiter;
        }

        /// <summary>Number of fields: of the header row, else of the first record.</summary>
        public int FieldCount { get { Start(); return (headers ?? record)?.Length ?? 0; } }

        public string[] GetFieldHeaders() { Start(); return headers ?? Array.Empty<string>(); }

        /// <summary>Moves to the next record; false at the end of the data.</summary>
        public bool ReadNextRecord()
        {
            if (!started) { Start(); if (!hasHeaders) return record != null; }
            record = ReadRecord();
            return record != null;
        }

        /// <summary>The field of the current record; null when the record is shorter.</summary>
        public string this[int field]
        {
            get
            {
                if (record == null) throw new InvalidOperationException("No current record.");
                if (field < 0 || field >= Math.Max(record.Length, headers?.Length ?? 0)) throw new ArgumentOutOfRangeException(nameof(field));
                return field < record.Length ? record[field] : null;
            }
        }

        public string this[string field]
        {
            get
            {
                int index = Array.IndexOf(GetFieldHeaders(), field);
                if (index < 0) throw new ArgumentException($"'{field}' is not a header.", nameof(field));
                return this[index];
            }
        }

        public void Dispose() => reader.Dispose();

        private void Start()
        {
            if (started) return;
            started = true;
            if (reader.Peek() == '\uFEFF') reader.Read();
            if (hasHeaders) headers = ReadRecord();
            else record = ReadRecord();
        }

        private string[] ReadRecord()
        {
            int c = reader.Read();
            while (c == '\r' || c == '\n') c = reader.Read();
            if (c < 0) return null;
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, wasQuoted = false;
            while (true)
            {
                if (quoted)
                {
                    if (c < 0) quoted = false;
                    else if (c != '"') { field.Append((char)c); c = reader.Read(); }
                    else if ((c = reader.Read()) == '"') { field.Append('"'); c = reader.Read(); }
                    else quoted = false;
                    continue;
                }
                if (c == '"' && field.Length == 0 && !wasQuoted) { quoted = wasQuoted = true; c = reader.Read(); continue; }
                if (c == delimiter || c < 0 || c == '\r' || c == '\n')
                {
                    fields.Add(field.ToString());
                    field.Clear();
                    wasQuoted = false;
                    if (c == delimiter) { c = reader.Read(); continue; }
                    if (c == '\r' && reader.Peek() == '\n') reader.Read();
                    return fields.ToArray();
                }
                field.Append((char)c);
                c = reader.Read();
            }
        }
    }
}
