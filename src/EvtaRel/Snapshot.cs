/*
 * Read-only result types for a restored duel, written and read by Newtonsoft.Json through their
 * JsonProperty fields. Player state, each side's characters by slot and the turn values are kept
 * in separate types. BattlefieldSnapshotResult nests two side results along with the cosmic cube
 * slots. Where a type has two constructors, the JsonConstructor one builds it from JSON, and its
 * parameter names must match the field names.
 */
using System.Collections.Generic;
using EvtaRel.Duel;
using Melvezo;
using Newtonsoft.Json;

namespace EvtaRel.Snapshot
{
    /// <summary>
    /// One player's part of a restored duel (DuelSnapshot.MakeSnapshotExecution): leader HP, HP lost, the hand and used
    /// zone card ids and how many cards the next draw gives.
    /// </summary>
    public class PlayerSnapshotResult
    {
        [JsonProperty] public readonly PlayerNo playerNo;
        [JsonProperty] public readonly int playerHP;
        [JsonProperty] public readonly int damage;
        [JsonProperty] public readonly List<int> handCardIds;
        [JsonProperty] public readonly int draw;
        [JsonProperty] public readonly List<int> usedZoneCardIds;

        [JsonConstructor]
        public PlayerSnapshotResult(PlayerNo playerNo, int playerHP, int damage, List<int> handCardIds, int draw, List<int> usedZoneCardIds)
        {
            this.playerNo = playerNo; this.playerHP = playerHP; this.damage = damage; this.handCardIds = handCardIds; this.draw = draw; this.usedZoneCardIds = usedZoneCardIds;
        }

        /// <summary>
        /// The hand and used-zone id lists are copied into new lists, so later changes to the live
        /// Hand or UsedZone don't reach the snapshot.
        /// </summary>
        public PlayerSnapshotResult(PlayerNo playerNo, int playerHP, int damage, Hand hand, int draw, UsedZone usedZone)
            : this(playerNo, playerHP, damage, new List<int>(hand.CardIdList), draw, new List<int>(usedZone.CardIdList)) { }
    }

    /// <summary>
    /// The characters one player controls, by slot.
    /// </summary>
    public class BattlefieldSideSnapshotResult
    {
        [JsonProperty] public readonly PlayerNo playerNo;
        [JsonProperty] public readonly EnumDictionary<SlotEnum, Character> characters;

        /// <summary>
        /// The dictionary is stored as passed, not copied, so later changes to it show in the
        /// snapshot.
        /// </summary>
        public BattlefieldSideSnapshotResult(PlayerNo playerNo, EnumDictionary<SlotEnum, Character> characters)
        {
            this.playerNo = playerNo; this.characters = characters;
        }
    }

    /// <summary>
    /// The whole board: mySide, opponentSide and the cosmic cube slot values by slot.
    /// </summary>
    public class BattlefieldSnapshotResult
    {
        [JsonProperty] public readonly BattlefieldSideSnapshotResult mySide;
        [JsonProperty] public readonly BattlefieldSideSnapshotResult opponentSide;
        [JsonProperty] public readonly EnumDictionary<SlotEnum, int> cosmicCubeSlots;

        [JsonConstructor]
        public BattlefieldSnapshotResult(BattlefieldSideSnapshotResult mySide, BattlefieldSideSnapshotResult opponentSide, EnumDictionary<SlotEnum, int> cosmicCubeSlots)
        {
            this.mySide = mySide; this.opponentSide = opponentSide; this.cosmicCubeSlots = cosmicCubeSlots;
        }

        /// <summary>
        /// Builds both side results from player-and-slot pairs, storing the slot dictionaries as
        /// passed.
        /// </summary>
        public BattlefieldSnapshotResult(PlayerNo myPlayerNo, EnumDictionary<SlotEnum, Character> mySlots, PlayerNo opponentPlayerNo, EnumDictionary<SlotEnum, Character> opponentSlots, EnumDictionary<SlotEnum, int> cosmicCubeSlots)
            : this(new BattlefieldSideSnapshotResult(myPlayerNo, mySlots), new BattlefieldSideSnapshotResult(opponentPlayerNo, opponentSlots), cosmicCubeSlots) { }
    }

    /// <summary>
    /// Whose turn, which turn and which phase the restored duel is in.
    /// </summary>
    public class DuelValueSnapshotResult
    {
        [JsonProperty] public readonly PlayerNo turnPlayer;
        [JsonProperty] public readonly int turn;
        [JsonProperty] public readonly Phase phase;

        public DuelValueSnapshotResult(PlayerNo turnPlayer, int turn, Phase phase)
        {
            this.turnPlayer = turnPlayer; this.turn = turn; this.phase = phase;
        }
    }
}
