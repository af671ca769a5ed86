/*
 * Drives AI turns from the module's Update. During MainPhase, when no think is pending and the AI
 * is not disabled, it starts a coroutine. The coroutine runs AIBrain.Think on a worker thread
 * through StartAI and FinishAI messages, or inline, depending on config. It then records the
 * selected action and submits it to the DuelModule. The aiThinkWaiting flag is shared between
 * Update and the coroutine and stops a second think from starting. Under ServerPveModule the flag
 * is cleared only after OnNewExecuitionDone arrives.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Module = Melvezo.Module;
using System.Threading;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.AI;
using Melvezo;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// ProcessAIThink waits for this message only when the duel module is a ServerPveModule.
    /// </summary>
    public class OnNewExecuitionDone : MessageBase
    {
    }

    // AI를 관리하는 모듈
    class AIModule : Module
    {
        #region Inner Classes

        // AI 쓰레드 메시지
        class StartAI : MessageBase
        {
            public AIBrain Brain;
        }

        class FinishAI : MessageBase
        {
        }

        #endregion

        #region Variables

        [Injection] private DuelModule duelModule = null;

        /// <summary>
        /// Set at the start of ProcessAIThink and cleared at its end or on TurnEndPhase. While it
        /// is true, Update starts nothing.
        /// </summary>
        private bool aiThinkWaiting;

        private int frameCountForDebug;
        private Stopwatch stopwatch;
        private bool runOnOtherThread;

        #endregion

        #region Module

        public override void OnRegistered()
        {
            aiThinkWaiting = false;
            frameCountForDebug = 0;
            stopwatch = new Stopwatch();
            // The "AI_RunOnMT" setting, true by default, chooses the worker-thread path.
            runOnOtherThread = GameSystem.Config.GetBool("AI_RunOnMT", true);
        }

        public override void Update()
        {
            var duel = duelModule.Duel;
            if (duel == null) return;

            // Cleared on TurnEndPhase whatever the coroutine's state, so the next main phase can
            // start a new think.
            if (duel.Phase == Phase.TurnEndPhase) aiThinkWaiting = false;

            var playerNo = duel.TurnSide;
            var aiPlayer = duel.GetAIPlayer(playerNo);
            if (duel.Phase != Phase.MainPhase || aiThinkWaiting || aiPlayer.AIMode == AIMode.Disable)
            {
                // Counts frames spent waiting. ProcessAIThink logs this count as the think frame
                // count.
                frameCountForDebug++;
                return;
            }

            // 현재는 최적의 것을 선택하기 때문에 PerFrame 계산이 무의미하고 플레이어도 아무 행동도 할 수 없음.
            // 그래서 단순히 한번만 실행시키음
            frameCountForDebug = 0;
            stopwatch.Reset();
            stopwatch.Start();
            Chore.Execute(ProcessAIThink(duel, playerNo, aiPlayer));
            frameCountForDebug++;
        }

        #endregion

        #region Handler

        [Handler(ChoreScheme.Thread)]
        private void Handler(StartAI msg)
        {
            // https://stackoverflow.com/questions/31208247/how-to-wait-for-two-different-coroutine-to-end-in-c-sharp-outside-of-mono
            var routines = new List<IEnumerator>();
            routines.Add(msg.Brain.Think());

            // Pumps the coroutines by hand on the worker thread. If the current yielded value is a
            // nested enumerator that still advances, the outer routine waits. Otherwise the outer
            // routine steps once, and a finished one is removed with i-- so the next item is not
            // skipped. Thread.Sleep(0) gives up the time slice between steps.
            while (routines.Count > 0)
            {
                for (var i = 0; i < routines.Count; i++)
                {
                    Thread.Sleep(0);

                    // 루틴까지 기다림
                    var inner = routines[i].Current as IEnumerator;
                    if (inner != null && MoveNextRecursively(inner))
                        continue;

                    // 루틴 따로 삭제시키
                    if (!routines[i].MoveNext())
                        routines.RemoveAt(i--);
                }

                Thread.Sleep(0);
            }

            // FinishAI resumes the coroutine that is waiting for it in ProcessAIThink.
            GameSystem.EnqueueDispatch(new FinishAI());
        }

        // https://stackoverflow.com/questions/27529349/how-to-wait-for-a-coroutine-to-finish-without-running-coroutines-concurrently
        static bool MoveNextRecursively(IEnumerator routine)
        {
            // Advances depth-first, innermost routine first. It returns true while any level still
            // has steps left.
            var inner = routine.Current as IEnumerator;
            if (inner != null && MoveNextRecursively(inner))
                return true;

            return routine.MoveNext();
        }

        #endregion

        #region Core method

        private IEnumerator ProcessAIThink(Duel duel, PlayerNo playerNo, AIPlayer aiPlayer)
        {
            aiThinkWaiting = true;
            var brain = new AIBrain(duel, playerNo, aiPlayer);

            if (runOnOtherThread)
            {
                var msg = new StartAI();
                msg.Brain = brain;
                msg.Dispatch();
                yield return WaitFor.Message<FinishAI>(null);
            }
            else
            {
                yield return brain.Think();
            }

            // Read only after Think has finished on either path. The action is recorded on the AI
            // player before it is submitted.
            var action = brain.SelectedAction;
            aiPlayer.EnqueueAIBestAction(action);
            ProcessAction(action);
            stopwatch.Stop();

            Debug.Log($"Turn {duel.Turn} - {playerNo}, AI Think Frame : {frameCountForDebug}, Think Time : {stopwatch.Elapsed}");

            if (duelModule is ServerPveModule)
            {
                yield return WaitFor.Message<OnNewExecuitionDone>(null);
            }

            aiThinkWaiting = false;
        }

        private void ProcessAction(IDuelAction action)
        {
            var duelModule = GameSystem.FindModule<DuelModule>();
            // Looks up the DuelModule again instead of using the injected field. An action is
            // dropped when no module is found or the action is invalid.
            if (duelModule == null || !duelModule.IsValidAction(action))
                return;

            duelModule.AddDuelAction(action);

            // For SpecialOps with an active wave, the recruit-turn notice and notice slots are
            // cleared after the action is queued.
            if (duelModule.Duel.GetAIPlayer(action.playerNo).AIMode == AIMode.SpecialOps && duelModule.Duel.Wave != null)
            {
                duelModule.Duel.Wave.IsNoticeRecruitTurn = false;
                duelModule.Duel.Wave.NoticeSlotSet.Clear();
            }
        }

        #endregion
    }
}
