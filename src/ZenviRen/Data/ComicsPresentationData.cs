/*
 * Holds the comic presentation settings that Json.NET fills from master data: zoom easing and
 * timing, page-curl easing, duration and backface shading, curl geometry, and touch and rollback
 * tuning values. Every value except the shadow gradient is a property with a private setter marked
 * [JsonProperty], so Json.NET can set it during deserialization while other code can only read it.
 * Enum values go through StringEnumConverter, so the JSON stores them by their names, and a name
 * that matches no member fails deserialization.
 */
using ZenviRen.Presentation;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace ZenviRen.Data
{
    /// <summary>
    /// 漫画演出マスタデータ
    /// </summary>
    public class ComicsPresentationData
    {
        /// <summary>
        /// スケールによるズーム演出に利用するイージングタイプ
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty]
        public Ease ScaleZoomEase { get; private set; }

        /// <summary>
        /// 平行移動によるズーム演出に利用するイージングタイプ
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty]
        public Ease MoveEase { get; private set; }

        /// <summary>
        /// ズーム演出時間
        /// </summary>
        [JsonProperty]
        public float ZoomDuration { get; private set; }

        /// <summary>
        /// Json.NET does not set a key that is missing from the JSON, so a missing key leaves this
        /// flag false, and the same holds for the other bool, IsPerspective.
        /// </summary>
        [JsonProperty]
        public bool UseGlobalTransitionType { get; private set; }

        /// <summary>
        /// UseGlobalTransitionTypeがtrueの時に利用するページめくりタイプ
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty]
        public Transition.EffectType GlobalTransitionType { get; private set; }

        /// <summary>
        /// ページめくり演出に利用するイージングタイプ
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty]
        public Ease PageCurlEaseType { get; private set; }

        /// <summary>
        /// ページめくり演出時間
        /// </summary>
        [JsonProperty]
        public float PageCurlDuration { get; private set; }

        /// <summary>
        /// ページ背面テクスチャのコントラスト
        /// </summary>
        [JsonProperty]
        public float BackfaceContrast { get; private set; }

        /// <summary>
        /// ページ背面テクスチャの明るさ
        /// </summary>
        [JsonProperty]
        public float BackfaceBrightness { get; private set; }

        /// <summary>
        /// ページグラデーションカーブの解像度
        /// </summary>
        [JsonProperty]
        public int VertexPerEdge { get; private set; }

        [JsonProperty]
        public bool IsPerspective { get; private set; }

        /// <summary>
        /// ページめくりの角度
        /// </summary>
        [JsonProperty]
        public float CurlAngle { get; private set; }

        /// <summary>
        /// The cone apex comes as a separate start value and end value, and each key is read on its
        /// own, so a missing key leaves only that value at 0.
        /// </summary>
        [JsonProperty]
        public float ConeApexStart { get; private set; }

        [JsonProperty]
        public float ConeApexEnd { get; private set; }

        [JsonProperty]
        public float SkewBias { get; private set; }

        [JsonProperty]
        public float PerspectiveBias { get; private set; }

        [JsonProperty]
        public float ScrollBias { get; private set; }

        [JsonProperty]
        public float ScrollBurst { get; private set; }

        /// <summary>
        /// These three thresholds are read as-is with no range check here, so their relative sizes
        /// come only from the data.
        /// </summary>
        [JsonProperty]
        public float ForcePageTurnThreshold { get; private set; }

        [JsonProperty]
        public float JudgeAsPageTurnThreshold { get; private set; }

        [JsonProperty]
        public float JudgeAsSlidedThreshold { get; private set; }

        /// <summary>
        /// Json.NET matches JSON keys to property names, ignoring case but not spelling, so the
        /// data key must keep this exact spelling.
        /// </summary>
        [JsonProperty]
        public float TouchTrackiingSensitivity { get; private set; }

        [JsonProperty]
        public float HorizontalFriction { get; private set; }

        [JsonProperty]
        public float VerticalFriction { get; private set; }

        [JsonProperty]
        public float TouchStartPositionRelativeCalibration { get; private set; }

        [JsonProperty]
        public float BendingMildnessAlongYOffset { get; private set; }

        [JsonProperty]
        public float SkewFactorAlongYOffset { get; private set; }

        [JsonProperty]
        public float PageRollbackSpeed { get; private set; }

        [JsonProperty]
        public float PageRollbackSnapThreshold { get; private set; }

        /// <summary>
        /// Unlike every member above, this is a public field without [JsonProperty], so any code
        /// holding the object can assign it.
        /// </summary>
        public Gradient PageCurlShadowGradient;
    }
}
