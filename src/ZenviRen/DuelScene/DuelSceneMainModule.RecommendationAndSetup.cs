/*
 * Drives move recommendations and highlight gradients for board slots, refreshes the end-turn
 * button, and sets up the duel scene. UpdateMoveRecommendation takes the slots returned by
 * GetMovableSlotList for a chosen slot and calls SetRecommendation on each one. SetRecommendation
 * either passes a combat simulation result to the defending character or marks an empty target
 * slot with a recommendation state and damage. SetGradientAll and DisableGradientAll switch
 * character highlights on and off by walking every SlotEnum value. InitializeDuel finds the needed
 * modules, sets MyPlayerNo, and prepares the battlefield, hands and HUDs before it starts the
 * stopwatch and the slot event state machine; SetNewLeader repeats only the leader, battlefield
 * and HUD steps.
 */
namespace ZenviRen.DuelScene
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    using ZenviRen.UI;
    using Melvezo;
    using ZenviRen.DebugMenu;
    using static ZenviRen.Data.DB;
    using ZenviRen.Sound;
    using IxmeZa;
    using EvtaRel;
    using EvtaRel.Duel;

    /// <summary>
    /// 대전장면의 제어 모듈입니다.
    /// </summary>
    public partial class DuelSceneMainModule : Module
    {
        #region 메소드들
        /// <summary>
        /// 다음 슬롯 위치로 이동했을 때 예상 피해를 추가합니다.
        /// </summary>
        /// <param name="startSlot">기준 슬롯</param>
        /// <param name="endSlot">탐색하는 슬롯</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetRecommendation(Slot startSlot, Slot endSlot)
        {
            // A null target ends the call without changing any slot state.
            if (endSlot == null)
            {
                return;
            }

            // With no source slot, the target's state is set to NoRecommendation rather than left
            // as it was.
            if (startSlot == null)
            {
                endSlot.SetRecommendationState(Slot.RecommendationState.NoRecommendation);
                return;
            }

            // recommendDamage stays 0 unless CanMakeBattleLineAfterMove runs and writes it through
            // its out parameter.
            int recommendDamage = 0;
            Character selectModel = startSlot.Character;
            Character otherModel = endSlot.Character;

            // When both slots hold characters the move is a fight, so the simulation result goes
            // to the defender's Character. When either slot is empty, the move is judged only by
            // whether it forms a battle line.
            if (selectModel != null && otherModel != null)
            {
                EvtaRel.Duel.CombatSimulationInfo combatInfo;
                combatInfo = DuelCalculator.CombatSimulation(Duel,
                                                             MyPlayerNo,
                                                             startSlot.SlotEnum,
                                                             endSlot.SlotEnum);

                // A null simulation result returns early and leaves the defender's combat info
                // unchanged.
                if (combatInfo == null)
                {
                    return;
                }

                bool canMakeBattleLineAfterMove = false;
                // The battle-line check runs only when the attacker survives and the defender
                // dies. In the other three outcomes the flag stays false and the damage stays 0.
                if (!combatInfo.IsAttackerDead && combatInfo.IsDefenderDead)
                {
                    canMakeBattleLineAfterMove = DuelCalculator.CanMakeBattleLineAfterMove(Duel,
                                                                                           out recommendDamage,
                                                                                           startSlot.SlotEnum,
                                                                                           endSlot.SlotEnum);
                }

                otherModel.SetCombatInfo(combatInfo, canMakeBattleLineAfterMove, recommendDamage);
            }
            else if (DuelCalculator.CanMakeBattleLineAfterMove(Duel, out recommendDamage, startSlot.SlotEnum, endSlot.SlotEnum))
            {
                endSlot.SetRecommendationState(Slot.RecommendationState.RecommendMatching);
                endSlot.SetRecomendDamage(recommendDamage);
            }
            else
            {
                endSlot.SetRecommendationState(Slot.RecommendationState.NoRecommendation);
            }
        }

        /// <summary>
        /// 그라디언트 전부 활성화 합니다.
        /// </summary>
        /// <param name="centerSlot">중앙 슬롯</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetGradientAll(Slot centerSlot)
        {
            // For a null slot or a slot with no character, nothing is highlighted and existing
            // gradients are left as they are.
            if (centerSlot == null)
            {
                return;
            }

            if (centerSlot.Character == null)
            {
                return;
            }

            // The movable list is built once and then checked with Contains for each slot below.
            List<Slot> movableSlots = GetMovableSlotList(centerSlot.SlotEnum);

            // Enum.GetValues yields every SlotEnum value, so values that have no Slot on the
            // battlefield are skipped through the null check.
            foreach (SlotEnum slotEnum in Enum.GetValues(typeof(SlotEnum)))
            {
                Slot slot = this.Battlefield.GetSlot(slotEnum);
                if (slot == null)
                {
                    continue;
                }

                bool isCharacter = slot.Character != null;
                bool isinCurrMoveSlots = movableSlots.Contains(slot);
                // A slot counts as "other" only if it belongs to the other player. Neutral slots
                // are excluded, so a character on them never gets the Matching gradient.
                bool isOtherSlot = slot.PlayerNo != centerSlot.PlayerNo &&
                                    !(slot.PlayerNo == PlayerNo.Neutral);
                bool isCenterSlot = slot.SlotEnum == centerSlot.SlotEnum;

                if (!isCharacter)
                {
                    continue;
                }

                // The center slot itself and characters that have not appeared get no gradient at
                // all.
                if (isCenterSlot || !slot.Character.IsAppear)
                {
                    continue;
                }

                // For example, an enemy character inside the reachable set gets Matching. Your own
                // character in a reachable slot, or an enemy out of reach, gets InMoveable.
                if (isinCurrMoveSlots && isOtherSlot)
                {
                    slot.Character.Gradient.TurnOn(Character.GradientType.Matching);
                }
                else
                {
                    slot.Character.Gradient.TurnOn(Character.GradientType.InMoveable);
                }
            }
        }

        /// <summary>
        /// 그라디언트를 비활성화 시킵니다.
        /// </summary>
        /// <param name="exception">예외처리 될 슬롯</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DisableGradientAll(SlotEnum? exception = null)
        {
            foreach (SlotEnum item in Enum.GetValues(typeof(SlotEnum)))
            {
                // If an exception slot is given, it keeps its gradient. With the default null, the
                // gradient is turned off for each character whose IsAppear is true.
                if (exception != null && exception == item)
                {
                    continue;
                }

                Slot slot = this.Battlefield.GetSlot(item);
                if (slot.Character != null && slot.Character.IsAppear)
                {
                    slot.Character.Gradient.TurnOff();
                }
            }
        }

        /// <summary>
        /// 마우스 포인터를 활성화합니다. 포인터가 없으면 번들 리소스에서 불러와 생성합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void EnablePointer()
        {
            // Unity's bool conversion on Object is false for both null and destroyed objects, so
            // the pointer is built again from the bundle prefab if it was destroyed. It is
            // parented under the player's hand layer.
            if (!mousePointer)
            {
                GameObject prefab = BundleResources.Load<GameObject>("Prefabs/UI/MousePointer");
                var go = UnityEngine.Object.Instantiate(prefab);
                go.transform.SetParent(myPlayerHand.Layer);
                mousePointer = go.GetComponent<MousePointer>();
            }

            if (mousePointer.GetActiveSelf() == false)
            {
                mousePointer.SetActive(true);

            }
            
            // The pointer image is set on every call, even when the pointer was already active.
            mousePointer.SetPointer("Fx_touch_drag_circle_01");
        }

        /// <summary>
        /// 현재 단계와 턴에 따라 턴 종료 버튼의 활성화 여부를 갱신합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void CheckAndShowEndTurnButton()
        {
            // Two views of the turn are checked: this module's own phase and side fields, and the
            // duel model's Phase and TurnSide. Both must agree that it is my main phase.
            bool isMainPhase = phase == Phase.MainPhase;
            bool isMySide = side == MyPlayerNo;
            bool isMyMainPhase = isMainPhase && isMySide;
            bool isDuelMainPhase = duelModule.Duel.Phase == Phase.MainPhase;
            bool isMyTurn = MyPlayerNo == duelModule.Duel.TurnSide;
            bool isMyDuelMainPhase = isMyTurn && isDuelMainPhase;

            // If any condition fails, or the duel flag that disables turn skipping is set, the
            // button is forced off.
            if (!isMyMainPhase || !isMyDuelMainPhase || duelModule.Duel.HasFlag(DuelFlag.DisableTurnSkipButton))
            {
                endTurnBtn.Interactable = false;
                return;
            }

            // A button that is already interactable stays on without a new call to
            // CheckSkipButtonStatus. Only a disabled button asks the duel module again.
            if (endTurnBtn.Interactable)
            {
                return;
            }

            // If the status check fails, the button stays disabled until a later call passes.
            if (duelModule.CheckSkipButtonStatus(MyPlayerNo))
            {
                endTurnBtn.Interactable = true;
            }
        }
        #endregion

        #region 그 외 메소드들
        /// <summary>
        /// 대전장에 진입하기 위한 정보들을 초기화합니다.
        /// </summary>
        /// <param name="myPlayerNo">사용자의 전투정보 식별자입니다.</param>
        /// <param name="dsParam">대전장면의 매개변수 프로퍼티입니다.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitializeDuel(PlayerNo myPlayerNo, DuelSceneParameter dsParam)
        {
            // These module lookups come first because later steps use duelModule.
            duelModule = GameSystem.FindModule<DuelModule>();
            matchingLineModule = GameSystem.FindModule<MatchingLineModule>();
            turnMarkerController = GameSystem.FindModule<TurnMarkerController>();
            this.DuelSceneParameter = dsParam;

            // Leader cards are built from the leader names stored in the duel's user and opponent
            // players.
            Card userCard = CardDataRepository.CreateCard(this.Duel.UserPlayer.Leader.Name);
            Card opponentCard = CardDataRepository.CreateCard(this.Duel.OpponentPlayer.Leader.Name);

            // MyPlayerNo is set before Battlefield.Initialize, which receives it as an argument.
            this.MyPlayerNo = myPlayerNo;
            this.isFinished = false;

            this.Battlefield.Initialize(this.MyPlayerNo, this.OpponentPlayerNo, userCard, opponentCard);

            // The discard visualization setting comes from the duel type and is passed only to the
            // opponent's hand.
            bool isDiscardVisualized = this.duelModule.Duel.DuelType.IsDiscardVisualized();

            myPlayerHand.Initialize(duelModule, this.MyPlayerNo);
            opponentPlayerHand.Initialize(this.OpponentPlayerNo, isDiscardVisualized);

            this.detailCardModule.SetActive(false);

            Player myPlayer, opponentPlayer;

            myPlayer = this.Duel.GetPlayer(MyPlayerNo);
            opponentPlayer = this.Duel.GetPlayer(MyPlayerNo.GetOppositePlayerNo());

            // The two HUDs get the same arguments except the final bool, which is false for mine
            // and true for the opponent's.
            MyPlayerHUD.Init(this.MyPlayerNo, DuelSceneParameter.MyName, userCard.CardData, myPlayer.MaxHp, myPlayer.MaxResourceCount, myPlayer.ResourceCount, true, false);
            OpponentPlayerHUD.Init(this.OpponentPlayerNo, DuelSceneParameter.OpponentName, opponentCard.CardData,
                opponentPlayer.MaxHp, opponentPlayer.MaxResourceCount, opponentPlayer.ResourceCount, true, true);

            new DebugMenuMessage().Dispatch("RegisterButton");

            duelStarted = true;
            // Reset then Start measures the duel time from zero, even if the stopwatch ran before.
            stopwatch.Reset();
            stopwatch.Start();

            // The slot event state machine is set up last and starts in the Default state.
            slotEventFSM.Setup(this, SlotEventState.Default);
        }

        /// <summary>
        /// 대전장에 새로운 리더 정보를 갱신합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetNewLeader()
        {
            // This repeats only the leader, battlefield and HUD steps of InitializeDuel. It relies
            // on MyPlayerNo and DuelSceneParameter already having been set there.
            Card userCard = CardDataRepository.CreateCard(this.Duel.UserPlayer.Leader.Name);
            Card opponentCard = CardDataRepository.CreateCard(this.Duel.OpponentPlayer.Leader.Name);

            this.Battlefield.Initialize(this.MyPlayerNo, this.OpponentPlayerNo, userCard, opponentCard);            

            Player myPlayer, opponentPlayer;

            myPlayer = this.Duel.GetPlayer(MyPlayerNo);
            opponentPlayer = this.Duel.GetPlayer(MyPlayerNo.GetOppositePlayerNo());

            MyPlayerHUD.Init(this.MyPlayerNo, DuelSceneParameter.MyName, userCard.CardData, myPlayer.MaxHp, myPlayer.MaxResourceCount, myPlayer.ResourceCount, true, false);
            OpponentPlayerHUD.Init(this.OpponentPlayerNo, DuelSceneParameter.OpponentName, opponentCard.CardData,
                opponentPlayer.MaxHp, opponentPlayer.MaxResourceCount, opponentPlayer.ResourceCount, true, true);
        }

        /// <summary>
        /// 대전장면에서의 음악 선곡
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectMusic()
        {
            EvtaRel.Duel.Duel duel = this.duelModule.Duel;
            float winningPoint = PresentationDataRepository.Data.Common.BattlefieldWinningPoint;
            BattlefieldMusic battlefieldMusic = BattlefieldMusic.Normal;

            Player myPlayer = duel.UserPlayer;
            Player otherPlayer = duel.OpponentPlayer;

            // For example, with winningPoint 0.3 and an opponent MaxHp of 30, the threshold is 9.
            // Me at 20 HP against an opponent at 8 HP selects UserWinning. Equal HP on both sides
            // always keeps Normal.
            if (myPlayer.HP > otherPlayer.HP && otherPlayer.HP < otherPlayer.MaxHp * winningPoint)
            {
                battlefieldMusic = BattlefieldMusic.UserWinning;
            }
            else if (otherPlayer.HP > myPlayer.HP && myPlayer.HP < myPlayer.MaxHp * winningPoint)
            {
                battlefieldMusic = BattlefieldMusic.UserLosing;
            }

            SoundModule soundModule = GameSystem.FindModule<SoundModule>();
            switch (battlefieldMusic)
            {
                case BattlefieldMusic.Normal:
                    // Normal uses the sound module's own main playlist, while the other two cases
                    // use fixed playlists.
                    SoundModule.ChangeDuelPlaylist(soundModule.DuelMainPlaylist);
                    break;
                case BattlefieldMusic.UserWinning:
                    SoundModule.ChangeDuelPlaylist(Playlist.Winning);
                    break;
                case BattlefieldMusic.UserLosing:
                    SoundModule.ChangeDuelPlaylist(Playlist.Losing);
                    break;
            }
        }

        /// <summary>
        /// 이동 경로를 갱신합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateMoveRecommendation(Slot slot)
        {
            if (slot == null)
            {
                return;
            }
            else if (slot.Character == null)
            {
                return;
            }

            // Only the slots in the movable list are updated. Slots outside it keep whatever
            // recommendation state they had before.
            List<Slot> movableSlots = GetMovableSlotList(slot.SlotEnum);
            foreach (Slot currSlot in movableSlots)
            {
                SetRecommendation(slot, currSlot);
            }
        }

        /// <summary>
        /// 대전 유형에 따라 대전 진입 연출을 초기화합니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeDuelEnterPresentation()
        {
            DuelParameter.DuelType duelType = this.Duel.DuelType;

            switch (duelType)
            {
                // The PVP and ranking types register a NewEntranceModule at default priority to
                // handle the entrance.
                case DuelParameter.DuelType.RandomPVP:
                case DuelParameter.DuelType.FriendPVP:
                case DuelParameter.DuelType.RankingPVP:
                case DuelParameter.DuelType.RankingPVE:
                    GameSystem.RegisterModule(new NewEntranceModule(), ModulePriority.Default);
                    break;
                case DuelParameter.DuelType.SpecialMission:
                    this.InitSlotEnterEffects();
                    break;
                // Trial and Challenge share the same steps: slot enter effects, hidden leaders,
                // HideDirectHUD called with both false and true, and a hidden battlefield, before
                // the VS entrance starts.
                case DuelParameter.DuelType.Trial:
                    InitSlotEnterEffects();
                    Melvezo.ComponentExtMethod.SetActive(this.Battlefield.MyLeader, false);
                    Melvezo.ComponentExtMethod.SetActive(this.Battlefield.OpponentLeader, false);
                    this.HideDirectHUD(false);
                    this.HideDirectHUD(true);
                    this.Battlefield.Hide();
                    this.InitVSEntrance();
                    break;
                case DuelParameter.DuelType.Challenge:
                    InitSlotEnterEffects();
                    Melvezo.ComponentExtMethod.SetActive(this.Battlefield.MyLeader, false);
                    Melvezo.ComponentExtMethod.SetActive(this.Battlefield.OpponentLeader, false);
                    this.HideDirectHUD(false);
                    this.HideDirectHUD(true);
                    this.Battlefield.Hide();

                    // Challenge also hides the objectives, but only when an ObjectiveController
                    // module exists.
                    var objectiveController = GameSystem.FindModule<ObjectiveController>();
                    if (objectiveController != null)
                        objectiveController.HideObjectives();

                    InitVSEntrance();
                    break;
                // These types, and any type not listed, get no entrance setup here.
                case DuelParameter.DuelType.PVE:
                case DuelParameter.DuelType.ServerPVE:
                case DuelParameter.DuelType.CampaignStage:
                case DuelParameter.DuelType.OriginalStory:
                case DuelParameter.DuelType.Roguelike:
                    break;
            }
        }
        #endregion
    }
}
