// Stand-in for the BestHTTP client library (namespace BestHTTP): the server's answer to a request.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public class HTTPResponse
    {
        private string text;

        internal HTTPResponse(int statusCode, string message, byte[] data, Dictionary<string, List<string>> headers)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
            Headers = headers;
        }

        public int StatusCode { get; }
        public string Message { get; }
        public byte[] Data { get; }
        public string DataAsText => Data == null ? null : text ??= Encoding.UTF8.GetString(Data);
        public Dictionary<string, List<string>> Headers { get; }

        /// <summary>The values of a header (names match ignoring case); empty when the server did not send it.</summary>
        public List<string> GetHeaderValues(string name) => Headers.TryGetValue(name, out var values) ? values : new List<string>();

        public string GetFirstHeaderValue(string name) => GetHeaderValues(name).FirstOrDefault();

        /// <summary>A texture of the size a PNG or JPEG body declares (nothing is drawn); null for other bodies.</summary>
        public Texture2D DataAsTexture2D
        {
            get
            {
                var d = Data;
                if (d == null) return null;
                if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
                    return new Texture2D(BigEndian(d, 16, 4), BigEndian(d, 20, 4));
                if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return null;
                // JPEG: walk the segments to the start-of-frame marker, which holds height then width.
                for (int i = 2; i + 9 < d.Length && d[i] == 0xFF;)
                {
                    int marker = d[i + 1];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                        return new Texture2D(BigEndian(d, i + 7, 2), BigEndian(d, i + 5, 2));
                    i += 2 + BigEndian(d, i + 2, 2);
                }
                return null;
            }
        }

        private static int BigEndian(byte[] d, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++) value = (value << 8) | d[offset + i];
            return value;
        }
    }
}
