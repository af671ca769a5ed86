// Stand-in for UnityEngine.Networking (UnityWebRequest, download/upload handlers): requests really go to the address given, through System.Net.Http, and complete on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityStandIn
{
    /// <summary>Runs HTTP (and file://) requests in the background; finishes them on the main thread, once a frame.</summary>
    internal static class WebPump
    {
        internal sealed class Response
        {
            public long Code;
            public byte[] Body;
            public string Error;
            public bool NetworkError;
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<(Task<Response> task, Action<Response> done)> pending = new List<(Task<Response>, Action<Response>)>();
        static bool hooked;

        internal static void Start(string url, string method, byte[] body, string contentType, IDictionary<string, string> headers,
            int timeoutSeconds, CancellationToken cancel, Action<Response> done)
        {
            var task = Send(url, method, body, contentType, headers, timeoutSeconds, cancel);
            lock (pending) pending.Add((task, done));
            if (!hooked)
            {
                hooked = true;
                Engine.AddFrameHook(Pump, -10);
            }
        }

        static async Task<Response> Send(string url, string method, byte[] body, string contentType, IDictionary<string, string> headers,
            int timeoutSeconds, CancellationToken cancel)
        {
            var r = new Response();
            try
            {
                var local = LocalPath(url);
                if (local != null)
                {
                    if (!File.Exists(local)) { r.NetworkError = true; r.Error = "Cannot connect to destination host"; return r; }
                    r.Body = await File.ReadAllBytesAsync(local, cancel).ConfigureAwait(false);
                    r.Code = 200;
                    return r;
                }
                using var msg = new HttpRequestMessage(new HttpMethod(method ?? "GET"), url);
                if (body != null)
                {
                    msg.Content = new ByteArrayContent(body);
                    if (!string.IsNullOrEmpty(contentType))
                        msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                if (headers != null)
                    foreach (var kv in headers)
                        if (!msg.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && msg.Content != null)
                        {
                            msg.Content.Headers.Remove(kv.Key);
                            msg.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                        }
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancel);
                if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                using var resp = await client.SendAsync(msg, cts.Token).ConfigureAwait(false);
                r.Code = (long)resp.StatusCode;
                foreach (var h in resp.Headers) r.Headers[h.Key] = string.Join(", ", h.Value);
                foreach (var h in resp.Content.Headers) r.Headers[h.Key] = string.Join(", ", h.Value);
                r.Body = await resp.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
                if (r.Code >= 400) r.Error = "HTTP/1.1 " + r.Code + " " + resp.ReasonPhrase;
            }
            catch (OperationCanceledException)
            {
                r.NetworkError = true;
                r.Error = cancel.IsCancellationRequested ? "Request aborted" : "Request timeout";
            }
            catch (Exception ex)
            {
                r.NetworkError = true;
                // Every HttpRequestException reads as a failed connection, while Unity reports
                // other texts for some failures, such as an unresolvable host name.
                r.Error = ex is HttpRequestException ? "Cannot connect to destination host" : ex.Message;
            }
            return r;
        }

        internal static string LocalPath(string url)
        {
            if (url == null) return null;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                var p = Uri.UnescapeDataString(url.Substring(7));
                if (p.Length > 2 && p[0] == '/' && p[2] == ':') p = p.Substring(1);
                return p;
            }
            if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase)) return null;
            return url.Contains("://") ? null : url;
        }

        static int lastFrame = -1;

        static void Pump()
        {
            // The frame count going back means the engine was reset: requests of the old run are dropped.
            if (UnityEngine.Time.frameCount < lastFrame) lock (pending) pending.Clear();
            lastFrame = UnityEngine.Time.frameCount;
            (Task<Response> task, Action<Response> done)[] ready;
            lock (pending)
            {
                var list = new List<(Task<Response>, Action<Response>)>();
                for (int i = pending.Count - 1; i >= 0; i--)
                    if (pending[i].task.IsCompleted) { list.Insert(0, pending[i]); pending.RemoveAt(i); }
                ready = list.ToArray();
            }
            foreach (var (task, done) in ready)
            {
                try { done(task.Result); }
                catch (Exception ex) { UnityEngine.Debug.LogException(ex); }
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] received;
        internal bool done;
        internal string failure;

        public bool isDone => done;
        public string error => failure;
        public byte[] data => GetData();
        public string text => GetText();
        public ulong contentLength => (ulong)(received?.Length ?? 0);

        protected virtual byte[] GetData() => received;
        protected virtual string GetText()
        {
            var d = GetData();
            return d == null ? null : Encoding.UTF8.GetString(d);
        }
        internal virtual void Receive(byte[] body)
        {
            received = body;
            CompleteContent();
        }
        protected virtual void CompleteContent() { }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public DownloadHandlerFile(string path) { this.path = path; }
        public DownloadHandlerFile(string path, bool append) { this.path = path; this.append = append; }
        readonly bool append;
        public bool removeFileOnAbort { get; set; }

        internal override void Receive(byte[] body)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            // The whole body is written only once the response has arrived, while Unity streams it
            // into the file as it downloads; removeFileOnAbort is never read, while Unity deletes
            // the partial file on abort.
            using (var f = new FileStream(path, append ? FileMode.Append : FileMode.Create)) f.Write(body ?? new byte[0], 0, body?.Length ?? 0);
            received = null;
        }
        protected override byte[] GetData() => throw new NotSupportedException("Raw data access is not supported");
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;
        readonly bool readable;
        public DownloadHandlerTexture() : this(true) { }
        /// <summary>
        /// The readable flag is stored but never read: the texture always keeps its pixels, while a
        /// non-readable texture in Unity has no CPU-side copy.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { this.readable = readable; }

        public Texture2D texture
        {
            get
            {
                if (tex == null && received != null)
                {
                    tex = new Texture2D(2, 2);
                    tex.LoadImage(received);
                }
                return tex;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] payload;
        public byte[] data => payload;
        public string contentType { get; set; }
        /// <summary>
        /// Upload progress is fixed at 1 here, while Unity reports how much of the body has been
        /// sent.
        /// </summary>
        public float progress => 1f;
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { payload = data; }
    }

    public class CertificateHandler : IDisposable
    {
        /// <summary>
        /// ValidateCertificate is never called while a request runs, and server certificates are
        /// checked by HttpClient's defaults; Unity calls an assigned handler for each HTTPS
        /// connection.
        /// </summary>
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;
        public void Dispose() { }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    /// <summary>An HTTP request. SendWebRequest sends it for real; it is done on a later frame.</summary>
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbDELETE = "DELETE";

        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> responseHeaders;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        UnityWebRequestAsyncOperation operation;
        bool sent;

        public UnityWebRequest() : this(null, kHttpVerbGET) { }
        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(Uri uri) : this(uri?.ToString(), kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) : this(url, method, null, null) { }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public Uri uri { get => url == null ? null : new Uri(url); set => url = value?.ToString(); }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public CertificateHandler certificateHandler { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public bool disposeCertificateHandlerOnDispose { get; set; } = true;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        /// <summary>
        /// Both progress values jump from 0 to 1 on completion, while Unity reports partial
        /// progress during the transfer.
        /// </summary>
        public float downloadProgress => isDone ? 1f : sent ? 0f : -1f;
        public float uploadProgress => isDone ? 1f : sent ? 0f : -1f;
        public ulong downloadedBytes { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Get(Uri uri) => Get(uri.ToString());
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);

        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" });
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));

        public static UnityWebRequest Post(string uri, string postData)
        {
            var body = Encoding.UTF8.GetBytes(postData ?? "");
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(body) { contentType = "application/x-www-form-urlencoded" });
        }
        public static UnityWebRequest Post(string uri, string postData, string contentType) =>
            new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType });
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(formData.data) { contentType = formData.headers["Content-Type"] });
            return r;
        }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var form = new WWWForm();
            foreach (var kv in formFields) form.AddField(kv.Key, kv.Value);
            return Post(uri, form);
        }

        public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
        public static string UnEscapeURL(string s) => Uri.UnescapeDataString((s ?? "").Replace('+', ' '));

        public void SetRequestHeader(string name, string value)
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
            requestHeaders[name] = value;
        }
        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out var v) ? v : null;
        public string GetResponseHeader(string name) => responseHeaders != null && responseHeaders.TryGetValue(name, out var v) ? v : null;
        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent");
            sent = true;
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            var body = uploadHandler?.data;
            var contentType = uploadHandler?.contentType;
            if (requestHeaders.TryGetValue("Content-Type", out var ct)) contentType = ct;
            UnityStandIn.WebPump.Start(url, method, body, contentType, requestHeaders, timeout, cancel.Token, Finish);
            return operation;
        }


        void Finish(UnityStandIn.WebPump.Response r)
        {
            responseCode = r.Code;
            responseHeaders = r.Headers;
            downloadedBytes = (ulong)(r.Body?.Length ?? 0);
            if (r.NetworkError)
            {
                result = Result.ConnectionError;
                error = r.Error;
            }
            else
            {
                try
                {
                    downloadHandler?.Receive(r.Body);
                    if (downloadHandler != null) downloadHandler.done = true;
                    result = r.Code >= 400 ? Result.ProtocolError : Result.Success;
                    error = r.Error;
                }
                catch (Exception ex)
                {
                    result = Result.DataProcessingError;
                    error = ex.Message;
                    if (downloadHandler != null) downloadHandler.failure = ex.Message;
                }
            }
            isDone = true;
            UnityStandIn.AsyncOps.Complete(operation);
        }

        public void Abort() => cancel.Cancel();

        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
            if (disposeCertificateHandlerOnDispose) certificateHandler?.Dispose();
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
    }
}
