/*
 * Holds tuning values for the card-hand animations, filled by Newtonsoft.Json from a JSON
 * document. Each stored value is a property with a private setter that JSON can still fill because
 * of its [JsonProperty] attribute; other code can only read it. Most Ease values carry a
 * StringEnumConverter, so they are written as the enum member's name, while GlowEase and
 * LocalMoveEase are written as their integer value. Two [JsonIgnore] properties are computed from
 * the stored values when read. OtherCardsMoveDuration picks a random length, and
 * DrawMyCardDuration adds up the phases of a card draw.
 */
namespace ZenviRen.Data
{
    using UnityEngine;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using DG.Tweening;
    using Melvezo;

    /// <summary>
    /// 플레이어 핸드 연출 데이터.
    /// </summary>
    public class PlayerHandPresentationData
    {
        /// <summary>
        /// 라이브러리 연출 없이 들어올 때
        /// </summary>
        [JsonProperty]
        [LineHeader("라이브러리 연출 없이 들어올 때", false, "#B4B4B499", "#ffffff20")]
        public float NoLibraryDuration { get; private set; }
        /// <summary>
        /// Paired with NoLibraryDuration; the converter writes this Ease as its name text, for
        /// example "OutQuad", not as a number.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Ease NoLibraryEase { get; private set; }

        /// <summary>
        /// 핸드 중앙의 카드가 앵커에서 얼마나 떨어져있는지
        /// </summary>
        [JsonProperty]
        [LineHeader("핸드 중앙의 카드가 앵커에서 얼마나 떨어져있는지", false, "#B4B4B499", "#ffffff20")]
        [JsonConverter(typeof(Vector3JsonConverter))]
        public Vector3 CenterPosition { get; private set; }

        /// <summary>
        /// 핸드가 얼마나 기울어져 있는지
        /// </summary>
        [JsonProperty]
        [LineHeader("핸드가 얼마나 기울어져 있는지", false, "#B4B4B499", "#ffffff20")]
        public float CardAngle { get; private set; }

        /// <summary>
        /// 각 핸드 카드 사이의 간격
        /// </summary>
        [JsonProperty]
        [LineHeader("각 핸드 카드 사이의 간격", false, "#B4B4B499", "#ffffff20")]
        public float CardGap { get; private set; }

        /// <summary>
        /// 손에 들어온 카드의 스케일
        /// </summary>
        [JsonProperty]
        [LineHeader("손에 들어온 카드의 스케일", false, "#B4B4B499", "#ffffff20")]
        public float CardScale { get; private set; }


        /// <summary>
        /// 선택 된 카드 위치 관련
        /// </summary>
        [JsonProperty]
        [LineHeader("선택 된 카드 위치 관련", false, "#B4B4B499", "#ffffff20")]
        public float SelectCardScale { get; private set; }
        /// <summary>
        /// Duration and ease for the selected-card tween; SelectCardScale above is the scale it
        /// uses.
        /// </summary>
        [JsonProperty]
        public float SelectCardDuration { get; private set; }
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Ease SelectCardEase { get; private set; }

        /// <summary>
        /// 중앙에서 날아오는 카드 트윈 관련
        /// </summary>
        [JsonProperty]
        [LineHeader("중앙에서 날아오는 카드 트윈 관련", false, "#B4B4B499", "#ffffff20")]
        public float CenterPositionDuration { get; private set; }
        /// <summary>
        /// CenterPositionDuration runs at the same time as the flip below, so DrawMyCardDuration
        /// counts only the longer of the two.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Ease CenterPositionEase { get; private set; }


        /// <summary>
        /// 카드가 뒤집히는 트윈 관련
        /// </summary>
        [JsonProperty]
        [LineHeader("카드가 뒤집히는 트윈 관련", false, "#B4B4B499", "#ffffff20")]
        public float CenterRotationStartDelay { get; private set; }
        /// <summary>
        /// The flip starts CenterRotationStartDelay seconds in; DrawMyCardDuration treats delay
        /// plus this duration as the flip's end.
        /// </summary>
        [JsonProperty]
        public float CenterRotationDuration { get; private set; }
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Ease CenterRotationEase { get; private set; }

        /// <summary>
        /// 화면 중앙에 멈춰있는 시간
        /// </summary>
        [JsonProperty]
        [LineHeader("화면 중앙에 멈춰있는 시간", false, "#B4B4B499", "#ffffff20")]
        public float HoldDuration { get; private set; }

        /// <summary>
        /// 핸드로 날아올 때 트윈 관련
        /// </summary>
        [JsonProperty]
        [LineHeader("핸드로 날아올 때 트윈 관련", false, "#B4B4B499", "#ffffff20")]
        public float HandPositionDurationX { get; private set; }
        /// <summary>
        /// Each axis has its own duration and ease, so the card can settle on X, Y and Z at
        /// different moments. Only the longest axis counts toward DrawMyCardDuration.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Ease HandPositionEaseX { get; private set; }
        [JsonProperty]
        public float HandPositionDurationY { get; private set; }
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Ease HandPositionEaseY { get; private set; }
        [JsonProperty]
        public float HandPositionDurationZ { get; private set; }
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Ease HandPositionEaseZ { get; private set; }
        /// <summary>
        /// HandScaleDuration is not part of the DrawMyCardDuration sum.
        /// </summary>
        [JsonProperty]
        public float HandScaleDuration { get; private set; }
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Ease HandScaleEase { get; private set; }


        /// <summary>
        /// 핸드로 날아올 때 기존 핸드 카드 트윈 관련
        /// </summary>
        [JsonProperty]
        [LineHeader("핸드로 날아올 때 기존 핸드 카드 트윈 관련", false, "#B4B4B499", "#ffffff20")]
        public float OtherCardsMoveDelay { get; private set; }
        /// <summary>
        /// Min and Max bound the random length returned by OtherCardsMoveDuration.
        /// </summary>
        [JsonProperty]
        public float OtherCardsMoveDurationMin { get; private set; }
        /// <summary>
        /// DrawMyCardDuration uses this upper bound, so its total covers the slowest possible
        /// random pick.
        /// </summary>
        [JsonProperty]
        public float OtherCardsMoveDurationMax { get; private set; }
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Ease OtherCardsMoveEase { get; private set; }


        /// <summary>
        /// 디테일->핸드 관련
        /// </summary>
        [JsonProperty]
        [LineHeader("디테일->핸드 관련", false, "#B4B4B499", "#ffffff20")]
        public float ChangeToHandCardEffectDuration { get; private set; }
        /// <summary>
        /// ChangeToHandCardDelay and ChangeToHandCardEffectDuration are stored values only; nothing
        /// in this class combines them.
        /// </summary>
        [JsonProperty]
        public float ChangeToHandCardDelay { get; private set; }
        /// <summary>
        /// 전체 드로우 연출 진행도의 몇(0~1) 지점에서 변화할지
        /// </summary>
        [JsonProperty]
        [LineHeader("전체 드로우 연출 진행도의 몇(0~1) 지점에서 변화할지", false, "#B4B4B499", "#ffffff20")]
        public float ChangeToHandCardTiming { get; private set; }
        /// <summary>
        /// Kept out of JSON because it is derived. Each read calls Unity's float Random.Range and
        /// returns a new value between Min and Max, both ends included. Store the result once if
        /// several tweens must share one length.
        /// </summary>
        [JsonIgnore]
        public float OtherCardsMoveDuration
        {
            get { return Random.Range(OtherCardsMoveDurationMin, OtherCardsMoveDurationMax); }
            // Assignments are thrown away, so the getter always decides the value.
            private set { }
        }
        /// <summary>
        /// Kept out of JSON; adds four sequential phases: centre move or flip, hold, flight to
        /// hand, and the other cards moving.
        /// </summary>
        [JsonIgnore]
        public float DrawMyCardDuration
        {
            get
            {
                float duration = 0f;
                // For example, with a centre move of 0.4, a flip delay of 0.1 and a flip of 0.5,
                // this takes max(0.4, 0.6) = 0.6.
                duration += Mathf.Max(CenterPositionDuration, CenterRotationStartDelay + CenterRotationDuration);
                duration += HoldDuration;
                // Continuing the example, axis durations of 0.5, 0.4 and 0.45 add 0.5.
                duration += Mathf.Max(HandPositionDurationX, HandPositionDurationY, HandPositionDurationZ);
                // With a delay of 0.1 and a Max of 0.3, this adds 0.4. With a hold of 0.3, the
                // total is 0.6 + 0.3 + 0.5 + 0.4 = 1.8.
                duration += OtherCardsMoveDelay + OtherCardsMoveDurationMax;
                return duration;
            }
            private set { }
        }

        /// <summary>
        /// 사용 가능한 핸드 카드가 글로우하는 트윈의 지속/이징
        /// </summary>
        [JsonProperty]
        [LineHeader("사용 가능한 핸드 카드가 글로우하는 트윈의 지속/이징", false, "#B4B4B499", "#ffffff20")]
        public float GlowTime { get; private set; }
        /// <summary>
        /// This property has no StringEnumConverter, so the ease is written as its integer value
        /// rather than its name.
        /// </summary>
        [JsonProperty]
        public Ease GlowEase { get; private set; }

        /// <summary>
        /// 내 핸드 드로우와 버리기
        /// </summary>
        [JsonProperty]
        [LineHeader("내 핸드 드로우와 버리기", false, "#B4B4B499", "#ffffff20")]
        public float AddMyHandCardDuration { get; private set; }
        [JsonProperty]
        public float DiscardMyHandCardGap { get; private set; }

        /// <summary>
        /// 적 핸드 드로우와 버리기
        /// </summary>
        [JsonProperty]
        [LineHeader("적 핸드 드로우와 버리기", false, "#B4B4B499", "#ffffff20")]
        public float AddOpponentHandCardDuration { get; private set; }
        /// <summary>
        /// The opponent draw has its own duration, ease and gap, separate from the player's draw
        /// values above.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Ease AddOpponentHandCardEase { get; private set; }
        [JsonProperty]
        public float AddOpponentHandCardGap { get; private set; }

        /// <summary>
        /// 핸드 카드가 서고로 날아가는 동작
        /// </summary>
        [JsonProperty]
        [LineHeader("핸드 카드가 서고로 날아가는 동작", false, "#B4B4B499", "#ffffff20")]
        public float LocalMoveY { get; private set; }
        [JsonProperty]
        public float LocalMoveDuration { get; private set; }
        /// <summary>
        /// Like GlowEase, this is written as an integer because no StringEnumConverter is attached.
        /// </summary>
        [JsonProperty]
        public Ease LocalMoveEase { get; private set; }
        /// <summary>
        /// The move and rotation toward the library have separate durations, so the card can finish
        /// turning before or after it arrives.
        /// </summary>
        [JsonProperty]
        public float ToLibraryMoveDuration { get; private set; }
        [JsonProperty]
        public float ToLibraryRotateDuration { get; private set; }
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Ease ToLibraryMoveEase { get; private set; }
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Ease ToLibraryRotateEase { get; private set; }
        /// <summary>
        /// The scale tween toward the library takes only its ease from here.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public Ease ToLibraryScaleEase { get; private set; }

    }
}
