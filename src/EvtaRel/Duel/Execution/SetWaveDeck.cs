/*
 * Hands a list of wave deck entries to the AI player chosen by number: Execute resolves that
 * player through duel.GetAIPlayer and passes the list to SetWaveDeck as it is.
 */
using System.Collections.Generic;
using EvtaRel.Duel.AI;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Execution
{
    class SetWaveDeck : ExecutionBase
    {
        [JsonProperty(ItemConverterType=typeof(StringEnumConverter))] private readonly PlayerNo aiPlayerNo;
        [JsonProperty] private readonly List<WaveDeckData> waveDeck;

        [JsonConstructor]
        public SetWaveDeck(PlayerNo aiPlayerNo, List<WaveDeckData> waveDeck)
        {
            this.aiPlayerNo = aiPlayerNo;
            this.waveDeck = waveDeck;
        }

        public override void Execute(Duel duel)
        {
            var aiPlayer = duel.GetAIPlayer(this.aiPlayerNo);
            aiPlayer.SetWaveDeck(this.waveDeck);
        }
    }
}
