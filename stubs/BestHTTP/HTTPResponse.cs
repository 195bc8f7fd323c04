// Stand-in for BestHTTP's HTTPResponse: status, reason phrase, headers (names in lower case) and body of a finished request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace BestHTTP
{
    public sealed class HTTPResponse
    {
        string text;

        internal HTTPResponse(HttpResponseMessage r, byte[] data)
        {
            StatusCode = (int)r.StatusCode;
            Message = r.ReasonPhrase ?? "";
            Data = data;
            Headers = new Dictionary<string, List<string>>();
            foreach (var h in r.Headers.Concat(r.Content.Headers))
            {
                List<string> values;
                string key = h.Key.ToLowerInvariant();
                if (!Headers.TryGetValue(key, out values)) Headers[key] = values = new List<string>();
                values.AddRange(h.Value);
            }
        }

        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public byte[] Data { get; private set; }
        public Dictionary<string, List<string>> Headers { get; private set; }

        public bool IsSuccess
        {
            get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
        }

        public string DataAsText
        {
            get
            {
                if (text == null && Data != null) text = Encoding.UTF8.GetString(Data);
                return text;
            }
        }

        public string GetFirstHeaderValue(string name)
        {
            List<string> values;
            return Headers.TryGetValue(name.ToLowerInvariant(), out values) && values.Count > 0 ? values[0] : null;
        }
    }
}
