/*
 * Defaults Presentation to a new instance so it is non-null when JSON omits it.
 */
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    public class CutsceneData
    {
        [JsonProperty]
        public CutscenePresentationData Presentation { get; private set; }

        public CutsceneData()
        {
            Presentation = new CutscenePresentationData();
        }
    }
}
