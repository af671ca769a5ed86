/*
 * Holds the tuning values for cutscene presentation: durations, eases, strengths and scales for
 * dimming, projectiles, ribbons, screen shake, character-box motion, focus, fades, speech bubbles,
 * targeting arrows and the touch prompt. Every property has only a private setter and carries
 * JsonProperty. Values therefore reach an instance through Json.NET deserialization or reflection,
 * and other code can read them but not change them. The properties are grouped into regions, and
 * the first property of each group carries a LineHeader attribute with that group's label and two
 * colours.
 */
using Melvezo;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace ZenviRen.Data
{
    /// <summary>
    /// No constructor is declared, so Json.NET uses the implicit parameterless one. Any property
    /// missing from the JSON keeps its default value: 0 for numbers, default(Ease) for eases and a
    /// zero Vector2.
    /// </summary>
    public class CutscenePresentationData
    {
        #region 배경 딤 처리
        /// <summary>
        /// JsonProperty is what lets Json.NET write through the private setter, and without it this
        /// value would never be filled from the data. No name is passed, so the JSON key is the
        /// property name exactly as written, and renaming a property changes the key that is read.
        /// </summary>
        [JsonProperty] [LineHeader("배경 딤 처리", false, "#B4B4B499", "#ffffff20")] public float ShowDimDuration { get; private set; }
        [JsonProperty] public float HideDimDuration { get; private set; }
        #endregion

        #region 투사체
        [JsonProperty] [LineHeader("투사체", false, "#B4B4B499", "#ffffff20")] public float ProjectileDuration { get; private set; }
        /// <summary>
        /// StringEnumConverter reads and writes the DOTween Ease by member name, for example
        /// "OutQuad", rather than by integer. The data must therefore hold a name that exists in
        /// Ease.
        /// </summary>
        [JsonProperty] [JsonConverter(typeof(StringEnumConverter))] public Ease ProjectileEase { get; private set; }
        #endregion
        
        #region 리본
        [JsonProperty] [LineHeader("리본", false, "#B4B4B499", "#ffffff20")] public float ShowRibbonDuration { get; private set; }
        [JsonProperty] public float HideRibbonDuration { get; private set; }
        #endregion
        
        #region 화면(캐릭터 박스) 전체 진동
        [JsonProperty] [LineHeader("화면(캐릭터 박스) 전체 진동", false, "#B4B4B499", "#ffffff20")] public float ShakeDuration { get; private set; }
        [JsonProperty] public float ShakeStrength { get; private set; }
        [JsonProperty] public int ShakeVibrato { get; private set; }
        #endregion
        
        #region 효과음 텍스트
        [JsonProperty] [LineHeader("효과음 텍스트", false, "#B4B4B499", "#ffffff20")] public float SoundEffectDuration { get; private set; }
        #endregion

        #region 캐릭터 박스 IDLE
        [JsonProperty] [LineHeader("캐릭터 박스 IDLE", false, "#B4B4B499", "#ffffff20")] public float CharacterBoxIdleScale { get; private set; }
        [JsonProperty] public float CharacterBoxIdleDuration { get; private set; }
        #endregion
        
        #region 캐릭터 박스 형태 변형
        [JsonProperty] [LineHeader("캐릭터 박스 형태 변형", false, "#B4B4B499", "#ffffff20")] public float CharacterBoxTransformDuration { get; private set; }
        [JsonProperty] [JsonConverter(typeof(StringEnumConverter))] public Ease CharacterBoxTransformEase { get; private set; }
        #endregion

        #region 캐릭터 박스 등장
        [JsonProperty] [LineHeader("캐릭터 박스 등장", false, "#B4B4B499", "#ffffff20")] public float CharacterBoxAppearDuration { get; private set; }
        [JsonProperty] [JsonConverter(typeof(StringEnumConverter))] public Ease CharacterBoxAppearEase { get; private set; }
        #endregion

        #region 캐릭터 박스 사라짐
        [JsonProperty] [LineHeader("캐릭터 박스 사라짐", false, "#B4B4B499", "#ffffff20")] public float CharacterBoxDisappearDuration { get; private set; }
        [JsonProperty] [JsonConverter(typeof(StringEnumConverter))] public Ease CharacterBoxDisappearEase { get; private set; }
        #endregion
        
        #region 캐릭터 박스 피격
        [JsonProperty] [LineHeader("캐릭터 박스 피격", false, "#B4B4B499", "#ffffff20")] public float CharacterBoxHitDuration { get; private set; }
        [JsonProperty] public float CharacterBoxHitStrength { get; private set; }
        #endregion

        #region 캐릭터 박스 깜놀
        [JsonProperty] [LineHeader("캐릭터 박스 깜놀", false, "#B4B4B499", "#ffffff20")] public float CharacterBoxUpscaleScale { get; private set; }
        [JsonProperty] public float CharacterBoxUpscaleDuration { get; private set; }
        [JsonProperty] public float CharacterBoxDownscaleDuration { get; private set; }
        #endregion
        
        #region 포커스 동작
        [JsonProperty] [LineHeader("포커스 동작", false, "#B4B4B499", "#ffffff20")] public float OutFocusScale { get; private set; }
        [JsonProperty] public float FocusMoveDuration { get; private set; }
        [JsonProperty] [JsonConverter(typeof(StringEnumConverter))] public Ease FocusMoveEase { get; private set; }
        [JsonProperty] public float FocusHideDuration { get; private set; }
        [JsonProperty] [JsonConverter(typeof(StringEnumConverter))] public Ease FocusHideEase { get; private set; }
        #endregion
        
        #region 캐릭터 박스 이미지 변경
        [JsonProperty] [LineHeader("캐릭터 박스 이미지 변경", false, "#B4B4B499", "#ffffff20")] public float CharacterBoxChangeImageDuration { get; private set; }
        #endregion

        #region 페이드 인/아웃 처리
        [JsonProperty] [LineHeader("페이드 인/아웃 처리", false, "#B4B4B499", "#ffffff20")] public float FadeOutDuration { get; private set; }  // 캐릭터 표정 없어질 때
        [JsonProperty] public float FadeInDuration { get; private set; } // 캐릭터 표정 나타날 때
        #endregion
        
        #region 말풍선 동작
        [JsonProperty] [LineHeader("말풍선 동작", false, "#B4B4B499", "#ffffff20")] public float SpeechBubbleScaleDuration { get; private set; }
        [JsonProperty] [JsonConverter(typeof(StringEnumConverter))] public Ease SpeechBubbleScaleUpEase { get; private set; }
        [JsonProperty] [JsonConverter(typeof(StringEnumConverter))] public Ease SpeechBubbleScaleDownEase { get; private set; }
        /// <summary>
        /// Vector2JsonConverter is used for this Vector2, so the JSON shape of this value is set by
        /// that converter and not by Json.NET's default handling of Unity's Vector2.
        /// </summary>
        [JsonProperty] [JsonConverter(typeof(Vector2JsonConverter))] public Vector2 LeaderSpeechBubbleDistance { get; private set; }
        #endregion
        
        #region 화살표 동작
        [JsonProperty] [LineHeader("화살표 동작", false, "#B4B4B499", "#ffffff20")] public float TargetingArrowFadeInDuration { get; private set; }
        [JsonProperty] public float TargetingArrowFadeOutDuration { get; private set; }
        [JsonProperty] public float TargetingArrowStretchDuration { get; private set; }
        /// <summary>
        /// Json.NET looks up this value under the property name with its exact spelling. Renaming
        /// the property would leave existing data unread and the value at its default.
        /// </summary>
        [JsonProperty] [JsonConverter(typeof(StringEnumConverter))] public Ease TargetingArrowStrechEase { get; private set; }
        [JsonProperty] public float TargetingArrowFlashDuration { get; private set; }
        [JsonProperty] [JsonConverter(typeof(StringEnumConverter))] public Ease TargetingArrowFlashEase { get; private set; }
        #endregion
        
        #region 터치하세요 텍스트 동작
        [JsonProperty] [LineHeader("터치하세요 텍스트 동작", false, "#B4B4B499", "#ffffff20")] public float TouchToProceedFlashDelay { get; private set; }
        [JsonProperty] public float TouchToProceedFlashDuration { get; private set; }
        #endregion

        /// <summary>
        /// Sits outside every region and carries no LineHeader, so it falls under none of the
        /// labelled groups above.
        /// </summary>
        [JsonProperty] public float AutoContinueWaitTime { get; private set; }   // 자동 진행 시 텍스트 다 읽고 대기할 시간
    }
}
