/*
 * Every test starts a duel from DuelTests.NewDuel with RandomEx seeded to 1 and drives it through
 * small helpers. ToMain ends phases until a player's main phase, and Recruit places that player's
 * first hand card in a slot. Apply processes a list of executions from DuelCalculator,
 * TriggerAction or SlotConditionFactory, and At reads the character in a slot. The rules checked
 * are combat on a move, moves and swaps, line attacks, the draw phase and turn change, locked
 * slots, an objective's counting, duel end, a healing slot condition, a token portal and
 * reflection conditions. Each step acts on the state the previous steps left, so the order of
 * calls within a test matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using EvtaRel.Duel.Objective;
using Melvezo;
using Xunit;
using static EvtaRel.SlotEnum;

namespace Program.Tests
{
    /// <summary>The rules the duel rests on (DuelCalculator through the actions), on a duel from DuelTests' decks.</summary>
    public class RuleTests
    {
        const PlayerNo P1 = PlayerNo.Player1, P2 = PlayerNo.Player2;

        static Duel Started()
        {
            // A fixed seed makes every use of RandomEx in NewDuel and in the actions after it
            // repeat on each run, so the card Recruit takes and the duel's course stay the same.
            RandomEx.Random = new System.Random(1);
            var duel = DuelTests.NewDuel(out _);
            duel.ExecuteAction(new DuelActionStartDuel(P1));
            return duel;
        }

        // Ends phases (the other side passes its main phase) until it is pno's main phase.
        static void ToMain(Duel duel, PlayerNo pno)
        {
            // At most 20 phase ends are tried, each for the side whose turn it is; if the wanted
            // main phase is not reached, the assertion after the loop fails the test.
            for (int i = 0; i < 20 && !(duel.TurnSide == pno && duel.Phase == Phase.MainPhase); i++)
                duel.ExecuteAction(Duel.CreateEndPhaseAction(duel.TurnSide, duel.Phase));
            Assert.True(duel.TurnSide == pno && duel.Phase == Phase.MainPhase);
        }

        static Character Recruit(Duel duel, PlayerNo pno, SlotEnum slot)
        {
            ToMain(duel, pno);
            // Resources are set before every recruit, whatever earlier turns spent, and Validate
            // is asserted so that a refused recruit fails here rather than later.
            duel.ProcessDuelExecution(new SetPlayerResourceCount(pno, 3, 0));
            var action = new DuelActionRecruitCharacter(pno, duel.GetPlayer(pno).GetHand().GetCardList()[0].CardId, slot);
            Assert.True(action.Validate(duel));
            duel.ExecuteAction(action);
            // The character is read back from the slot, so callers get the Character as placed,
            // with the CardId the later assertions compare.
            return At(duel, slot);
        }

        /// <summary>
        /// Executions are processed one at a time, in list order.
        /// </summary>
        static void Apply(Duel duel, List<IExecution> executions) => executions.ForEach(duel.ProcessDuelExecution);

        static Character At(Duel duel, SlotEnum slot) => duel.Battlefield.GetSlot(slot).GetCharacter();

        [Fact]
        public void DamageLowersHpAndAMoveOntoAnEnemyTradesBlowsAndRemovesTheBeatenOne()
        {
            var duel = Started();
            var attacker = Recruit(duel, P1, Slot1);
            var defender = Recruit(duel, P2, Slot2);
            ToMain(duel, P1);
            // The attacker's HP is raised by 1000 so that it survives the defender's blow and can
            // be found in Slot2 afterwards.
            Apply(duel, DuelCalculator.CreateHpEnhanceExecutions(duel, attacker.CardId, 1000));
            // Damage of HP - 1 leaves the defender on exactly 1 HP, so any blow from the move
            // beats it.
            Apply(duel, DuelCalculator.CreateDamageExecutions(duel, null, defender.CardId, defender.GetHp() - 1, false, AttackedType.Trigger));
            Assert.Equal(1, At(duel, Slot2).GetHp());
            // Both values are read before the move: the attacker's HP is expected to drop by
            // exactly the defender's attack.
            var (attackerHp, counter) = (At(duel, Slot1).GetHp(), At(duel, Slot2).GetAttack());

            // Moving from Slot1 onto the enemy in Slot2 trades blows; the beaten defender goes to
            // its owner's used zone and the attacker takes Slot2, leaving Slot1 empty.
            duel.ExecuteAction(new DuelActionMoveCharacter(P1, Slot1, Slot2));
            Assert.Null(duel.Battlefield.FindCharacter(defender.CardId));
            Assert.Contains(defender.CardId, duel.GetPlayer(P2).GetUsedZone().GetCardList().Select(c => c.CardId));
            Assert.Null(At(duel, Slot1));
            Assert.Equal((attacker.CardId, attackerHp - counter), (At(duel, Slot2).CardId, At(duel, Slot2).GetHp()));
        }

        [Fact]
        public void ACharacterMovesToANeighbouringEmptySlotAndASwapExchangesTwo()
        {
            var duel = Started();
            var a = Recruit(duel, P1, Slot1);
            var b = Recruit(duel, P1, Slot2);
            ToMain(duel, P1);
            Assert.False(new DuelActionMoveCharacter(P1, Slot1, Slot3).Validate(duel)); // two away, no move trigger
            Assert.False(new DuelActionMoveCharacter(P1, Slot1, Slot2).Validate(duel)); // onto its own side
            // Slot5 is empty and counts as a neighbour of Slot1, so the move is allowed; the
            // DrawPhase asserted next shows that the move also ended the main phase.
            duel.ExecuteAction(new DuelActionMoveCharacter(P1, Slot1, Slot5));
            Assert.Null(At(duel, Slot1));
            Assert.Equal((a.CardId, Phase.DrawPhase), (At(duel, Slot5).CardId, duel.Phase));

            // With both slots occupied, the swap exchanges the characters: b goes to Slot5 and a
            // to Slot2.
            Apply(duel, DuelCalculator.CreateSwapExecutions(duel, Slot5, Slot2));
            Assert.Equal((b.CardId, a.CardId), (At(duel, Slot5).CardId, At(duel, Slot2).CardId));
            Apply(duel, DuelCalculator.CreateSwapExecutions(duel, Slot1, Slot2)); // with an empty slot: a move
            Assert.Equal(a.CardId, At(duel, Slot1).CardId);
            Assert.Null(At(duel, Slot2));
        }

        [Fact]
        public void ALineFullOfOnePlayersCharactersAttacksTheOpposingLeaderOnceItIsMade()
        {
            var duel = Started();
            // Each Recruit calls ToMain, so the loop waits for a new main phase of Player1 before
            // every placement, passing turns in between.
            foreach (var slot in new[] { Slot1, Slot4, Slot7, Slot11 })
                Recruit(duel, P1, slot);
            Recruit(duel, P2, Slot10);
            ToMain(duel, P1);
            // Lane 1-4-7-10 is full but mixed; diagonal 7-11 has only two slots.
            Assert.Empty(DuelCalculator.GetMatchedSlots(duel, P1, true, true, true));
            Assert.False(new AllOutAttackAction(P1).Validate(duel));

            Recruit(duel, P1, Slot8);
            // After Slot8, Player2's leader still has its starting 1000 HP because no line is
            // complete yet.
            Assert.Equal(1000, duel.GetPlayer(P2).HP);
            Recruit(duel, P1, Slot9); // completes row 7-8-9: the recruit is followed by the line's attack
            var row = new[] { Slot7, Slot8, Slot9 };
            // Only the row's three slots match; the result is sorted before it is compared, so the
            // order GetMatchedSlots returns does not matter.
            Assert.Equal(row, DuelCalculator.GetMatchedSlots(duel, P1, true, true, true).Select(s => s.SlotEnum).OrderBy(s => s));
            Assert.Empty(DuelCalculator.GetMatchedSlots(duel, P1, false, true, true));
            // The expected damage is the three characters' attack summed once, and Player1's own
            // HP stays at 1000.
            var damage = row.Sum(slot => At(duel, slot).GetAttack());
            Assert.Equal((1000 - damage, 1000), (duel.GetPlayer(P2).HP, duel.GetPlayer(P1).HP));

            ToMain(duel, P1); // the line stands: the all-out attack action strikes again
            Assert.True(new AllOutAttackAction(P1).Validate(duel));
            duel.ExecuteAction(new AllOutAttackAction(P1));
            // A second strike doubles the damage, and the action ends the main phase, leaving the
            // draw phase.
            Assert.Equal((1000 - 2 * damage, Phase.DrawPhase), (duel.GetPlayer(P2).HP, duel.Phase));
        }

        [Fact]
        public void TheDrawPhaseFillsTheHandBackToFourFromTheTopOfTheLibraryAndTheTurnPasses()
        {
            var duel = Started();
            // After the start Player1 holds 4 cards and has 8 in the library.
            Assert.Equal((4, 8), (duel.GetPlayer(P1).GetHand().Count, duel.GetPlayer(P1).GetLibrary().Count));
            Recruit(duel, P1, Slot1);
            // The library's top card is noted before the draw so that it can be found in the hand
            // afterwards; the recruit has brought the hand down to 3.
            var top = duel.GetPlayer(P1).GetLibrary().GetCardList()[0].CardId;
            duel.ExecuteAction(new DuelActionEndDrawPhase(P1));
            // One card moves from library to hand: the hand is back to 4 and the library is 8 - 1
            // = 7.
            Assert.Equal((4, 7), (duel.GetPlayer(P1).GetHand().Count, duel.GetPlayer(P1).GetLibrary().Count));
            Assert.NotNull(duel.GetPlayer(P1).GetHand().FindCardById(top));

            duel.ExecuteAction(Duel.CreateEndPhaseAction(P1, duel.Phase));
            // The turn passes to Player2 at TurnBeginPhase while Turn stays 1; it becomes 2 only
            // when the turn comes back to Player1.
            Assert.Equal((P2, Phase.TurnBeginPhase, 1), (duel.TurnSide, duel.Phase, duel.Turn));
            ToMain(duel, P2);
            // Player2 ends its main phase without playing a card, so its hand is still 4.
            duel.ExecuteAction(new DuelActionEndMainPhase(P2));
            duel.ExecuteAction(new DuelActionEndDrawPhase(P2)); // a full hand draws nothing
            Assert.Equal(8, duel.GetPlayer(P2).GetLibrary().Count);
            duel.ExecuteAction(Duel.CreateEndPhaseAction(P2, duel.Phase));
            Assert.Equal((P1, 2), (duel.TurnSide, duel.Turn));
        }

        [Fact]
        public void AMoveToARandomSlotWithEveryOtherSlotLockedLeavesTheCharacterWhereItIs()
        {
            var duel = Started();
            var character = Recruit(duel, P1, Slot1);
            // Every slot but Slot1 gets a LockSlotCondition, so the only slot not locked is the
            // one the character already holds.
            foreach (var slot in Battlefield.GetSlotEnumList().Where(s => s != Slot1))
                duel.Battlefield.GetSlot(slot).SetSlotCondition(new LockSlotCondition(0, duel.GetNextConditionId(), 99));
            // The only target is the character in Slot1.
            var executions = TriggerAction.MoveToRandomSlot(duel, new List<TargetInfo> { new TargetInfo(P1, Slot1, character.CardId, "") });
            Assert.Empty(executions);
            Assert.Equal(character.CardId, At(duel, Slot1).CardId);
        }

        [Fact]
        public void AnAllOutAttackGoalCountsTheWavesAttacksAcrossChecksAndKeepsThePlayersOtherRecords()
        {
            var duel = Started();
            // AllOutAttackCount is found by name and built through its non-public constructor with
            // Activator.CreateInstance(type, true).
            var goal = (GreaterObjectiveBase)Activator.CreateInstance(typeof(Duel).Assembly.GetType("EvtaRel.Duel.Objective.AllOutAttackCount"), true);
            // The test expects the goal to be complete once Current reaches 2.
            goal.SetBase(P1, "{0}/{1}", 2, 0);
            // The goal counts from the Wave's Records, so the duel needs a Wave before the first
            // Update.
            duel.Wave = new Wave(Wave.Number.First, duel.Turn);
            goal.Update(duel); // shows the goal
            goal.Update(duel); // the first count clears what came before the goal
            var defeat = new List<string> { "Defeat", "Knight" };
            // A Defeat record is added so the test can check that the goal's updates leave records
            // other than its own.
            duel.ProcessDuelExecution(new CombatRecord(P1, defeat));
            // Two AllOutAttack records, each followed by an Update, bring Current to 2.
            for (int i = 0; i < 2; i++)
            {
                duel.ProcessDuelExecution(new CombatRecord(P1, new List<string> { "AllOutAttack" }));
                goal.Update(duel); // WaveProgressAction checks the goal after each action
            }
            Assert.Equal((2, true), (goal.Current, goal.IsCompleted()));
            // The Defeat record still counts 1 after the goal's updates.
            Assert.Equal(1, duel.Wave.Records[P1].Get(defeat));
        }

        [Fact]
        public void TheDuelEndsWhenALeaderHasNoHpLeftAndTheOtherSideWins()
        {
            var duel = Started();
            Recruit(duel, P1, Slot1);
            Recruit(duel, P1, Slot2);
            // Player2's leader starts at 1000 HP, so 999 damage leaves it at 1 and the duel goes
            // on.
            Apply(duel, DuelCalculator.CreateDamageExecutions(duel, null, Duel.GetLeaderId(P2), 999, false, AttackedType.Trigger));
            Assert.Equal((1, false), (duel.GetPlayer(P2).HP, duel.IsDuelEnd));
            // Nothing but this recruit happens between the two assertions, so the recruit alone
            // takes Player2's last HP and ends the duel.
            Recruit(duel, P1, Slot3);
            Assert.Equal((true, P1), (duel.IsDuelEnd, duel.Winner));
            // The state is noted after the end so that the next action can be shown to change none
            // of it.
            var (hp, hand, phase) = (duel.GetPlayer(P2).HP, duel.GetPlayer(P1).GetHand().Count, duel.Phase);
            duel.ExecuteAction(new DuelActionEndDrawPhase(P1)); // nothing changes after the end
            Assert.Equal((hp, hand, phase, P1), (duel.GetPlayer(P2).HP, duel.GetPlayer(P1).GetHand().Count, duel.Phase, duel.Winner));

            // In a fresh duel, Player1's own leader is brought to 0 HP during Player1's main
            // phase.
            duel = Started();
            ToMain(duel, P1);
            Apply(duel, DuelCalculator.CreateDamageExecutions(duel, null, Duel.GetLeaderId(P1), 1000, false, AttackedType.Trigger));
            // Damage alone does not end the duel; the end is found when the main phase ends.
            Assert.False(duel.IsDuelEnd);
            duel.ExecuteAction(new DuelActionEndMainPhase(P1));
            Assert.Equal((true, P2), (duel.IsDuelEnd, duel.Winner)); // the side with HP left, not the turn side
        }

        [Fact]
        public void AHealingFloorHealsItsOccupantEachTurnUntilItsDurationRunsOut()
        {
            var duel = Started();
            var knight = Recruit(duel, P1, Slot1);
            // The knight is left at 50 HP.
            Apply(duel, DuelCalculator.CreateDamageExecutions(duel, null, knight.CardId, knight.GetHp() - 50, false, AttackedType.Trigger));
            // The HPs asserted below show 10 healed at the start of each of the next two turns and
            // none at the third.
            Apply(duel, SlotConditionFactory.CreateSetSlotConditionExecution(duel, Slot1, new HealOverTimeSlotCondition(0, duel.GetNextConditionId(), 3, 10)));
            var hps = new List<int>();
            // The loop reads Slot1's HP at Player2's, Player1's and then Player2's next main
            // phase.
            foreach (var pno in new[] { P2, P1, P2 })
            {
                ToMain(duel, pno);
                hps.Add(At(duel, Slot1).GetHp());
            }
            Assert.Equal(new[] { 60, 70, 70 }, hps); // healed at the start of each turn, then gone
            Assert.Empty(duel.Battlefield.GetSlot(Slot1).SlotConditions);
        }

        [Fact]
        public void ACalamitousPortalOfCountOneRecruitsOneToken()
        {
            var duel = Started();
            // The parameters are keyed by ParamType names: a Count of 1 and a Knight token.
            var parameters = new Dictionary<string, string> { { ParamType.Count.ToString(), "1" }, { ParamType.TokenName.ToString(), "Knight" } };
            // No one was recruited before, so the one token is the battlefield's only character.
            Apply(duel, TriggerAction.CalamitousPortalAction(duel, P1, Duel.GetLeaderId(P1), new List<TargetInfo>(), parameters));
            Assert.Single(duel.Battlefield.GetCharacterSlots());
        }

        [Fact]
        public void EachReflectionConditionReflectsItsStoredDamageOnlyOntoItsOwnAttacker()
        {
            var duel = Started();
            var holder = Recruit(duel, P1, Slot1);
            var (first, second) = (Recruit(duel, P2, Slot2), Recruit(duel, P2, Slot3));
            // Both attackers' HP is noted before any reflection.
            var (firstHp, secondHp) = (first.GetHp(), second.GetHp());
            // Each ReflectionCondition on the holder names one attacker's CardId and a stored
            // amount: 20 for the first, 30 for the second.
            foreach (var (attacker, stored) in new[] { (first, 20), (second, 30) })
                holder.SetConditon(new ReflectionCondition(holder.CardId, duel.GetNextConditionId(), AttackedType.Trigger, 100, "Both", "Attacker", attacker.CardId, stored));
            var targets = new List<TargetInfo>();
            // One Reflection trigger sends each stored amount only to the attacker its condition
            // names: the first loses 20 and the second 30.
            Apply(duel, TriggerAction.Reflection(duel, ref targets, new Dictionary<string, string>(), holder.CardId));
            Assert.Equal((firstHp - 20, secondHp - 30), (At(duel, Slot2).GetHp(), At(duel, Slot3).GetHp()));
        }
    }
}
