using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Roguelike
{
    /// <summary>
    /// The parts of the deck revision popup and the state of one revision.
    /// </summary>
    public partial class ReviseDeckPopup
    {
        public partial class OpenMessage
        {
            /// <summary>
            /// True when the popup opens as a duel reward, which allows one swap instead of three.
            /// </summary>
            public bool IsDuelReward;
        }

        // The cards of the current deck, one child per deck slot.
        [SerializeField] private Transform myDeckTransform;
        // Moved under the chosen candidate to mark it.
        [SerializeField] private Transform selectionIndicatorTransform;
        [SerializeField] private Button skipButton;

        private Transform[] candidateTransforms;
        private int selectedCandidateIndex = -1;
        private int revisableCount;
        private bool isDuelReward;

        private RoguelikeModule module => GameSystem.FindModule<RoguelikeModule>();
    }
}
