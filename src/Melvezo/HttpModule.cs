/*
 * Serves HTTP work posted as typed request objects: a HEAD probe, a POST with optional headers, a
 * download to a local file, and a load into memory. Each handler fills the request's [Reply]
 * fields and calls Reply once on every path. Download and load treat a local file as a cache: if
 * it exists, a HEAD request compares the file's last-write time with the server's Last-Modified,
 * and the GET is skipped when the cache is current. GET progress goes to the request's own
 * callback and to one shared static DownloadProgress message. Only load can fall back to an older
 * cached file when the web path fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BestHTTP;
using UnityEngine;

namespace Melvezo
{
    public class HttpModule : Module
    {
        public class DownloadProgress : MessageBase
        {
            public string WebPath;
            public long TotalSize;
            public long DownloadedSize;
        }
        /// <summary>
        /// One static instance is reused for every progress dispatch from every chore, so its
        /// fields hold only the latest values and are overwritten on each callback.
        /// </summary>
        static DownloadProgress progressMsg = new DownloadProgress();


        public class HeadRequest : RequestBase
        {
            public string WebPath;
            [Reply] public bool Success;
            [Reply] public int Size;
            [Reply] public DateTime Timestamp;
        }


        public class DownloadRequest : RequestBase
        {
            public string WebPath;
            public string LocalPath;
            /// <summary>
            /// Only when true is an existing file at LocalPath checked against the server and
            /// possibly kept instead of downloaded.
            /// </summary>
            public bool LocalAsCache;
            public int TimeoutSecond;
            public Action<DownloadRequest, long, long> OnProgress;

            /// <summary>
            /// None means failure; LatestCache means the local file was current and no GET was
            /// made; Web means a fresh download.
            /// </summary>
            [Reply] public LoadSource LoadSource;
            /// <summary>
            /// Filled from the HEAD Content-Length when the cache is kept, otherwise from the
            /// downloaded body length, or 0 if the body was empty.
            /// </summary>
            [Reply] public int Size;

            public bool Success => LoadSource != LoadSource.None;
            public bool FromCache => LoadSource == LoadSource.LatestCache || LoadSource == LoadSource.OfflineCache;
        }


        public class LoadRequest : RequestBase
        {
            public string WebPath;
            public string LocalCachePath;
            public bool FallbackToCache;
            /// <summary>
            /// When true, a successful web load with a non-empty body overwrites LocalCachePath.
            /// </summary>
            public bool WriteCache = true;
            public Action<LoadRequest, long, long> OnProgress;

            [Reply] public LoadSource LoadSource;
            /// <summary>
            /// Set only for the duration of Reply: FinishLoadRequest clears it to null afterward,
            /// so it should not be read once Reply has returned.
            /// </summary>
            [Reply] public byte[] Data;

            public bool Success => LoadSource != LoadSource.None;
            public bool FromCache => LoadSource == LoadSource.LatestCache || LoadSource == LoadSource.OfflineCache;
            /// <summary>
            /// Decodes Data on every access; Data must be non-null at that moment.
            /// </summary>
            public string UTF8StringData => Encoding.UTF8.GetString(Data);
            public string ASCIIStringData => Encoding.ASCII.GetString(Data);
        }


        public class PostRequest : RequestBase
        {
            public string WebPath;
            public string Data;
            public Dictionary<string, string> Headers;
            [Reply] public string Output;
            [Reply] public int StatusCode;
        }


        public override void Update()
        {
        }



        public override void OnRegistered()
        {
        }

        public override void OnUnregistering()
        {
        }


        [RequestHandler]
        IEnumerator RequestHandler(HeadRequest req)
        {
            // An empty path replies with Success false instead of letting the Uri constructor
            // throw.
            if (req.WebPath.IsNullOrEmpty())
            {
                Debug.LogError("HttpModule.Handler(): Path Invalid! WebPath is Null or Empty");
                req.Success = false;
                req.Reply();
                yield break;
            }

            Uri webUri = new Uri(req.WebPath);
            var headRequest = new HTTPRequest(webUri, HTTPMethods.Head);
            headRequest.SetDisableCache(true);
            var headResponse = WaitFor.Http(headRequest);
            yield return headResponse;

            // A non-OK status and a transport exception are both reported only as Success false,
            // with Size and Timestamp left unset.
            if (!headResponse.Response.StatusCodeOK() || headResponse.Request.Exception != null)
            {
                req.Success = false;
                req.Reply();
                yield break;
            }

            req.Success = true;
            req.Size = headResponse.Response.GetContentLength();
            req.Timestamp = headResponse.Response.GetLastModified();
            req.Reply();
        }

        [RequestHandler]
        void RequestHandler(DownloadRequest req)
        {
            // Download and load run in chore objects that keep the request, so their progress
            // callbacks and finish methods can reach it.
            new DownloadChore(req).Execute();
        }

        [RequestHandler]
        void RequestHandler(LoadRequest req)
        {
            new LoadChore(req).Execute();
        }
        
        [RequestHandler]
        IEnumerator RequestHandler(PostRequest req)
        {
            if (req.WebPath.IsNullOrEmpty())
            {
                Debug.LogError("HttpModule.Handler(): Path Invalid! WebPath is Null or Empty");
                req.StatusCode = 0;
                req.Output = string.Empty;
                req.Reply();
                yield break;
            }
            
            Uri webUri = new Uri(req.WebPath);
            var onlineRequest = new HTTPRequest(webUri, HTTPMethods.Post);
            onlineRequest.SetDisableCache(true);
            if (req.Headers != null)
            {
                foreach (var header in req.Headers)
                {
                    // Header entries with an empty key or value are skipped rather than sent.
                    if (header.Key.IsNullOrEmpty() || header.Value.IsNullOrEmpty())
                        continue;
                    onlineRequest.SetHeader(header.Key, header.Value);
                }
            }
            // A null Data is sent as an empty body.
            onlineRequest.RawData = Encoding.UTF8.GetBytes(req.Data ?? string.Empty);
            var onlineResponse = WaitFor.Http(onlineRequest);
            yield return onlineResponse;

            if (!onlineResponse.Response.StatusCodeOK() || onlineResponse.Request.Exception != null)
            {
                // If no response arrived at all, StatusCode is 0, the same value used for an
                // invalid path.
                req.StatusCode = onlineResponse.Response?.StatusCode ?? 0;
                req.Output = string.Empty;
                req.Reply();
                yield break;
            }
            
            req.StatusCode = onlineResponse.Response.StatusCode;
            // The body is decoded as UTF-8 whatever content type the server declares.
            req.Output = Encoding.UTF8.GetString(onlineResponse.Response.Data);
            req.Reply();
        }
        

        class DownloadChore : ChoreBase
        {
            DownloadRequest req;

            public DownloadChore(DownloadRequest req_) { req = req_; }
        
            public override IEnumerator Start()
            {
                // Both paths are needed: the web one to fetch and the local one to write and
                // compare against.
                if (req.WebPath.IsNullOrEmpty() || req.LocalPath.IsNullOrEmpty())
                {
                    Debug.LogError("HttpModule.Handler(DownloadRequest): Path Invalid! WebPath: " + req.WebPath + " / LocalPath:" + req.LocalPath);
                    FinishDownloadRequest(LoadSource.None);
                    yield break;
                }
                
                var existCache = false;
                DateTime localTime = DateTime.MinValue;
                DateTime webTime = DateTime.MinValue;
                if (req.LocalAsCache && File.Exists(req.LocalPath))
                {
                    existCache = true;
                    // UTC is used so the comparison with the server's Last-Modified does not
                    // depend on the local time zone.
                    localTime = File.GetLastWriteTimeUtc(req.LocalPath);
                }
                Uri webUri = new Uri(req.WebPath);

                // Without an existing cache file, the HEAD step is skipped and the GET always
                // runs.
                if (existCache)
                {
                    var headRequest = new HTTPRequest(webUri, HTTPMethods.Head);
                    headRequest.SetDisableCache(true);
                    headRequest.ConnectTimeout = TimeSpan.FromSeconds(10);
                    var headResponse = WaitFor.Http(headRequest);
                    yield return headResponse;

                    // A failed HEAD ends the request as None even though a cached file exists;
                    // this chore has no fallback to it.
                    if (!headResponse.Response.StatusCodeOK() || headRequest.Exception != null)
                    {
                        FinishDownloadRequest(LoadSource.None);
                        yield break;
                    }
                    
                    webTime = headResponse.Response.GetLastModified();
                    req.Size = headResponse.Response.GetContentLength();
                    // Allows two seconds of slack between file and server times; for example, a
                    // file at 10:00:00 against a server time of 10:00:01 is kept, while a server
                    // time of 10:00:03 forces a download.
                    if (localTime + TimeSpan.FromSeconds(2) >= webTime)
                    {
                        FinishDownloadRequest(LoadSource.LatestCache);
                        yield break;
                    }
                }

                var onlineRequest = new HTTPRequest(webUri, HTTPMethods.Get);
                onlineRequest.Timeout = TimeSpan.FromSeconds(req.TimeoutSecond);
                onlineRequest.SetDisableCache(true);
                onlineRequest.OnProgress = OnProgress;
                var onlineResponse = WaitFor.Http(onlineRequest);
                yield return onlineResponse;

                if (!onlineResponse.Response.StatusCodeOK() || onlineRequest.Exception != null)
                {
                    FinishDownloadRequest(LoadSource.None);
                    yield break;
                }
                
                // Size is reset so that a previous HEAD value does not remain after an empty
                // download.
                req.Size = 0;
                if (onlineResponse.Response.Data != null && onlineResponse.Response.Data.Length > 0)
                {
                    // An empty or missing body leaves any existing file untouched, yet the request
                    // still finishes as Web.
                    FileEx.WriteAllBytes(req.LocalPath, onlineResponse.Response.Data);
                    req.Size = onlineResponse.Response.Data.Length;
                }
                webTime = onlineResponse.Response.GetLastModified();
                try {
                    // Stamping the file with the server's Last-Modified makes the next cache check
                    // compare like with like. If no file exists because the body was empty, this
                    // call throws, and every exception here is ignored.
                    File.SetLastWriteTimeUtc(req.LocalPath, webTime); 
                } catch (Exception) { }
                FinishDownloadRequest(LoadSource.Web);
            }


            /// <summary>
            /// The Conditional attribute removes calls to this method unless SUF_DEBUG is defined.
            /// </summary>
            [System.Diagnostics.Conditional("SUF_DEBUG")]
            void PrintErrorAtInvalidParameter(Exception e, DateTime webTime)
            {
                Debug.LogError("LocalPath: " + req.LocalPath + " / Time: " + webTime + " / Exist: " + File.Exists(req.LocalPath));
                Debug.LogError("HttpModule.Handler(DownloadRequest): " + e.Message);
            }


            void OnProgress(HTTPRequest originalRequest, long downloaded, long fileSize)
            {
                if (req.OnProgress != null)
                    req.OnProgress(req, downloaded, fileSize);

                // The URI comes from the BestHTTP request rather than req.WebPath, so listeners
                // see the absolute form.
                progressMsg.WebPath = originalRequest.Uri.AbsoluteUri;
                progressMsg.TotalSize = fileSize;
                progressMsg.DownloadedSize = downloaded;
                progressMsg.Dispatch();
            }
            

            void FinishDownloadRequest(LoadSource loadSource)
            {
                req.LoadSource = loadSource;
                req.Reply();
            }
        }


        class LoadChore : ChoreBase
        {
            LoadRequest req;

            public LoadChore(LoadRequest req_) { req = req_; }
        
            public override IEnumerator Start()
            {
                var existCache = false;
                DateTime localTime = DateTime.MinValue;
                DateTime webTime = DateTime.MinValue;
                // The cache is examined before WebPath is validated, but the cache result is only
                // used by the HEAD comparison and by FinishLoadRequest's fallback.
                if (!req.LocalCachePath.IsNullOrEmpty() && File.Exists(req.LocalCachePath))
                {
                    existCache = true;
                    localTime = File.GetLastWriteTimeUtc(req.LocalCachePath);
                }
                // WebPath is checked here as in the other handlers. A null or empty value ends
                // the request as None, where FallbackToCache can still serve the cache.
                if (req.WebPath.IsNullOrEmpty())
                {
                    Debug.LogError("HttpModule.Handler(LoadRequest): Path Invalid! WebPath is Null or Empty");
                    FinishLoadRequest(LoadSource.None);
                    yield break;
                }
                Uri webUri = new Uri(req.WebPath);

                if (existCache)
                {
                    var headRequest = new HTTPRequest(webUri, HTTPMethods.Head);
                    headRequest.SetDisableCache(true);
                    var headResponse = WaitFor.Http(headRequest);
                    yield return headResponse;

                    // On HEAD failure the request ends as None here, but FinishLoadRequest may
                    // still turn that into OfflineCache.
                    if (!headResponse.Response.StatusCodeOK() || headRequest.Exception != null)
                    {
                        FinishLoadRequest(LoadSource.None);
                        yield break;
                    }
                    
                    webTime = headResponse.Response.GetLastModified();
                    // Uses the same two-second tolerance as DownloadChore; when it passes, the
                    // cached bytes are returned without a GET.
                    if (localTime + TimeSpan.FromSeconds(2) >= webTime)
                    {
                        req.Data = File.ReadAllBytes(req.LocalCachePath);
                        FinishLoadRequest(LoadSource.LatestCache);
                        yield break;
                    }
                }

                var onlineRequest = new HTTPRequest(webUri, HTTPMethods.Get);
                // Unlike the other requests, this GET leaves the library's own HTTP cache enabled.
                onlineRequest.SetDisableCache(false);
                onlineRequest.OnProgress = OnProgress;
                var onlineResponse = WaitFor.Http(onlineRequest);
                yield return onlineResponse;

                if (!onlineResponse.Response.StatusCodeOK() || onlineRequest.Exception != null)
                {
                    FinishLoadRequest(LoadSource.None);
                    yield break;
                }
                
                req.Data = onlineResponse.Response.Data;
                // Only a non-empty body is written, so an empty response never replaces a cached
                // file.
                if (req.WriteCache && !req.LocalCachePath.IsNullOrEmpty() && req.Data != null && req.Data.Length > 0)
                    FileEx.WriteAllBytes(req.LocalCachePath, req.Data);
                FinishLoadRequest(LoadSource.Web);
            }


            void OnProgress(HTTPRequest originalRequest, long downloaded, long fileSize)
            {
                if (req.OnProgress != null)
                    req.OnProgress(req, downloaded, fileSize);

                progressMsg.WebPath = originalRequest.Uri.AbsoluteUri;
                progressMsg.TotalSize = fileSize;
                progressMsg.DownloadedSize = downloaded;
                progressMsg.Dispatch();
            }
            

            void FinishLoadRequest(LoadSource loadSource)
            {
                req.LoadSource = loadSource;
                // Fallback applies only after failure, when FallbackToCache is set and the file
                // exists; the reply then carries the stale file's bytes as OfflineCache.
                if (!req.Success && req.FallbackToCache && !req.LocalCachePath.IsNullOrEmpty() && File.Exists(req.LocalCachePath))
                {
                    req.Data = File.ReadAllBytes(req.LocalCachePath);
                    req.LoadSource = LoadSource.OfflineCache;
                }
            
                req.Reply();
                // Data is cleared after Reply so the request object does not keep the byte array
                // alive.
                req.Data = null;
            }
        }
    }
}
