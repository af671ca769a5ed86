using UnityEngine;
using Melvezo;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// The layers that the cutscene controller draws into and the dialogue it plays.
    /// </summary>
    public partial class CutsceneController
    {
        [SceneObject("Front UI Layer/Cutscene Layer")]
        private GameObject cutsceneLayer;

        /// <summary>
        /// Made beside the cutscene layer when the controller is set up; what is put there
        /// outlives CleanUp.
        /// </summary>
        private GameObject persistentLayer;

        private GameObject cutsceneNotchCover;

        /// <summary>
        /// The dialogue of the cutscene being played; null when no dialogue cutscene runs.
        /// </summary>
        private DialogueBase dialogue;

        /// <summary>
        /// The about-character button pressed through the cutscene's touch area, until released.
        /// </summary>
        private GameObject clickedAboutCharacterButton;
    }
}
