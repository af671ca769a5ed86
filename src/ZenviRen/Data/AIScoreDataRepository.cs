/*
 * Loads named AI score sets from the encoded bundle resource Data/AIScore into a dictionary when
 * constructed, and returns them by name. Load does nothing in client beta builds, or when data
 * already exists unless force is set.
 */
using System.Collections.Generic;
using UnityEngine;
using Melvezo;
using IxmeZa;
using EvtaRel;
using EvtaRel.Duel.AI;

namespace ZenviRen.Data
{
    public class AIScoreDataRepository
    {
        Dictionary<string, AIScore> data;

        public AIScoreDataRepository()
        {
            Load();
        }

        public void Load(bool force = false)
        {
            if (LogicEnv.IsClientBeta) return;

            if (!force && data != null)
                return;

            // The table is replaced before reading, so a forced reload whose resource fails to
            // load leaves an empty table rather than the previous entries.
            data = new Dictionary<string, AIScore>();

            var raw = BundleResources.LoadEncodedJson<Dictionary<string, EnumDictionary<ScoreCase, int>>>("Data/AIScore");
            if (raw == null)
                return;

            foreach (var item in raw)
                data.Add(item.Key, new AIScore(item.Value));
        }

        public AIScore Get(string name)
        {
            if (data.ContainsKey(name))
                return data[name];

            // An unknown name logs an error and returns null, so callers must handle a null score.
            UnityEngine.Debug.LogError($"AIScore [{name}]를 찾지 못하였습니다. 데이터가 올바른지 확인해주세요.");
            return null;
        }
    }
}
