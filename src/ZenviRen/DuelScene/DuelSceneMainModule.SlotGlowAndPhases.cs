/*
 * Drives the duel screen's board highlighting, duel-action submission and per-phase HUD state for
 * the local player. Hand-card hovering feeds UpdateSlotGlow, which asks the duel module for valid
 * slots and effect ranges and paints each slot's glow, with UpdateRecommendSlot filling the
 * recommendation map it reads. Player moves become IDuelAction objects that are validated before
 * being queued, optionally resuming a waiting cutscene first. DoPhase reacts to each phase by
 * toggling hand, button and glow state. ShowDuelResult ends the duel once, blocking input and
 * dispatching either a world-map switch or the end-of-duel message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.UI;
using Melvezo;
using DG.Tweening;
using UnityEngine;
using IxmeZa;

using ZenviRen.Sound;
using DarkTonic.MasterAudio;
using System.Collections;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public partial class DuelSceneMainModule : Module
    {
        #region module, member data

        /// <summary>
        /// Finds the slots an event card would hit when aimed at mainTarget, plus every other
        /// battlefield slot. Only the first EventCard trigger is used, because the loop returns
        /// inside it. With no trigger data or no EventCard trigger, the range falls back to
        /// mainTarget alone and all other slots become the no-effect list.
        /// </summary>
        private void FindEffectRange(EvtaRel.SlotEnum mainTarget, string cardname, int cardId, out List<Slot> effectRange, out List<Slot> noEffectRange)
        {
            List<EvtaRel.Data.TriggerData> triggerDatas = TriggerDataRepository.GetTriggerDatas(cardname);

            if (triggerDatas != null)
            {
                foreach (EvtaRel.Data.TriggerData triggerData in triggerDatas)
                {
                    if (triggerData.Trigger != EvtaRel.Data.TriggerType.EventCard) continue;

                    List<EvtaRel.SlotEnum> selectedSlotEnums = this.duelModule.GetTargettingFilterEffectRange(this.MyPlayerNo, mainTarget, cardId, triggerData);
                    List<Slot> selected = selectedSlotEnums.Select(slotEnum => battlefield.GetSlot(slotEnum)).ToList();
                    effectRange = selected;
                    List<Slot> notSelected = new List<Slot>();
                    // Complement of the filtered range: each battlefield slot not in the selected
                    // list, so the two lists together cover the whole board.
                    this.battlefield.ForEachSlot(s => { if (!selected.Contains(s)) notSelected.Add(s); });
                    noEffectRange = notSelected;
                    return;
                }
            }

            effectRange = new List<Slot> { this.battlefield.GetSlot(mainTarget) };
            List<Slot> noEffect = new List<Slot>();
            this.battlefield.ForEachSlot(s => { if (s.SlotEnum != mainTarget) noEffect.Add(s); });
            noEffectRange = noEffect;
        }

        #endregion

        #region slot, card slot/input event

        /// <summary>
        /// Repaints slot glows for the hovered hand card, but only when markForSlotGlowUpdate was
        /// set. The flag is cleared before the availability check, so an unavailable card still
        /// consumes the request and leaves the glows unchanged.
        /// </summary>
        public void UpdateSlotGlow(HandCard card)
        {
            if (!markForSlotGlowUpdate) return;

            markForSlotGlowUpdate = false;

            if (!myPlayerHand.IsAvailable(card.CardId)) return;

            List<Slot> validSlots;
            List<Slot> invalidSlots;
            GetValidatedSlotList(card.CardId, out validSlots, out invalidSlots);

            // Melee and range character cards are recruited onto slots. For them, unusable slots
            // use the recruit-specific "cannot target" display rather than the plain CanNotTarget
            // glow.
            bool isCardRecruitable = card.CardType == EvtaRel.Data.CardType.MeleeCharacterCard ||
                                     card.CardType == EvtaRel.Data.CardType.RangeCharacterCard;

            // If a slot is under the pointer and the card can legally be played there, the card's
            // effect range is focused and the rest of the board shows valid or invalid. Otherwise
            // every valid slot is shown along with its recommendation.
            if (selectedSlot != null && CheckValidAction(card, selectedSlot))
            {
                List<Slot> selected;
                List<Slot> notSelected;
                FindEffectRange(selectedSlot.SlotEnum, card.Name, card.CardId, out selected, out notSelected);

                foreach (Slot tf in selected)
                {
                    tf.SetGlowState(Slot.GlowState.FocusedTarget);
                }
                foreach (Slot npc in notSelected)
                {
                    if (isCardRecruitable)
                    {
                        if (validSlots.Contains(npc))
                        {
                            npc.SetGlowState(Slot.GlowState.MoveTarget);
                        }
                        else
                        {
                            // The display is told whether the local player's own character already
                            // stands on the slot.
                            bool hasAllyCharacterOn = npc.Character != null && npc.Character.Card.Owner == MyPlayerNo;
                            npc.SetCannotTargetWhenRecruit(hasAllyCharacterOn);
                        }
                    }
                    else
                    {
                        npc.SetGlowState(validSlots.Contains(npc) ? Slot.GlowState.MoveTarget : Slot.GlowState.CanNotTarget);
                    }
                }
                SoundModule.PlaySoundGroup("Bf_Stage_RollOver");
            }
            else
            {
                foreach (Slot slot in validSlots)
                {
                    slot.SetGlowState(Slot.GlowState.MoveTarget);
                    // recommendMatching is rebuilt by UpdateRecommendSlot and maps a slot to the
                    // damage value shown with the recommendation badge. Slots missing from it get
                    // their recommendation cleared explicitly, so stale badges from a previous
                    // card don't remain.
                    if (recommendMatching.ContainsKey(slot))
                    {
                        slot.SetRecommendationState(Slot.RecommendationState.RecommendMatching);
                        slot.SetRecomendDamage(recommendMatching[slot]);
                    }
                    else
                    {
                        slot.SetRecommendationState(Slot.RecommendationState.NoRecommendation);
                    }
                }

                foreach (Slot npc in invalidSlots)
                {
                    if (isCardRecruitable)
                    {
                        bool hasAllyCharacterOn = npc.Character != null && npc.Character.Card.Owner == MyPlayerNo;
                        npc.SetCannotTargetWhenRecruit(hasAllyCharacterOn);
                    }
                    else
                    {
                        npc.SetGlowState(Slot.GlowState.CanNotTarget);
                    }
                }
            }
        }

        public void ResetCharacterGlow()
        {
            this.Battlefield.ForEachCharacter((_, c) => c.TurnOffSelectedGlow());
        }

        public void DisableSlotGlow()
        {
            this.Battlefield.ForEachSlot(s => s.SetGlowState(Slot.GlowState.NoGlow));
        }

        #endregion

        #region result

        /// <summary>
        /// The isFinished guard ensures only the first call ends the duel. Setting inputBlock and
        /// isFinished also stops UpdateUserInput from driving the slot state machine afterward.
        /// </summary>
        private void ShowDuelResult(bool isWin_)
        {
            if (isFinished) return;

            isFinished = true;
            inputBlock = true;
            isWin = isWin_;

            historyModule.DuelEnd();

            if (detailCardModule.IsOpen())
            {
                detailCardModule.Close();
            }

            if (turnMarkerController != null)
            {
                GameSystem.UnregisterModule(turnMarkerController);
            }

            SoundModule.StopPlaylist();
            SoundModule soundModule = GameSystem.FindModule<SoundModule>();
            // The result playlist is only buffered on the sound module after the current playlist
            // is stopped, so it doesn't interrupt the battle music mid-call.
            soundModule.PlaylistBuffer = isWin_ ? ZenviRen.Sound.Playlist.BattleWinResult : ZenviRen.Sound.Playlist.BattleLoseResult;

            if (MasterAudio.IsSoundGroupPlaying("Battle_LifeLowWarning"))
            {
                // The low-life warning is faded to silence over half a second instead of being cut
                // off.
                MasterAudio.FadeSoundGroupToVolume("Battle_LifeLowWarning", 0f, 0.5f, null);
            }

            // cutscene-only stage handling
            if (Duel.StageID > 100000 && Duel.StageID < 200000 && CampaignStageDataManager.stageDataTable.ContainsKey(Duel.StageID)
                && CampaignStageDataManager.stageDataTable[Duel.StageID].Comics.Equals("CutsceneOnly"))
            {
                // Only when the stage ID lies strictly between those two bounds, exists in the
                // campaign stage table and its Comics value equals "CutsceneOnly" does the duel
                // skip the result screen and go straight to the world map at that stage.
                new MVStateModule.SwitchToWorldmap() { InitialStageID = Duel.StageID }.Dispatch();
            }
            else
            {
                new DuelSceneEndModule.DuelEndMessage()
                {
                    DuelType = Duel.DuelType,
                    MyPlayerNo = Duel.MyPlayerNo,
                    OpponentPlayerNo = EvtaRel.PlayerNoExtMethod.GetOppositePlayerNo(MyPlayerNo),
                    MyLeaderName = Duel.UserPlayer.Leader.Name,
                    OpponentLeaderName = Duel.OpponentPlayer.Leader.Name,
                    LastAttackerName = Duel.LastAttackerName,
                    DuelSceneParameter = DuelSceneParameter,
                    IsWin = isWin,
                    DuelTime = Duel.DuelTime,
                    AbleToGetLoseReward = Duel.AbleToGetLoseReward(MyPlayerNo)
                }.Dispatch();
            }
        }

        #endregion

        #region Duel Action

        private EvtaRel.Duel.Action.IDuelAction CreateUseCardAction(HandCard card, Slot targetSlot)
        {
            return EvtaRel.Duel.DuelProcessor.CreateUseCardAction(MyPlayerNo, card.CardId, targetSlot.SlotEnum, card.CardType);
        }

        private EvtaRel.Duel.Action.IDuelAction CreateUseNonTargettingAction(HandCard card)
        {
            // Same action factory as CreateUseCardAction but with a null target slot, for cards
            // that need no target.
            return EvtaRel.Duel.DuelProcessor.CreateUseCardAction(MyPlayerNo, card.CardId, null, card.CardType);
        }

        /// <summary>
        /// Checks only, nothing is queued: the hand must allow the card, and the duel module must
        /// accept a use-card action aimed at targetSlot.
        /// </summary>
        private bool CheckValidAction(HandCard card, Slot targetSlot)
        {
            if (!myPlayerHand.IsAvailable(card.CardId))
                return false;

            EvtaRel.Duel.Action.IDuelAction action = this.CreateUseCardAction(card, targetSlot);
            return this.duelModule.IsValidAction(action);
        }

        /// <summary>
        /// Invalid actions are dropped silently. When isYieldContinue is true, a cutscene waiting
        /// on an Action yield is resumed before the action is queued, which is the order scripted
        /// sequences rely on.
        /// </summary>
        private void AddAction(EvtaRel.Duel.Action.IDuelAction action, bool isYieldContinue = true)
        {
            if (!this.duelModule.IsValidAction(action)) return;

            if (isYieldContinue)
                GameSystem.FindModule<Cutscene.CutsceneController>().Continue(Cutscene.YieldType.Action);

            this.duelModule.AddDuelAction(action);
        }

        #endregion

        #region phase

        /// <summary>
        /// Applies UI state for a newly entered phase. Both HUD turn effects are switched off first
        /// and a hand-glow refresh is requested. Scripted duels also mirror the phase as a
        /// DoPhaseAction without resuming a cutscene.
        /// </summary>
        private void DoPhase(EvtaRel.PlayerNo playerNo)
        {
            CurrentTurnPlayerNo = playerNo;
            markForHandGlowUpdate = true;
            MyPlayerHUD.SetTurnEffect(false);
            OpponentPlayerHUD.SetTurnEffect(false);

            if (EvtaRel.Duel.DuelTypeExtMethod.IsScripted(Duel.DuelType))
            {
                this.AddAction(new EvtaRel.Duel.Action.DoPhaseAction(playerNo, Duel.Phase), false);
            }

            // Note the switch reads the module's phase field, not Duel.Phase passed to the
            // scripted action above.
            switch (phase)
            {
                case EvtaRel.Phase.TurnBeginPhase:
                    if (!Duel.HasFlag(EvtaRel.Duel.DuelFlag.DisableTurnAnnouncement))
                    {
                        // The turn announcement waits for one radar sweep across the rows. For
                        // example, with 3 rows and an interval of 0.2, the delay is 0.6 seconds.
                        // The callback re-reads TurnSide at firing time rather than capturing it
                        // now.
                        float time = (EvtaRel.Duel.Battlefield.Row * ZenviRen.Data.DB.PresentationDataRepository.Data.BattlefieldRadar.Interval);
                        ZenviRen.Presentation.Holder.Add(DOVirtualEx.DelayedCallFix(time, () =>
                        {
                            if (duelModule.Duel.TurnSide == MyPlayerNo)
                                myPlayerHand.IsMyTurnAndPhase = true;

                            PlayTurnSideEffect(duelModule.Duel.TurnSide);
                        }, false));
                    }

                    // The hand is also enabled immediately, so play isn't gated on the delayed
                    // announcement.
                    if (Duel.TurnSide == MyPlayerNo)
                        myPlayerHand.IsMyTurnAndPhase = true;
                    break;

                case EvtaRel.Phase.EveryTurnTriggerPhase:
                    break;

                case EvtaRel.Phase.DrawPhase:
                    // From the draw phase onward until the next main phase, hand play, slot glows,
                    // gradients and the card-detail main-turn flag are switched off.
                    markForAttackButtonUpdate = true;
                    myPlayerHand.IsMyTurnAndPhase = false;
                    DisableSlotGlow();
                    DisableGradientAll();
                    detailCardModule.IsMyPlayerMyMainTurn = false;
                    break;

                case EvtaRel.Phase.MainPhase:
                    InputLock lockMessage = new InputLock();
                    lockMessage.Value = false;
                    lockMessage.Dispatch();
                    break;

                case EvtaRel.Phase.TurnEndPhase:
                    myPlayerHand.IsMyTurnAndPhase = false;
                    detailCardModule.IsMyPlayerMyMainTurn = false;
                    break;

                default:
                    break;
            }

            // Once the duel has ended, the turn marker is left untouched; ShowDuelResult may
            // already have unregistered it.
            if (Duel.IsDuelEnd) return;

            turnMarkerController.SetTurnData(Duel.DuelType, Duel.Turn, CurrentTurnPlayerNo == MyPlayerNo, CurrentTurnPlayerNo, phase);
        }

        private void EndPhase(EvtaRel.PlayerNo playerNo)
        {
            // The end-phase action is built from Duel.TurnSide and the module's phase field, and
            // goes through AddAction's validity check and cutscene resume.
            EvtaRel.Duel.Action.IDuelAction action = EvtaRel.Duel.Duel.CreateEndPhaseAction(Duel.TurnSide, phase);

            AddAction(action);
        }

        #endregion

        #region input, update

        /// <summary>
        /// Every slot index starts in the invalid list. Each slot the duel module reports as valid
        /// is then moved to the valid list, so both lists together always cover Battlefield.Size
        /// slots.
        /// </summary>
        private void GetValidatedSlotList(int cardID, out List<Slot> validSlots, out List<Slot> invalidSlots)
        {
            validSlots = new List<Slot>();
            invalidSlots = new List<Slot>();
            for (int i = 0; i < EvtaRel.Duel.Battlefield.Size; ++i)
                invalidSlots.Add(this.Battlefield.GetSlotBySlotIndex(i));
            List<EvtaRel.Duel.Slot> validSlot = this.duelModule.GetValidatedSlotList(this.MyPlayerNo, cardID);
            foreach (EvtaRel.Duel.Slot slot in validSlot)
            {
                Slot s = this.Battlefield.GetSlot(slot.SlotEnum);
                validSlots.Add(s);
                invalidSlots.Remove(s);
            }
        }

        /// <summary>
        /// With DisableSlotRecommend set, the method returns before clearing, so the previous map
        /// stays as is. Otherwise the map is emptied first, which leaves it empty for non-character
        /// cards.
        /// </summary>
        public void UpdateRecommendSlot(int cardId)
        {
            if (Duel.HasFlag(EvtaRel.Duel.DuelFlag.DisableSlotRecommend)) return;
            recommendMatching.Clear();

            if (!EvtaRel.Duel.DuelCalculator.IsCharacterCard(this.duelModule.Duel, cardId)) return;

            Melvezo.EnumDictionary<EvtaRel.SlotEnum, int> recommendMatchingDic = duelModule.GetRecommendRecruitMatchingSlots(MyPlayerNo, cardId);
            foreach (KeyValuePair<EvtaRel.SlotEnum, int> item in recommendMatchingDic)
            {
                Slot slot = this.Battlefield.GetSlot(item.Key);
                recommendMatching.Add(slot, item.Value);
            }
        }

        private List<Slot> GetMovableSlotList(EvtaRel.SlotEnum slotEnum)
        {
            List<Slot> slots = new List<Slot>();

            List<EvtaRel.Duel.Slot> commonSlots = this.duelModule.GetMovableSlotList(MyPlayerNo, slotEnum);
            foreach (EvtaRel.Duel.Slot slot in commonSlots)
            {
                slots.Add(this.Battlefield.GetSlot(slot.SlotEnum));
            }

            return slots;
        }

        private void SetEndTurnButton(bool enable)
        {
            // Disabling only hides the button and leaves Interactable as it was. Enabling also
            // makes it clickable again.
            Melvezo.ComponentExtMethod.SetActive(endTurnBtn, enable);
            if (enable)
            {
                endTurnBtn.Interactable = true;
            }
        }

        private void UpdateUserInput()
        {
            // Stops the slot state machine once the duel is finished or input has been blocked.
            if (inputBlock || isFinished) return;

            this.slotEventFSM.Update();
        }

        private void UpdateMyHandDisable()
        {
            myPlayerHand.UpdateDisable();
        }

        private void SetMovableSlotGlow(int centerCardId)
        {
            // The center slot is looked up by card id. If the character isn't on the board,
            // nothing is painted.
            Slot centerSlot = this.Battlefield.GetSlot(centerCardId);
            if (centerSlot == null) return;

            List<Slot> greenSlots =
                Battlefield.GetNearSlots(centerSlot);
            List<Slot> movableSlots = GetMovableSlotList(centerSlot.SlotEnum);
            Character character = centerSlot.Character;

            centerSlot.SetGlowState(Slot.GlowState.SelectedCharacter);
            if (!character.IsSelected)
            {
                character.TurnOnSelectedGlow();
            }

            foreach (Slot movableSlot in movableSlots)
            {
                // Movable slots on the mover's own side or neutral glow as moves. Slots owned by
                // the other side glow as attacks.
                movableSlot.SetGlowState(movableSlot.PlayerNo == centerSlot.PlayerNo ||
                    movableSlot.PlayerNo == EvtaRel.PlayerNo.Neutral
                        ? Slot.GlowState.MoveTarget
                        : Slot.GlowState.AttackTarget);

                // The last argument tells the arrow whether the local player is Player1,
                // presumably so it points the right way for that player's view.
                movableSlot.SetArrowState(centerSlot.SlotEnum, movableSlot.SlotEnum, EvtaRel.PlayerNo.Player1 == MyPlayerNo);
            }

            // Neighbouring slots the character can't move to are marked CanNotTarget. Except also
            // drops duplicates from the near-slot list.
            IEnumerable<Slot> restSlots = greenSlots.Except(movableSlots);

            using (IEnumerator<Slot> iter = restSlots.GetEnumerator())
            {
                while (iter.MoveNext())
                {
                    iter.Current.SetGlowState(Slot.GlowState.CanNotTarget);
                }
            }
        }

        #endregion
    }
}
