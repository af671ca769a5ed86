using Newtonsoft.Json;
using UnityEngine;
using ZenviRen.Data;

namespace ZenviRen.Cutscene.Take
{
    public partial class ChangeCharacterBoxBG
    {
        [JsonProperty("BackgroundColor")]
        private SerializableColor backgroundColor;

        /// <summary>
        /// The box colour for the Color background type; white when the data gives none.
        /// </summary>
        private Color BackgroundColor => (Color)backgroundColor;
    }
}
