/*
 * The client's RPCModule is run against a StandInGameServer on a local port. WithServer starts the
 * server, resets the Engine and GameSystem, connects with Connect and cleans GameSystem up
 * afterwards, while Pump advances frames and the RPC module until a condition holds. Call turns an
 * async RPC method into a blocking call that returns the reply or throws with the LogicError's
 * msg. One test walks the version check, a refused login, a new user and a login whose resync list
 * fills ServerDataModule; the other applies the server's executions for a timed-out phase to a PvP
 * duel. ScreenModuleTests use WithServer and Pump as well.
 */
using System;
using System.Reflection;
using System.Threading;
using EvtaRel;
using GameServerStandIn;
using Melvezo;
using UnityStandIn;
using Xunit;
using ZenviRen.Protocol;

namespace Program.Tests
{
    /// <summary>The calls of the start and of a PvP duel, from the client's own RPCModule and SilvervineConnection to the stand-in game server.</summary>
    public class ServerTests
    {
        /// <summary>
        /// Non-public game types are looked up by name in this assembly.
        /// </summary>
        static readonly Assembly Game = typeof(SilvervineRPC).Assembly;

        [Fact]
        public void LoginCallsOfTheStartReachTheStandInServer()
        {
            WithServer((server, rpc) =>
            {
                var serverData = (IModule)Activator.CreateInstance(Game.GetType("MVTCG.Network.ServerDataModule"), true);
                GameSystem.RegisterModule(serverData);

                var version = new VersionInfo(2, 7);
                Assert.True(Call<Anonymous_IsAvailableVersion.Ret>(rpc, (ok, err) => rpc.Anonymous.IsAvailableVersionAsync(version, ok, err)).isAvailable);

                var account = Guid.NewGuid().ToString();
                var offset = new TimezoneOffset(TimeSpan.FromHours(9));
                // The same login delegate is used twice: before the user exists and after NewUser.
                Action<Action<Anonymous_LoginSession.Ret>, Action<LogicError>> login = (ok, err) => rpc.Anonymous.LoginSessionAsync(LoginType.Local, account,
                    string.Empty, "ko", "KR", "Android", "14", "GooglePlay", version, "device", offset, string.Empty, ok, err);
                // Before NewUser the server answers with a LogicError whose msg is NO_SUCH_USER,
                // and Call throws it as the exception message.
                var error = Assert.Throws<InvalidOperationException>(() => Call(rpc, login));
                Assert.Equal("NO_SUCH_USER", error.Message);

                // NewUser with the same account creates Tester, which the second login then finds.
                var created = Call<Anonymous_NewUser.Ret>(rpc, (ok, err) => rpc.Anonymous.NewUserAsync(LoginType.Local, account, string.Empty, "Tester", "profile_01",
                    string.Empty, "ko", "2.7", "KR", "Android", "14", "GooglePlay", "device", offset, string.Empty, ok, err));
                Assert.Equal("Tester", created.userName);

                var loggedIn = Call(rpc, login);
                Assert.Equal(created.userId, loggedIn.userId);
                Assert.NotEmpty(loggedIn.resyncList);
                // FinishLogin of LoginModule: the user's document from the resync list.
                serverData.GetType().GetMethod("Initialize").Invoke(serverData, new object[] { loggedIn.userId.Value, loggedIn.resyncList });
                var user = (UserDocument)serverData.GetType().GetProperty("User").GetValue(serverData);
                var row = user.Account.TryRead();
                // The offset of 9 hours is stored as "+09:00".
                Assert.Equal(("Tester", "profile_01", "+09:00"), (row.userName, row.profileImage, row.timezoneOffset.RawValue));
                Assert.NotNull(user.Money.ReadByKey(MoneyType.Gold));
            });
        }

        [Fact]
        public void TheServersExecutionsOfAFinalActionAreAppliedToThePvpDuel()
        {
            WithServer((server, rpc) =>
            {
                RandomEx.Random = new Random(1);
                var duel = DuelTests.NewDuel(out _);
                duel.ExecuteAction(new EvtaRel.Duel.Action.DuelActionStartDuel(PlayerNo.Player1));
                // Phases end until the main phase of whoever holds the turn.
                while (duel.Phase != Phase.MainPhase)
                    duel.ExecuteAction(EvtaRel.Duel.Duel.CreateEndPhaseAction(duel.TurnSide, duel.Phase));
                var pvp = (ZenviRen.DuelModule)Activator.CreateInstance(Game.GetType("ZenviRen.RandomPvpModule"), true);
                GameSystem.RegisterModule(pvp);
                pvp.RecoverDuel(duel);
                // The turn timer runs out (TurnMarkerController.EndTurnByTimeout): the server plays the end of the phase and tells the client.
                var timeout = duel.CreateEndPhaseAction(true);
                // A clone plays the timeout, so the server's reply holds its executions while the
                // client's duel stays in the main phase until they are applied.
                var played = ((EvtaRel.Duel.Duel)duel.Clone()).ExecuteAction(timeout.GetType().Name, Newtonsoft.Json.JsonConvert.SerializeObject(timeout));
                server.Host.Register("PVPRoom_GetDuelExecution", (s, a) => new { executions = played });
                pvp.GetType().GetMethod("AddDuelActionAndIgnoreOtherAction").Invoke(pvp, new object[] { timeout });
                ((MessageBase)Game.GetType("ZenviRen.DuelMessage").GetMethod("Parse").Invoke(null, new object[] { "[\"new_execution\",1]" })).Dispatch();
                // ignoreDuelAction is declared on the module's base type, hence BaseType; Pump
                // waits until it is false again.
                var ignoring = pvp.GetType().BaseType.GetField("ignoreDuelAction", BindingFlags.NonPublic | BindingFlags.Instance);
                Pump(rpc, () => !(bool)ignoring.GetValue(pvp));
                // The client's duel has left the main phase, so the server's executions were
                // applied to it.
                Assert.NotEqual(Phase.MainPhase, duel.Phase);
            });
        }

        /// <summary>The body with a started stand-in server and, on a fresh game system, an RPC module connected to it.</summary>
        internal static void WithServer(Action<StandInGameServer, SilvervineRPC> body)
        {
            // The server is disposed when the method ends, after GameSystem.Cleanup has run in the
            // finally block.
            using var server = new StandInGameServer();
            server.Start();
            Engine.Reset();
            GameSystem.Initialize();
            try { body(server, Connect(server)); }
            finally { GameSystem.Cleanup(); }
        }

        // ConnectRPC of StartSceneModule: the endpoint, a new RPCModule, frames until the handshake is done.
        internal static SilvervineRPC Connect(StandInGameServer server)
        {
            // CommonConfig is loaded before the endpoint is set and the module is created.
            GameSystem.Config.Load(UnityEngine.Resources.Load<ConfigAsset>("CommonConfig"));
            var rpcType = Game.GetType("MVTCG.Network.RPCModule");
            rpcType.GetMethod("SetServerEndpoint").Invoke(null, new object[] { "127.0.0.1:" + server.Port });
            var rpc = (SilvervineRPC)Activator.CreateInstance(rpcType);
            GameSystem.RegisterModule((IModule)rpc);
            // The connection counts as ready once RPCModule.State reads Idle.
            Pump(rpc, () => Equals(rpcType.GetProperty("State").GetValue(rpc), SilvervineServerEngine.Connection.State.Idle));
            return rpc;
        }

        internal static void Pump(SilvervineRPC rpc, Func<bool> done)
        {
            // done is checked before each frame, so a condition already true costs no frame; after
            // 500 frames, 10 ms apart, the assertion fails the test.
            for (int frame = 0; !done(); frame++)
            {
                Assert.True(frame < 500, "no answer from the stand-in server");
                Engine.Frame();
                ((IModule)rpc).Update();
                Thread.Sleep(10);
            }
        }

        /// <summary>An async call as the modules make it, answered within the frames; a LogicError throws with its msg.</summary>
        static T Call<T>(SilvervineRPC rpc, Action<Action<T>, Action<LogicError>> send) where T : class
        {
            T reply = null;
            LogicError error = null;
            // The callbacks only store the result, and Pump runs until one of them has been
            // called.
            send(r => reply = r, e => error = e);
            Pump(rpc, () => reply != null || error != null);
            // An error takes precedence over a reply; T is a class, so a null reply means no
            // answer has come yet.
            return error == null ? reply : throw new InvalidOperationException(error.msg);
        }
    }
}
