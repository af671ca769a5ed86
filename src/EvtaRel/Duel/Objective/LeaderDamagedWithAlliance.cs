/*
 * Reports 1 when every alliance monster id, taken from this player's and the unoccupied side's
 * records, also appears in this player's all-out-attack records; otherwise it reports 0. The
 * target is fixed at 1.
 */
using System.Collections.Generic;

namespace EvtaRel.Duel.Objective
{
    internal class LeaderDamagedWithAlliance : LeaderDamaged
    {
        public LeaderDamagedWithAlliance(PlayerNo playerNo, string progressFormat) : base(playerNo, progressFormat, 1)
        {
        }

        public override string GetProgress()
        {
            if (string.IsNullOrEmpty(progressFormat))
                return string.Empty;

            // Required starts at 1, so this returns an empty string unless SetBase has changed
            // Required.
            if (Required == 1)
                return string.Empty;

            return string.Format(Current >= Required ? "완료" : progressFormat, Current, Required);
        }

        public override int CalcCurrentValue(Duel duel)
        {
            int count = 0;
            if (FirstTimeReset)
            {
                duel.Wave.Records[this.PlayerNo].Reset();
                FirstTimeReset = false;
            }

            List<string> keyword1 = new List<string>() { "AllOutAttack" };
            var values = duel.Wave.Records[this.PlayerNo].GetList(keyword1);

            List<string> keyword2 = new List<string>() { "Alliance" };
            var monsterIds = duel.Wave.Records[this.PlayerNo].GetList(keyword2);
            monsterIds.AddRange(duel.Wave.Records[PlayerNo.Unoccupied].GetList(keyword2));

            // Counts each all-out-attack entry that matches an alliance id. With alliance ids [A,
            // B] and entries [A, B] the count is 2 and the objective reports 1, while entries [A]
            // give 0.
            foreach(string valueString in values)
            {
                if (monsterIds.Contains(valueString))
                {
                    count++;
                }
            }

            // All-out-attack records are cleared on every call, so each computation sees only
            // entries added since the previous one.
            duel.Wave.Records[this.PlayerNo].Reset("AllOutAttack");

            // monsterId가 AllOutAttack에 기록된 것도 포함
            if (monsterIds.Count >= Required && monsterIds.Count == count)
                return 1;


            return 0;
        }
    }
}
