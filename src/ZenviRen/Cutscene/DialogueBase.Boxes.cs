using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// The boxes, bubbles and layers that a dialogue builds and keeps while the cutscene runs.
    /// </summary>
    public abstract partial class DialogueBase
    {
        protected GameObject dimmedBackgroundImage;
        protected Image fadeImage;
        protected GameObject timelineWithCameraRoot;

        private CutIn cutInPrefab;
        private CutIn cutIn;

        private SpeechBubble speechBubblePrefab;
        private readonly Dictionary<string, SpeechBubble> bubbles = new Dictionary<string, SpeechBubble>();

        private CharacterBox characterBoxPrefab;
        private readonly CharacterBox[] characterBoxes = new CharacterBox[NUM_CHARACTER_BOXES];
        /// <summary>
        /// Speaker name to the index of its box in characterBoxes.
        /// </summary>
        private readonly Dictionary<string, int> boxIndexMap = new Dictionary<string, int>();
        private CharacterBoxBackgroundType defaultCharacterBoxBackgroundType = CharacterBoxBackgroundType.Color;

        private NarrationBox narrationBoxPrefab;
        private Dictionary<NarrationLocation, NarrationBox> narrationBoxes = new Dictionary<NarrationLocation, NarrationBox>();

        /// <summary>
        /// Opens the speaker's speech bubble at the place that this kind of dialogue keeps for it.
        /// </summary>
        public abstract void OpenSpeechBubble(string key, string text);
    }
}
