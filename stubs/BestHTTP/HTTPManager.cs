// Stand-in for BestHTTP's HTTPManager and HTTPUpdateDelegator: one shared HttpClient; finished requests wait in a queue
// that OnUpdate drains on the main thread, called each frame by the HTTPUpdateDelegator object made on the first Send.
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace BestHTTP
{
    public static class HTTPManager
    {
        internal sealed class ConnectTimeoutException : TimeoutException
        {
            internal ConnectTimeoutException(string host) : base("connecting to " + host + " timed out") { }
        }

        internal static readonly HttpRequestOptionsKey<TimeSpan> ConnectTimeoutKey = new HttpRequestOptionsKey<TimeSpan>("BestHTTP.ConnectTimeout");
        static readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();
        static HTTPUpdateDelegator delegator;

        internal static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler
        {
            UseProxy = false,
            AutomaticDecompression = System.Net.DecompressionMethods.All,
            ConnectCallback = async (context, token) =>
            {
                TimeSpan limit;
                if (!context.InitialRequestMessage.Options.TryGetValue(ConnectTimeoutKey, out limit)) limit = TimeSpan.FromSeconds(20);
                var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
                using (var cts = CancellationTokenSource.CreateLinkedTokenSource(token))
                {
                    cts.CancelAfter(limit);
                    try
                    {
                        await socket.ConnectAsync(context.DnsEndPoint, cts.Token).ConfigureAwait(false);
                        return new NetworkStream(socket, true);
                    }
                    catch (OperationCanceledException) when (!token.IsCancellationRequested)
                    {
                        socket.Dispose();
                        throw new ConnectTimeoutException(context.DnsEndPoint.ToString());
                    }
                    catch
                    {
                        socket.Dispose();
                        throw;
                    }
                }
            }
        }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        internal static void EnsureDelegator()
        {
            if (delegator != null) return;
            var go = new GameObject("HTTP Update Delegator");
            UnityEngine.Object.DontDestroyOnLoad(go);
            delegator = go.AddComponent<HTTPUpdateDelegator>();
        }

        static int inFlight;
        // For the host (not BestHTTP API): requests sent whose answer has not arrived, and those not yet delivered.
        public static int InFlight => Volatile.Read(ref inFlight);
        public static int Pending => InFlight + finished.Count;
        internal static void Sent() { Interlocked.Increment(ref inFlight); }

        internal static void Enqueue(Action callback)
        {
            finished.Enqueue(callback);
            Interlocked.Decrement(ref inFlight);
        }

        // Delivers the callbacks of the requests that finished since the last call; to be called on the main thread.
        public static void OnUpdate()
        {
            Action callback;
            while (finished.TryDequeue(out callback))
            {
                try { callback(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public sealed class HTTPUpdateDelegator : MonoBehaviour
    {
        void Update()
        {
            HTTPManager.OnUpdate();
        }
    }
}
