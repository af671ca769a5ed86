/*
 * Connects operation-stage messages to OperationDataManager. On registration it initialises the
 * stage data, and its callback broadcasts an InitStageCall and pushes an "Operation" history entry
 * whose back action returns to the main menu. StartDuelCall looks up a stage by ID and hands it to
 * the duel factory. ResetStageCall resets the stages and rebroadcasts the same InitStageCall
 * snapshot.
 */
using ZenviRen.Data;
using ZenviRen.UI;
using EvtaRel;
using Melvezo;

namespace ZenviRen
{
    using static ZenviRen.Data.DB;
    namespace OperationScene
    {
        public class OperationSceneController : Module
        {
            [Handler]
            private void OnStartDuel(OperationMessage.StartDuelCall msg)
            {
                var data = OperationDataManager.GetOperationDataByID(msg.ID);
                DuelScene.DuelFactory.CreateDuel(data);
            }

            [Handler]
            void OnResetStage(OperationMessage.ResetStageCall msg)
            {
                // The message is built inside the callback, so the table, date and flag are read
                // when ResetStage invokes it rather than when the handler starts.
                OperationDataManager.ResetStage(() =>
                {
                    var initData = new OperationMessage.InitStageCall();
                    initData.Data = OperationDataManager.OperationDataTable;
                    initData.ResetDate = OperationDataManager.ResetDate;
                    initData.IsResettable = OperationDataManager.IsResettable;
                    initData.Dispatch();
                });
            }

            public override void OnRegistered()
            {
                OperationDataManager.InitStage(() =>
                {
                    var data = new OperationMessage.InitStageCall();
                    data.Data = OperationDataManager.OperationDataTable;
                    data.ResetDate = OperationDataManager.ResetDate;
                    data.IsResettable = OperationDataManager.IsResettable;
                    data.Dispatch();

                    // This push follows the InitStageCall dispatch inside the same callback, so
                    // the back entry is added only after the stage data has been broadcast.
                    new UIHistoryModule.PushHistory()
                    {
                        Name = "Operation",
                        NameKey = "Text/UIHistory/UIHistoryData/Name/Operation",
                        OnBack = () =>
                        {
                            new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
                        }
                    }.Dispatch();
                });
            }
        }
    }
}
