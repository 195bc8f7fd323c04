// Stand-in for BestHTTP's request side (HTTPMethods, HTTPRequest, HTTPRequestStates, OnRequestFinishedDelegate):
// real HTTP through System.Net.Http to the host the URI names; the callback comes on the main thread (see HTTPManager).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }

    public enum HTTPRequestStates { Initial, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public sealed class HTTPRequest
    {
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        List<KeyValuePair<string, string>> fields;
        CancellationTokenSource cancel;
        bool aborted;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
            Timeout = TimeSpan.FromSeconds(60);
            ConnectTimeout = TimeSpan.FromSeconds(20);
        }

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public byte[] RawData { get; set; }
        public TimeSpan Timeout { get; set; }
        public TimeSpan ConnectTimeout { get; set; }
        public HTTPRequestStates State { get; internal set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public void AddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void SetHeader(string name, string value)
        {
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            AddHeader(name, value);
        }

        public void AddField(string name, string value)
        {
            if (fields == null) fields = new List<KeyValuePair<string, string>>();
            fields.Add(new KeyValuePair<string, string>(name, value));
        }

        public HTTPRequest Send()
        {
            if (State == HTTPRequestStates.Processing) return this;
            State = HTTPRequestStates.Processing;
            Response = null;
            Exception = null;
            aborted = false;
            cancel = new CancellationTokenSource();
            HTTPManager.EnsureDelegator();
            var message = BuildMessage();
            HTTPManager.Sent();
            Task.Run(() => Run(message, cancel.Token));
            return this;
        }

        public void Abort()
        {
            if (State != HTTPRequestStates.Processing) return;
            aborted = true;
            cancel.Cancel();
        }

        HttpRequestMessage BuildMessage()
        {
            var m = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
            if (RawData != null) m.Content = new ByteArrayContent(RawData);
            else if (fields != null) m.Content = new FormUrlEncodedContent(fields);
            foreach (var h in headers)
                if (!m.Headers.TryAddWithoutValidation(h.Key, h.Value) && m.Content != null)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) m.Content.Headers.Remove(h.Key);
                    m.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            m.Options.Set(HTTPManager.ConnectTimeoutKey, ConnectTimeout);
            return m;
        }

        async Task Run(HttpRequestMessage message, CancellationToken token)
        {
            HTTPRequestStates state;
            HTTPResponse response = null;
            Exception error = null;
            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                timeout.CancelAfter(Timeout);
                try
                {
                    using (message)
                    using (var r = await HTTPManager.Client.SendAsync(message, HttpCompletionOption.ResponseContentRead, timeout.Token).ConfigureAwait(false))
                        response = new HTTPResponse(r, await r.Content.ReadAsByteArrayAsync(timeout.Token).ConfigureAwait(false));
                    state = HTTPRequestStates.Finished;
                }
                catch (Exception e)
                {
                    error = e;
                    if (aborted) state = HTTPRequestStates.Aborted;
                    else if (FindConnectTimeout(e)) state = HTTPRequestStates.ConnectionTimedOut;
                    else if (timeout.IsCancellationRequested) state = HTTPRequestStates.TimedOut;
                    else state = HTTPRequestStates.Error;
                }
            }
            HTTPManager.Enqueue(() =>
            {
                State = state;
                Response = response;
                Exception = state == HTTPRequestStates.Error ? error : null;
                if (Callback != null) Callback(this, response);
            });
        }

        static bool FindConnectTimeout(Exception e)
        {
            for (; e != null; e = e.InnerException)
                if (e is HTTPManager.ConnectTimeoutException) return true;
            return false;
        }
    }
}
