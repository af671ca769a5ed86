using Melvezo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZenviRen.Cutscene.Take
{
    /// <summary>
    /// Opens speech bubbles for one or more speakers from localized dialogue keys.
    /// </summary>
    public class OpenSpeechBubble : TakeBase
    {
        /// <summary>
        /// 말풍선을 출력할 대상과 대사 키 목록
        /// </summary>
        [JsonProperty]
        public List<Speech> Speeches;

        /// <summary>
        /// Shots are only queued here; nothing is shown until the controller plays them.
        /// </summary>
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // Exactly one speech gets the split-by-'|' handling. Two or more share one shot, and
            // an empty list also takes the multiple-speaker path, which then queues a shot that
            // opens nothing.
            if (Speeches.Count == 1)
            {
                CreateSingleSpeaker(controller, dialogue);
            }
            else
            {
                CreateMultipleSpeaker(controller, dialogue);
            }
        }

        /// <summary>
        /// 대상이 1명일 때 생성
        /// </summary>
        private void CreateSingleSpeaker(CutsceneController controller, DialogueBase dialogue)
        {
            var speech = Speeches.First();

            var translated = GetTranslatedText(speech.LocalizeKey, controller.GetUserName());
            // Each '|' in the translated text becomes its own shot, so "A|B|C" queues three
            // bubbles for the same speaker, shown one after another. Text without '|' yields a
            // single shot.
            var splitValue = translated.Split('|');

            foreach (var splitted in splitValue)
            {
                // Copies the loop variable so each queued lambda keeps its own segment of the
                // split text.
                var capturedValue = splitted;

                controller.AddShot(
                    () => dialogue.OpenSpeechBubble(speech.Speaker, capturedValue),
                    () => dialogue.SkipTextAnimation(speech.Speaker));
            }
        }

        /// <summary>
        /// 대상이 2명 이상일 때 생성
        /// </summary>
        private void CreateMultipleSpeaker(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(
                () =>
                {
                    // All bubbles open together in one shot, and here the translated text is not
                    // split on '|'. The translation runs when the shot plays, not when it is
                    // queued.
                    foreach (var speech in Speeches)
                        dialogue.OpenSpeechBubble(speech.Speaker, GetTranslatedText(speech.LocalizeKey, controller.GetUserName()));

                },
                () =>
                {
                    // The skip action ends the text animation for every speaker opened by this
                    // shot.
                    foreach (var speech in Speeches)
                        dialogue.SkipTextAnimation(speech.Speaker);
                });
        }

        public override LocalizableText[] GetLocalizables()
        {
            // One entry per speech, in list order, so localizable entries line up with Speeches by
            // index.
            var localizables = new LocalizableText[Speeches.Count];
            for (var i = 0; i < Speeches.Count; i++)
            {
                localizables[i] = Speeches[i];
            }
            return localizables;
        }
    }

    /// <summary>
    /// Closes the speech bubbles of the listed characters in a single shot.
    /// </summary>
    public class CloseSpeechBubble : TakeBase
    {
        /// <summary>
        /// 말풍선이 종료될 대상(,로 구분)
        /// </summary>
        [JsonProperty]
        public string Characters;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // Empty entries are dropped and names are trimmed, so "A, B,," closes bubbles for "A"
            // and "B" only. Characters must not be null.
            var characterList = Characters.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var nameList = new List<string>();
            foreach (var item in characterList)
            {
                nameList.Add(item.Trim());
            }
            controller.AddShot(
                () => 
                {
                    foreach (var name in nameList)
                        dialogue.CloseSpeechBubble(name);
                },
                null);
        }
    }

    public class HideAndShow : TakeBase
    {
        /// <summary>
        /// 숨길 캐릭터 키 목록
        /// </summary>
        [JsonProperty]
        List<string> charactersToHide;
        /// <summary>
        /// 보여지게 할 캐릭터 / 표정 목록
        /// </summary>
        [JsonProperty]
        Dictionary<string, string> charactersToShow;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(
                () => dialogue.HideAndShowBox(charactersToHide, charactersToShow),
                null);

            // A second, empty shot follows the hide-and-show shot. The take therefore spans two
            // shots.
            controller.AddShot(() => { }, null);
        }
    }

    public class CutIn : TakeBase
    {
        /// <summary>
        /// 컷인에 표시할 이미지
        /// </summary>
        [JsonProperty]
        public string ImagePath;

        /// <summary>
        /// 이미지 배율
        /// </summary>
        [JsonProperty]
        public float Scale = 1;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() => dialogue.ShowCutIn(ImagePath, Scale), null);
            // The hold sits between showing and hiding, so the cut-in stays on screen until the
            // hold is released, and only then is it hidden.
            controller.AddHold();
            controller.AddShot(dialogue.HideCutIn, null);
        }
    }

    /// <summary>
    /// Shows a cut-in image only, without hiding it afterwards.
    /// </summary>
    public class ShowCutIn : TakeBase
    {
        /// <summary>
        /// 컷인에 표시할 이미지
        /// </summary>
        [JsonProperty]
        public string ImagePath;

        /// <summary>
        /// 이미지 배율
        /// </summary>
        [JsonProperty]
        public float Scale = 1;

        /// <summary>
        /// This shows the cut-in without a hold or a hide. It stays up until a HideCutIn take runs.
        /// </summary>
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() => dialogue.ShowCutIn(ImagePath, Scale), null);
        }
    }

    public class HideCutIn : TakeBase
    {
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(dialogue.HideCutIn, null);
        }
    }

    public class Effect : TakeBase
    {
        /// <summary>
        /// 화면 전체에 재생될 이펙트 경로
        /// </summary>
        [JsonProperty]
        public string EffectPath;

        /// <summary>
        /// 이펙트 재생이 끝난 후 다음 테이크를 실행하기까지 대기 시간 (기본 값: 0초)
        /// </summary>
        [JsonProperty]
        public float Delay;

        /// <summary>
        /// 이펙트 재생이 끝날 때까지 다음 테이크를 실행하지 않음 (기본 값: true)
        /// </summary>
        [JsonProperty]
        public bool WaitDuringPlay = true;

        /// <summary>
        /// 이펙트를 현재 스테이터스바 바로 위에 출력 (기본 값: false)
        /// </summary>
        [JsonProperty]
        public bool IsTransition;

        /// <summary>
        /// 현재 활성화된 카메라에 이펙트 재생
        /// </summary>
        [JsonProperty]
        public bool HasCamera;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {

            // With HasCamera set, IsTransition is not passed, so it has no effect on camera-bound
            // effects.
            if (HasCamera)
                controller.AddShot(() => dialogue.PlayEffectWithCamera(EffectPath, WaitDuringPlay, Delay), null);
            else
                controller.AddShot(() => dialogue.PlayEffect(EffectPath, WaitDuringPlay, Delay, IsTransition), null);
        }
    }

    public class EffectInBox : TakeBase
    {
        /// <summary>
        /// 화자 키 이름
        /// </summary>
        [JsonProperty]
        public string Speaker;

        /// <summary>
        /// 말풍선에 재생될 이펙트 경로
        /// </summary>
        [JsonProperty]
        public string EffectPath;

        /// <summary>
        /// Whether the effect is attached to the figure or to its mask.
        /// </summary>
        [JsonProperty]
        public CharacterBox.EffectParent EffectParent;

        /// <summary>
        /// 이펙트 재생 위치
        /// </summary>
        [JsonProperty]
        public PointF EffectPosition;
         
        /// <summary>
        /// 말풍선이 사라질 때까지 대기 시간(기본값: 0)
        /// </summary>
        [JsonProperty]
        public float WaitingTime;

        /// <summary>
        /// 이펙트 재생 후 말풍선 종료까지 / 다음 테이크 실행까지 딜레이(기본값: 0)
        /// </summary>
        [JsonProperty]
        public float Delay;

        /// <summary>
        /// 태그된 사운드 출력을 막음(기본값: true)
        /// </summary>
        [JsonProperty]
        public bool MuteTaggedSound = true;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() => dialogue.PlayEffectInBox(Speaker, EffectPath, EffectParent, EffectPosition, WaitingTime, Delay, MuteTaggedSound), null);
            // A WaitingTime of zero adds a hold, so the bubble effect waits for a release before
            // the next take. Any other value lets the player continue without a hold.
            if (WaitingTime.Approximately(0f))
                controller.AddHold();
        }
    }

    public class Timeline : TakeBase
    {
        /// <summary>
        /// 타임라인 경로
        /// </summary>
        [JsonProperty]
        public string TimelinePath;

        /// <summary>
        /// 제 3 컨테이너의 타임라인이 종료되기까지 대기 시간 (기본 값: 0초)
        /// </summary>
        [JsonProperty]
        public float WaitingTime;

        /// <summary>
        /// 타임라인 종료 후 다음 테이크를 실행하기까지 대기 시간 (기본 값: 0초)
        /// </summary>
        [JsonProperty]
        public float Delay;

        /// <summary>
        /// 활성화된 카메라에 출력됨 (기본 값: false)
        /// </summary>
        [JsonProperty]
        public bool HasCamera;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            if (HasCamera)
                controller.AddShot(() => dialogue.PlayTimelineWithCamera(TimelinePath, WaitingTime, Delay), null);
            else
                controller.AddShot(() => dialogue.PlayTimeline(TimelinePath, WaitingTime, Delay), null);

            // A WaitingTime of zero adds a hold after the timeline shot. A nonzero value adds none
            // and relies on the timing passed to the dialogue.
            if (WaitingTime.Approximately(0f))
                controller.AddHold();
        }
    }

    /// <summary>
    /// Dims the timeline in a single shot.
    /// </summary>
    public class TimelineDim : TakeBase
    {
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(dialogue.DimTimeline, null);
        }
    }

    /// <summary>
    /// Focuses the timeline in a single shot.
    /// </summary>
    public class TimelineFocus : TakeBase
    {
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(dialogue.FocusTimeline, null);
        }
    }

    /// <summary>
    /// Resumes the timeline in a single shot.
    /// </summary>
    public class TimelineContinue : TakeBase
    {
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(dialogue.ContinueTimeline, null);
        }
    }
}
