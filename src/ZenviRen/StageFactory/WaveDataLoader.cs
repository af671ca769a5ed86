/*
 * Turns a JSON array of takes into mission data and then a wave. Each array element names a nested
 * take class through TakeName, and WaveTakeBaseConverter builds it. The takes then run in array
 * order, writing the wave number, deck entries and per-turn plans into the shared
 * MissionInstructionData. The fixed Start and End takes bracket that run, and End calls
 * WaveFactory.CreateWave, so the wave is built only after every JSON take has filled in the data.
 */
using Melvezo;
using IxmeZa;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace ZenviRen.StageFactory
{
    public class WaveDataLoader
    {
		WaveFactory factory;
		MissionInstructionData data;

		public WaveDataLoader(WaveFactory factory, MissionInstructionData data)
		{
			this.factory = factory;
			this.data = data;
		}

		public void CreateShotsWithPath(string encodedJsonPath)
		{
			string jsonString = BundleResources.LoadEncodedText(encodedJsonPath);
			// If the encoded resource can't be loaded, a bundled dummy mission is read instead, so
			// there is still JSON to parse.
			if (jsonString == null)
			{
				jsonString = BundleResources.LoadText("Data/SpecialMission/Dummy_Mission");
			}

			// StartBlock
			new Start().CreateShots(this.factory, this.data);
			// Take
			this.CreateShotsInTake(jsonString);
			// End
			new End().CreateShots(factory, data);
		}

		public void CreateShotsWithJsonString(string jsonString)
		{
			// StartBlock
			new Start().CreateShots(this.factory, this.data);
			// Take
			this.CreateShotsInTake(jsonString);
			// End
			new End().CreateShots(factory, data);
		}

		public void CreateShotsInTake(string jsonString)
		{
			// An empty path is given to the converter, so each take's Path starts with a slash,
			// such as "/[002]WavePlan" for the third element.
			List<WaveTakeBase> targetList = JsonConvert.DeserializeObject<List<WaveTakeBase>>
				(
					jsonString,
					new WaveTakeBaseConverter(string.Empty)
				);

			foreach (WaveTakeBase target in targetList)
			{
				target.CreateShots(this.factory, this.data);
			}
		}

		class Start : WaveTakeBase
		{
			public override void CreateShots(WaveFactory factory, MissionInstructionData mission)
			{
			}
		}

		class End : WaveTakeBase
		{
			public override void CreateShots(WaveFactory factory, MissionInstructionData mission)
			{
				factory.CreateWave();
			}
		}

		public class WaveRule : WaveTakeBase
		{
			[JsonProperty]
			public EvtaRel.Duel.Wave.Number waveNumber;

			public override void CreateShots(WaveFactory factory, MissionInstructionData mission)
			{
				// A later WaveRule take overwrites an earlier one; the planner reads whichever
				// value is set when End runs.
				mission.WaveNumber = waveNumber;
			}
		}

		class WaveDeck : WaveTakeBase
		{
			[JsonProperty]
			List<EvtaRel.Duel.WaveDeckData> Deck;

			public override void CreateShots(WaveFactory factory, MissionInstructionData mission)
			{
				// A missing Deck logs an error and adds nothing, and the takes after it still run.
				if (Deck == null)
				{
					Trace.Error("Invalid Json Data - WaveDeck");
					return;
				}
				mission.WaveDeck.AddRange(Deck);
			}
		}

		public class WavePlan : WaveTakeBase
		{
			[JsonProperty]
			public EvtaRel.Duel.Wave.Number waveNumber;
			[JsonProperty]
			public int waveTurn;
			[JsonProperty]
			public ScenarioPlanData ScenarioPlanData;

			public override void CreateShots(WaveFactory factory, MissionInstructionData mission)
			{
				MakeScenarioPlan(factory, mission);
			}

			private void MakeScenarioPlan(WaveFactory factory, MissionInstructionData mission)
			{
				// Nothing is queued when ScenarioPlanData is null or both its lists are null.
				// Otherwise the side is resolved with the factory's player as both own and default
				// player, and the plan is stored under waveTurn.
				if (ScenarioPlanData != null)
				{
					if (ScenarioPlanData.IsEmpty())
					{
						return;
					}
					var plan = new WavePlanList();
					ScenarioPlanData.InitPlayerNo(factory.Player, factory.Player);
					plan.AddPlan(ScenarioPlanData);
					mission.WavePlanList.Add(new KeyValuePair<int, WavePlanList>(waveTurn, plan));
				}
			}
		}
	}
}
