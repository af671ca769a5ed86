/*
 * Sends the app to a target state by dispatching the matching switch message. A few states get
 * their own message or checks that can silently cancel the move, and every other state falls
 * through to a generic SwitchToState. The string overload converts a state name to the enum before
 * the same routing.
 */
using System;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using Melvezo;

namespace ZenviRen
{
    public static class MoveToHelper
    {
        public static void MoveToScene(MVStateModule.State state)
        {
            MoveTo_Internal(state);
        }

        public static void MoveToScene(string state)
        {
            // Converts the name with EnumEx.Parse and then takes the same path as the enum
            // overload.
            MVStateModule.State parsed = EnumEx.Parse<MVStateModule.State>(state, false);
            MoveTo_Internal(parsed);
        }

        private static void MoveTo_Internal(MVStateModule.State state)
        {
            // Special mission is entered without a stage id.
            if (state == MVStateModule.State.SpecialMission)
            {
                MVStateModule.SwitchToSpecialMission specialMission = new MVStateModule.SwitchToSpecialMission();
                specialMission.StageId = null;
                specialMission.Dispatch(null);
                return;
            }

            if (state == MVStateModule.State.EventMode)
            {
                // Event mode is entered without a stage group and marked as a daily event.
                MVStateModule.SwitchToEventMode eventMode = new MVStateModule.SwitchToEventMode();
                eventMode.StageGroupId = null;
                eventMode.IsDailyEvent = true;
                eventMode.Dispatch(null);
                return;
            }

            if (state == MVStateModule.State.CampaignComics)
            {
                CampaignStageDataManager manager = DB.CampaignStageDataManager;
                int stageId = manager.GetSucceedingStageID();
                CampaignStageData nextStageData = manager.GetStageDataByID(stageId);

                // Only stages with intro comics play comics; any other next stage goes to the
                // world map instead.
                if (!nextStageData.IsIntroComics())
                {
                    GameSystem.Dispatch(new MVStateModule.SwitchToWorldmap(), null);
                    return;
                }

                UnlockMessage.IsAvailableProgressQuery query = new UnlockMessage.IsAvailableProgressQuery(stageId.ToString(), true);
                // The move is cancelled only when the query was answered and reported the stage
                // unavailable; an unanswered query lets it go ahead.
                if (query.Query(null) && !query.IsAvailable)
                    return;

                Action nextAction = null;
                // For a battle stage, the duel is created as the action to run after the comics;
                // otherwise the action stays null.
                if (nextStageData.IsBattle)
                    nextAction = () => DuelFactory.CreateDuel(nextStageData);

                MVStateModule.SwitchToCampaignComics comics = new MVStateModule.SwitchToCampaignComics();
                comics.SceneName = nextStageData.Comics;
                comics.ComicsStageID = nextStageData.ID;
                comics.NextAction = nextAction;
                GameSystem.Dispatch(comics, null);
                return;
            }

            if (state == MVStateModule.State.Shop)
            {
                new MVStateModule.SwitchToShop().Dispatch(null);
                return;
            }

            if (state == MVStateModule.State.ArenaPreparation)
            {
                ArenaModule arena = GameSystem.FindModule<ArenaModule>();
                // The arena move is silently dropped when there is no schedule or the arena is not
                // available.
                if (arena.Schedule == null)
                    return;

                if (!arena.IsAvailableArena())
                    return;

                new MVStateModule.SwitchToState(state).Dispatch(null);
                return;
            }

            if (state == MVStateModule.State.RankStandby)
            {
                RankingArenaModule rankingArena = GameSystem.FindModule<RankingArenaModule>();
                // Blocked only when both hold: the player is in the last tier and the season is
                // not running.
                if (rankingArena.IsLastTier() && !rankingArena.IsRunningSeason(false))
                    return;

                new MVStateModule.SwitchToState(state).Dispatch(null);
                return;
            }

            // Every other state, None included, is sent as a plain state switch.
            new MVStateModule.SwitchToState(state).Dispatch(null);
        }
    }
}
