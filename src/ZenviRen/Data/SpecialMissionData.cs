using Newtonsoft.Json;

namespace ZenviRen.Data
{
    /// <summary>
    /// A special mission stage; NextStageID is null when no stage follows.
    /// </summary>
    public class SpecialMissionData : StageDataBase
    {
        public int? NextStageID { get; set; }

        public SpecialMissionData() { ClearData = new StageClearData(0); } // LoadProgress and the stage icons set/read ClearData.State; as CampaignStageData, every stage starts with one
    }
}
