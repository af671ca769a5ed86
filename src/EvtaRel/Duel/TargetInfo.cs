/*
 * Immutable, cloneable description of one target (a leader, a character or a slot) with its owner,
 * position, card id and display name.
 */
using System;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public class TargetInfo : ICloneable
    {
        public enum Type
        {  
            Leader,
            Character,
            Slot
        }

        public readonly Type TargetType;
        public readonly PlayerNo PlayerNo;
        public readonly SlotEnum? SlotEnum;
        public readonly int? CharacterId;
        public readonly string TargetName;

        public TargetInfo(PlayerNo playerNo, SlotEnum? slotEnum, int? characterId, string targetName)
        {
		    // The type is inferred here: a character id wins. Otherwise no slot means Leader, and
		    // a slot alone means Slot.
		    if (characterId.HasValue) {
			TargetType = Type.Character;
		} else if (!slotEnum.HasValue) {
			TargetType = Type.Leader;
		} else {
			TargetType = Type.Slot;
		}
		this.PlayerNo = playerNo;
		this.SlotEnum = slotEnum;
		this.CharacterId = characterId;
		this.TargetName = targetName;
        }

        /// <summary>
        /// Json.NET uses this constructor when deserializing, so the stored TargetType is kept as
        /// written instead of being inferred.
        /// </summary>
        [JsonConstructor]
        public TargetInfo(Type targetType, PlayerNo playerNo, SlotEnum? slotEnum, int? characterId, string targetName)
        {
            TargetType  = targetType;
            this.PlayerNo   = playerNo;
            this.SlotEnum   = slotEnum;
            this.CharacterId= characterId;
            TargetName      = targetName;
        }

        public static TargetInfo ConvertSlotToTargetInfo(Slot slot)
        {
	        int? cardId = null;
	        // An empty slot yields a Neutral player, no card id and an empty name.
	        var playerNo = PlayerNo.Neutral;
	        var targetName = string.Empty;
	        if (slot.GetCharacter() != null)
	        {
                cardId = slot.GetCharacter().CardId;
		        playerNo = slot.GetCharacter().Controller;
		        targetName = slot.GetCharacter().Name;
	        }

            return new TargetInfo(playerNo, slot.SlotEnum, cardId, targetName);
        }


	    public object Clone()
	    {
            // Goes through the inferring constructor, so the copy's TargetType is recomputed from
            // the other fields rather than copied.
            return new TargetInfo(this.PlayerNo, this.SlotEnum, this.CharacterId, this.TargetName);
            
        }
    }
}
