/*
 * Builds a small duel from an inline card set and two twelve-card decks, then drives it only
 * through the engine's action interface. Phases other than the main phase are ended with the
 * engine's own end-phase action, and main-phase moves are picked by the AI calculator from
 * candidate actions that validate. One test plays until the duel ends, and another plays a fixed
 * number of seeded steps and checks that the serialized duel resumes with the same turn, phase, HP
 * and board. Two tests run the resume flow against a test server, and parallel test execution is
 * disabled for the whole assembly.
 */
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;
using Newtonsoft.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>The duel rules engine: a duel from its own decks, played by the AI seat on both sides; a suspended duel resumed or cancelled.</summary>
    public class DuelTests
    {
        internal class CardFactory : ICardFactory
        {
            public Dictionary<string, CardData> Cards;
            public CardData GetCardData(CardDesc desc) => GetCardData(desc.Name);
            /// <summary>
            /// Unknown names fall back to the "Dummy" entry, so Cards must contain "Dummy" or such
            /// a lookup throws KeyNotFoundException.
            /// </summary>
            public CardData GetCardData(string name) => Cards.TryGetValue(name, out var c) ? c : Cards["Dummy"];
            public List<string> GetAllCardNames() => Cards.Keys.ToList();
        }

        /// <summary>
        /// Hands back the card factory so a test can pass the same card source to deserialization.
        /// </summary>
        internal static Duel NewDuel(out CardFactory factory)
        {
            // Newtonsoft accepts this single-quoted JSON; "Dummy" is the fallback card with cost 0
            // and 1 HP.
            factory = new CardFactory { Cards = JsonConvert.DeserializeObject<Dictionary<string, CardData>>(@"{
 'Dummy':  {'name':'Dummy','cardType':'MeleeCharacterCard','rarity':'Common','cost':0,'hp':1,'atk':0,'maxCardLevel':1},
 'Knight': {'name':'Knight','cardType':'MeleeCharacterCard','rarity':'Common','cost':1,'hp':300,'atk':100,'maxCardLevel':5},
 'Archer': {'name':'Archer','cardType':'RangeCharacterCard','rarity':'Rare','cost':2,'hp':200,'atk':150,'maxCardLevel':5},
 'Giant':  {'name':'Giant','cardType':'MeleeCharacterCard','rarity':'Epic','cost':3,'hp':500,'atk':200,'maxCardLevel':5}}") };
            var triggers = new TriggerTable { TriggerDataTable = JsonSheet<string, List<TriggerData>>.Deserialize("{}") };
            // Only Common rarity gets an enhance list here.
            var enhance = new CardLevelEnhanceTable(new Dictionary<CardRarity, List<int>> { { CardRarity.Common, new List<int> { 100, 110, 120 } } });
            var fragments = new TurnByCosmicFragmentTable(new Dictionary<string, TurnByCosmicFragmentData>());
            // Cycling by i % 3 over twelve cards gives each deck four each of Knight, Archer and
            // Giant.
            DeckInfo Deck(string name) => new DeckInfo(name, "Leader",
                Enumerable.Range(0, 12).Select(i => new CardInfo(new[] { "Knight", "Archer", "Giant" }[i % 3], 1)).ToList());
            // Every per-side array holds identical values for both seats, and both seats use
            // AIMode.Default.
            var p = new DuelParameter(DuelParameter.DuelType.PVE, PlayerNo.Player1,
                new[] { new Leader("LeaderA", 1000, false, null), new Leader("LeaderB", 1000, false, null) },
                new[] { 1000, 1000 }, new[] { 1000, 1000 }, new[] { Deck("A"), Deck("B") },
                new[] { AIMode.Default, AIMode.Default }, new[] { new AIScore(), new AIScore() }, 0, new[] { 1, 1 }, 0, new List<int> { 60 }, false);
            return new Duel(p, factory, triggers, enhance, fragments, new BattleConfigData { EnableTrigger = true });
        }

        // The AI seat's choice among the actions that validate, as AIBrain asks AICalculator.
        internal static IDuelAction Choose(Duel duel, PlayerNo pno)
        {
            var player = duel.GetPlayer(pno);
            // Candidates are an all-out attack, every hand card recruited into every slot, and
            // every occupied slot moved to each other slot.
            var candidates = new List<IDuelAction> { new AllOutAttackAction(pno) };
            foreach (var card in player.GetHand().GetCardList())
                foreach (var slot in Battlefield.GetSlotEnumList())
                    candidates.Add(new DuelActionRecruitCharacter(pno, card.CardId, slot));
            foreach (var slot in duel.Battlefield.GetCharacterSlots(pno))
                foreach (var to in Battlefield.GetSlotEnumList())
                    if (to != slot.SlotEnum) candidates.Add(new DuelActionMoveCharacter(pno, slot.SlotEnum, to));
            // Filtering first means the calculator only scores actions that validate, and it is
            // not called at all when none do.
            candidates = candidates.Where(c => c.Validate(duel)).ToList();
            var chosen = candidates.Count == 0 ? null : AICalculator.CalculateAction(duel, pno, duel.GetAIPlayer(pno), ref candidates);
            if (chosen != null) return chosen;
            // Before ending the phase the AI replaces the cards it can't afford (AIBrain.ChangeUnusableCards), so a full hand doesn't stall.
            var ids = player.GetHand().GetCardList().Where(c => c.IsAbleToReplace() && player.GetCardCost(c.CardCost) > player.ResourceCount).Select(c => c.CardId).ToList();
            var replace = new ReplaceCard(pno, ids);
            // With nothing to replace, or a replace that fails validation, the seat ends its main
            // phase instead.
            return ids.Count > 0 && replace.Validate(duel) ? replace : new DuelActionEndMainPhase(pno);
        }

        [Fact]
        public void DuelIsPlayedTurnByTurnToAWinner()
        {
            var duel = NewDuel(out _);
            duel.ExecuteAction(new DuelActionStartDuel(PlayerNo.Player1));
            // The 2000-step cap bounds the loop if the duel never ends, in which case the
            // assertion below fails.
            for (int steps = 0; !duel.IsDuelEnd && steps < 2000; steps++)
            {
                var action = duel.Phase != Phase.MainPhase ? Duel.CreateEndPhaseAction(duel.TurnSide, duel.Phase, false) : Choose(duel, duel.TurnSide);
                // This passes the action as its type name plus JSON text rather than as the
                // object, so every action goes through that overload.
                duel.ExecuteAction(action.GetType().Name, JsonConvert.SerializeObject(action));
            }
            Assert.True(duel.IsDuelEnd);
            var loser = duel.Winner == PlayerNo.Player1 ? PlayerNo.Player2 : PlayerNo.Player1;
            // If the loser still has HP left, the winner must have strictly more HP.
            Assert.True(duel.GetPlayer(loser).HP <= 0 || duel.GetPlayer(duel.Winner).HP > duel.GetPlayer(loser).HP);
        }

        [Fact]
        public void ADuelAsTheServerSerializesItIsResumedWithItsBoard()
        {
            // Seeding the shared random source makes the 40 steps below play out the same on each
            // run.
            Melvezo.RandomEx.Random = new System.Random(1);
            var duel = NewDuel(out var factory);
            duel.ExecuteAction(new DuelActionStartDuel(PlayerNo.Player1));
            for (int steps = 0; steps < 40; steps++)
                duel.ExecuteAction(duel.Phase != Phase.MainPhase ? Duel.CreateEndPhaseAction(duel.TurnSide, duel.Phase, false) : Choose(duel, duel.TurnSide));
            // The server's text names the engine's own assemblies, which DeserializeServerDuel maps to Assembly-CSharp.
            var text = duel.Serialize().Replace("Assembly-CSharp", "EvtaRel");
            // ResumeDuel is looked up by name in Duel's assembly and invoked by reflection.
            var resume = typeof(Duel).Assembly.GetType("ZenviRen.ResumeDuel").GetMethod("DeserializeServerDuel");
            var resumed = (Duel)resume.Invoke(null, new object[] { text, factory, duel.TriggerTable, duel.CardEnhanceTable });
            // Lists each occupied slot as slot:name/hp, Player1 first, so order and contents must
            // both match.
            string Board(Duel d) => string.Join(",", d.Battlefield.GetCharacterSlots(PlayerNo.Player1).Concat(d.Battlefield.GetCharacterSlots(PlayerNo.Player2))
                .Select(s => s.SlotEnum + ":" + s.GetCharacter().CardData.name + "/" + s.GetCharacter().GetHp()));
            // Requires a non-empty board so the comparison below cannot pass on two empty boards.
            Assert.NotEmpty(duel.Battlefield.GetCharacterSlots(PlayerNo.Player1));
            Assert.Equal((duel.Turn, duel.Phase, duel.GetPlayer(PlayerNo.Player2).HP, Board(duel)), (resumed.Turn, resumed.Phase, resumed.GetPlayer(PlayerNo.Player2).HP, Board(resumed)));
        }

        [Fact]
        public void CancellingASuspendedChallengeDuelReportsItConceded()
        {
            ServerTests.WithServer((server, rpc) =>
            {
                // The game data is initialised in both steps before the resume flow runs.
                ZenviRen.Data.DB.PreAssetBundleInit();
                ZenviRen.Data.DB.PostAssetBundleInit();
                var duel = NewDuel(out _);
                duel.ExecuteAction(new DuelActionStartDuel(PlayerNo.Player1));
                // The Challenge duel type makes the room info lead to the Challenge_FinishDuel
                // call below.
                var room = new ZenviRen.Protocol.PVPRoomInfo { duelType = ZenviRen.Protocol.DuelType.Challenge };
                server.Host.Register("PVPRoom_GetPVPRoomBasicInfo", (s, a) => new { roomInfo = room });
                // The resume call returns the live duel serialized with the same assembly-name
                // replacement as the test above.
                server.Host.Register("PVPRoom_ResumeDuel", (s, a) => new { roomInfo = room, serializedDuel = duel.Serialize().Replace("Assembly-CSharp", "EvtaRel") });
                ZenviRen.Protocol.PVPResult? reported = null;
                // Captures the result sent with the finish call so the test can assert that Cancel
                // reported a concession.
                server.Host.Register("Challenge_FinishDuel", (s, a) => { reported = a["result"].ToObject<ZenviRen.Protocol.PVPResult>(); return new { }; });
                ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage dialogue = null;
                // Captures the dialogue the resume flow opens, so the test can press its Cancel
                // action.
                Melvezo.GameSystem.Dispatcher.RegisterHandler<ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage>(msg => dialogue = msg);

                // The start offers the suspended duel; the player presses Cancel, which concedes it.
                typeof(Duel).Assembly.GetType("ZenviRen.ResumeDuel").GetMethod("ShowResumeServerDuelModal").Invoke(null, null);
                // Pumps the RPC loop until the dialogue has been dispatched; dialogue is null
                // before that.
                ServerTests.Pump(rpc, () => dialogue != null);
                dialogue.OnCancelAction();
                // Cancelling starts server calls, so the loop is pumped again until the finish
                // call arrives.
                ServerTests.Pump(rpc, () => reported != null);
                Assert.Equal(ZenviRen.Protocol.PVPResult.Concede, reported);
            });
        }

        [Fact]
        public void ASuspendedServerDuelWhoseRoomCannotBeReadLeavesTheStartForTheMainMenu()
        {
            ServerTests.WithServer((server, rpc) =>
            {
                // The room-info call fails with a logic error instead of returning a room.
                server.Host.Register("PVPRoom_GetPVPRoomBasicInfo", (s, a) => throw new SilvervineServerEngine.Server.LogicErrorException("NO_ROOM"));
                MVStateModule.SwitchToState switched = null;
                Melvezo.GameSystem.Dispatcher.RegisterHandler<MVStateModule.SwitchToState>(msg => switched = msg);
                typeof(Duel).Assembly.GetType("ZenviRen.ResumeDuel").GetMethod("ShowResumeServerDuelModal").Invoke(null, null);
                // Pumps until a state switch is dispatched, and that switch must target the main
                // menu.
                ServerTests.Pump(rpc, () => switched != null);
                Assert.Equal(MVStateModule.State.MainMenu, switched.State);
            });
        }

        [Fact]
        public void CrossIsAnyDiagonalWhileCrossNeighborIsTheAdjacentOne()
        {
            // From Slot1, IsCross holds for both Slot9 and Slot5, while IsCrossNeighbor rejects
            // Slot9.
            Assert.True(SlotEnum.Slot1.IsCross(SlotEnum.Slot9));
            Assert.False(SlotEnum.Slot1.IsCrossNeighbor(SlotEnum.Slot9));
            Assert.True(SlotEnum.Slot1.IsCross(SlotEnum.Slot5));
        }
    }
}
