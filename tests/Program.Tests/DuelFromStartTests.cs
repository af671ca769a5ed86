using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.AI;
using GameServerStandIn;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;
using UnityStandIn;
using Xunit;
using ZenviRen.Data;
using ZenviRen;
using ZenviRen.Protocol;

namespace Program.Tests
{
    /// <summary>AI practice as the battle hub starts it: GoAIPractice, the deck choice, Story.StartAIPractice, SwitchToDuel, the Duel state.</summary>
    public class DuelFromStartTests
    {
        static Type Script(string name) => StartScene.Script(name);
        static IModule Find(string name) => GameSystem.FindModule(name);

        [Fact]
        public void AIPracticeFromTheBattleHubCreatesTheDuelInTheDuelState()
        {
            using var server = new StandInGameServer();
            server.Start();
            var errors = new List<string>();
            Action<string, string, LogType> onLog = (msg, stack, type) => { if (type == LogType.Exception) lock (errors) errors.Add(msg + stack); };
            Engine.Reset();
            Engine.DataRoot = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DuelFromStartTests-" + Guid.NewGuid().ToString("N"));
            Engine.LogReceived += onLog;
            try
            {
                StartScene.Build();
                // The start's own server-list step is kept off the network: the test connects and logs in below.
                Frames(errors, () => GameSystem.IsInitialized && GameSystem.Config.Contain("ServerListAddress"));
                GameSystem.Config.Set("ServerListAddress", string.Empty);
                Frames(errors, () => Find("SceneTransition") != null);
                // The deck choice popup's prefab (Prefabs/UI/Modal/DeckSelectPopup) is not shipped: the test picks the current deck, as its select button does.
                if (IxmeZa.BundleResources.Load<GameObject>("Prefabs/UI/Modal/DeckSelectPopup") == null)
                    GameSystem.Dispatcher.RegisterHandler<ZenviRen.UI.Modal.ModalModule.OpenDeckSelectPopup>(msg => msg.OnClickSelect());

                // ConnectRPC and the login of StartSceneModule, to the in-process server (as ServerTests does).
                var rpcType = Script("MVTCG.Network.RPCModule");
                rpcType.GetMethod("SetServerEndpoint").Invoke(null, new object[] { "127.0.0.1:" + server.Port });
                var rpc = (SilvervineRPC)Activator.CreateInstance(rpcType);
                GameSystem.RegisterModule((IModule)rpc);
                Frames(errors, () => Equals(rpcType.GetProperty("State").GetValue(rpc), SilvervineServerEngine.Connection.State.Idle));
                var account = Guid.NewGuid().ToString();
                var offset = new TimezoneOffset(TimeSpan.FromHours(9));
                Anonymous_NewUser.Ret created = null;
                rpc.Anonymous.NewUserAsync(LoginType.Local, account, string.Empty, "Tester", "profile_01", string.Empty, "ko", "2.7", "KR", "Android", "14",
                    "GooglePlay", "device", offset, string.Empty, r => created = r, e => throw new InvalidOperationException(e.msg));
                Frames(errors, () => created != null);
                DB.PreAssetBundleInit();
                DB.PostAssetBundleInit();
                // The server's side of a new account that the stand-in's NewUser lacks: the table's initial deck (InitialDeck) as the user's deck.
                var starter = DB.InitialDeckDataRepository.Get("StarterDeck");
                var doc = server.Users.Single().Document;
                long deckId = doc.Add(new DeckRow { deckName = starter.Name, leaderCard = LeaderName.FromRawValue(starter.LeaderCard), cards = JsonConvert.SerializeObject(starter.Cards) });
                doc.Add(new DeckStructureRow { deckIds = "[" + deckId + "]", defaultDeckId = deckId });
                Anonymous_LoginSession.Ret login = null;
                rpc.Anonymous.LoginSessionAsync(LoginType.Local, account, string.Empty, "ko", "KR", "Android", "14", "GooglePlay", new VersionInfo(2, 7), "device", offset,
                    string.Empty, r => login = r, e => throw new InvalidOperationException(e.msg));
                Frames(errors, () => login != null);
                var serverData = Find("ServerDataModule");
                serverData.GetType().GetMethod("Initialize").Invoke(serverData, new object[] { login.userId.Value, login.resyncList });
                // Registered by the start after its asset-bundle step (LoadSubScenesAfterAssetBundleReady), which this test skips.
                GameSystem.RegisterModule(new UserLevelDataModule());

                new MVStateModule.SwitchToState(MVStateModule.State.Battle).Dispatch();
                Frames(errors, () => Find("BattleModule") != null && !GameSystem.FindModule<ZenviRen.Presentation.SceneTransition>().InTransition());
                new ZenviRen.UI.Battle.BattleMessage.GoAIPractice().Dispatch(null);
                // Story.StartAIPractice, CreateDuelInternal, SwitchToDuel: Duel(BeginState), CreateDuelModules, InitDuel.
                Frames(errors, () => Find("AIModule") != null && GameSystem.FindModule<DuelModule>()?.Duel != null);
                Engine.RunFrames(60);

                Assert.Equal(MVStateModule.State.Duel, GameSystem.FindModule<MVStateModule>().CurrentState);
                foreach (var name in new[] { "DuelSceneMainModule", "PresentationInterpreter", "TriggerShotModule", "DuelSceneEndModule", "AIPracticeDuelModule", "TurnMarkerController" })
                    Assert.True(Find(name) != null, name + " is not registered");
                var duel = GameSystem.FindModule<DuelModule>().Duel;
                Assert.Equal((DuelParameter.DuelType.PVE, PlayerNo.Player1), (duel.DuelType, duel.MyPlayerNo));
                Assert.Equal((AIMode.Disable, AIMode.AIPractice), (duel.GetAIPlayer(PlayerNo.Player1).AIMode, duel.GetAIPlayer(PlayerNo.Player2).AIMode));
                Assert.Equal(("SHIELDCommander", "SHIELDTrainingHumanoid"), (duel.UserPlayer.Leader.Name, duel.OpponentPlayer.Leader.Name));
                foreach (var player in new[] { duel.UserPlayer, duel.OpponentPlayer })
                    Assert.Equal(starter.Cards.OrderBy(c => c), player.GetDeck().GetCards().Select(c => c.Name).OrderBy(c => c));
                // The start stops here, in the empty DuelScene: DuelSceneMainModule.InitializeDuel -> BattlefieldModule.Initialize finds no
                // "Battlefield" object, so the start presentation, DuelFactory.StartDuel and the presentation-driven turns never run.
            }
            finally
            {
                Engine.LogReceived -= onLog;
                Engine.Quit();
            }
        }

        static void Frames(List<string> errors, Func<bool> done)
        {
            for (int frame = 0; !done(); frame++)
            {
                Assert.True(frame < 1000, "not reached; last exception: " + errors.LastOrDefault());
                Engine.Frame();
                Thread.Sleep(5);
            }
        }
    }
}
