using System;
using System.Collections.Generic;

namespace GalraLio.MyGym.DataProcessing.CSV
{
    /// <summary>
    /// One data row of a CSV table: its cells by column index or by header name. A cell the row
    /// does not have (short row or unknown header) reads as null.
    /// </summary>
    public class CsvData
    {
        private readonly string[] headers;
        private readonly string[] values;

        public CsvData(string[] headers, string[] values)
        {
            this.headers = headers;
            this.values = values;
        }

        /// <summary>The table's header names, in column order.</summary>
        public IEnumerable<string> Keys => headers;

        public string this[int index] => index >= 0 && index < values.Length ? values[index] : null;

        public string this[string header] => this[Array.IndexOf(headers, header)];
    }
}
