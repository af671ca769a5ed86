/*
 * Turns each duel execution record into the presentation shot that plays it on screen, one
 * `OnHandle` overload per execution type, each tagged `[Shot]`. Every handler receives the
 * execution and the current `Duel` and returns either a new shot or null in place of a shot. Most
 * handlers copy fields from the execution into a shot constructor. Many compare a player number
 * with `duel.MyPlayerNo` (or `BattlefieldModule.MyPlayerNo`) to choose between a local-player and
 * an opponent variant. Some skip the shot based on flags such as `HasShot`, `IsPresentation`,
 * `IsShot` or `DuelFlag` values. A few hand the work on to `CombatShotFactory` or to a
 * `TriggerShotFactory` looked up through `GameSystem`.
 */
using System.Linq;
using static ZenviRen.Data.DB;
using UnityEngine;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Presentation;
using Melvezo;
using ExileAfterKnockOutShot = ZenviRen.DuelScene.ExileAfterKnockOutShot;
using TransformCharacterShot = ZenviRen.DuelScene.TransformCharacterShot;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Holds no fields of its own; the handlers read the `Duel` argument and the
    /// `BattlefieldModule` and `CombatShotFactory` members, so every result depends only on those
    /// and the execution passed in.
    /// </summary>
    public class PresentationShotFactory : PresentationShotFactoryBase
    {
        [Shot]
        PresentationShotBase OnHandle(CoinToss execution, Duel duel)
        {
            // Only PvP duels get a coin toss shot; every other duel type gets null, so nothing is
            // built for the toss outside PvP.
            if (duel.DuelType.IsPvp())
            {
                return new CoinTossShot(execution.FirstPlayerNo);
            }

            return null;
        }

        [Shot]
        PresentationShotBase OnHandle(RecruitCharacter execution, Duel duel)
        {
            var cardDesc = duel.FindCardDesc(execution.CardId);
            // The side comes from the card description's `Controller`, not from a player number on
            // the execution, so the recruit is placed for whoever controls the card at lookup
            // time.
            return new RecruitCharacterShot(duel, cardDesc.Controller, execution.SlotEnum, cardDesc, execution.GetResourceCount);
        }

        [Shot]
        PresentationShotBase OnHandle(ActionRecord execution, Duel duel)
        {
            return new ActionRecordShot(execution.PlayerNo, execution.Key, execution.Value);
        }

        [Shot]
        PresentationShotBase OnHandle(AddHandCard execution, Duel duel)
        {
            var cardDesc = duel.FindCardDesc(execution.CardId);
            // The local player's shot gets the full card description, while the opponent's shot
            // gets only a count of 1 and no card identity.
            if (execution.PlayerNo == duel.MyPlayerNo)
            {
                return new AddMyHandCardShot(cardDesc, true);
            }

            return new AddEnemyHandCardShot(1, true);
        }

        [Shot]
        PresentationShotBase OnHandle(AllOutAttack execution, Duel duel)
        {
            // When the execution asks for no presentation, null is returned and the combat
            // per-slot results are not shown.
            if (execution.PlayPresentation == false)
                return null;

            return new AllOutAttackShot(duel
                , execution.PlayerNo
                , execution.CombatPerSlotResults
                , execution.LeaderDead
                , execution.IsAttackPlayerFullHp);
        }

        [Shot]
        PresentationShotBase OnHandle(CombatCharacter execution, Duel duel)
        {
            // All work goes to `CombatShotFactory`, and only `MainAttackResult` is passed to it;
            // the value returned is whatever `SetBattleLog` returns on the created shot.
            return this.CombatShotFactory.CreateShot(execution.MainAttackResult).SetBattleLog();
        }

        [Shot]
        PresentationShotBase OnHandle(DiscardCard execution, Duel duel)
        {
            // Each card id is resolved through `FindCardDesc`, and the list keeps the order of
            // `CardIdList`; an empty id list gives an empty shot list.
            var cardList = execution.CardIdList.Select(cardId => duel.FindCardDesc(cardId)).ToList();
            if (execution.PlayerNo == duel.MyPlayerNo)
            {
                return new DiscardMyCardShot(cardList);
            }

            return new DiscardOpponentCardShot(cardList);
        }

        [Shot]
        PresentationShotBase OnHandle(RemoveHandCard execution, Duel duel)
        {
            // Removing cards from hand reuses the discard shots, so on screen a removal plays
            // exactly like a discard for the same side.
            var cardList = execution.CardIdList.Select(cardId => duel.FindCardDesc(cardId)).ToList();
            
            if (execution.PlayerNo == duel.MyPlayerNo)
            {
                return new DiscardMyCardShot(cardList);
            }
            else
            {
                return new DiscardOpponentCardShot(cardList);
            }
        }

        [Shot]
        PresentationShotBase OnHandle(DrawCard execution, Duel duel)
        {
            // Card descriptions are resolved up front because both presentation modes below need
            // them; the opponent's simple-mode shot uses only their count.
            var cardList = execution.CardIdList.Select(cardId => duel.FindCardDesc(cardId)).ToList();
            
            // With `SimpleDrawCard` set, the hand-add shots are used and `LibraryCount` and
            // `IsReplaced` are ignored. Without it, the draw shots also receive the library count,
            // and the opponent's shot also receives `IsReplaced`.
            if (duel.HasFlag(DuelFlag.SimpleDrawCard))
            {
                if (execution.PlayerNo == duel.MyPlayerNo)
                {
                    return new AddMyHandCardShot(cardList);
                }
                else
                {
                    return new AddEnemyHandCardShot(cardList.Count);
                }
            }

            if (execution.PlayerNo == duel.MyPlayerNo)
            {
                return new AddMyCardShot(cardList, execution.LibraryCount);
            }
            else
            {
                return new AddEnemyCardShot(cardList, execution.LibraryCount, execution.IsReplaced);
            }
        }

        [Shot]
        PresentationShotBase OnHandle(EndDuel execution, Duel duel)
        {
            // The second argument is true only when the winner equals the local player number, so
            // both players' clients build the same result with opposite win flags.
            return new ShowDuelResultShot(execution.Winner, duel.MyPlayerNo == execution.Winner, execution.IsConcede);
        }

        [Shot]
        PresentationShotBase OnHandle(EndWave execution, Duel duel)
        {
            return new EndWaveShot(execution.WaveNumber, execution.IsWinner);
        }

        [Shot]
        PresentationShotBase OnHandle(FinalBlow execution, Duel duel)
        {
            return new FinalBlowShot(execution.PlayerNo);
        }
        
        [Shot]
        PresentationShotBase OnHandle(MoveCharacter exec, Duel duel)
        {
            var cardDesc = duel.FindCardDesc(exec.CardID);
            // The card name picks the movement presentation: two names get their own shot types,
            // and every other card falls through to the generic `MoveCharacterShot` after the
            // switch.
            switch (cardDesc.Name)
            {
                case "Vision":
                {
                    var startSlot = BattlefieldModule.GetSlot(exec.StartSlotEnum);
                    var targetSlot = BattlefieldModule.GetSlot(exec.TargetSlotEnum);

                    Slot middleSlot = null;

                    // Gaps are start minus target, so a positive column gap means the target lies
                    // at a lower column than the start.
                    var gapCol = startSlot.Column - targetSlot.Column;
                    var gapRow = startSlot.Row - targetSlot.Row;

                    // A middle slot is computed only when the move spans more than one column or
                    // more than one row; for adjacent or diagonal one-step moves it stays null and
                    // the shot gets no middle point. Example: start column 0, target column 2,
                    // same row gives `gapCol = -2`, so the offset is `-(-2)/2 = 1` column and 0
                    // rows, which is the slot at column 1.
                    if (Mathf.Abs(gapCol) > 1)
                    {
                        middleSlot = BattlefieldModule.GetRelativeSlot(startSlot, -gapCol / 2, -gapRow / 2);
                    }
                    else if (Mathf.Abs(gapRow) > 1)
                    {
                        middleSlot = BattlefieldModule.GetRelativeSlot(startSlot, -gapCol / 2, -gapRow / 2);
                    }

                    // The start, target and optional middle slots are resolved here from the
                    // battlefield, so the shot receives `Slot` objects rather than enums.
                    return new VisionMoveCharacterShot(exec, duel, startSlot, targetSlot, middleSlot);
                }
                case "RhinoAlekseiMikhailovichSytsevich":
                {
                    var startSlot = BattlefieldModule.GetSlot(exec.StartSlotEnum);
                    var targetSlot = BattlefieldModule.GetSlot(exec.TargetSlotEnum);
                    // This card's move passes only start and target slots, with no middle point.
                    return new RhinoMoveCharacterShot(exec, duel, startSlot, targetSlot);
                }
            }

            // The generic move keeps the slot enums and card id from the execution and passes the
            // messaging flag and resource count through unchanged.
            return new MoveCharacterShot(duel
                                         , exec.CardID
                                         , exec.StartSlotEnum
                                         , exec.TargetSlotEnum
                                         , exec.IsMessaging
                                         , exec.GetResourceCount);
        }
        
        [Shot]
        PresentationShotBase OnHandle(SetCharacterGradientParallel execution, Duel duel)
        {
            // The controller is read from the duel by card id at handling time, not stored on the
            // execution.
            var controller = duel.GetController(execution.CardID);
            var shot = new SetCharacterGradientShot(execution.CardID, execution.GradientType, execution.IsTurnOn);
            // Adding the controller to the group name puts gradient changes for one controller's
            // characters in one parallel group, while the two controllers get separate groups.
            shot.ShotGroupName = "ExhaustedCharacter" + controller;
            shot.ShotGroupType = ShotGroupType.PlayParallel;
            return shot;
        }
        
        [Shot]
        PresentationShotBase OnHandle(SetCharacterGradient execution, Duel duel)
        {
            // This variant sets no group, unlike the parallel one above.
            return new SetCharacterGradientShot(execution.CardID, execution.GradientType, execution.IsTurnOn);
        }

        [Shot]
        PresentationShotBase OnHandle(PlayCutscene execution, Duel duel)
        {
            return new PlayCutsceneShot(execution.Type,
                execution.DialogueKey,
                execution.JsonString,
                execution.Parameters);
        }

        [Shot]
        PresentationShotBase OnHandle(PlayCutsceneNow execution, Duel duel)
        {
            return new PlayCutsceneNowShot(execution.Type,
                execution.JsonString,
                execution.Parameters);
        }

        [Shot]
        PresentationShotBase OnHandle(RecoverSnapshot execution, Duel duel)
        {
            // All four snapshot results are passed together, so both players, the battlefield and
            // the duel values are restored by a single shot.
            return new RecoverSnapshotShot(duel, execution.MyPlayerSnapshotResult, execution.OpponentPlayerSnapshotResult, execution.BattlefieldSnapshotResult, execution.DuelValueSnapshotResult);
        }

        [Shot]
        PresentationShotBase OnHandle(RemoveCharacter execution, Duel duel)
        {
            return new RemoveCharacterShot(execution.CardId, execution.SlotEnum);
        }

        [Shot]
        PresentationShotBase OnHandle(RemoveCondition execution, Duel duel)
        {
            return new RemoveConditionShot(execution.CardId, execution.ConditionId);
        }

        [Shot]
        PresentationShotBase OnHandle(RemoveUsedZoneCard execution, Duel duel)
        {
            return new RemoveUsedZoneCardShot(execution.PlayerNo, execution.CardId);
        }

        [Shot]
        PresentationShotBase OnHandle(SetCharacterBaseAtk execution, Duel duel)
        {
            return new SetCharacterBaseAtkShot(execution.CardId, execution.BaseAtk);
        }

        [Shot]
        PresentationShotBase OnHandle(SetCharacterAtk execution, Duel duel)
        {
            // Setting attack reuses the base-attack shot type through a constructor that also
            // takes `ModifiedAtk`, so base and current attack updates go through one class.
            return new SetCharacterBaseAtkShot(execution.CardId, execution.Atk, execution.ModifiedAtk);
        }

        [Shot]
        PresentationShotBase OnHandle(SetCharacterController execution, Duel duel)
        {
            var cardDesc = duel.FindCardDesc(execution.CardId);
            return new SetCharacterControllerShot(cardDesc, execution.NewController, execution.IsPresentation);
        }

        [Shot]
        PresentationShotBase OnHandle(SetCharacterHp execution, Duel duel)
        {
            // `HasShot` lets the execution suppress the shot; when it is false, null is returned
            // and the HP change is not shown.
            return execution.HasShot == false ? null : new SetCharacterHpShot(execution.CardId, execution.ResultHp, execution.ModifiedHp, execution.HasFloatingMessage);
		}

        [Shot]
        PresentationShotBase OnHandle(SetCharacterBaseHp execution, Duel duel)
        {
            return execution.HasShot == false ? null : new SetCharacterBaseHpShot(execution.CardId, execution.BaseHp);
        }

        [Shot]
        PresentationShotBase OnHandle(SetCharacterMaxHp execution, Duel duel)
        {
            // Same `HasShot` gating as the other HP handlers, written with the branches the other
            // way round; only the resulting HP is passed on.
            return execution.HasShot ? new SetCharacterHPbyTriggerShot(execution.CardId, execution.ResultHp) : null;
        }
        
        [Shot]
        PresentationShotBase OnHandle(SetCondition execution, Duel duel)
        {
            // The condition shot receives the duel as well as the target card id and condition.
            return new SetConditionShot(duel, execution.TargetCardId, execution.Condition);
        }
        
        [Shot]
        PresentationShotBase OnHandle(SetPlayerCondition execution, Duel duel)
        {
            return new SetPlayerConditionShot(execution.PlayerNo);
        }
        
        [Shot]
        PresentationShotBase OnHandle(SetAreaCondition execution, Duel duel)
        {
            return new SetAreaConditionShot(duel, execution.Condition);
        }
        
        [Shot]
        PresentationShotBase OnHandle(SetDuelFlag execution, Duel duel)
        {
            return new SetDuelFlagShot(execution.Flag, execution.Value);
        }
        
        [Shot]
        PresentationShotBase OnHandle(SetDuelFlagQueue execution, Duel duel)
        {
            // Unlike `SetDuelFlag`, the queued variant also receives the duel.
            return new SetDuelFlagQueueShot(duel, execution.Flag, execution.Value);
        }
        
        [Shot]
        PresentationShotBase OnHandle(SetLeaderMaxHp execution, Duel duel)
        {
            return new SetLeaderMaxHpbyTriggerShot(execution.PlayerNo, execution.ResultHp);
        }

        [Shot]
        PresentationShotBase OnHandle(SetLeaderHideHp execution, Duel duel)
        {
            return new SetLeaderHideHpShot(execution.PlayerNo, execution.Active);
        }

        [Shot]
        PresentationShotBase OnHandle(SetLeaderMaxHpByLeaderAblity execution, Duel duel)
        {
            // The local side is decided from `BattlefieldModule.MyPlayerNo`, not from
            // `duel.MyPlayerNo`, and picks which `Leader` object the shot gets.
            var isMyLeader = BattlefieldModule.MyPlayerNo == execution.PlayerNo;
            Leader targetLeader = isMyLeader ? BattlefieldModule.MyLeader : BattlefieldModule.OpponentLeader;
            var shot = new SetLeaderMaxHpByLeaderAblityShot(execution.PlayerNo, execution.ResultHp, execution.AdditionalHp, targetLeader);
            // The group name is a fixed string with no player in it, so these shots for both
            // leaders join the same parallel group.
            shot.ShotGroupName = "SetLeaderMaxHpByLeaderAblity";
            shot.ShotGroupType = ShotGroupType.PlayParallel;
            return shot;
        }

        [Shot]
        PresentationShotBase OnHandle(SetPhase execution, Duel duel)
        {
            // Draw, every-turn trigger and main phase get dedicated shots; any other phase uses
            // the generic `SetPhaseShot`, which is given the phase value.
            switch (execution.Phase)
            {
                case Phase.DrawPhase:
                {
                    return new SetDrawPhaseShot(execution.PlayerNo, duel.MyPlayerNo == execution.PlayerNo);
                }
                case Phase.EveryTurnTriggerPhase:
                {
                    // Duration stays 0 when turn announcements are disabled; otherwise it comes
                    // from the radar duration in the presentation data.
                    float duration = 0.0f;
                    if (!duel.HasFlag(DuelFlag.DisableTurnAnnouncement))
                        duration = PresentationDataRepository.Data.BattlefieldRadar.Duration;

                    return new SetEveryTurnTrigerPhaseShot(execution.PlayerNo, duration);
                }
                case Phase.MainPhase:
                {
                    return new SetMainPhaseShot(execution.PlayerNo);
                }
                default:
                {
                    return new SetPhaseShot(execution.PlayerNo, execution.Phase);
                }
            }
        }

        [Shot]
        PresentationShotBase OnHandle(SetTurn execution, Duel duel)
        {
            // The popup is skipped if either flag is set, and only shown when both flags are
            // clear.
            var skipPopup = duel.HasFlag(DuelFlag.DisableTurnAnnouncement) || duel.HasFlag(DuelFlag.DisableTurnHud);
            return new SetTurnShot(execution.Turn, skipPopup);
        }
        
        [Shot]
        PresentationShotBase OnHandle(SetTurnSide execution, Duel duel)
        {
            var skipPopup = duel.HasFlag(DuelFlag.DisableTurnAnnouncement) || duel.HasFlag(DuelFlag.DisableTurnHud);
            // The second argument tells the shot whether the new turn side is the local player.
            return new SetTurnSideShot(execution.PlayerNo, execution.PlayerNo == duel.MyPlayerNo, skipPopup);
        }
        
        [Shot]
        PresentationShotBase OnHandle(SlotMatch execution, Duel duel)
        {
            return new SlotMatchShot(duel
                                     , execution.P1Matched
                                     , execution.P2Matched
                                     , execution.P1Danger
                                     , execution.P2Danger);
        }

        [Shot]
        PresentationShotBase OnHandle(UseActionCard execution, Duel duel)
        {
            var cardDesc = duel.FindCardDesc(execution.CardId);
            // Both card-use execution types, from hand here and from library below, produce the
            // same `UseActionCardShot` with the same arguments.
            return new UseActionCardShot(duel, execution.PlayerNo, cardDesc, execution.IsResuable, execution.IsShowCenter);
        }

        [Shot]
        PresentationShotBase OnHandle(UseActionCardFromLibrary execution, Duel duel)
        {
            var cardDesc = duel.FindCardDesc(execution.CardId);
            return new UseActionCardShot(duel, execution.PlayerNo, cardDesc, execution.IsResuable, execution.IsShowCenter);
        }

        [Shot]
        PresentationShotBase OnHandle(DrawCardScript execution, Duel duel)
        {
            // `duel.FindCardDesc` is passed as a method group, which does the same lookup as the
            // lambdas in the other draw handlers.
            var cardList = execution.CardIdList.Select(duel.FindCardDesc).ToList();
            if (duel.HasFlag(DuelFlag.SimpleDrawCard))
            {
                // Simple mode matches the non-script `DrawCard` handler: the full list for the
                // local player, just a count for the opponent.
                return execution.PlayerNo == duel.MyPlayerNo
                    ? new AddMyHandCardShot(cardList)
                    : new AddEnemyHandCardShot(cardList.Count);
            }

            if (execution.PlayerNo == duel.MyPlayerNo)
            {
                return new AddMyCardShotScript(cardList, execution.LibraryCount);
            }

            // The script draw shots get the library count but, unlike `AddEnemyCardShot`, no
            // replacement flag.
            return new AddEnemyCardShotScript(cardList, execution.LibraryCount);
        }

        [Shot]
        PresentationShotBase OnHandle(SetLibraryTopScript execution, Duel duel)
        {
            return new SetLibraryTopShotScript();
        }

        [Shot]
        PresentationShotBase OnHandle(RecruitCharacterScript execution, Duel duel)
        {
            CardDesc cardDesc = duel.FindCardDesc(execution.CardId);
            // A non-token card recruited from hand uses the normal recruit shot with a resource
            // count of 0. Tokens, and cards not from hand, use the script recruit shot, which also
            // takes the quick-recruit flag and wave order.
            if (execution.IsOnHand && !cardDesc.IsToken)
            {
                return new RecruitCharacterShot(duel, cardDesc.Controller, execution.SlotEnum, cardDesc, 0);
            }

            return new RecruitCharacterScriptShot(duel, execution.SlotEnum, cardDesc, execution.IsQuickRecruit,
                execution.WaveOrder);
        }

        [Shot]
        PresentationShotBase OnHandle(SetRecruitOption execution, Duel duel)
        {
            return new SetRecruitOptionShot(execution.SlotEnum, execution.Option, execution.IsCharacter);
        }

        [Shot]
        PresentationShotBase OnHandle(ShowMissionStartPopup execution, Duel duel)
        {
            return new ShowMissionStartPopupShot();
        }

        [Shot]
        PresentationShotBase OnHandle(StartWave execution, Duel duel)
        {
            return new StartWaveShot(execution.MissionText, execution.StageNumberText, execution.WaveNumber);
        }

        [Shot]
        PresentationShotBase OnHandle(UpdateNoticeCount execution, Duel duel)
        {
            // Stays false unless a trigger for this card name has type `EnterTheBattlefield`; a
            // null card or a null trigger list leaves it false.
            bool hasEnterBattlefieldTrigger = false;
            if (execution.Card != null)
            {
                var triggerDataList = duel.TriggerTable.GetTriggerDatas(execution.Card.Name, false);
                if (triggerDataList != null)
                {
                    foreach (var triggerData in triggerDataList)
                    {
                        // The `|=` keeps the flag true once any matching trigger is found, so
                        // later non-matching entries in the list cannot reset it.
                        hasEnterBattlefieldTrigger |= (triggerData.Trigger == TriggerType.EnterTheBattlefield);
                    }
                }
            }

            return new UpdateNoticeShot(execution.PlayerNo
                , execution.SlotEnum
                , execution.NoticeCount
                , execution.Card
                , hasEnterBattlefieldTrigger
                , execution.Option);
        }

        [Shot]
        PresentationShotBase OnHandle(UpdateRecruitNoticeCount execution, Duel duel)
        {
            // The cast chooses the `UpdateNoticeCount` overload; passing the argument uncast would
            // resolve back to this same method.
            return OnHandle((UpdateNoticeCount)execution, duel);
        }

        [Shot]
        PresentationShotBase OnHandle(UpdateSlotLock execution, Duel duel)
        {
            return new UpdateSlotLockShot(execution.SlotEnum, execution.IsLocked);
        }
        
        [Shot]
        PresentationShotBase OnHandle(DropCosmicCube execution, Duel duel)
        {
            // `CreateImmediately` goes to the shot unchanged together with state and shard count;
            // the factory itself makes no decision on it.
            return new DropCosmicCubeShot(execution.SlotEnum, execution.State, execution.ShardCount, execution.CreateImmediately);
        }
        
        [Shot]
        PresentationShotBase OnHandle(DropLoot execution, Duel duel)
        {
            return new DropLootShot(execution.PlayerNo, execution.SlotEnum, execution.LootId, execution.ItemCount);
        }
        
        [Shot]
        PresentationShotBase OnHandle(RecoverLoot execution, Duel duel)
        {
            return new RecoverLootShot(execution.SlotEnum, execution.LootId, execution.ItemCount);
        }
        
        [Shot]
        PresentationShotBase OnHandle(ConsumeLoot execution, Duel duel)
        {
            return new ConsumeLootShot(execution.PlayerNo, execution.SlotEnum, execution.LootId, execution.ItemCount);
        }
        
        [Shot]
        PresentationShotBase OnHandle(SetCosmicCubeConditionCount execution, Duel duel)
        {
            // The count change is shown only when `IsPresentation` is set; otherwise null is
            // returned.
            if (execution.IsPresentation)
            {
                return new SetCosmicCubeConditionCountShot(execution.SlotEnum, execution.Count);
            }
            return null;
        }
        
        [Shot]
        PresentationShotBase OnHandle(UpdateWaveProgress execution, Duel duel)
        {
            return new UpdateWaveShot(execution.TurnProgress, execution.ClearProgress, execution.FailedProgress);
        }
        
        [Shot]
        PresentationShotBase OnHandle(RemoveAreaCondition execution, Duel duel)
        {
            return new RemoveAreaConditionShot(duel, execution.ConditionId);
        }
        
        [Shot]
        PresentationShotBase OnHandle(SetLeaderHp execution, Duel duel)
        {
            // Leader HP is shown with its damage value only when `IsPresentation` is set;
            // otherwise null is returned.
            if (execution.IsPresentation)
            {
                return new SetLeaderHpShot(execution.PlayerNo, execution.Hp, execution.Damage);
            }
            return null;
        }

        [Shot]
        PresentationShotBase OnHandle(SetLeaderHpByChallengePenalty execution, Duel duel)
        {
            return new SetLeaderHpByChallengePenaltyShot(execution.PlayerNo, execution.Hp, execution.Penalty);
        }

        [Shot]
        PresentationShotBase OnHandle(SetPlayerResourceCount execution, Duel duel)
        {
            // Both the resulting count and the change amount are passed, along with the slot it
            // came from and the voice-mute flag.
            return new SetPlayerResourceCountShot(execution.PlayerNo
                                                  , execution.ResultResourceCount
                                                  , execution.ChangeResourceCount
                                                  , execution.FromSlotEnum
                                                  , execution.IsMuteGetResourceVoice);
        }

        [Shot]
        PresentationShotBase OnHandle(SetPlayerMaxResourceCount execution, Duel duel)
        {
            return new SetPlayerMaxResourceCountShot(execution.PlayerNo, execution.ResourceMaxCount);
        }

        [Shot]
        PresentationShotBase OnHandle(SwapCharacter execution, Duel duel)
        {
            return new SwapCharacterShot(execution.StartCardId,
                                         execution.EndCardId,
                                         execution.StartSlotEnum,
                                         execution.EndSlotEnum);
        }
        
        [Shot]
        PresentationShotBase OnHandle(BriefingMissionInfo execution, Duel duel)
        {
            return new BriefingMissionInfoShot(execution.briefingText, execution.briefingTextKey, execution.isStart);
        }
        
        [Shot]
        PresentationShotBase OnHandle(EnhanceAttackAndHpExecution execution, Duel duel)
        {
            return new EnhanceAttackAndHpShot(execution.CardId, execution.HpEnhance, execution.AttackEnhance);
        }

        [Shot]
        PresentationShotBase OnHandle(ChangeLeader execution, Duel duel)
        {
            // `isEnemy` is worked out before the `HasShot` check, but it is only used when a shot
            // is built.
            var isEnemy = execution.PlayerNo != duel.MyPlayerNo;
            
            if (execution.HasShot)
                return new ChangeLeaderShot(execution.PlayerNo, execution.LeaderName, isEnemy, execution.LeaderDescKey);
            else
                return null;
        }

        [Shot]
        PresentationShotBase OnHandle(AddPresentationDurationScript execution, Duel duel)
        {
            return new AddPresentationDurationShot(execution.duration);
        }

        [Shot]
        PresentationShotBase OnHandle(SpawnLeader execution, Duel duel)
        {
            return new SpawnLeaderShot(execution.playerNo);
        }

        [Shot]
        PresentationShotBase OnHandle(SetSlotEffectScript execution, Duel duel)
        {
            return new SetSlotEffectShot(execution.SlotEnums, execution.SlotFloorEffect);
        }

        [Shot]
        PresentationShotBase OnHandle(ShowEffectScript execution, Duel duel)
        {
            return new ShowEffectShot(execution.EffectName);
        }

        [Shot]
        PresentationShotBase OnHandle(HideEffectScript execution, Duel duel)
        {
            return new HideEffectShot(execution.EffectName);
        }

        [Shot]
        PresentationShotBase OnHandle(SetBillboardEffectScript execution, Duel duel)
        {
            return new SetBillboardEffectShot(execution.SlotEnum, execution.EffectName);
        }

        [Shot]
        PresentationShotBase OnHandle(SetObjectiveController execution, Duel duel)
        {
            return new SetObjectiveControllerShot(execution.type, execution.textKey, execution.text, execution.isShow);
        }

        [Shot]
        PresentationShotBase OnHandle(ChangeBackGoundImg execution, Duel duel)
        {
            return new ChangeBackGroundImgShot(execution.BgName);
        }

        [Shot]
        PresentationShotBase OnHandle(DebugOutScript execution, Duel duel)
        {
            return new DebugOutShot(execution.DebugString);
        }
        
        [Shot]
        PresentationShotBase OnHandle(ReportFunnel execution, Duel duel)
        {
            return new ReportFunnelShot(execution.FunnelInfo);
        }

        [Shot]
        PresentationShotBase OnHandle(SetSlotCondition execution, Duel duel)
        {
            return new SetSlotConditionShot(execution.SlotEnum, execution.SlotCondition);
        }

        [Shot]
        PresentationShotBase OnHandle(RemoveSlotCondition execution, Duel duel)
        {
            return new RemoveSlotConditionShot(execution.SlotEnum, execution.ConditionId);
        }

        [Shot]
        PresentationShotBase OnHandle(PostBattlelineAttack execution, Duel duel)
        {
            return new PostBattlelineAttackShot();
        }

        [Shot]
        PresentationShotBase OnHandle(BlockAnotherActionScript execution, Duel duel)
        {
            return new BlockAnotherActionShot();
        }

        [Shot]
        PresentationShotBase OnHandle(SweepBattlefield execution, Duel duel)
        {
            return new SweepBattlefieldShot(duel, execution.PlayerNo, execution.SlotResourcePair);
        }

        [Shot]
        PresentationShotBase OnHandle(PlayCharacterHitEffect execution, Duel duel)
        {
            // Only targets of type Slot or Character add a slot; other target types are dropped,
            // so the list can be shorter than `Targets` or even empty. Order follows `Targets`.
            var slotList = new System.Collections.Generic.List<Slot>();
            foreach (var target in execution.Targets)
            {
                if (target.TargetType == TargetInfo.Type.Slot || target.TargetType == TargetInfo.Type.Character)
                {
                    // `target.SlotEnum` is cast to `SlotEnum` before the battlefield lookup.
                    slotList.Add(BattlefieldModule.GetSlot((SlotEnum)target.SlotEnum));
                }
            }
            return new PlayCharacterHitEffectShot(slotList);
        }

        [Shot]
        PresentationShotBase OnHandle(TriggerExecution execution, Duel duel)
        {
            // 단순히 처리 경과를 알리기 위한 execution, shot 생성 안함
            return null;
        }

        [Shot]
        PresentationShotBase OnHandle(StartTurnTimer execution, Duel duel)
        {
            // Whose turn it is comes from `duel.TurnSide` at handling time, not from the
            // execution; only the time value comes from the execution.
            return new StartTurnTimerShot(duel.MyPlayerNo == duel.TurnSide, execution.TurnTime);
        }
        
        [Shot]
        PresentationShotBase OnHandle(RestartTurnTimer execution, Duel duel)
        {
            // Only restarts for the local player's number produce a shot; a restart for the
            // opponent returns null.
            if (execution.PlayerNo == duel.MyPlayerNo)
                return new RestartTurnTimerShot(duel.MyPlayerNo == duel.TurnSide, execution.TimeLeft);
            else
                return null;
        }

        [Shot]
        PresentationShotBase OnHandle(CustomizeBattleLineAttack execution, Duel duel)
        {
            return new CustomizeBattleLineAttackShot(execution.UseLeaderPopup
                                                     , execution.UseGroupPanel
                                                     , execution.UseSideCutIn
                                                     , execution.UseLastCutIn
                                                     , execution.Active);
        }

        [Shot]
        PresentationShotBase OnHandle(SetLeaderIgnoreDamage execution, Duel duel)
        {
            if (execution.IsPresentation)
            {
                return null;
            }
            return null;
        }

        [Shot]
        PresentationShotBase OnHandle(SetLeaderIgnoreConsumeResource execution, Duel duel)
        {
            if (execution.IsPresentation)
            {
            }
            return null;
        }

        [Shot]
        PresentationShotBase OnHandle(SetHandCardCost execution, Duel duel)
        {
            return new SetHandCardCostShot(execution.PlayerNo, execution.CardId, execution.Cost);
        }

        [Shot]
        PresentationShotBase OnHandle(SetAreaConditionEffectCharacter execution, Duel duel)
        {
            return new SetAreaConditionEffectCharacterShot(execution.ConditionId, execution.CardId, execution.IsAdd);
        }

        [Shot]
        PresentationShotBase OnHandle(ConditionTriggerExecution execution, Duel duel)
        {
            // Executions with a null or empty source card name return null; the rest go to the
            // `TriggerShotFactory` module, which is looked up each time this runs.
            if (string.IsNullOrEmpty(execution.SourceCardName))
                return null;

            TriggerShotFactory triggerShotFactory = GameSystem.FindModule<TriggerShotFactory>();
            return triggerShotFactory.CreateShot(execution, duel);
        }

        [Shot]
        PresentationShotBase OnHandle(HandCardCardAvailableUIExecution execution, Duel duel)
        {
            // A source card id of -1 returns null; any other id is handed to the
            // `TriggerShotFactory` module, as for condition triggers.
            if (execution.SourceCardId == -1)
                return null;

            TriggerShotFactory triggerShotFactory = GameSystem.FindModule<TriggerShotFactory>();
            return triggerShotFactory.CreateShot(execution, duel);
        }

        [Shot]
        PresentationShotBase OnHandle(HandCardTriggerUIExecution execution, Duel duel)
        {
            return null;
        }

        [Shot]
        PresentationShotBase OnHandle(DebugInfoExecution execution, Duel duel)
        {
            return null;
        }
        
        [Shot]
        PresentationShotBase OnHandle(TransformCharacter execution, Duel duel)
        {
            var targetCharacter = BattlefieldModule.GetSlot(execution.TargetCharacterId);
            // The slot is found by the target character's card id. If no slot holds it, nothing
            // is shown.
            if (targetCharacter == null)
                return null;
                
            // The slot enum passed to the shot comes from the slot found above, not from the
            // execution, and the transformed look comes from the card description for
            // `TransformCardId`.
            return new TransformCharacterShot(execution.TargetCharacterId,
                                              duel.FindCardDesc(execution.TransformCardId),
                                              execution.Attack,
                                              execution.ModifeidAttack,
                                              execution.Hp,
                                              execution.ModifeidHp,
                                              targetCharacter.SlotEnum);
        }

        [Shot]
        PresentationShotBase OnHandle(RemoveLibraryCard execution, Duel duel)
        {
            // `IsShot` gates the shot; when it is set, the removed card is resolved to its
            // description for the shot.
            if (execution.IsShot)
            {
                return new RemoveLibraryCardShot(execution.PlayerNo, duel.FindCardDesc(execution.CardId));    
            }
            else
            {
                return null;
            }
        }

        [Shot]
        PresentationShotBase OnHandle(RecoverHandWhenUseCardActionFail execution, Duel duel)
        {
            var cardDesc = duel.FindCardDesc(execution.CardId);
            // The card description is resolved so the shot can put that card back in the player's
            // hand view.
            return new RecoverHandWhenUseCardActionFailShot(execution.PlayerNo, cardDesc);
        }

        [Shot]
        PresentationShotBase OnHandle(SendTriggerEventCardOriginalId execution, Duel duel)
        {
            //아바타 카드 전용 실행, 일단 Null
            return null;
        }
        
        [Shot]
        PresentationShotBase OnHandle(FireColumnSlots execution, Duel duel)
        {
            var fireTargetSlotList = new System.Collections.Generic.List<Slot>();
            
            // Every `SlotEnum` value is checked; only slots in the execution's column that
            // currently hold a character are kept as targets.
            foreach (SlotEnum slotEnum in System.Enum.GetValues(typeof(SlotEnum)))
            {
                Slot targetSlot = BattlefieldModule.GetSlot(slotEnum);
                if (targetSlot.Column != execution.Column)
                    continue;

                if(targetSlot.Character != null)
                    fireTargetSlotList.Add(targetSlot);
            }
            
            // The origin index is the column, plus 9 when not reversed. Example: column 1 gives
            // slot index 10 with `Reverse` false and slot index 1 with `Reverse` true.
            var originSlotIndex = execution.Column;
            if (!execution.Reverse)
                originSlotIndex += 9;

            var originSlot = BattlefieldModule.GetSlotBySlotIndex(originSlotIndex);

            // Targets are sorted by squared distance from the origin slot, nearest first. Example:
            // origin at column 1 row 0, targets at row 1 and row 2 of column 1 score 1 and 4, so
            // row 1 comes first. Ties compare equal, and `List.Sort` does not promise to keep
            // their order.
            fireTargetSlotList.Sort((x, y) =>
            {
                var x_dist = Mathf.Pow(Mathf.Abs(originSlot.Column - x.Column), 2) + Mathf.Pow(Mathf.Abs(originSlot.Row - x.Row), 2);
                var y_dist = Mathf.Pow(Mathf.Abs(originSlot.Column - y.Column), 2) + Mathf.Pow(Mathf.Abs(originSlot.Row - y.Row), 2);
                if (x_dist < y_dist) return -1;
                else if (x_dist > y_dist) return 1;
                else return 0;
            });

            // The presentation data is fetched by a fixed name. The shot gets that data, null as
            // its second argument, the sorted targets, the origin slot and the direction flag.
            var triggerData = CardDataRepository.GetTriggerPresentationData("GhostRiderJohnathonBlaze");
            return new GhostRiderTriggerShot(triggerData, null, fireTargetSlotList, originSlot, execution.Reverse);
        }

        [Shot]
        PresentationShotBase OnHandle(PlayLeaderHitScript execution, Duel duel)
        {
            return new PlayLeaderHitShot(execution.PlayerNo);
        }

        [Shot]
        PresentationShotBase OnHandle(ShowTriggerBattleLogByIndex execution, Duel duel)
        {
            return new ShowTriggerBattleLogByIndexShot(execution.CardName, execution.Index);
        }
        
        [Shot]
        PresentationShotBase OnHandle(ExileAfterKnockOut exec, Duel duel)
        {
            var cardDesc = duel.FindCardDesc(exec.CardId);
            return new ExileAfterKnockOutShot(cardDesc);
        }

        [Shot]
        PresentationShotBase OnHandle(LeaderDamagedPresentation exec, Duel duel)
        {
            // Only the "Nightmare" presentation name builds a shot; any other name falls through
            // to null.
            switch (exec.PresentationName)
            {
                case "Nightmare":
                {
                    var triggerData =
                        CardDataRepository.GetTriggerPresentationData("NightmareSetLeaderHpHalf");
                    // The target leader is looked up from `TargetPlayerNo` and the enemy leader
                    // from the opposite player number, and they are passed to the shot in the
                    // order enemy, then target.
                    var targetLeader = BattlefieldModule.GetLeader(exec.TargetPlayerNo);
                    var enemyLeader = BattlefieldModule.GetLeader(
                        EvtaRel.PlayerNoExtMethod.GetOppositePlayerNo(exec.TargetPlayerNo));
                    return new NightmareSetLeaderHpHalfTriggerShot(triggerData, enemyLeader, targetLeader);
                }
            }

            return null;
        }

        [Shot]
        PresentationShotBase OnHandle(SetAIPanelty exec, Duel duel)
        {
            return new SetAIPaneltyShot();
        }

        [Shot]
        PresentationShotBase OnHandle(RecordBattleLineAttackDuelLog exec, Duel duel)
        {
            // The log entry counts as visualized only when it belongs to the local player, going
            // by `BattlefieldModule.MyPlayerNo`.
            var isVisicalized = this.BattlefieldModule.MyPlayerNo == exec.PlayerNo;
            
            return new RecordBattleLineAttackDuelLogShot(exec.PlayerNo, isVisicalized, exec.CardNameList, exec.Damage);
        }

        [Shot]
        PresentationShotBase OnHandle(RecordDiscardDuelLog exec, Duel duel)
        {
            // Same local-player test as the battle-line log above.
            var isVisicalized = this.BattlefieldModule.MyPlayerNo == exec.PlayerNo;
            // The computed local-player flag and the execution's own `IsVisualized` are both
            // passed, as separate arguments.
            return new RecordDiscardDuelLogShot(exec.PlayerNo, isVisicalized, exec.CardNameList, exec.IsVisualized);
        }
    }
}
