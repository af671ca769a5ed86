using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// The parts of a character box template in the "CharacterBox Templates" prefab.
    /// </summary>
    public partial class CharacterBoxTemplate
    {
        [SerializeField] private RectTransform figureTransform;
        [SerializeField] private RectTransform concentratedLineTransform;
        [SerializeField] private RectTransform vanishPoint;
        [SerializeField] private RectTransform speechBubblePivot;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private CharacterBoxBackgroundType dps = CharacterBoxBackgroundType.Color;
    }
}
