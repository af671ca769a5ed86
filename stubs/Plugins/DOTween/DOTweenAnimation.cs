// Stands in for DOTween Pro's DOTweenAnimation component: an animation set up in the editor; the scripts only switch it on and off.
using UnityEngine;

namespace DG.Tweening.Core
{
    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        public UpdateType updateType;
        public bool isSpeedBased;
        public Tween tween;
    }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : DG.Tweening.Core.ABSAnimationComponent
    {
        public float delay;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public int loops = 1;
        public LoopType loopType;
        public string id = "";
        public bool autoKill = true;
        public bool autoPlay = true;
    }
}
