using Newtonsoft.Json;

namespace EvtaRel
{
    /// <summary>
    /// Phase of a ranked season row: being prepared, running, or finishing (results being settled).
    /// </summary>
    [JsonConverter(typeof(CustomClassFieldConverter<SeasonPhase, string>))]
    public class SeasonPhase : EnumImpl<SeasonPhase>
    {
        public static readonly SeasonPhase Preparing;
        public static readonly SeasonPhase Running;
        public static readonly SeasonPhase Finishing;

        static SeasonPhase()
        {
            // The names must match the raw strings of the season rows.
            Preparing = new SeasonPhase("Preparing");
            Running = new SeasonPhase("Running");
            Finishing = new SeasonPhase("Finishing");
        }

        private SeasonPhase(string name) : base(name)
        {
        }
    }
}
