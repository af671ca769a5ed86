using System;
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using Newtonsoft.Json;

namespace EvtaRel.Duel.AI
{
    /// <summary>
    /// Per-seat AI state kept in the duel (Duel.AIPlayers, indexed by PlayerNo): how the seat is played,
    /// its scoring table, the actions it chose lately, and the wave deck and recruit options set by a scenario.
    /// </summary>
    public class AIPlayer : ICloneable
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public AIMode AIMode { get; set; }
        public AIScore AIScore { get; private set; }
        public AIActionRememberance AIActionRememberance { get; private set; }
        public List<WaveDeckData> WaveDeck { get; private set; }
        public Dictionary<string, RecruitOption> RecruitOptions { get; private set; }

        public AIPlayer(AIMode aiMode, AIScore aiScore) : this(aiMode, aiScore, new AIActionRememberance(), null, new Dictionary<string, RecruitOption>()) { }

        public AIPlayer(AIPlayer o) : this(o.AIMode, o.AIScore == null ? null : new AIScore(o.AIScore), new AIActionRememberance(o.AIActionRememberance),
            o.WaveDeck == null ? null : new List<WaveDeckData>(o.WaveDeck), new Dictionary<string, RecruitOption>(o.RecruitOptions)) { }

        [JsonConstructor]
        public AIPlayer(AIMode aiMode, AIScore aiScore, AIActionRememberance aiActionRememberance, List<WaveDeckData> waveDeck, Dictionary<string, RecruitOption> recruitOptions)
        {
            AIMode = aiMode;
            AIScore = aiScore;
            AIActionRememberance = aiActionRememberance ?? new AIActionRememberance();
            WaveDeck = waveDeck;
            RecruitOptions = recruitOptions ?? new Dictionary<string, RecruitOption>();
        }

        public void SetWaveDeck(List<WaveDeckData> waveDeck)
        {
            WaveDeck = waveDeck;
        }

        /// <summary>
        /// A later option for the same card replaces the earlier one.
        /// </summary>
        public void AddRecruitOption(string cardName, RecruitOption option)
        {
            RecruitOptions[cardName] = option;
        }

        public RecruitOption GetRecruitOption(string cardName)
        {
            return RecruitOptions.TryGetValue(cardName, out var option) ? option : null;
        }

        /// <summary>
        /// Remembers the action the AI chose, so the next choices can avoid repeating it.
        /// </summary>
        public void EnqueueAIBestAction(IDuelAction action)
        {
            AIActionRememberance.EnqueueAction(action);
        }

        public object Clone()
        {
            return new AIPlayer(this);
        }
    }
}
