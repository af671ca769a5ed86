using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// The parts of the character box prefab and the state that the box keeps between calls.
    /// </summary>
    public partial class CharacterBox
    {
        /// <summary>
        /// Where an effect played by PlayEffectInsideBox is attached: to the figure itself or to
        /// the mask that holds the figure.
        /// </summary>
        public enum EffectParent
        {
            Figure,
            Mask,
        }

        [SerializeField] private Image figureImage;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private Text nameText;
        [SerializeField] private Button aboutCharacterButton;

        private CharacterBoxTemplate template;
        private Vector3 offscreenPosition;

        /// <summary>
        /// The background in use; replaced by ChangeToColorBackground, ChangeToImageBackground and
        /// ChangeToBattlefieldBackground.
        /// </summary>
        public CharacterBoxBackground Background { get; private set; }
    }
}
