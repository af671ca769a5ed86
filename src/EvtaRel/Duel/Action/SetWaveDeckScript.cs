/*
 * Script-only action that, outside PvP duels, assigns a list of wave deck entries to a given AI
 * player through one SetWaveDeck execution.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class SetWaveDeckScript : DuelActionBase
    {
        /// <summary>
        /// The player that receives the wave deck, kept separate from the acting playerNo, which
        /// Process does not use.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        private readonly PlayerNo aiPlayerNo;

        [JsonProperty]
        private readonly List<WaveDeckData> waveDeck;

        public SetWaveDeckScript(PlayerNo playerNo, PlayerNo aiPlayerNo, List<WaveDeckData> waveDeck) : base(playerNo)
        {
            this.aiPlayerNo = aiPlayerNo;
            this.waveDeck = waveDeck;
        }

        public override bool Validate(Duel duel)
        {
            if (duel.DuelType.IsPvp())
            {
                return false;
            }
            
            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            return new List<IExecution>
            {
                new EvtaRel.Duel.Execution.SetWaveDeck(aiPlayerNo, waveDeck)
            };
        }
    }
}
