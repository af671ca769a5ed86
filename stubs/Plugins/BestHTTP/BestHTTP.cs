// Stands in for BestHTTP (HTTPRequest, HTTPResponse, HTTPMethods): requests go out through System.Net.Http and their callbacks run on the frame loop (main thread).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch, Merge, Options, Connect }
    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

    public class HTTPRequest
    {
        public Uri Uri { get; set; }
        public HTTPMethods MethodType { get; set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public OnDownloadProgressDelegate OnProgress { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        public bool DisableCache { get; set; }
        public byte[] RawData { get; set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }
        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;

        readonly Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        CancellationTokenSource abort;

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null) { }
        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType) : this(uri, methodType, null) { }
        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
        }

        public void SetHeader(string name, string value) => headers[name] = new List<string> { value };

        public HTTPRequest Send()
        {
            if (State == HTTPRequestStates.Queued || State == HTTPRequestStates.Processing) return this;
            Response = null; Exception = null;
            State = HTTPRequestStates.Queued;
            abort = new CancellationTokenSource();
            MainThread.Hook();
            var token = abort.Token;
            Task.Run(() => RunAsync(token));
            return this;
        }

        public void Abort()
        {
            if (State != HTTPRequestStates.Queued && State != HTTPRequestStates.Processing) return;
            abort?.Cancel();
        }

        static HttpMethod Method(HTTPMethods m) => m switch
        {
            HTTPMethods.Head => HttpMethod.Head,
            HTTPMethods.Post => HttpMethod.Post,
            HTTPMethods.Put => HttpMethod.Put,
            HTTPMethods.Delete => HttpMethod.Delete,
            HTTPMethods.Patch => HttpMethod.Patch,
            HTTPMethods.Options => HttpMethod.Options,
            HTTPMethods.Connect => HttpMethod.Connect,
            HTTPMethods.Merge => new HttpMethod("MERGE"),
            _ => HttpMethod.Get,
        };

        async Task RunAsync(CancellationToken aborted)
        {
            HTTPResponse response = null;
            Exception error = null;
            HTTPRequestStates state;
            using var timeout = new CancellationTokenSource(Timeout);
            using var both = CancellationTokenSource.CreateLinkedTokenSource(aborted, timeout.Token);
            // BestHTTP has a cookie jar and by default stores and sends cookies, but this stub
            // turns cookies off in the handler, so responses set none and requests carry none.
            using var handler = new SocketsHttpHandler { ConnectTimeout = ConnectTimeout, AllowAutoRedirect = true, UseCookies = false };
            using var client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
            try
            {
                MainThread.Post(() => State = HTTPRequestStates.Processing);
                using var message = new HttpRequestMessage(Method(MethodType), Uri);
                if (RawData != null) message.Content = new ByteArrayContent(RawData);
                foreach (var h in headers)
                {
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    {
                        message.Content ??= new ByteArrayContent(new byte[0]);
                        message.Content.Headers.Remove(h.Key);
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                // BestHTTP keeps a local response cache, and DisableCache makes a request skip it.
                // This stub keeps no cache, so DisableCache only adds a no-cache header to the
                // request.
                if (DisableCache) message.Headers.TryAddWithoutValidation("Cache-Control", "no-cache");
                using var reply = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, both.Token).ConfigureAwait(false);
                var got = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in reply.Headers) got[h.Key] = new List<string>(h.Value);
                foreach (var h in reply.Content.Headers) got[h.Key] = new List<string>(h.Value);
                long length = reply.Content.Headers.ContentLength ?? -1;
                var body = new MemoryStream();
                if (MethodType != HTTPMethods.Head)
                {
                    using var stream = await reply.Content.ReadAsStreamAsync(both.Token).ConfigureAwait(false);
                    var buffer = new byte[64 * 1024];
                    int n;
                    while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, both.Token).ConfigureAwait(false)) > 0)
                    {
                        body.Write(buffer, 0, n);
                        long done = body.Length;
                        var progress = OnProgress;
                        if (progress != null) MainThread.Post(() => progress(this, done, length));
                    }
                }
                response = new HTTPResponse(this, (int)reply.StatusCode, reply.ReasonPhrase, body.ToArray(), got);
                state = HTTPRequestStates.Finished;
            }
            catch (OperationCanceledException e)
            {
                error = aborted.IsCancellationRequested ? null : new TimeoutException("The request timed out.", e);
                state = aborted.IsCancellationRequested ? HTTPRequestStates.Aborted : HTTPRequestStates.TimedOut;
            }
            catch (HttpRequestException e) when (e.InnerException is OperationCanceledException || e.InnerException is TimeoutException)
            {
                error = e; state = HTTPRequestStates.ConnectionTimedOut;
            }
            catch (Exception e)
            {
                error = e; state = HTTPRequestStates.Error;
            }
            MainThread.Post(() =>
            {
                Response = response;
                Exception = error;
                State = state;
                var cb = Callback;
                if (cb == null) return;
                try { cb(this, response); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            });
        }
    }

    public class HTTPResponse
    {
        public HTTPRequest Request { get; }
        public int StatusCode { get; }
        public string Message { get; }
        public byte[] Data { get; }
        public Dictionary<string, List<string>> Headers { get; }
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300 || StatusCode == 304;

        string text;
        public string DataAsText => Data == null ? null : text ??= Encoding.UTF8.GetString(Data);

        public HTTPResponse(HTTPRequest request, int statusCode, string message, byte[] data, Dictionary<string, List<string>> headers)
        {
            Request = request; StatusCode = statusCode; Message = message; Data = data;
            Headers = headers ?? new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>The values of a header (names in any case), or null where it is absent.</summary>
        public List<string> GetHeaderValues(string name) => Headers.TryGetValue(name, out var v) && v.Count > 0 ? v : null;
        public string GetFirstHeaderValue(string name) => GetHeaderValues(name)?[0];
    }

    /// <summary>Runs what the worker threads hand back on the stand-in engine's frame loop.</summary>
    internal static class MainThread
    {
        static readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        static int hooked;

        internal static void Hook()
        {
            if (Interlocked.Exchange(ref hooked, 1) == 0) UnityStandIn.Engine.AddFrameHook(Pump, -100);
        }

        internal static void Post(Action a) => queue.Enqueue(a);

        static void Pump()
        {
            int n = queue.Count;
            while (n-- > 0 && queue.TryDequeue(out var a)) a();
        }
    }
}
