/*
 * Runs an online duel through the server. Local duel actions are serialized to JSON and sent to
 * the room. When the server announces new executions, the list is fetched, split into presentation
 * batches, applied to the local duel and queued for animation. A flag lets one last action be sent
 * while blocking further actions until the next execution result arrives. Finishing is left to
 * subclasses, which report to different endpoints.
 */
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Melvezo;
using MVTCG.Network;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZenviRen
{
    /// <summary>
    /// 듀얼 서버와 통신하는 모듈
    /// </summary>
    internal abstract class PvpModule : DuelModule
    {
        public override void AddDuelAction(IDuelAction action)
        {
            if (Duel == null || Duel.IsDuelEnd)
                return;

            if (ignoreDuelAction)
                return;

            // 듀얼 시작 직후만 전송 가능
            if (!Duel.HasFlag(DuelFlag.DuelStarted)
                && !(action is DuelActionStartDuel))
            {
                // Until the DuelStarted flag is set, only the start action gets through, and any
                // other action is dropped without notice.
                return;
            }

            string actionName = action.GetActionName();
            // The action object itself is serialized with Json.NET, and the result is paired with
            // actionName as the request payload.
            string serializedAction = JsonConvert.SerializeObject(action);
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();

            // Sending is fire-and-forget: success does nothing, and a failure is only logged.
            rpc.PVPRoom.AddDuelActionAsync(
                actionName,
                serializedAction,
                result =>
                {
                },
                result =>
                {
                    Melvezo.Trace.Error("AddDuelActionAsync is Failed:" + result.msg);
                });
        }

        /// <summary>
        /// Set once a final action has been sent. It stops further sends and makes IsValidAction
        /// reject every action until OnNewExecution receives its next result.
        /// </summary>
        private bool ignoreDuelAction = false;

        public void AddDuelActionAndIgnoreOtherAction(IDuelAction action)
        {
            // The action is sent before the flag is set, because AddDuelAction drops every action
            // once the flag is on.
            AddDuelAction(action);
            ignoreDuelAction = true;
        }

        public override bool IsValidAction(IDuelAction action)
        {
            if (ignoreDuelAction)
                return false;

            return base.IsValidAction(action);
        }

        public override void StartDuel()
        {
            // Goes through AddDuelAction, whose start-action exception lets this pass before
            // DuelStarted is flagged.
            DuelActionStartDuel startDuel = new DuelActionStartDuel(Duel.MyPlayerNo);
            AddDuelAction(startDuel);
        }

        public override void GiveUpDuel()
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();

            // Only sends the request: success is a no-op and failure is logged.
            rpc.PVPRoom.ConcedeAsync(
                result => { },
                result =>
                {
                    Melvezo.Trace.Error("ConcedeAsync is Failed:" + result.msg);
                });
        }

        /// <summary>
        /// 듀얼 결과 처리가 끝난 후 호출됩니다.
        /// </summary>
        /// <param name="clientResult">대전 결과</param>
        /// <param name="success">알림 처리 성공 콜백</param>
        /// <param name="failed">알림 처리 실패 콜백</param>
        public abstract override void Finish(PVPResult clientResult, Action success, Action failed);

        /// <summary>
        ///  PresentationTriggerExecution 단위로 배치를 나눈다.
        /// </summary>
        private List<List<IExecution>> MakeBatch(List<DuelExecutionItem> executions)
        {
            // Each PresentationTriggerExecution after the first closes the current batch and
            // begins a new one; the first trigger stays in the leading batch. Example: [A, T1, B,
            // T2, C] gives [[A, T1, B], [T2, C]].
            List<List<IExecution>> result = new List<List<IExecution>>();
            List<IExecution> newBatch = new List<IExecution>();
            bool first = false;

            foreach (DuelExecutionItem item in executions)
            {
                IExecution execution = ExecutionFactory.Create(item.name, item.data);

                // PresentationTriggerExecution에서 다른 Execution과 구분
                if (execution is PresentationTriggerExecution)
                {
                    if (first)
                    {
                        result.Add(newBatch);
                        newBatch = new List<IExecution>();
                    }
                    else
                    {
                        first = true;    
                    }
                }

                newBatch.Add(execution);
            }

            // The last batch is always added, so an empty input yields one empty batch.
            result.Add(newBatch);

            return result;
        }

        private void ProcessBatch(List<IExecution> batch)
        {
            foreach(IExecution execution in batch)
            {
                // Every execution in the batch changes the duel state before the batch is handed
                // to the interpreter.
                DuelProcessor.ProcessDuelExecution(Duel, execution);
            }

            PresentationInterpreter interpreter = Melvezo.GameSystem.ModuleManager.Find<PresentationInterpreter>();

            // With no interpreter module found, the state still advances but nothing is queued for
            // presentation.
            if(interpreter != null)
            {
                interpreter.AddPresentation(batch);
            }
        }

        /// <summary>
        /// Batches are applied and queued one at a time, in the order the server sent them.
        /// </summary>
        protected virtual void ProcessExecution(List<DuelExecutionItem> executions)
        {
            List<List<IExecution>> batches = MakeBatch(executions);

            foreach(List<IExecution> batch in batches)
            {
                ProcessBatch(batch);
            }
        }

        [Handler]
        private void OnNewExecution(DuelNewExecutionMessage message)
        {
            RPCModule rpc = Melvezo.GameSystem.FindModule<RPCModule>();

            // The push carries only a sequence number, so the executions for it are fetched here.
            rpc.PVPRoom.GetDuelExecutionAsync(
                message.Sn,
                result =>
                {
                    // Results that arrive after the duel is gone or has ended are dropped, and the
                    // ignore flag stays as it is.
                    if (Duel == null) return;

                    if (Duel.IsDuelEnd) return;

                    // The first result after an ignored action clears the flag; its
                    // executions are processed like any other.
                    if (ignoreDuelAction)
                    {
                        ignoreDuelAction = false;
                    }
                    ProcessExecution(result.executions);

                    // After the executions, if it is the main phase and this player's turn, an
                    // update message for the turn player is dispatched to the main duel scene
                    // module.
                    if (Duel.Phase == EvtaRel.Phase.MainPhase && Duel.MyPlayerNo == Duel.TurnSide)
                    {
                        var msg = new DuelSceneMainModule.UpdateAfterUseCardMessage();
                        msg.PlayerNo = Duel.TurnSide;
                        msg.Dispatch();
                    }
                },
                result =>
                {
                    Melvezo.Trace.Error("GetDuelExecutionAsync is Failed:" + result.msg);
                });
        }
    }
}
