using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.Modal.ModalModule;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public partial class DuelSceneMainModule : Module
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetTurnSide(PlayerNo playerNo)
        {
            ColorGradingCamera colorGradingCamera = gameCamera.GetComponent<ColorGradingCamera>();

            if (colorGradingCamera != null)
            {
                if (playerNo == MyPlayerNo)
                {
                    colorGradingCamera.DisableGradientColor();
                }
                else if (playerNo == OpponentPlayerNo)
                {
                    colorGradingCamera.EnableGradientColor();
                }
            }

            side = playerNo;

            if (Duel.HasFlag(DuelFlag.DisableTurnAnnouncement) == true)
                return;

            Leader.LeaderNormalSpeech leaderNormalSpeech = new Leader.LeaderNormalSpeech()
            {
                SpeechType = Leader.SpeechType.StartOfTurn,
                Duration = 2.5f,
                BubbleType = Cutscene.SpeechBubbleType.Talk,
                SpeechTarget = (playerNo == MyPlayerNo) ? Leader.SpeechTarget.MyLeader : Leader.SpeechTarget.OppoLeader,
                LeaderName = (playerNo != MyPlayerNo) ? battlefield.OpponentLeader.Name : battlefield.MyLeader.Name
            };

            leaderNormalSpeech.Dispatch();

            #region Ribbon

            bool ribbonActive = (FeatureMatrix.Get("InformationRibbons") == FeatureOption.Enable);
            if (ribbonActive)
            {
                string localizeKey = (playerNo != MyPlayerNo) ? "Text/Ribbon/OppenentsTurn" : "Text/Ribbon/YourTurn";
                UI.RibbonMessage.Type ribbonType = (playerNo == MyPlayerNo) ? UI.RibbonMessage.Type.RibbonC_1 : UI.RibbonMessage.Type.RibbonC_2;

                localizeKey = LocalizationDataRepository.TranslateText(localizeKey);
                ShowRibbonMessage(localizeKey, ribbonType);
            }

            #endregion

            string turnStart = (playerNo == MyPlayerNo) ? "Bf_System_MyTurn" : "Bf_System_OpponentTurn";
            SoundModule.PlaySoundGroup(turnStart, 1.0f);
            
            SelectMusic();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(SetPhaseMessage msg)
        {
            phase = msg.PhaseToSet;

            string debugStr = "TURN " + turn + " - " + msg.Player + " - " + msg.PhaseToSet;

            if (Duel.DuelType.IsPvp() == false)
                debugStr += ", CampaignStep : " + Duel.CampaignStep + ", CampaignTurn : " + (Duel.Turn - Duel.CampaignStartTurn + 1);

            UnityEngine.Debug.Log(debugStr);

            DoPhase(msg.Player);

            Phase nextPhase = msg.PhaseToSet.GetNextPhase();

            if (nextPhase.IsAutoStartPhase() == true && Duel.DuelType.IsPvp() == false)
            {
                EndPhase(msg.Player);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(ShowMissionMessage msg)
        {
            if (string.IsNullOrEmpty( msg.StageNumberText ))
            {
                ShowRibbonMessage(msg.MissionText, UI.RibbonMessage.Type.RibbonB_2);
            }
            else
            {
                ShowRibbonMessage(msg.MissionText, UI.RibbonMessage.Type.RibbonC_1);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(ShowBattleLog msg)
        {
            ShowRibbonMessage(msg.BattleLogText, UI.RibbonMessage.Type.BattleLog_1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(ShowRibbonMessage msg)
        {
            ShowRibbonMessage(msg.Message, msg.Type);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(SetDuelFlagMessage msg)
        {
            switch (msg.DuelFlag)
            {
                case DuelFlag.DisableUseHand:
                {
                    InputLock inputLock = new InputLock();

                    inputLock.Value = msg.Value;

                    inputLock.Dispatch();
                }
                break;

                case DuelFlag.DisableCardReplace:
                {
                    DisableReplace deleteMessage = new DisableReplace();

                    deleteMessage.Value = msg.Value;

                    deleteMessage.Dispatch();
                }
                break;

                case DuelFlag.DisableCardSwap:
                {
                    DisableSwap deleteMessage = new DisableSwap();

                    deleteMessage.Value = msg.Value;

                    deleteMessage.Dispatch();
                }
                break;

                case DuelFlag.DisableCardMark:
                {
                    DisableMark deleteMessage = new DisableMark();

                    deleteMessage.Value = msg.Value;

                    deleteMessage.Dispatch();
                }
                break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerHidden]
        [Handler]
        private IEnumerator OnHandle(ShowDuelResultMessage msg)
        {
            return RunDuelResult(msg);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(DiscardMyCardMessage msg)
        {
            RemoveCard removeCardmessage = new RemoveCard()
            {
                CardID = msg.CardIdToDiscard,
                IsDiscard = true
            };

            removeCardmessage.Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(DiscardMyCardsMessage msg)
        {
            float cardDiscarGap = PresentationDataRepository.Data.PlayerHand.DiscardMyHandCardGap;

            for (int i = 0; i < msg.CardsToDiscard.Count; i++)
            {
                RemoveCard removeCardmessage = new RemoveCard()
                {
                    CardID = msg.CardsToDiscard[i].CardId,
                    IsDiscard = true,
                    IsMultiple = (msg.CardsToDiscard.Count > 1)
                };

                removeCardmessage.DelayedDispatch(i * cardDiscarGap);
            }

            var tmpMessage = new RearrangeCards();
            tmpMessage.DelayedDispatch((msg.CardsToDiscard.Count + 1) * cardDiscarGap);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(ShowCenterCardMessage msg)
        {
            float fadeInDuration = PresentationDataRepository.Data.Common.ShowCenterCardFadeInDuration;
            float fadeOutDuration = PresentationDataRepository.Data.Common.ShowCenterCardFadeOutDuration;
            float waitDuration = PresentationDataRepository.Data.Common.ShowCenterCardWaitDuration;

            var cardData = CardDataRepository.GetCardData(msg.CardToShow);

            if (detailcardPrefab == null)
                detailcardPrefab = BundleResources.Load<CardView>("Prefabs/UI/Card/CARD_Detail");

            var instance = Object.Instantiate(this.detailcardPrefab, myPlayerHand.Layer);

            instance.Set(cardData, msg.CardToShow.Level, 0);

            if(msg.Option != null)
            {
                if(instance is CardViewDetailLayout layout)
                {
                    layout.ChangeParameters(msg.Option.Hp, msg.Option.BaseAtk);
                }
            }

            instance.transform.localPosition = Vector3.zero;
            
            var canvas = myPlayerHand.Layer.GetComponent<Canvas>();
            var rt = instance.GetComponent<RectTransform>();
            var canvasSize = canvas.GetSize();

            float targetHeight = canvasSize.y * 0.5f;
            float height = targetHeight / rt.sizeDelta.y;
            
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = Vector3.one * height;
            instance.transform.localPosition += Vector3.up * Screen.height / 16;
            
            var canvasGroup = instance.GetOrAddComponent<CanvasGroup>();

            canvasGroup.alpha = 0.0f;

            var sequence = DOTween.Sequence();

            sequence.Append(canvasGroup.DOFade(1.0f, fadeInDuration));
            
            sequence.AppendIntervalFix(waitDuration);

            sequence.Append(canvasGroup.DOFade(0.0f, fadeOutDuration));

            sequence.OnComplete(
                () =>
                {
                    Object.Destroy(instance.gameObject);
                });

            Holder.Add(sequence);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(PresentationChangeTimeScaleMessage msg)
        {
            GameObject currentSpeedButton = GameObject.Find("CurrentSpeed");

            if (!currentSpeedButton)
                return;

            var text = currentSpeedButton.GetComponent<Text>();

            FontManager.CheckDefaultFont(text).text = string.Format("Current Speed : x{0}", msg.TimeScale);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(ShowMissionStartPopupMessage msg)
        {
            DuelParameter.DuelType DuelType = Duel.DuelType;

            if (DuelType == DuelParameter.DuelType.CampaignStage)
            {
                var openCampaignStartMessage = new OpenCampaignStartMessage();

                openCampaignStartMessage.StageID = Duel.StageID;

                openCampaignStartMessage.Dispatch();
            }
            else if (DuelType == DuelParameter.DuelType.OriginalStory)
            {
                var openEventModeStartMessage = new OpenEventModeStartMessage();

                openEventModeStartMessage.StageID = Duel.StageID;

                openEventModeStartMessage.Dispatch();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(ShowCoinTossMessage msg)
        {            
            if (Duel.Flags.Contains(DuelFlag.DisableTurnAnnouncement) == false)
            {
                var orderText = (msg.FirstPlayerNo != MyPlayerNo) ? "Text/Ribbon/SecondToGo" : "Text/Ribbon/FirstToGo";

                orderText = LocalizationDataRepository.TranslateText(orderText);

                ShowRibbonMessage(orderText, UI.RibbonMessage.Type.RibbonB_1);
            }

            historyModule.DuelStart();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(SetTurnMessage msg)
        {
            this.turn = msg.Turn;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(SetGlowMatchedSlotMessage msg)
        {
            HashSet<SlotEnum> myMatched;
            HashSet<SlotEnum> oppoMatched;
            bool myDanger = false;
            bool oppoDanger = false;

            if(MyPlayerNo == 0)
            {
                myMatched = msg.P1Matched;
                oppoMatched = msg.P2Matched;
                myDanger = msg.P1Danger;
                oppoDanger = msg.P2Danger;
            }
            else
            {
                myMatched = msg.P2Matched;
                oppoMatched = msg.P1Matched;
                myDanger = msg.P2Danger;
                oppoDanger = msg.P1Danger;
            }

            foreach (SlotEnum index in System.Enum.GetValues(typeof(SlotEnum)))
            {
                Slot slot = battlefield.GetSlot(index);

                Character character = slot.Character;

                if (!character)
                    continue;

                if (myMatched.Contains(index) && oppoDanger)
                {
                    character.SetDangerEffect(true);
                }
                else if (oppoMatched.Contains(index) && myDanger)
                {
                    character.SetDangerEffect(false);
                }
                else
                {
                    character.StopDangerEffect();
                }
            }
            
            matchingLineModule.UpdateMatchingLines(myMatched, oppoMatched);

            var msgAttackUpdate = new UpdateAllOutAttackBtnStatus();
            msgAttackUpdate.NeedUpdate = true;
            msgAttackUpdate.Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(HideHUDMessage msg)
        {
#if UNITY_2022_1_OR_NEWER
            BattlefieldBoard hud = (msg.IsOpponent)? OpponentPlayerHUD : MyPlayerHUD;
#else
            var hud = (msg.IsOpponent) ? OpponentPlayerHUD : MyPlayerHUD;
#endif

            if (msg.IsEffect)
            {
                hud.HideEffect();
            }
            else
            {
                hud.SimpleHide();
            }

            var obj = (msg.IsOpponent) ? ShowOppoLeaderInfoButton : ShowMyLeaderInfoButton;

            obj.SetActive(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(ShowHUDMessage msg)
        {
#if UNITY_2022_1_OR_NEWER
            BattlefieldBoard hud = (msg.IsOpponent) ? OpponentPlayerHUD : MyPlayerHUD;
#else
            var hud = (msg.IsOpponent) ? OpponentPlayerHUD : MyPlayerHUD;
#endif
            
            if (msg.IsEffect)
            {
                hud.ShowEffect();
            }
            else
            {
                hud.SimpleShow();
            }

            ShowLeaderInfoButton(msg.IsOpponent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(UpdateAllOutAttackBtnStatus msg)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(ChangeBackGroundImgMessage msg)
        {
            Background.ChangeBackground(msg.BgName);
            Background.RenderNow();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(HideAllPopUpUIMessage msg)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(RestartDuelMessage msg)
        {
            duelModule.StartDuel();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(RecoverHandCardWhenUseCardActionFailMessage msg)
        {
            if (msg.Player == MyPlayerNo)
                myPlayerHand.RecoverHandCardOnFailure(msg.Card);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(ChangeLeaderMessage msg)
        {
            ShowLeaderInfoButton(msg.IsOpponent);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandle(DebugOutMessage msg)
        {
            UnityEngine.Debug.LogWarning($"DebugOutScript - {msg.DebugString}");
        }
    }
}
