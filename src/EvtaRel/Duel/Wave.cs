#if UNITY_EDITOR && !SERVER
using UnityEditor;
using EvtaRel.Editor;
#endif
using UnityEngine;
using EvtaRel.Duel.Objective;
using JetBrains.Annotations;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using TMPro;
using EvtaRel.Data;

namespace EvtaRel.Duel
{
    public class Wave
    {
        #region プロパティ

        /// <summary>
        /// Wave番号
        /// </summary>
        public Number No { get; private set; }

        /// <summary>
        /// 実質的なStartTurn
        /// Waveの0はマイナスが入っているので純粋な数字に直している
        /// </summary>
        public int StartTurn { get; set; }

        /// <summary>
        /// Playerのデュエルの記録
        /// </summary>
        public Dictionary<PlayerNo, Archive> Records { get; set; }

        /// <summary>
        /// 勝利条件順
        /// </summary>
        public List<IObjective> ObjectiveToWin { get; set; }

        /// <summary>
        /// 敗北条件順
        /// </summary>
        public List<IObjective> ObjectiveToLose { get; set; }

        /// <summary>
        /// 追加出撃コスト指定
        /// </summary>
        public List<int> SlotConditionID { get; set; }

        /// <summary>
        /// 指令予告ターンを表示するかどうか
        /// </summary>
        public bool IsNoticeRecruitTurn { get; set; }

        /// <summary>
        /// 出現予告
        /// </summary>
        public List<SlotEnum> NoticeSlotSet { get; set; }

        /// <summary>
        /// ウェーブ終了フラグ
        /// </summary>
        public bool IsEndWave { get; set; }

        /// <summary>
        /// ウェーブデッキ
        /// </summary>
        public List<WaveDeckData> WaveDeck { get; set; }

        /// <summary>
        /// ターンに依存せずフェイズを送るかどうか
        /// </summary>
        public bool NeedNextPhase { get; set; }


        #endregion

        /// <summary>
        /// ウェーブの番号(0始まり)
        /// </summary>
        public enum Number
        {
            /// <summary>
            /// 一戦目
            /// </summary>
            First = 0,

            /// <summary>
            /// 二戦目
            /// </summary>
            Second = 1,

            /// <summary>
            /// 三戦目
            /// </summary>
            Third = 2,
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="no_"></param>
        /// <param name="startTurn_"></param>
        /// <param name="records_"></param>
        /// <param name="objectiveToWin_"></param>
        /// <param name="objectiveToLose_"></param>
        /// <param name="slotConditionID_"></param>
        /// <param name="isNoticeRecruitTurn_"></param>
        /// <param name="waveDeck_"></param>
        /// <param name="deckIndex_"></param>
        /// <param name="noticeSlotSet_"></param>
        /// <param name="needNextPhase_"></param>
        [JsonConstructor]
        public Wave(Number no_, int startTurn_, Dictionary<PlayerNo, Archive> records_, List<IObjective> objectiveToWin_, List<IObjective> objectiveToLose_, List<int> slotConditionID_, bool isNoticeRecruitTurn_, List<WaveDeckData> waveDeck_, int deckIndex_, List<SlotEnum> noticeSlotSet_, bool needNextPhase_)
        {
            No = no_;
            StartTurn = startTurn_;

            // 最初のWave以外はStartTurnに-1して、フェイズ送りにNeedNextPhaseを必要とするようにしている
            if(No != 0)
            {
                StartTurn -= 1;
            }

            Records = records_;
            ObjectiveToWin = objectiveToWin_;
            ObjectiveToLose = objectiveToLose_;
            SlotConditionID = slotConditionID_;
            IsNoticeRecruitTurn = isNoticeRecruitTurn_;
            WaveDeck = waveDeck_;
            this.deckIndex = deckIndex_;
            NoticeSlotSet = noticeSlotSet_;
            NeedNextPhase = needNextPhase_;
        }

        public Wave(Number no_, int startTurn_) : this(no_, startTurn_, new Dictionary<PlayerNo, Archive> { { PlayerNo.Player1, new Archive() }, { PlayerNo.Player2, new Archive() } },
            new List<IObjective>(), new List<IObjective>(), new List<int>(), false, null, 0, new List<SlotEnum>(), false) { }

        public Wave(Wave o)
        {
            No = o.No; StartTurn = o.StartTurn; IsNoticeRecruitTurn = o.IsNoticeRecruitTurn; IsEndWave = o.IsEndWave; WaveDeck = o.WaveDeck; NeedNextPhase = o.NeedNextPhase; deckIndex = o.deckIndex;
            Records = new Dictionary<PlayerNo, Archive>();
            foreach (var pair in o.Records) Records.Add(pair.Key, (Archive)pair.Value.Clone());
            ObjectiveToWin = new List<IObjective>(o.ObjectiveToWin); ObjectiveToLose = new List<IObjective>(o.ObjectiveToLose);
            SlotConditionID = new List<int>(o.SlotConditionID); NoticeSlotSet = o.NoticeSlotSet == null ? null : new List<SlotEnum>(o.NoticeSlotSet);
        }

        #region プロパティ

        /// <summary>
        /// クリア条件が満範囲しているか
        /// </summary>
        /// <returns>勝利しているならtrue、それ以外はfalse</returns>
        public bool CheckWin()
        {
            // ObjectiveToWinに要素がなかったらfalse
            if (ObjectiveToWin.Count <= 0)
            {
                return false;
            }
            foreach (IObjective objective in ObjectiveToWin)
            {
                // 条件を満たせていないためfalse
                if (!objective.IsCompleted())
                {
                    return false;
                }
            }
            // すべての条件を満たしているためtrue
            return true;
        }

        /// <summary>
        /// 敗北条件が満範囲しているか
        /// </summary>
        /// <returns>敗北しているならtrue、それ以外はfalse</returns>
        public bool CheckLose()
        {
            // ObjectiveListに要素がなかったらfalse
            if (ObjectiveToLose.Count <= 0)
            {
                return false;
            }
            foreach (IObjective objective in ObjectiveToLose)
            {
                if (objective.IsCompleted() == true)
                {
                    return true;
                }
            }
            // 条件を満たせていないためfalse
            return false;
        }

        /// <summary>
        /// ウェーブデッキデータを返します
        /// </summary>
        /// <returns></returns>
        public WaveDeckData GetWaveDeckData()
        {
            var wave = this.WaveDeck[this.deckIndex];
            this.deckIndex++;
            if (this.deckIndex >= this.WaveDeck.Count)
            {
                this.deckIndex = 0;
            }
            return wave;
        }

        /// <summary>
        /// 指定した目標のクラスの要求値を返します
        /// </summary>
        /// <param name="objective">目標のクラス</param>
        /// <returns></returns>
        public int? GetObjectiveRequired(Type objective)
        {
            foreach(var obj in ObjectiveToWin)
            {
                if(obj.GetType() == objective)
                {
                    return obj.GetRequired();
                }
            }
            return null;
        }

        /// <summary>
        /// Waveのデッキの現在のインデックス
        /// </summary>
        private int deckIndex = 0;

        #endregion
    }
}
