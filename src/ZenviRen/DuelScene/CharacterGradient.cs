/*
 * Keeps a stack of highlight gradients for a character's figure image and animates the image's
 * shader material between them. TurnOn pushes a type to the top, moving it there if it is already
 * present. TurnOff pops the top, drops a buried entry, or clears the stack when the last entry
 * goes. Each visible change writes the previous top as the start texture and the new top as the
 * end texture, then tweens _GradientStrength from 0 to 1 over 0.15 seconds. Initialize must run
 * first, since it builds the containers and supplies the image whose material every step edits.
 */
using System;
using System.Linq;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using static ZenviRen.DuelScene.Character;

namespace ZenviRen.DuelScene
{
    public partial class CharacterGradient : MonoBehaviour
    {
        [SerializeField] private Gradient attackableGradient = new Gradient();
        [SerializeField] private Gradient unreachableGradient = new Gradient();
        [SerializeField] private Gradient exhaustedGradient = new Gradient();
        [SerializeField] private GradientType TestType;
        private Image figureImage;
        private bool isInitialized;
        /// <summary>
        /// Ordered stack whose last entry is the one displayed; TurnOn removes a type before adding
        /// it again, so each type appears at most once through that path.
        /// </summary>
        private readonly System.Collections.Generic.List<GradientContainer> gradientList = new System.Collections.Generic.List<GradientContainer>();
        /// <summary>
        /// Filled by Initialize with one container per GradientType; the None key maps to null.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<GradientType, GradientContainer> gradient = new System.Collections.Generic.Dictionary<GradientType, GradientContainer>();
        /// <summary>
        /// The strength tween that is currently running, or null once it has completed.
        /// </summary>
        private Tween gradientTween;

        /* 그라디언트 관련 규칙
           1. 그라디언트 타입 추가시 TurnOn / 제거시 TurnOff

           2. 제거시 간혹 현재 타입에 대한 제거 인지, 연관 없는 타입의 제거인지에 대한 처리 필요.
              모든 타입 제거시 ClearGradient로 overload
         */
        public GradientType CurrentGradientType => gradientList.IsEmpty() ? GradientType.None : gradientList.Last().GradientType;
        /// <summary>
        /// Null when the stack is empty, matching None from CurrentGradientType.
        /// </summary>
        public GradientContainer CurrentGradient => gradientList.IsEmpty() ? null : gradientList.Last();
        private float GradientStrength
        {
            // Reads the live material value, so ClearGradient can fade out from wherever a running
            // tween left the strength.
            get => figureImage.material.GetFloat("_GradientStrength");
            set => figureImage.material.SetFloat("_GradientStrength", value);
        }

        public void Initialize(Image figureImage)
        {
            foreach (var type in GetGradientTypes())
            {
                // Enum.GetValues includes None, for which CreateGradientContainer returns null.
                gradient[type] = CreateGradientContainer(type);
            }

            this.figureImage = figureImage;
            isInitialized = true;
        }

        public void TurnOn(GradientType gradientType)
        {
            // Calls before Initialize are ignored because the containers and the image are not yet
            // set.
            if (isInitialized == false)
                return;

            if (CurrentGradientType == gradientType)
                return;

            // Exhausted locks the display: while it is on top, no other type can be pushed until
            // it is turned off.
            if (CurrentGradientType == GradientType.Exhausted)
                return;

            // Moves an existing entry to the top, e.g. [Attackable, Unreachable] with
            // TurnOn(Attackable) becomes [Unreachable, Attackable], blending from Unreachable to
            // Attackable.
            gradientList.Remove(g => g.GradientType == gradientType);
            PushGradient(gradient[gradientType]);
        }

        public void TurnOff(GradientType? gradientType = null)
        {
            // A null type means whatever is on top.
            if (IsRemoveable(gradientType))
            {
                if (gradientList.Count == 1 && (CurrentGradientType == gradientType || gradientType == null))
                {
                    ClearGradient();
                }
                else if (CurrentGradientType == gradientType || gradientType == null)
                {
                    PopGradient();
                }
                else
                {
                    // A type below the top is dropped without touching the material, e.g.
                    // [Attackable, Unreachable] with TurnOff(Attackable) leaves Unreachable shown
                    // unchanged.
                    gradientList.Remove(g => g.GradientType == gradientType);
                }
            }
        }

        public bool IsCurrent(GradientType type)
        {
            return CurrentGradientType == type;
        }

        private void PushGradient(GradientContainer newGradient)
        {
            // The old top becomes the start texture; on an empty stack there is none, so only the
            // end texture is written.
            SetGradient(newGradient, CurrentGradient);
            gradientList.Add(newGradient);
        }

        private void PopGradient()
        {
            var lastGradient = gradientList.RemoveLast();
            // TurnOff sends a single-entry stack to ClearGradient instead, so at least one entry
            // remains here for Last.
            var nextGradient = gradientList.Last();
            SetGradient(nextGradient, lastGradient);
        }

        private void SetGradient(GradientContainer newGradient, GradientContainer oldGradient = null)
        {
            SetStartGradient(oldGradient);
            SetEndGradient(newGradient);
            CreateGradientTween(0f, 1f);
        }

        private void ClearGradient()
        {
            this.gradientList.Clear();
            UnsetStartGradient();
            // Fades from the current strength rather than from 1, so a clear during a running
            // tween does not jump; the end texture is removed only when the fade completes.
            CreateGradientTween(GradientStrength, 0f, UnsetEndGradient);
        }

        private void CreateGradientTween(float startValue, float endValue, Action onComplete = null)
        {
            // Killing without completing skips the old tween's OnComplete, so a push during a
            // clear's fade keeps the end texture it has just set instead of having
            // UnsetEndGradient remove it.
            KillGradientTween();

            gradientTween = IxmeZa.DOTweenEx.ToFloat(startValue, endValue, 0.15f, t =>
            {
                GradientStrength = t;
            }).OnComplete(() =>
            {
                onComplete?.Invoke();
                gradientTween = null;
            });

            Presentation.Holder.Add(gradientTween); 
        }

        private void KillGradientTween()
        {
            if (gradientTween != null && !gradientTween.IsComplete())
            {
                gradientTween.Kill(complete: false);
            }
        }

        private void SetStartGradient(GradientContainer container)
        {
            if (container == null)
                return;

            figureImage.material.SetTexture("_GradientStartTex", container.Texture);
            figureImage.material.SetFloat("_GradientStartStrength", container.Strength);
            figureImage.material.SetFloat("_UseGradientBlend", 1f);
            figureImage.material.EnableKeyword("USE_GRADIENT_BLEND");
        }

        private void SetEndGradient(GradientContainer container)
        {
            if (container == null)
                return;

            figureImage.material.SetTexture("_GradientEndTex", container.Texture);
            figureImage.material.SetFloat("_GradientEndStrength", container.Strength);
            figureImage.material.SetFloat("_UseGradientColor", 1f);
            figureImage.material.EnableKeyword("USE_GRADIENT_COLOR");
        }

        private void UnsetStartGradient()
        {
            figureImage.material.SetTexture("_GradientStartTex", null);
            figureImage.material.SetFloat("_GradientBlendStrength", 0f);
            figureImage.material.SetFloat("_UseGradientBlend", 0f);
            figureImage.material.DisableKeyword("USE_GRADIENT_BLEND");
        }

        private void UnsetEndGradient()
        {
            figureImage.material.SetTexture("_GradientEndTex", null);
            figureImage.material.SetFloat("_UseGradientColor", 0f);
            figureImage.material.DisableKeyword("USE_GRADIENT_COLOR");
            gradientTween = null;
        }

        private GradientContainer CreateGradientContainer(GradientType type)
        {
            switch (type)
            {
                case GradientType.Enemy:
                    // Enemy shares the attackable texture but uses strength 0.4, while every other
                    // type uses 1.
                    return new GradientContainer(type, 0.4f, attackableGradient.CreateOrFindTexture(false));
                case GradientType.Attackable:
                    return new GradientContainer(type, 1f, attackableGradient.CreateOrFindTexture(false));
                case GradientType.Unreachable:
                    return new GradientContainer(type, 1f, unreachableGradient.CreateOrFindTexture(false));
                case GradientType.Exhausted:
                    return new GradientContainer(type, 1f, exhaustedGradient.CreateOrFindTexture(false));
                case GradientType.None:
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns whether TurnOff may act. If the stack is empty, or Enemy is on top, the result
        /// is false for any target. If Exhausted is on top, the result is true only when the target
        /// is Exhausted, so a null target is refused. With any other type on top, the result is
        /// true.
        /// </summary>
        private bool IsRemoveable(GradientType? type)
        {
            if (gradientList.IsEmpty())
                return false;

            var isCurrentEnemy = CurrentGradientType == GradientType.Enemy;
            var isCurrentExhausted = CurrentGradientType == GradientType.Exhausted;
            var isTargetExhausted = type == GradientType.Exhausted;
            var isRemoveable = isCurrentEnemy || (isCurrentExhausted && !isTargetExhausted);

            return !isRemoveable;
        }

        private GradientType[] GetGradientTypes()
        {
            return (GradientType[])Enum.GetValues(typeof(GradientType));
        }

        #region EDITOR
        [Button(ButtonSizes.Medium)]
        private void TestGradientType()
        {
            gradient[TestType] = CreateGradientContainer(TestType);
            PushGradient(gradient[TestType]);
        }
        #endregion
    }
}
