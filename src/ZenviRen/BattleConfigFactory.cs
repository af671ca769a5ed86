/*
 * Picks the battle config for a duel type from the loaded config table. It returns null when the
 * UseBattleConfig flag is off or no entry matches.
 */
using System.Diagnostics.CodeAnalysis;

using ZenviRen.Data;
using static ZenviRen.Data.DB;
using EvtaRel.Data;
using EvtaRel.Duel;

using Melvezo;


using MVTCG.Network;

namespace ZenviRen
{
    public static class BattleConfigFactory
    {
        public static BattleConfigData CreateBattleConfig(DuelParameter.DuelType duelType, int stageId = 0)
        {
            bool isOn = Melvezo.GameSystem.Config.GetBool("UseBattleConfig", false);
            if (!isOn)
                return null;
            
            string key = duelType.ToString();
            // Trial duels split by stage: stage 300004 or above uses TrialB, and stage 300003 maps
            // to TrialA.
            if (duelType == DuelParameter.DuelType.Trial)
                key = stageId >= 300004 ? "TrialB" : "TrialA";
            
            return !ZenviRen.Data.DB.BattleConfigDataRepository.BattleConfigData.ContainsKey(key)
                ? null
                : ZenviRen.Data.DB.BattleConfigDataRepository.BattleConfigData[key];
        }
    }
}
