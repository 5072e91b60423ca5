// Stand-in for BestHTTP's HTTPRequest: only what the project's scripts call, sent over one shared HttpClient.
// Fields go to the query string on GET/DELETE and to a url-encoded body otherwise, unless RawData is set;
// the finished callback runs on the frame loop, with a null response and Exception set when no reply came.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    /// <summary>
    /// Only these four verbs exist in this stub; BestHTTP's HTTPMethods also has others, such as
    /// Head and Patch.
    /// </summary>
    public enum HTTPMethods
    {
        Get,
        Post,
        Put,
        Delete
    }

    public sealed class HTTPRequest
    {
        static readonly HttpRequestOptionsKey<TimeSpan> connectTimeoutKey = new HttpRequestOptionsKey<TimeSpan>("ConnectTimeout");
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectCallback = Connect }) { Timeout = Timeout.InfiniteTimeSpan };

        readonly Uri uri;
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// This stub fixes the response time limit at 60 seconds. BestHTTP exposes it as a settable
        /// Timeout property with that default. Here the limit is added to ConnectTimeout, so a
        /// request is cancelled after 80 seconds by default.
        /// </summary>
        readonly TimeSpan timeout = TimeSpan.FromSeconds(60);
        static int session;

        static HTTPRequest()
        {
            // A reply that arrives after Host.Reset belongs to the old run and is dropped (checked on the frame loop,
            // so none slips past a Reset running at the same time).
            Host.resetHooks += () => Interlocked.Increment(ref session);
        }

        public byte[] RawData { get; set; }
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        public Exception Exception { get; private set; }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.method = methodType;
            this.callback = callback;
        }

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public void AddHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value ?? "")); }

        /// <summary>
        /// In this stub Send returns nothing, whereas BestHTTP's Send returns the request itself.
        /// </summary>
        public void Send()
        {
            int sentIn = session;
            Host.BeginWork();
            Task.Run(() => Run(sentIn));
        }

        async Task Run(int sentIn)
        {
            HTTPResponse response = null;
            try
            {
                string form = string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
                bool inQuery = method == HTTPMethods.Get || method == HTTPMethods.Delete;
                string url = uri.AbsoluteUri;
                if (inQuery && form.Length > 0) url += (uri.Query.Length > 0 ? "&" : "?") + form;
                using var message = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), url);
                message.Options.Set(connectTimeoutKey, ConnectTimeout);
                if (RawData != null)
                {
                    message.Content = new ByteArrayContent(RawData);
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", "application/octet-stream");
                }
                else if (!inQuery && form.Length > 0)
                {
                    message.Content = new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
                }
                foreach (var header in headers)
                {
                    if (header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                    if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) message.Content?.Headers.Remove("Content-Type");
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value)) message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                using (var cancel = new CancellationTokenSource(ConnectTimeout + timeout))
                using (var reply = await client.SendAsync(message, cancel.Token))
                    response = new HTTPResponse((int)reply.StatusCode, reply.ReasonPhrase ?? "", await reply.Content.ReadAsByteArrayAsync(cancel.Token));
            }
            catch (Exception e)
            {
                Exception = e is OperationCanceledException ? new TimeoutException("Request timed out: " + uri) : e.InnerException as TimeoutException ?? e;
            }
            Host.RunOnMainThread(() => { if (sentIn == session) callback?.Invoke(this, response); });
            Host.EndWork();
        }

        static async ValueTask<System.IO.Stream> Connect(SocketsHttpConnectionContext context, CancellationToken token)
        {
            context.InitialRequestMessage.Options.TryGetValue(connectTimeoutKey, out TimeSpan limit);
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            using (var cancel = CancellationTokenSource.CreateLinkedTokenSource(token))
            {
                if (limit > TimeSpan.Zero) cancel.CancelAfter(limit);
                try
                {
                    await socket.ConnectAsync(context.DnsEndPoint, cancel.Token);
                    return new NetworkStream(socket, true);
                }
                catch (OperationCanceledException) when (!token.IsCancellationRequested)
                {
                    socket.Dispose();
                    throw new TimeoutException("Connection timed out: " + context.DnsEndPoint.Host + ":" + context.DnsEndPoint.Port);
                }
                catch
                {
                    socket.Dispose();
                    throw;
                }
            }
        }
    }
}
