/*
 * Message types for the duel result screen: one carries the win flag, duel type, stage data, PVP
 * view data, scene parameter, portrait name and arena result data used to set up the result UI,
 * and four empty ones signal where to go next.
 */
using ZenviRen.DuelScene;
using static ZenviRen.UI.PVP.ResultView;
using EvtaRel.Duel;

namespace ZenviRen.UI.DeulResult
{
    public class DuelResultMessage
    {
        public class InitializeResultUI : Melvezo.MessageBase
        {
            public bool IsWin;
            public DuelParameter.DuelType DuelType;
            public ZenviRen.Data.StageDataBase StageDataBase;
            public ShowResultView PVPData;
            public DuelSceneParameter DuelScenePrarm;
            public string CharacterPortraitName;
            public DuelResultUI.AdvancedArenaResultData AdvancedArenaResultData;
        }

        public class GoToMenu : Melvezo.MessageBase { }
        public class GoToNextGame : Melvezo.MessageBase { }
        public class RetryStage : Melvezo.MessageBase { }
        public class GoToArena : Melvezo.MessageBase { }
    }
}
