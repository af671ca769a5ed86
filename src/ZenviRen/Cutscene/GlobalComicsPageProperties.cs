/*
 * Holds process-wide copies of the comics page presentation settings so other code can read them
 * as static fields instead of going to the data repository. UpdatePropertyValues copies them from
 * the repository's ComicsPresentationData, replacing the curl and tracking objects with fresh
 * instances on every call. The static constructor supplies defaults that stay in effect until an
 * update finds the repository initialized. A PageCurl setting is swapped for SlideLeft when the
 * curl shaders fail to load. The two property classes carry the values, and each has a Clone; the
 * curl class also has a value-based Equals.
 */
using System;
using System.Linq;
using DG.Tweening;
using Melvezo;
using UnityEngine;
using IxmeZa;
using ZenviRen.Data;
using static ZenviRen.Presentation.Transition;
using EffectType = ZenviRen.Presentation.Transition.EffectType;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// 동적으로 바뀌는 연출타입에 대해 전하는 정보를 대체
    /// </summary>
    public static class GlobalComicsPageProperties
    {
        /// <summary>
        /// 연출 타입을 만화 세팅상의 것을 적용시킬지 여부
        /// </summary>
        public static bool UseGlobalTransitionType;

        /// <summary>
        /// 연출 타입
        /// </summary>
        public static EffectType GlobalTransitionType;

        /// <summary>
        /// PageCurl 관련 속성 정보
        /// </summary>
        public static ComicsPageCurlProperties PageCurlProperties;

        /// <summary>
        /// 추적형 입력 방식 관련 속성 정보
        /// </summary>
        public static ComicsPageTouchTrackingProperties TouchTrackingProperties;

        /// <summary>
        /// Comics Presentation Data의 변경시마다 복사 갱신
        /// 웹 툴 설정이 안 된 만화 에셋의 경우 디폴트 설정 결과가 쓰입니다. (ref. ComicsPresentationData::Reset)
        /// </summary>
        public static void UpdatePropertyValues()
        {
            // Before the repository is ready the call does nothing, so the previous values stay,
            // which on first use are the static-constructor defaults; callers must call again once
            // the data is available.
            if (!DB.IsInitialized)
                return;

            // Every field below is read from this single data object, so one update reflects one
            // consistent snapshot of the repository data.
            var comicsPresentationData = DB.PresentationDataRepository.Data.ComicsPresentationData;

            UseGlobalTransitionType = comicsPresentationData.UseGlobalTransitionType;
            GlobalTransitionType = comicsPresentationData.GlobalTransitionType;

            // PageCurl 연출에 실패하면 SlideLeft로 대체
            // 지원 대상이 아닌 그래픽 환경에서 발생할 수 있습니다.
            if (GlobalTransitionType == EffectType.PageCurl && !IsShadersAreLoadable())
            {
                // Only the static copy is changed; the repository still holds PageCurl, so every
                // later update repeats the shader check and the fallback.
                GlobalTransitionType = EffectType.SlideLeft;

                // The warning is logged on each update that takes the fallback, not just the
                // first.
                Debug.LogWarning("Failed to Load Comics Shaders. Now Use SlideLeft Instead");
            }

            // A new object is built and then assigned instead of editing the current one, so code
            // that kept the earlier instance keeps the earlier values.
            var curlProperties = new ComicsPageCurlProperties();
            curlProperties.PageCurlEaseType = comicsPresentationData.PageCurlEaseType;
            curlProperties.PageCurlDuration = comicsPresentationData.PageCurlDuration;
            curlProperties.BackfaceContrast = comicsPresentationData.BackfaceContrast;
            curlProperties.BackfaceBrightness = comicsPresentationData.BackfaceBrightness;
            curlProperties.PageCurlShadowGradient = comicsPresentationData.PageCurlShadowGradient;
            curlProperties.VertexPerEdge = comicsPresentationData.VertexPerEdge;
            curlProperties.IsPerspective = comicsPresentationData.IsPerspective;
            curlProperties.CurlAngle = comicsPresentationData.CurlAngle;
            curlProperties.ConeApexStart = comicsPresentationData.ConeApexStart;
            curlProperties.ConeApexEnd = comicsPresentationData.ConeApexEnd;
            curlProperties.SkewBias = comicsPresentationData.SkewBias;
            curlProperties.PerspectiveBias = comicsPresentationData.PerspectiveBias;
            curlProperties.ScrollBias = comicsPresentationData.ScrollBias;
            curlProperties.ScrollBurst = comicsPresentationData.ScrollBurst;
            
            // The assignment happens only after all fourteen fields are filled, so readers of the
            // static field never see a half-filled instance.
            PageCurlProperties = curlProperties;

            // Ten values are copied from the data; PageRollbackSnapThreshold is not among them, so
            // it keeps its initializer value of 0.02 in every updated instance.
            var trackingProperties = new ComicsPageTouchTrackingProperties();
            trackingProperties.ForcePageTurnThreshold = comicsPresentationData.ForcePageTurnThreshold;
            trackingProperties.JudgeAsPageTurnThreshold = comicsPresentationData.JudgeAsPageTurnThreshold;
            trackingProperties.JudgeAsSlidedThreshold = comicsPresentationData.JudgeAsSlidedThreshold;
            trackingProperties.TouchTrackiingSensitivity = comicsPresentationData.TouchTrackiingSensitivity;
            trackingProperties.HorizontalFriction = comicsPresentationData.HorizontalFriction;
            trackingProperties.VerticalFriction = comicsPresentationData.VerticalFriction;
            trackingProperties.TouchStartPositionRelativeCalibration = comicsPresentationData.TouchStartPositionRelativeCalibration;
            trackingProperties.BendingMildnessAlongYOffset = comicsPresentationData.BendingMildnessAlongYOffset;
            trackingProperties.SkewFactorAlongYOffset = comicsPresentationData.SkewFactorAlongYOffset;
            trackingProperties.PageRollbackSpeed = comicsPresentationData.PageRollbackSpeed;
            
            TouchTrackingProperties = trackingProperties;
        }

        /// <summary>
        /// Tries to load both curl shaders through BundleResources and returns true only when both
        /// loads return non-null. It runs only when the setting is PageCurl.
        /// </summary>
        static bool IsShadersAreLoadable()
        {
            var shadowShader = BundleResources.Load<Shader>("Shaders/ComicsPageCurlShadow");
            var effectShader = BundleResources.Load<Shader>("Shaders/ComicsPageCurlEffect");

            return shadowShader != null && effectShader != null;
        }

        /// <summary>
        /// Defaults used before any successful update: global type off and PageCurl chosen without
        /// a shader check, plus curl and tracking objects holding only field defaults.
        /// </summary>
        static GlobalComicsPageProperties()
        {
            UseGlobalTransitionType = false;
            GlobalTransitionType = EffectType.PageCurl;
            // A new ComicsPageCurlProperties leaves PageCurlShadowGradient null, and Equals and
            // Clone both read its keys.
            PageCurlProperties = new ComicsPageCurlProperties();
            TouchTrackingProperties = new ComicsPageTouchTrackingProperties();
        }
    }

    /// <summary>
    /// 글로벌 pagecurl 속성 값
    /// </summary>
    [Serializable]
    public class ComicsPageCurlProperties
    {
        public Ease PageCurlEaseType;
        public float PageCurlDuration;
        /// <summary>
        /// In Unity, Range limits only the Inspector slider; values assigned in code, such as those
        /// copied from the data, are not clamped.
        /// </summary>
        [Range(0.0f, 10.0f)] public float BackfaceContrast;
        [Range(0.0f, 1.0f)]  public float BackfaceBrightness;
        public Gradient PageCurlShadowGradient;
        public int VertexPerEdge;
        public bool IsPerspective;

        [Range(0.01f, 6.28f)] public float CurlAngle;
        [Range(0.01f, 2000.0f)] public float ConeApexStart;
        [Range(0.01f, 3000.0f)] public float ConeApexEnd;
        [Range(0.01f, 1.0f)]    public float SkewBias;
        [Range(1.0f, 10.0f)]    public float PerspectiveBias;
        [Range(0.01f, 1000.0f)]   public float ScrollBias;
        /// <summary>
        /// 두루마리를 펼칠 때 다다다닥 다르르륵
        /// 드래그해도 다 안 펴지고 뗍시다 탕탕탕 해서 다 펴지도록 할때 필요한 값
        /// </summary>
        [Range(0.0f, 10.0f)]    public float ScrollBurst;

        /// <summary>
        /// Compares all fourteen settings by value. Floats go through Approximately, so tiny
        /// rounding differences still count as equal. The gradient is compared through its alpha
        /// keys, color keys and mode rather than by reference. A null argument returns false.
        /// </summary>
        public bool Equals(ComicsPageCurlProperties other)
        {
            if (other == null)
                return false;

            return other.IsPerspective == IsPerspective &&
                Melvezo.FloatExtMethod.Approximately(other.BackfaceContrast, BackfaceContrast) &&
                Melvezo.FloatExtMethod.Approximately(other.BackfaceBrightness, BackfaceBrightness) &&
                Melvezo.FloatExtMethod.Approximately(other.ConeApexEnd, ConeApexEnd) &&
                Melvezo.FloatExtMethod.Approximately(other.ConeApexStart, ConeApexStart) &&
                Melvezo.FloatExtMethod.Approximately(other.CurlAngle, CurlAngle) &&
                Melvezo.FloatExtMethod.Approximately(other.PageCurlDuration, PageCurlDuration) &&
                other.PageCurlEaseType == PageCurlEaseType &&
                Melvezo.FloatExtMethod.Approximately(other.PerspectiveBias, PerspectiveBias) &&
                Melvezo.FloatExtMethod.Approximately(other.ScrollBias, ScrollBias) &&
                Melvezo.FloatExtMethod.Approximately(other.ScrollBurst, ScrollBurst) &&
                Melvezo.FloatExtMethod.Approximately(other.SkewBias, SkewBias) &&
                other.VertexPerEdge == VertexPerEdge &&
                other.PageCurlShadowGradient.alphaKeys.SequenceEqual(PageCurlShadowGradient.alphaKeys) &&
                other.PageCurlShadowGradient.colorKeys.SequenceEqual(PageCurlShadowGradient.colorKeys) &&
                other.PageCurlShadowGradient.mode == PageCurlShadowGradient.mode;
        }

        /// <summary>
        /// Builds an independent copy: plain fields are assigned directly and the gradient is
        /// rebuilt, so changing the clone's settings leaves this instance unchanged.
        /// </summary>
        public ComicsPageCurlProperties Clone()
        {
            var cloned = new ComicsPageCurlProperties();
            cloned.BackfaceContrast = BackfaceContrast;
            cloned.BackfaceBrightness = BackfaceBrightness;
            cloned.PageCurlEaseType = PageCurlEaseType;
            cloned.PageCurlDuration = PageCurlDuration;
            cloned.VertexPerEdge = VertexPerEdge;
            cloned.IsPerspective = IsPerspective;
            cloned.CurlAngle = CurlAngle;
            cloned.ConeApexStart = ConeApexStart;
            cloned.ConeApexEnd = ConeApexEnd;
            cloned.SkewBias = SkewBias;
            cloned.PerspectiveBias = PerspectiveBias;
            cloned.ScrollBias = ScrollBias;
            cloned.ScrollBurst = ScrollBurst;

            // This writes into a new gradient given to the new instance; the key arrays are copied
            // so the clone does not share them.
            cloned.PageCurlShadowGradient = new Gradient();
            cloned.PageCurlShadowGradient.alphaKeys = PageCurlShadowGradient.alphaKeys.Clone() as GradientAlphaKey[];
            cloned.PageCurlShadowGradient.colorKeys = PageCurlShadowGradient.colorKeys.Clone() as GradientColorKey[];
            cloned.PageCurlShadowGradient.mode = PageCurlShadowGradient.mode;

            return cloned;
        }
    }

    /// <summary>
    /// Touch-tracking thresholds and factors read by input code through
    /// GlobalComicsPageProperties.TouchTrackingProperties; the ranges again limit only the
    /// Inspector.
    /// </summary>
    [Serializable]
    public class ComicsPageTouchTrackingProperties
    {
        [Range(0.0f, 1.0f)] public float ForcePageTurnThreshold;
        [Range(0.0f, 1.0f)] public float JudgeAsPageTurnThreshold;
        [Range(0.0f, 1.0f)] public float JudgeAsSlidedThreshold;
        /// <summary>
        /// Initialized to 1.0, the bottom of its range, so an instance made with new starts with
        /// this value instead of 0.
        /// </summary>
        [Range(1.0f, 30f)]  public float TouchTrackiingSensitivity = 1.0f;

        [Range(0.0f, 1.0f)] public float HorizontalFriction;
        [Range(0.0f, 1.0f)] public float VerticalFriction;
        [Range(0.0f, 2.0f)] public float TouchStartPositionRelativeCalibration;

        [Range(100.0f, 1000.0f)] public float BendingMildnessAlongYOffset;
        [Range(0.1f, 1.0f)] public float SkewFactorAlongYOffset;

        /// <summary>
        /// Both rollback fields carry initializers, so a new instance starts at 1.0 and 0.02 rather
        /// than 0.
        /// </summary>
        [Range(0.0f, 1.5f)]  public float PageRollbackSpeed = 1.0f;
        [Range(0.0f, 0.1f)]  public float PageRollbackSnapThreshold = 0.02f;

        /// <summary>
        /// Copies all eleven fields, including PageRollbackSnapThreshold, so a clone keeps whatever
        /// snap value the source holds even though updates never set it.
        /// </summary>
        public ComicsPageTouchTrackingProperties Clone()
        {
            var cloned = new ComicsPageTouchTrackingProperties();
            cloned.ForcePageTurnThreshold = ForcePageTurnThreshold;
            cloned.JudgeAsPageTurnThreshold = JudgeAsPageTurnThreshold;
            cloned.JudgeAsSlidedThreshold = JudgeAsSlidedThreshold;
            cloned.TouchTrackiingSensitivity = TouchTrackiingSensitivity;
            cloned.HorizontalFriction = HorizontalFriction;
            cloned.VerticalFriction = VerticalFriction;
            cloned.TouchStartPositionRelativeCalibration = TouchStartPositionRelativeCalibration;
            cloned.BendingMildnessAlongYOffset = BendingMildnessAlongYOffset;
            cloned.SkewFactorAlongYOffset = SkewFactorAlongYOffset;
            cloned.PageRollbackSpeed = PageRollbackSpeed;
            cloned.PageRollbackSnapThreshold = PageRollbackSnapThreshold;

            return cloned;
        }
    }
}
