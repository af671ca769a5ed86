/*
 * Builds a duel from the shipped data tables and plays it to its end, with AIBrain choosing every
 * main-phase action for both seats. DB is initialized after two modules are created by reflection
 * and registered; the two sample decks and their leaders then feed DuelParameterFactory, and a
 * bare DuelModule subclass creates the Duel. The test checks that each seat's deck matches its
 * sample, then steps the duel until it ends and checks that the winner is consistent with both
 * leaders' HP. The shared Engine, GameSystem and RandomEx state is reset first, and GameSystem is
 * cleaned up in finally.
 */
using System;
using System.Linq;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;
using Melvezo;
using Newtonsoft.Json;
using UnityStandIn;
using Xunit;
using ZenviRen.Data;
using ZenviRen.DuelScene;

namespace Program.Tests
{
    /// <summary>The duel as the program joins it: the shipped tables through DB, DuelParameterFactory, DuelModule.CreateDuel, the seats played by AIBrain.</summary>
    public class DataDuelTests
    {
        /// <summary>Only to call DuelModule.CreateDuel; the seats are played here.</summary>
        class Seats : ZenviRen.DuelModule
        {
            /// <summary>
            /// These overrides do nothing, because the test executes each action on the Duel
            /// itself.
            /// </summary>
            public override void GiveUpDuel() { }
            public override void Finish(ZenviRen.Protocol.PVPResult result, Action success, Action failed) { }
            public override void AddDuelAction(IDuelAction action) { }
        }

        /// <summary>The seat's action as AIModule gets it: AIBrain.Think run to its end (its nested routines stepped innermost first).</summary>
        static IDuelAction Think(Duel duel, PlayerNo pno)
        {
            var brain = new AIBrain(duel, pno, duel.GetAIPlayer(pno));
            var routines = new System.Collections.Generic.Stack<System.Collections.IEnumerator>();
            routines.Push(brain.Think());
            while (routines.Count > 0)
            {
                // A finished routine is popped so its parent resumes; a yielded IEnumerator is
                // pushed and runs to its end before its parent steps again. Any other yielded
                // value is stepped past without waiting.
                if (!routines.Peek().MoveNext()) routines.Pop();
                else if (routines.Peek().Current is System.Collections.IEnumerator inner) routines.Push(inner);
            }
            return brain.SelectedAction;
        }

        [Fact]
        public void SampleDecksFromTheShippedDataArePlayedToAWinner()
        {
            Engine.Reset();
            GameSystem.Initialize();
            try
            {
                // DuelParameterFactory marks the decks' cards seen through CardModule (no user: nothing to send).
                foreach (var name in new[] { "MVTCG.Network.ServerDataModule", "ZenviRen.CardModule" })
                    GameSystem.RegisterModule((IModule)Activator.CreateInstance(typeof(DB).Assembly.GetType(name), true));
                DB.PreAssetBundleInit();
                DB.PostAssetBundleInit();
                Assert.True(DB.IsInitialized);
                // The fixed seed makes the shuffles and the AI's choices repeat from run to run.
                RandomEx.Random = new Random(1);

                var samples = new[] { InitialDeckDataRepository.SampleDeckName1, InitialDeckDataRepository.SampleDeckName2 }.Select(DB.InitialDeckDataRepository.Get).ToArray();
                var leaders = samples.Select(s => DB.LeaderDataRepository.CreateLogicLeader(s.LeaderCard, DB.LeaderDataRepository.Find(s.LeaderCard).DefaultHp)).ToArray();
                // If the constants table has no LeaderHpDefault, 1000 is used for both seats.
                int hp = DB.CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
                var modes = new[] { AIMode.Default, AIMode.Default };
                var parameter = DuelParameterFactory.Create(DuelParameter.DuelType.PVE, PlayerNo.Player1, leaders, new[] { hp, hp },
                    samples.Select(s => (DeckInfo)s).ToArray(), modes, modes.Select(DB.AIDataRepository.GetAIScore).ToArray(), 0, new[] { 1, 1 }, 2);
                var seats = new Seats();
                seats.CreateDuel(parameter);
                var duel = seats.Duel;

                foreach (var (pno, sample) in new[] { (PlayerNo.Player1, samples[0]), (PlayerNo.Player2, samples[1]) })
                {
                    var names = duel.GetPlayer(pno).GetDeck().GetCards().Select(c => c.Name).OrderBy(n => n).ToList();
                    Assert.NotEmpty(names);
                    // Both lists are sorted, so card order is ignored but each duplicate count
                    // must match.
                    Assert.Equal(sample.Cards.OrderBy(n => n), names);
                    // Each card's name must look itself up to card data carrying the same name.
                    Assert.All(names, n => Assert.Equal(n, DB.CardDataRepository.GetCardData(n).name));
                }

                duel.ExecuteAction(new DuelActionStartDuel(PlayerNo.Player1));
                // The 3000-step cap turns a duel that never ends into a failed assert instead of a
                // hang.
                for (int steps = 0; !duel.IsDuelEnd && steps < 3000; steps++)
                {
                    var action = duel.Phase != Phase.MainPhase ? Duel.CreateEndPhaseAction(duel.TurnSide, duel.Phase, false) : Think(duel, duel.TurnSide);
                    // The action goes through the type-name and JSON overload, so it must survive
                    // Newtonsoft serialization.
                    duel.ExecuteAction(action.GetType().Name, JsonConvert.SerializeObject(action));
                }
                Assert.True(duel.IsDuelEnd);
                var loser = duel.Winner == PlayerNo.Player1 ? PlayerNo.Player2 : PlayerNo.Player1;
                // The loser's HP is at or below zero, or the winner has more HP. For example, 0
                // against 300 passes, 200 against 300 passes, and 300 against 300 fails.
                Assert.True(duel.GetPlayer(loser).HP <= 0 || duel.GetPlayer(duel.Winner).HP > duel.GetPlayer(loser).HP);
            }
            finally
            {
                // Cleanup runs even when an assert fails, so the registered modules do not carry
                // into other tests.
                GameSystem.Cleanup();
            }
        }
    }
}
