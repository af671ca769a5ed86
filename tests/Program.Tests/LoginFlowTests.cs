using System;
using System.Linq;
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
    /// <summary>The start with the stand-in game server (and its HTTP side as the asset server): a known account to the main menu, a new one into the tutorial.</summary>
    public class LoginFlowTests
    {
        [Fact]
        public void KnownAccountGoesFromLoginToTheMainMenu()
        {
            using var server = new StandInGameServer();
            var token = Guid.NewGuid().ToString();
            server.CreateUser(token, "Tester", "profile_01");
            RunStart(server, token, () => GameSystem.FindModule("MainMenuModule") != null, () =>
            {
                // TryLogin_other: SwitchToState(MainMenu) -> SceneTransition -> MainMenuScene -> MainMenu's BeginState modules.
                Assert.Equal(MVStateModule.State.MainMenu, GameSystem.FindModule<MVStateModule>().CurrentState);
                Assert.Equal("MainMenuScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.NotNull(GameSystem.FindModule("DeckSelector"));
                Assert.Null(GameSystem.FindModule("JoinBattleLineModule"));
            });
        }

        [Fact]
        public void NewAccountGoesFromLoginIntoTheTutorialComics()
        {
            using var server = new StandInGameServer();
            RunStart(server, null, () => GameSystem.FindModule("ComicsBookModule") != null, () =>
            {
                // LoginSession answered NO_SUCH_USER for the device's new token: no account yet; JoinBattleLineModule took over the
                // start and played the first comics (STARTED, no skip offered) in the CampaignComics state. With the comics scene
                // empty, ComicsBookModule finds no pages or buttons: the first run ends there (see the log).
                // On the way: AssetBundleModule read the server's bundle list, downloaded the bundles and sent StartPlayMessage once the
                // tables were read (PostAssetBundleInit); StartSceneModule loaded MainUI from its bundle and registered its modules.
                Assert.Equal(AssetBundleModule.Status.ReadyFully, GameSystem.FindModule<AssetBundleModule>().CurrentStatus);
                Assert.True(ZenviRen.Data.DB.IsInitialized);
                var mainUIBundle = new AssetBundleModule.ValidBundleQuery { BundleNameToCheckValidation = AssetBundleManager.BundleNameOfScene("MainUI") };
                Assert.True(mainUIBundle.Query() && mainUIBundle.IsValid);
                Assert.NotNull(GameSystem.FindModule("MainUIModule"));
                Assert.NotNull(GameSystem.FindModule("AttendanceCheckModule"));
                Assert.Empty(server.Users);
                Assert.NotEmpty(PlayerPrefs.GetString("token"));
                Assert.True(ZenviRen.JoinBattleLineModule.IsTutorial);
                Assert.Equal(MVStateModule.State.CampaignComics, GameSystem.FindModule<MVStateModule>().CurrentState);
                Assert.Equal("StoryCH1Comics_P1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            });
        }

        [Fact]
        public void TheCampaignGoesOnFromTheFirstStageNotCleared()
        {
            // The stage the main menu offers next (MainMenuModule, MoveToHelper) and the one the tutorial's LoadProgress opens.
            var manager = new ZenviRen.Data.CampaignStageDataManager { stageDataTable = new() };
            foreach (var (id, state) in new[] { (1, ZenviRen.StageState.Cleared), (2, ZenviRen.StageState.ToClear), (3, ZenviRen.StageState.NotCleared) })
            {
                manager.stageDataTable[id] = new ZenviRen.Data.CampaignStageData { ID = id };
                manager.stageDataTable[id].ClearData.State = state;
            }
            Assert.Equal(2, manager.GetSucceedingStageID());
            foreach (var stage in manager.stageDataTable.Values)
                stage.ClearData.State = ZenviRen.StageState.Cleared;
            Assert.Equal(3, manager.GetSucceedingStageID()); // all cleared: the last
        }

        /// <summary>The Player's start (first scene, frames) with the shipped config's addresses pointed at an in-process server.</summary>
        internal static void RunStart(StandInGameServer server, string token, Func<bool> reached, Action check)
        {
            server.Start();
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int httpPort = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using var http = new HttpSide(httpPort, "127.0.0.1:" + server.Port);
            http.Start();
            string dataRoot = Engine.DataRoot;
            var thrown = new System.Collections.Generic.List<string>();
            Action<string, string, LogType> onLog = (msg, stack, type) => { if (type == LogType.Exception) thrown.Add(msg + "\n" + stack); };
            Engine.Reset();
            Engine.LogReceived += onLog;
            Engine.DataRoot = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "LoginFlowTests-" + Guid.NewGuid().ToString("N"));
            if (token != null) PlayerPrefs.SetString("token", token);
            try
            {
                StartScene.Build();
                bool pointed = false;
                for (int frame = 0; !reached(); frame++)
                {
                    Assert.True(frame < 3000, "not reached: " + Boot.Progress());
                    Engine.Frame();
                    if (!pointed && GameSystem.IsInitialized && GameSystem.Config.Contain("ServerListAddress"))
                    {
                        pointed = true;
                        foreach (var key in GameSystem.Config.KeyValues.Keys.ToList())
                            GameSystem.Config.Set(key, GameSystem.Config.Get(key).Replace("127.0.0.1:18080", "127.0.0.1:" + httpPort).Replace("127.0.0.1:18090", "127.0.0.1:" + server.Port));
                    }
                    Thread.Sleep(5);
                }
                check();
                // The start's own views, tables and tutorial behaviour are all there: none of these throws on the way.
                foreach (var site in new[] { "TutorialModule.ResetObjects", "WaitingIndicatorModule.OnRegistered", "DownloadConfirmWindowController", "CollectionModule", "DB." })
                    Assert.DoesNotContain(thrown, e => e.Contains(site));
            }
            finally
            {
                Engine.LogReceived -= onLog;
                Engine.Quit();
                Engine.DataRoot = dataRoot;
            }
        }
    }
}
