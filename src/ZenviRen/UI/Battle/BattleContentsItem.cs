/*
 * Slides a UI element from a serialized start position to an end position with a DOTween move,
 * using the set duration, easing and an optional delay. Awake places it at the start so it waits
 * there until PlayTween is called.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenviRen.UI.Battle
{
    public class BattleContentsItem : UIBehaviour
    {
        [SerializeField]
        private Vector3 startPosition;

        [SerializeField]
        private Vector3 endPosition;

        [SerializeField]
        private float duration;

        [SerializeField]
        private Ease ease;

        protected override void Awake()
        {
            this.transform.localPosition = this.startPosition;
        }

        public void PlayTween(float delay = 0)
        {
            // Snapping back to the start first makes every replay run the full path, even
            // mid-tween.
            this.transform.localPosition = this.startPosition;
            this.transform.DOLocalMove(this.endPosition, this.duration)
                .SetEase(this.ease)
                .SetDelay(delay);
        }

        #region Editor

        [Button]
        private void Play()
        {
            this.PlayTween();
        }

        #endregion

        
    }
}
