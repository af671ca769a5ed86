using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServerStandIn;
using Melvezo;
using UnityEngine;
using UnityStandIn;
using Xunit;
using ZenviRen.AssetBundle;

namespace Program.Tests
{
    /// <summary>The start through the asset-bundle step, with the stand-in game server and its HTTP side as the asset server.</summary>
    public class AssetBundleTests
    {
        [Fact]
        public void StartDownloadsTheBundlesAndGoesOnToMainUI()
        {
            using var server = new StandInGameServer();
            server.Start();
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int httpPort = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using var http = new HttpSide(httpPort, "127.0.0.1:" + server.Port);
            http.Start();

            string dataRoot = Engine.DataRoot;
            Engine.Reset();
            Engine.DataRoot = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "AssetBundleTests-" + Guid.NewGuid().ToString("N"));
            try
            {
                StartScene.Build();
                // The bootstrap loads the shipped config; the start reads these addresses after its sub-scenes: point them here.
                bool pointed = false;
                for (int frame = 0; frame < 3000 && GameSystem.FindModule("MainUIModule") == null; frame++)
                {
                    Engine.Frame();
                    if (!pointed && GameSystem.IsInitialized && GameSystem.Config.Contain("ServerListAddress"))
                    {
                        pointed = true;
                        GameSystem.Config.Set("ServerListAddress", http.BaseUrl + "ServerList/{0}.json");
                        GameSystem.Config.Set("OverrideServerEndpoint", "127.0.0.1:" + server.Port);
                        GameSystem.Config.Set("OverrideAssetBundleServer", http.BaseUrl + "AssetBundles/");
                    }
                    Thread.Sleep(5);
                }

                // AssetBundleModule read the server's list, downloaded its bundles and sent StartPlayMessage after the tables
                // were read (PostAssetBundleInit); StartSceneModule then loaded MainUI from its bundle and registered its modules.
                var bundles = GameSystem.FindModule<AssetBundleModule>();
                Assert.Equal(AssetBundleModule.Status.ReadyFully, bundles.CurrentStatus);
                Assert.True(ZenviRen.Data.DB.IsInitialized);
                var mainUIBundle = new AssetBundleModule.ValidBundleQuery { BundleNameToCheckValidation = AssetBundleManager.BundleNameOfScene("MainUI") };
                Assert.True(mainUIBundle.Query() && mainUIBundle.IsValid);
                Assert.NotNull(GameSystem.FindModule("MainUIModule"));
                Assert.NotNull(GameSystem.FindModule("AttendanceCheckModule"));
            }
            finally
            {
                Engine.Quit();
                Engine.DataRoot = dataRoot;
            }
        }
    }
}
