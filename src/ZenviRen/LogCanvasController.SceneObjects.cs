using Melvezo;
using UnityEngine;

namespace ZenviRen
{
    public partial class LogCanvasController
    {
        [SceneObject("DebugInfoCanvas/LogScrollView")]
        private GameObject logScrollView;
        /// <summary>
        /// Template of a log row (a Text), cloned under Content.
        /// </summary>
        [SceneObject("DebugInfoCanvas/LogScrollView/Content/LogText")]
        private GameObject logText;
    }
}
