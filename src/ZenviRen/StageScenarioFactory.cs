/*
 * Builds a stage Scenario from an encoded data file named by stageID. A WaveFactory wraps a new
 * Scenario with the ally, the opposite enemy, the stage number and a mission record, and a
 * WaveDataLoader runs over the same file path. A missing or empty file, or any exception, yields
 * null; an exception is also logged as a warning.
 */
using System;

using Melvezo;
using EvtaRel;
using EvtaRel.Duel.Scenario;
using IxmeZa;
using ZenviRen.StageFactory;

namespace ZenviRen
{
    public class StageScenarioFactory
    {
        public static Scenario JsonParse(int stageID, int stageNumber, PlayerNo playerNo)
        {	
            try
            {
                string filePath = "Data/Scenario/Stage/Scenario_" + stageID;
                
                // An empty or missing text means no scenario, so null is returned without building
                // anything.
                if (!BundleResources.LoadEncodedText(filePath).IsNullOrEmpty())
                {
                    PlayerNo ally = playerNo;
                    PlayerNo enemy = ally.GetOppositePlayerNo();

                    Scenario scenario = new Scenario();
                    MissionInstructionData mission = new MissionInstructionData();
                    WaveFactory waveFactory = new WaveFactory(scenario, ally, enemy, stageNumber, mission);

                    WaveDataLoader waveDataLoader = new WaveDataLoader(waveFactory, mission);
                    // The scenario returned below is the one handed to WaveFactory above, so it
                    // carries whatever the loader added through that factory.
                    waveDataLoader.CreateShotsWithPath(filePath);

                    return scenario;
                }
                else
                {
                    return null;
                }

            }
            catch(Exception e)
            {
                Trace.Warning(e.ToString());
                Trace.Warning("Scenario Json is Null : " + stageID);
            }

            return null;
        }
    }
}
