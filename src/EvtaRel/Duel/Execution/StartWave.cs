/*
 * Begins a new wave. It builds a Wave for the given number that starts at the current turn, copies
 * the win and lose objectives into it, and hands the wave deck to the AI player. Only after that
 * does it install the new wave as the duel's current one. The mission and stage texts are carried
 * along as serialized fields.
 */
using System.Collections.Generic;
using Objective = EvtaRel.Duel.Objective;

namespace EvtaRel.Duel.Execution
{
    public class StartWave : ExecutionBase
    {
        [Newtonsoft.Json.JsonConstructor]
        public StartWave(Wave.Number waveNumber, string missionText, string stageNumberText,
            List<Objective.IObjective> objectiveToWin,
            List<Objective.IObjective> objectiveToLose, PlayerNo aiPlayerNo, List<WaveDeckData> waveDeck)
        {
            WaveNumber = waveNumber;
            MissionText = missionText;
            this.StageNumberText = stageNumberText;
            ObjectiveToWin = objectiveToWin;
            ObjectiveToLose = objectiveToLose;
            this.aiPlayerNo = aiPlayerNo;
            this.WaveDeck = waveDeck;
        }

        public override void Execute(Duel duel)
        {
            Wave wave = new Wave(this.WaveNumber, duel.Turn);

            // AddRange copies the objective references into the wave's own lists, so later changes
            // to the lists held here do not reach the wave, though the objective objects
            // themselves are shared. A null list makes AddRange throw.
            wave.ObjectiveToWin.AddRange(this.ObjectiveToWin);
            wave.ObjectiveToLose.AddRange(this.ObjectiveToLose);

            var aiPlayer = duel.GetAIPlayer(this.aiPlayerNo);
            aiPlayer.SetWaveDeck(this.WaveDeck);

            // The assignment comes last, so if the AI player lookup or the deck setup throws,
            // duel.Wave still holds the previous wave.
            duel.Wave = wave;
        }

        [Newtonsoft.Json.JsonProperty]
        public readonly Wave.Number WaveNumber;
        
        [Newtonsoft.Json.JsonProperty]
        public readonly string MissionText;

        [Newtonsoft.Json.JsonProperty]
        public readonly string StageNumberText;

        [Newtonsoft.Json.JsonProperty]
        public readonly List<Objective.IObjective> ObjectiveToWin;

        [Newtonsoft.Json.JsonProperty]
        public readonly List<Objective.IObjective> ObjectiveToLose;
        
        [Newtonsoft.Json.JsonProperty(ItemConverterType = typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        private readonly PlayerNo aiPlayerNo;
        
        [Newtonsoft.Json.JsonProperty]
        public readonly List<WaveDeckData> WaveDeck;
    }
}
