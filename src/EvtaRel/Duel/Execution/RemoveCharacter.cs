/*
 * Knocks a character off the battlefield and records the defeat. When the card id is on the
 * battlefield, the card's knockout count goes up and the character is removed. If its controller
 * resolves to a player, a Defeat entry with the character's name goes into that player's use-card
 * records and a defeat action log is added. When a wave is active, the wave record for the current
 * turn side also gets the defeat.
 */
using EvtaRel.Data;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class RemoveCharacter : ExecutionBase
    {
        [JsonProperty]
        public readonly int CardId;

        [JsonProperty]
        public readonly SlotEnum SlotEnum;
        public RemoveCharacter(int cardId, SlotEnum slotEnum) { this.CardId = cardId; this.SlotEnum = slotEnum; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            Battlefield battlefield = duel.Battlefield;
            // The Character is fetched before removal, so its name and controller can still be
            // read afterwards.
            Character character = battlefield.FindCharacter(this.CardId);
            // A card not on the battlefield leaves counts, records and logs untouched.
            if (character != null)
            {
                CardDesc card = duel.FindCardDesc(this.CardId);
                card.KnockoutCount += 1;
                battlefield.RemoveCharacter(this.CardId);
                Player player = duel.GetPlayer(character.Controller);
                if (player != null)
                {
                    List<string> keyList = new List<string>()
                    {
                        "Defeat"
                    };

                    List<string> useCardKeyList =new List<string>()
                    {
                        character.Name
                    };
                    player.UseCardRecords.Record(keyList, useCardKeyList);

                    DefeatActionLog actionLog = new DefeatActionLog(duel.Turn, this.CardId);
                    player.ActionLogList.Add(actionLog);
                }

                // Wave records are indexed by the side whose turn it is, not by the defeated
                // character's controller.
                if (duel.Wave != null)
                {
                    List<string> keyList = new List<string>()
                    {
                        "Defeat",
                        character.Name
                    };
                    duel.Wave.Records[duel.TurnSide].Record(keyList);
                }
            }
        }
    }
}
