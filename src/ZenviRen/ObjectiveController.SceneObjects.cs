/*
 * Scene references of the objective board's danger board, special-ops group and turn line, each
 * tagged with its path under the Front UI Layer.
 */
using Melvezo;
using UnityEngine;
using ZenviRen.Localization;

namespace ZenviRen
{
    public partial class ObjectiveController
    {
        [SceneObject("Front Layers/Front UI Layer/DangerDetectionBoard")]
        GameObject dangerDetectionBoard;

        /// <summary>
        /// Lives in MissionObjectiveBoard_V3, like the turn line parts below.
        /// </summary>
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/SpecialOps")]
        GameObject specialOps;

        /// <summary>
        /// The turn count line of the board, with the my-turn and opponent-turn marks.
        /// </summary>
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/TurnInfo")]
        GameObject turnInfo;

        /// <summary>
        /// Typed as the Localization namespace's TextTranslator rather than a GameObject.
        /// </summary>
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/TurnInfo/TurnText")]
        TextTranslator turnText;

        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/TurnInfo/MyTurn")]
        GameObject myTurn;

        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/TurnInfo/OpponentTurn")]
        GameObject opponentTurn;
    }
}
