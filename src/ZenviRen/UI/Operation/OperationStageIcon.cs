/*
 * Draws one stage icon on the operation screen and, for the current stage, makes it clickable and
 * animated. Init picks a grayscale strength and a selector state from the status. It shows the
 * leader card, name and level, and marks reward slots by position. A click on the current icon
 * records a replayable popup history entry and runs it at once. Play_Attention loops a fade of the
 * current border, and a shared pool keyed by the transform keeps one playing sequence per icon.
 */
using System;
using System.Linq;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using DG.Tweening;
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Operation
{
    public class OperationStageIcon : MVUIPartBehaviour
    {
        [SceneObject("./Text_CharacterName")] Text characterNameText;
        [SceneObject("./Text_LV")] Text levelText;

        [SceneObject("./Effect_CurrentBorder")] Image currentEffect;

        /// <summary>
        /// The inspector sets these three values, which control the border fade: the length of one
        /// fade, the loop count and the loop type.
        /// </summary>
        [TitleGroup("Attention"), SerializeField, LabelText("Duration")] float attention_duration;
        [TitleGroup("Attention"), SerializeField] int loopCount;
        [TitleGroup("Attention"), SerializeField] LoopType loopType;

        public enum IconStatus
        {
            Locked,
            Complete,
            Currtent
        }

        /// <summary>
        /// The index argument is the icon's sibling position, and id is the stage index carried by
        /// the click message.
        /// </summary>
        public void Init(IconStatus status, int level, EvtaRel.DeckInfo deckinfo, int id, string userName, int index)
        {
            switch (status)
            {
                case IconStatus.Locked:
                    // Grayscale goes down as the stage opens up: 1 for Locked, 0.5 for Complete
                    // and 0 for Current.
                    GetComponentInChildren<UIEffect>().GrayscaleStrength = 1f;
                    GetComponent<ZenviRen.UI.StatusSelector>().Set("Locked");
                    break;
                case IconStatus.Complete:
                    GetComponentInChildren<UIEffect>().GrayscaleStrength = 0.5f;
                    GetComponent<StatusSelector>().Set("Complete");
                    break;
                case IconStatus.Currtent:
                    GetComponentInChildren<UIEffect>().GrayscaleStrength = 0f;
                    GetComponent<StatusSelector>().Set("Current");

                    var btn = GetComponentInChildren<Button>();
                    // Old listeners are cleared first, because Init can run again on the same icon
                    // and would otherwise stack several dispatches per click.
                    btn.onClick.RemoveAllListeners();
                    btn.onClick.AddListener(() =>
                    {
                        Action action = () => 
                        {
                            new OperationMessage.ShowOperationAddIcon
                            {
                                StageID = id
                            }.Dispatch();
                        };

                        // The same action is stored in history under "Popup" so it can be run
                        // again later. It is then invoked directly, so the popup opens on this
                        // click too.
                        new MVStateModule.AddHistory
                        {
                            Name = "Popup",
                            Action = action
                        }.Dispatch();

                        action();

                        Sound.SoundModule.PlayUISound(Sound.UISound.Click, btn.gameObject);
                    });

                    Play_Attention();
                    break;
            }

            var cardData = CardDataRepository.GetCardData(deckinfo.LeaderCard);
            var cardView = gameObject.FindChildByName<CardViewLayout>("CARD_Leader");
            cardView.Set(cardData);

            characterNameText.CheckDefaultFont().text = userName;
            levelText.CheckDefaultFont().text = $"LV. {level}";

			// Positions 2 and 4 are zero-based, which makes the third and fifth icons show the
			// reward box, whatever their status.
			if(index == 2 || index == 4)
                GetComponent<StatusSelector>().Set("RewardBoxOn");
        }

        public void Play_Attention()
        {
            Sequence sequence;
            // Skips the call if a sequence for this transform is already playing, so repeated Init
            // calls do not stack fades.
            if (ActiveTweenPool.Instance.TryGetValue(transform.GetHashCode(), out sequence) && sequence.IsPlaying())
                return;

            sequence = DOTween.Sequence();
            sequence.OnStart(() =>
            {
                currentEffect.color.OverrideAlpha(1);
            });
            // Fades the border alpha to 0 over attention_duration with linear easing, repeated
            // loopCount times with loopType.
            sequence.Append(DOTween.ToAlpha(
                () => currentEffect.color,
                a => currentEffect.color = a,
                0f,
                attention_duration)
                .SetLoops(loopCount, loopType)
                .SetEase(Ease.Linear)
            );
            ActiveTweenPool.Instance.Add(transform.GetHashCode(), sequence);
        }
    }
}
