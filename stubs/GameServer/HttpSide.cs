// The stand-in game server's HTTP side on loopback: the server list the title screen fetches (config ServerListAddress), the asset-bundle server, and static files.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace GameServerStandIn
{
    /// <summary>
    /// GET /serverlist or /ServerList/<version>.json (the config's ServerListAddress) answers {"Ios":[server],"Android":[server]} with one open server whose GameServer is
    /// this game server's endpoint and whose asset server is /AssetBundles/ (the config's OverrideAssetBundleServer too) and
    /// comics/DLC servers are under /files/ of this HTTP side. Any other path is a file under the static folder, if one was given.
    /// </summary>
    public class HttpSide : IDisposable
    {
        /// <summary>
        /// Serves HTTP on loopback through an HttpListener, whose requests a background thread
        /// started by Start handles one at a time. A path beginning with serverlist gets the JSON
        /// of ServerList, one under AssetBundles/ gets the AssetServer's bytes, and one under
        /// files/ gets a file from the static folder when its full path begins with that folder's.
        /// A request with no body gets 404, each response is closed even after a logged failure,
        /// and Dispose stops the listener so that GetContext throws and the loop returns.
        /// </summary>
        private readonly HttpListener listener = new HttpListener();
        private readonly string gameServerEndpoint;
        private readonly string staticFolder;
        private readonly AssetServer assets = new AssetServer();

        public int Port { get; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";

        public HttpSide(int port, string gameServerEndpoint, string staticFolder = null)
        {
            Port = port;
            this.gameServerEndpoint = gameServerEndpoint;
            this.staticFolder = staticFolder;
            listener.Prefixes.Add(BaseUrl);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "GameServer.Http" }.Start();
            Console.WriteLine("GameServer: HTTP on " + BaseUrl + " (server list: " + BaseUrl + "serverlist)");
        }

        public object ServerList()
        {
            var files = BaseUrl + "files/";
            var server = new
            {
                GameServer = gameServerEndpoint,
                Open = true,
                ClosedStartTime = 0,
                ClosedEndTime = 0,
                ServerName = "Local",
                AssetServer = BaseUrl + "AssetBundles/",
                ComicsServer = files + "comics/",
                TitleImageUrl = files + "title.png",
                LocalizationDLCServer = files + "dlc/",
                NoUsePlugInDownloader = true,
                WaitingLineServerAddress = string.Empty,
            };
            return new { Ios = new[] { server }, Android = new[] { server } };
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.WriteLine("GameServer: HTTP " + context.Request.Url + " failed: " + e.Message);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath.TrimStart('/');
            Console.WriteLine("GameServer: HTTP " + context.Request.HttpMethod + " /" + path);
            byte[] body = null;
            if (path.StartsWith("serverlist", StringComparison.OrdinalIgnoreCase))
            {
                body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(ServerList()));
                context.Response.ContentType = "application/json";
            }
            else if (path.StartsWith("AssetBundles/", StringComparison.Ordinal))
            {
                body = assets.Get(Uri.UnescapeDataString(path.Substring("AssetBundles/".Length)));
            }
            else if (staticFolder != null && path.StartsWith("files/", StringComparison.Ordinal))
            {
                var root = Path.GetFullPath(staticFolder);
                var file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(path.Substring("files/".Length))));
                if (file.StartsWith(root, StringComparison.Ordinal) && File.Exists(file)) body = File.ReadAllBytes(file);
            }
            if (body == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.StatusCode = 200;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        public void Dispose()
        {
            try { listener.Stop(); } catch (Exception) { }
        }
    }
}
