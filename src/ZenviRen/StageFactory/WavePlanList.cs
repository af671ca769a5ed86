/*
 * Groups the plans queued for one wave turn; the constructor starts PlanData as an empty list so
 * AddPlan can append at once.
 */
using System.Collections.Generic;

namespace ZenviRen.StageFactory
{
    public class WavePlanList
    {
        public WavePlanList()
        {
            PlanData = new List<WavePlanData>();
        }

        public List<WavePlanData> PlanData { get; set; }

        public void AddPlan(WavePlanData plan)
        {
            PlanData.Add(plan);
        }
    }
}
