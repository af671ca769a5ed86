using Newtonsoft.Json;

namespace ZenviRen.Data
{
    /// <summary>
    /// A special mission stage; NextStageID is null when no stage follows.
    /// </summary>
    public class SpecialMissionData : StageDataBase
    {
        public int? NextStageID { get; set; }
    }
}
