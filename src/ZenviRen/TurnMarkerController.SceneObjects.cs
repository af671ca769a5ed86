/*
 * Scene references for the turn marker: the marker and its text, and the timer backgrounds of both
 * turn groups on MissionObjectiveBoard_V3.
 */
using Melvezo;
using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen
{
    public partial class TurnMarkerController
    {
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/TurnMarker")]
        private GameObject          turnMarkerPrefab;
        /// <summary>
        /// A TextTranslator child of the marker object above.
        /// </summary>
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/TurnMarker/TurnText")]
        private TextTranslator      turnText;
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/MyTurnGroup/TimerBG")]
        private GameObject          myTimerBG;
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/OpponentTurnGroup/TimerBG")]
        private GameObject          opponentTimerBG;
    }
}
