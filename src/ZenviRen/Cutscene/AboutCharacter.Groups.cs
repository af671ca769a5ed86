using UnityEngine;
using Melvezo;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// The groups of the about-character popup that are shown, hidden or resized by tab.
    /// </summary>
    public partial class AboutCharacter
    {
        [SceneObject("./SpeechBubble")]
        private SpeechBubble speechBubble;
        [SceneObject("./BubbleGroup")]
        private GameObject bubbleGroup;
        [SceneObject("./ViewIllustButtonGroup")]
        private GameObject viewIllustButtonGruop;
        [SceneObject("./CharacterInfoList/RealNameGroup")]
        private GameObject realNameGroup;
        [SceneObject("./CharacterInfoList//BaseOfOperationGroup")]
        private GameObject baseOfOperationGroup;
        [SceneObject("./CharacterInfoList/PowersGroup")]
        private GameObject powersGroup;

        // Hidden while the illustration is captured for sharing or saving.
        [SerializeField]
        private GameObject turnOffObj1;
        [SerializeField]
        private GameObject turnOffObj2;
        [SerializeField]
        private GameObject turnOffObj3;
        // Shown only in the captured illustration.
        [SerializeField]
        private GameObject turnOnObj1;
    }
}
