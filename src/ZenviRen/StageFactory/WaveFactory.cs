/*
 * Builds one wave instruction for a stage and then applies the queued wave plans to the same
 * scenario.
 */
using Melvezo;
using EvtaRel;
using EvtaRel.Duel.Scenario;
using static EvtaRel.Duel.Wave;
using Newtonsoft.Json;

namespace ZenviRen.StageFactory
{
    public class WaveFactory
    {
        EvtaRel.Duel.Scenario.Scenario scenario;
        public PlayerNo Player { get; set; }
        public PlayerNo Enemy { get; set; }
        int stageNum;
        MissionInstructionData data;
		WavePlanner wavePlanner;

		public WaveFactory(EvtaRel.Duel.Scenario.Scenario scenario, PlayerNo player, PlayerNo enemy, int stageNum, MissionInstructionData data)
		{
			this.scenario = scenario;
			Player = player;
			Enemy = enemy;
			this.stageNum = stageNum;
			this.data = data;
			// The planner writes into the same scenario the waves are added to.
			this.wavePlanner = new WavePlanner(scenario);
		}

		/// <summary>
		/// The wave instruction is added before the planner runs, so plan instructions added
		/// through scenario.Add come after it. The planner walks the whole WavePlanList held in
		/// data at the time of the call.
		/// </summary>
		public void CreateWave()
        {
            Instruction addWaveInstruction = new Instruction();

            var level = new CampaignMission();
			level.SetBase(addWaveInstruction, this.data);
			level.SetCondition(stageNum);

			level.SetStagePlan(Player, Enemy);

			scenario.Add(level.WaveInstruction);

			this.wavePlanner.SetWavePlan(this.data);
        }
    }
}
