/*
 * Looks up an AI mode's brain task list and score through a mode table, whose entries name rows in
 * the brain and score tables. Each table repository loads its data from bundled encoded JSON in
 * its own constructor, so constructing AIDataRepository loads the tables at once.
 */
namespace ZenviRen.Data
{
    using System.Collections.Generic;
    using IxmeZa;
    using ZenviRen.DuelScene;
    using Newtonsoft.Json;
    using EvtaRel.Duel.AI;

    public class AIDataRepository
    {
        private AIModeDataRepository Mode = new AIModeDataRepository();
        private AIBrainDataRepository Brain = new AIBrainDataRepository();
        private AIScoreDataRepository Score = new AIScoreDataRepository();

        /// <summary>
        /// Returns null for an unknown mode. Otherwise it returns whatever the score table gives
        /// for the mode's Score name.
        /// </summary>
        public AIScore GetAIScore(AIMode aiMode)
        {
            var modeData = this.Mode.Get(aiMode);

            if (modeData != null)
                return Score.Get(modeData.Score);

            return null;
        }

        /// <summary>
        /// An unknown mode yields a new empty list, but a known mode whose Brain name is missing
        /// yields null from Brain.Get, so callers can receive either.
        /// </summary>
        public List<AITask> GetAIBrainTasks(AIMode aiMode)
        {
            var modeData = this.Mode.Get(aiMode);

            if (modeData != null)
                return Brain.Get(modeData.Brain);

            return new List<AITask>();
        }
    }

    class AIModeDataRepository
    {
        private Dictionary<AIMode, AIModeData> data;

        public AIModeDataRepository()
        {
            this.Load();
        }

        /// <summary>
        /// Replaces the whole dictionary, so calling it again reloads the table.
        /// </summary>
        public void Load()
        {
            this.data = BundleResources.LoadEncodedJson<Dictionary<AIMode, AIModeData>>("Data/AIMode", new JsonConverter[0]);
        }

        public AIModeData Get(AIMode aiMode)
        {
            if (this.data.ContainsKey(aiMode))
                return this.data[aiMode];

            return null;
        }

        /// <summary>
        /// Field serialization lets Json.NET fill the readonly fields. Brain and Score are keys
        /// into the brain and score tables.
        /// </summary>
        [JsonObject(MemberSerialization.Fields)]
        public class AIModeData
        {
            public readonly string Brain;
            public readonly string Score;
        }
    }

    class AIBrainDataRepository
    {
        private Dictionary<string, List<AITask>> data;

        public AIBrainDataRepository()
        {
            this.Load();
        }

        public void Load()
        {
            this.data = BundleResources.LoadEncodedJson<Dictionary<string, List<AITask>>>("Data/AIBrain", new JsonConverter[0]);
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, or null for an unknown name.
        /// </summary>
        public List<AITask> Get(string name)
        {
            if (this.data.ContainsKey(name))
                return this.data[name];

            return null;
        }
    }
}
