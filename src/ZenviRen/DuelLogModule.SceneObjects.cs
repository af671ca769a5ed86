using Melvezo;
using UnityEngine;

namespace ZenviRen
{
    partial class DuelLogModule
    {
        [SceneObject("DuelLogCanvas/ScrollView")]
        private GameObject scrollView;
        [SceneObject("DuelLogCanvas/ToggleDuelLogButton")]
        private GameObject toggleDuelLogButton;
        /// <summary>
        /// Inactive template of a log row, cloned under content.
        /// </summary>
        [SceneObject("DuelLogCanvas/ScrollView/Content/LogText")]
        private GameObject textGameObject;

        /// <summary>
        /// The player's option for the duel log button (off unless switched on).
        /// </summary>
        private static class Options
        {
            public static bool DuelLogButtonState => PlayerPrefs.GetInt("DuelLogButtonState", 0) != 0;
        }
    }
}
