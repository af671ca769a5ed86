/*
 * Restores the shown duel from snapshot results. Both leaders' HP and damage go in as messages at
 * the current duration. Character updates for my side and then the opponent's side, one cube shot
 * per cube slot and finally a phase shot are then appended as child shots, in that order.
 */
using Melvezo;

namespace ZenviRen.DuelScene
{
    using ZenviRen.Presentation;
    using EvtaRel.Duel;
    using EvtaRel.Duel.Execution;
    using EvtaRel;
    using EvtaRel.Snapshot;

    public class RecoverSnapshotShot : PresentationShotBase
    {
        /// <summary>
        /// Brings both leaders, the board, the cosmic cubes and the phase back to the snapshot.
        /// </summary>
        public RecoverSnapshotShot(Duel duel, PlayerSnapshotResult myPlayer, PlayerSnapshotResult opponentPlayer,
            BattlefieldSnapshotResult battlefield, DuelValueSnapshotResult duelValue)
        {
            AddPlayerHPMessage(myPlayer);
            AddPlayerHPMessage(opponentPlayer);
            AddBattlefieldMessage(duel, battlefield.mySide);
            AddBattlefieldMessage(duel, battlefield.opponentSide);
            AddCosmicCubeConditionMessage(battlefield.cosmicCubeSlots);
            this.Append(CreatePhaseShot(duel, duelValue.turnPlayer, duelValue.phase));
        }

        private void AddPlayerHPMessage(PlayerSnapshotResult result)
        {
            // Damage is restored from the same snapshot result as the HP, so both values describe
            // one moment.
            this.messages.Add(this.duration, new SetLeaderHpMessage
            {
                Player = result.playerNo,
                Hp = result.playerHP,
                Damage = result.damage
            });
        }

        private void AddCosmicCubeConditionMessage(EnumDictionary<SlotEnum, int> slots)
        {
            foreach (var slot in slots)
            {
                // Every entry in the slot dictionary gets a shot in the dropped state with that
                // slot's value.
                this.Append(new DropCosmicCubeShot(slot.Key, DropCosmicCube.CubeState.Dropped, slot.Value, true));
            }
        }

        private void AddBattlefieldMessage(Duel duel, BattlefieldSideSnapshotResult sideResult)
        {
            {
                foreach (var character in sideResult.characters)
                {
                    // Each entry pairs a slot with the snapshot's character, so the update shows
                    // that character's max HP, HP and attack.
                    this.Append(new UpdateCharacterShot(duel, character.Key, character.Value));
                }
            }
        }

        /// <summary>
        /// Three phases get their own shot type and all others fall back to the generic
        /// SetPhaseShot; for example, a snapshot in DrawPhase whose turn player equals
        /// duel.MyPlayerNo yields a draw-phase shot built with true.
        /// </summary>
        private static IPresentationShot CreatePhaseShot(Duel duel, PlayerNo playerNo, Phase phase)
        {
            switch (phase)
            {
                case Phase.EveryTurnTriggerPhase:
                    return new SetEveryTurnTrigerPhaseShot(playerNo);
                case Phase.MainPhase:
                    return new SetMainPhaseShot(playerNo);
                case Phase.DrawPhase:
                    return new SetDrawPhaseShot(playerNo, duel.MyPlayerNo == playerNo ? true : false);
                default:
                    return new SetPhaseShot(playerNo, phase);
            }
        }
    }
}
