/*
 * Runs a scripted duel in which the scenario's instructions are scanned after every action queued
 * through AddDuelAction. StartDuel first runs the pre-start instructions, then queues the optional
 * debug action and the start-duel action through the override. The override appends a
 * WaveProgressAction and rescans. IsValidAction restricts player input while a card-name block or
 * a cutscene wait is active. Actions produced by instructions go through the base method, so they
 * never start another scan.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel.Scenario;
using EvtaRel.Duel.Action;
using Condition = EvtaRel.Duel.Scenario.Condition;
using ZenviRen.Protocol;
using Melvezo;
using MVTCG.Network;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.Cutscene;
using EvtaRel;
using ZenviRen.DuelScene;
using EvtaRel.Duel;
using EvtaRel.Duel.Scenario.Condition;
using Instruction = EvtaRel.Duel.Scenario.Instruction;
using ZenviRen.Presentation;

namespace ZenviRen
{
    abstract class ScenarioDuelModule : PveModule
    {
        // 追加カードシナリオ
        public Scenario Scenario;

        /// <summary>
        /// 開発環境フラグ
        /// </summary>
        bool isDev = false;

        public override void OnRegistered()
        {
            base.OnRegistered();

            // 実行環境判定
            var feature_matrix = GameSystem.Config.Get("FeatureMatrix");
            // isDev is true only when FeatureMatrix is exactly "Dev" or "Master". Any other value
            // blocks IsConfigDev instructions and lets IsConfigNotDev ones through.
            isDev = feature_matrix.Equals("Dev") || feature_matrix.Equals("Master");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void StartDuel()
        {
            // シナリオデュエル開始前にキューへ格納されたアクションを最優先で処理する(事前処理)
            if (Scenario != null)
            {
                // These run before the start-duel action is queued, so anything a pre-start
                // instruction fires is queued ahead of it.
                foreach (var instruction in Scenario.beforeStartDuelInsctruction)
                {
                    // 条件評価と内容の実行
                    ProcessInstruction(instruction);
                }
            }

            // デバッグデュエル設定時はデバッグ開始アクションを追加する
            if (GameSystem.Config.GetBool("DebugDuelMode", false))
            {
                var debugAction = new StartDebugDuel(Duel.MyPlayerNo);
                // The debug action is queued before DuelActionStartDuel, and each of the two gets
                // its own WaveProgressAction and scenario scan.
                AddDuelAction(debugAction);
            }

            // 最初にターン開始アクションをキーに追加する
            var duelAction = new DuelActionStartDuel(Duel.MyPlayerNo);
            AddDuelAction(duelAction);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsValidAction(IDuelAction action)
        {
            // ヴォイド対戦相手展開チェック
            if (!string.IsNullOrEmpty(Duel.checkCardName))
            {
                // A pending card-name block is checked before the cutscene wait, so it decides the
                // result whenever checkCardName is set.
                return ValidateBlockAnotherAction(action);
            }

            if (Duel.HasFlag(DuelFlag.WaitYieldCutscene))
            {
                return ValidateWaitYieldAction(action);
            }

            return DuelProcessor.ValidateAction(Duel, action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateBlockAnotherAction(IDuelAction action)
        {
            var member = Duel.GetPlayer(Duel.MyPlayerNo);
            var deck = member.GetDeck();
            var cards = deck.GetCards();

            // 展開デッキに含まれるカードIDリスト
            var validCardIds = new List<int>();

            // 入力アクションからカードIDを取得
            var cardId = -1;

            // 対象名称に紐づく全てのカードIDをリストに格納する
            foreach (var card in cards)
            {
                if (card.Name == Duel.checkCardName)
                {
                    validCardIds.Add(card.CardId);
                }
            }

            var hand = member.GetHand();
            // Hand cards also count, so a matching card is allowed whether it is found in the deck
            // list or only in the hand.
            foreach (var handCardId in hand.CardIdList)
            {
                var cardDesc = Duel.FindCardDesc(handCardId);
                if (cardDesc.Name == Duel.checkCardName)
                {
                    if (!validCardIds.Contains(cardDesc.CardId))
                    {
                        validCardIds.Add(cardDesc.CardId);
                    }
                }
            }

            //アクションからカードIDを取得する
            if (action is DuelActionUseActionCard useActionCard)
            {
                cardId = useActionCard.cardId;
            }

            if (action is DuelActionRecruitCharacter actionRecruitCharacter)
            {
                cardId = actionRecruitCharacter.cardId;
            }

            // Actions that neither use an action card nor recruit a character keep -1. An all-out
            // attack gets -2, so a repeated attack matches preCheckCardID after its first
            // rejection and does not queue the block line again.
            switch (action)
            {
                //何度も検証しないように
                case AllOutAttackAction _:
                    cardId = -2;
                    break;
            }

            //ブロック対象のカードはアクションを実行する。
            if (validCardIds.Contains(cardId))
            {
                var result = DuelProcessor.ValidateAction(Duel, action);
                return result;
            }

            // The block line plays only when the rejected id changes: trying card 12 twice queues
            // the cutscene once, and then trying card 15 queues it again.
            if (Duel.preCheckCardID != cardId)
            {
                Duel.preCheckCardID = cardId;

                //ブロック時のセリフがあれば再生する
                if (!string.IsNullOrEmpty(Duel.dialogueKeyWhenBlock))
                {
                    var playCutscene = new PlayCutsceneByKey(Duel.MyPlayerNo, Duel.dialogueKeyWhenBlock);
                    AddDuelAction(playCutscene);
                }
            }


            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateWaitYieldAction(IDuelAction action)
        {
            // 演出が完了済みの場合はそのまま実行される
            var cutscene = Melvezo.GameSystem.FindModule<CutsceneController>();
            // Once the cutscene has yielded, the still-set WaitYieldCutscene flag no longer
            // restricts input.
            if (cutscene.Yielded)
            {
                return DuelProcessor.ValidateAction(Duel, action);
            }

            switch (action)
            {
                // 演出中に許可するのはカットシーン、シナリオ、フェーズ進行のみ
                case PlayCutsceneByKey _:
                case PlayCutsceneScript _:
                case DoPhaseAction _:
                case DuelActionEndTurnBeginPhase _:
                case DuelActionEndMainPhase _:
                case DuelActionEndDrawPhase _:
                case EndTurnEndPhase _:
                case SetDuelFlagScript _:
                    // Until Yielded is true, only these cutscene, phase-progress and flag-setting
                    // actions reach normal validation, and every other action returns false.
                    return DuelProcessor.ValidateAction(Duel, action);

                // そのほかは演出が完了するのを待ってから実行される
                default:
                    return false;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void AddDuelAction(IDuelAction duelAction)
        {
            // ユーザーアクションを実行
            base.AddDuelAction(duelAction);

            // フェーズ処理だった場合もユーザーアクションだった場合もシナリオの処理は入る
            base.AddDuelAction(new WaveProgressAction(duelAction.playerNo));
            // This runs after the player's action and its WaveProgressAction are queued, so
            // anything an instruction fires is queued behind both.
            ProcessScenario();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessScenario()
        {
            // シナリオがない場合は何もしない
            if (Scenario == null)
            {
                return;
            }


            foreach (var instruction in Scenario.Instructions)
            {
                // 条件評価と内容の実行
                ProcessInstruction(instruction);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void ProcessInstruction(Instruction instruction)
        {
            // Remains counts how many more times an instruction may fire. One that starts at 1
            // fires once, drops to 0, and is skipped here on every later scan.
            if (instruction.Remains <= 0)
            {
                return;
            }

            // 条件判定は以下の理由により継続ではなく再評価する
            // ・下記のように再評価が必要な条件が入ることがあるので、一度すべて評価した状態で継続査定するのは都合が悪い
            bool condition = true;

            // 実行環境や動作トリガーに関する条件
            foreach (var c in instruction.Conditions)
            {
                // 開発、デバッグ時のみに実行するシナリオ
                if (c is IsConfigDev)
                {
                    // Only the first IsConfigDev or IsConfigNotDev condition decides the
                    // environment check. An instruction with neither passes it.
                    condition = this.isDev;
                    break;
                }
                else if (c is IsConfigNotDev)
                {
                    condition = !this.isDev;
                    break;
                }
            }

            // 指示内容に含まれる条件
            if (instruction.CheckConditions(Duel) == false)
            {
                // This returns before Remains is touched, so the instruction is tried again on the
                // next scan.
                return;
            }

            // 評価指示(判定なし)、指定条件検討
            if (instruction.Validate(Duel) && condition)
            {
                // 条件判定が一回で済む必要条件を実行
                instruction.Remains--;

                // 説明文、演出系の実行
                var actionsFromScenario = instruction.Process(Duel);
                foreach (var action in actionsFromScenario)
                {
                    // 実行キューは先にシナリオキューを実行する
                    // シナリオアクションの再生がAddDubedActinであるため、AddDuelActionはできない
                    base.AddDuelAction(action);
                }

                // 効果の実行
                foreach (var action in instruction.Actions)
                {
                    // The instruction's fixed Actions are queued after the ones Process returned,
                    // also through the base method.
                    base.AddDuelAction(action);
                }

                // 再起評価
                Scenario.RepeatScenario(Duel);
            }
        }
    }
}
