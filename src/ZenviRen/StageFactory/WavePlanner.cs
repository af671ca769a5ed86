/*
 * Applies every queued plan to the scenario it was built with.
 */
using EvtaRel.Duel.Scenario;

namespace ZenviRen.StageFactory
{
    class WavePlanner
    {
        EvtaRel.Duel.Scenario.Scenario scenario;

        public WavePlanner(EvtaRel.Duel.Scenario.Scenario scenario_)
        {
            scenario = scenario_;
        }
    
        public void SetWavePlan(MissionInstructionData wave)
        {
            // Each pair's key is the wave turn passed to SetPlan, and every plan gets the
            // mission's current WaveNumber.
            foreach (var pair in wave.WavePlanList)
            {
                foreach (WavePlanData plan in pair.Value.PlanData)
                {
                    plan.SetPlan(scenario, pair.Key, wave.WaveNumber);
                }
            }
        }
    }
}
