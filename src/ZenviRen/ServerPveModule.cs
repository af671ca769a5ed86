/*
 * Runs a duel against an AI driven by the server. StartDuel sends the chosen sample deck to the
 * server and starts the local duel only after the server accepts it. Finish asks the server to
 * close the AI duel and reports back through the caller's callbacks. Each processed execution
 * batch is followed by an OnNewExecuitionDone event.
 */
using ZenviRen.Protocol;
using ZenviRen.Data;
using Instruction = EvtaRel.Duel.Scenario.Instruction;
using Melvezo;
using MVTCG.Network;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using EvtaRel;
using static ZenviRen.Data.DB;
using ZenviRen.DuelScene;

namespace ZenviRen
{
    /// <summary>
    /// Server側にてAI対戦として処理されるデュエルモジュール
    /// </summary>
    class ServerPveModule : PvpModule
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void StartDuel()
        {
            var deckModule = GameSystem.FindModule<DeckModule>();
            string deckName;
            string DeckJson;

            // デッキインデックスに応じたサンプルデッキを読み込む
            if (deckModule.CurrentDeckIndex == 0)
            {
                // Deck index 0 picks SampleDeckName2 and any other index picks SampleDeckName1.
                // The deck's JSON text is then loaded by that name.
                deckName = ZenviRen.Data.InitialDeckDataRepository.SampleDeckName2;
            }
            else
            {
                deckName = ZenviRen.Data.InitialDeckDataRepository.SampleDeckName1;
            }

            DeckJson = ZenviRen.Data.DB.InitialDeckDataRepository.GetString(deckName);
            
            GameSystem.FindModule<RPCModule>()
                .AIDuel.StartAsync(deckModule.CurrentDeckIndex,
                EnumImpl<LeaderName>.FromRawValue(Duel.OpponentPlayer.Leader.Name),
                DeckJson, 
                (result) => { base.StartDuel(); },
                (result) => 
                { 
                    // On failure the error is only logged, so base.StartDuel never runs and the
                    // local duel is not started.
                    Trace.Error("FinishAsync is Failed:" + result.msg);
                });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Finish(PVPResult clientResult, System.Action success, System.Action failed)
        {
            var RPCModule = GameSystem.FindModule<RPCModule>();

            // サーバー側にAI対戦の終了処理をお願いする
            RPCModule.AIDuel.FinishAsync(
            (result) =>
            {
                success();
            },
            (result) =>
            {
                Trace.Error("FinishAsync is Failed:" + result.msg);
                // failed is called after logging, so the caller decides what happens when the
                // server cannot finish the AI duel.
                failed();
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ProcessExecution(List<DuelExecutionItem> executions)
        {
            base.ProcessExecution(executions);
            new OnNewExecuitionDone().Dispatch();
        }

    }
}
