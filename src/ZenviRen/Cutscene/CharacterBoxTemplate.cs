/*
 * Exposes a character box's layout transforms, background type and background colour, and tells
 * whether the box counts as large by its proportions.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    public partial class CharacterBoxTemplate : MonoBehaviour
    {
        public RectTransform FigureTransform { get { return figureTransform; } }
        public RectTransform ConcentratedLineTransform { get { return concentratedLineTransform; } }
        public RectTransform VanishPoint { get { return vanishPoint; } }
        public RectTransform SpeechBubblePivot { get { return speechBubblePivot; } }
        public CharacterBoxBackgroundType BackgroundType { get { return dps; } set { dps = value; } }
        public Color BackgroundColor { get { return backgroundImage.color; } set { backgroundImage.color = value; } }

        public bool IsLargeType()
        {
            RectTransform _transform = gameObject.GetComponent<RectTransform>();
            // Large means the height exceeds twice the width: a 100 by 250 box is large, but 100
            // by 200 is not.
            return _transform.rect.width * 2.0f < _transform.rect.height;
        }
    }
}
