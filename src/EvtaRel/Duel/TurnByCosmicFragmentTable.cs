/*
 * Picks how many cosmic fragments a turn yields, from 1 to 3, by a weighted random draw over
 * per-turn ratio rows. The table is filled either by JSON deserialization or by copying a
 * JsonSheet. GetFragmentCountByTurn clamps the turn to an existing row through GetDataByTurn, then
 * compares a single roll against the running sums of the three ratios.
 */
using EvtaRel.Data;
using JetBrains.Annotations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Random = System.Random;

namespace EvtaRel.Duel
{
    /// <summary>
    /// Turnによるコスミックのかけら抽選テーブル
    /// </summary>
    public class TurnByCosmicFragmentTable
    {
        /// <summary>
        /// Turnによるコスミックのかけら抽選テーブル
        /// </summary>
        [JsonProperty]
        public Dictionary<string, TurnByCosmicFragmentData> RatioTable { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="ratioTable"></param>
        [JsonConstructor]
        public TurnByCosmicFragmentTable(Dictionary<string, TurnByCosmicFragmentData> ratioTable)
        {
            this.RatioTable = ratioTable;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="jsonSheetData"></param>
        public TurnByCosmicFragmentTable(JsonSheet<string, TurnByCosmicFragmentData> jsonSheetData)
        {
            // Copies every key of the sheet; Dictionary.Add throws if a key is already present.
            this.RatioTable = new Dictionary<string, TurnByCosmicFragmentData>();
            foreach (var key in jsonSheetData.Keys)
            {
                this.RatioTable.Add(key, jsonSheetData.Get(key));
            }
        }

        /// <summary>
        /// Turnによって取得コスミックのかけらの枚数を返す
        /// </summary>
        /// <param name="turn">Turn</param>
        /// <returns></returns>
        public int GetFragmentCountByTurn(int turn)
        {
            // GetDataByTurn clamps the turn, so any int is accepted as long as the table has rows
            // keyed 1 through its count.
            var ratioData = this.GetDataByTurn(turn);

            // 合計値を取得
            var totalRatio = ratioData.CosmicFragment1Ratio + ratioData.CosmicFragment2Ratio + ratioData.CosmicFragment3Ratio;

            // 確率が未設定の場合は 1 を返す
            if (totalRatio <= 0)
            {
                // Also keeps a negative total away from Random.Next, which throws when its upper
                // bound is below its lower bound.
                return 1;
            }

            // 抽選
            var max = new Random().Next(0, totalRatio);

            // The roll runs from 0 to total minus 1 and is checked against running sums: ratios
            // 50, 30, 20 give 1 for rolls 0 to 49, 2 for 50 to 79 and 3 for 80 to 99.
            totalRatio = ratioData.CosmicFragment1Ratio;
            if (max < totalRatio)
            {
                return 1;
            }
            totalRatio += ratioData.CosmicFragment2Ratio;
            if(max < totalRatio)
            {
                return 2;
            }
            // The last running sum equals the total and the roll is always below it, so this check
            // returns 3 whenever no earlier one matched.
            totalRatio += ratioData.CosmicFragment3Ratio;
            if(max < totalRatio)
            {
                return 3;
            }

            // 見つからなかったので0
            return 0;
        }

        #region プライベートメソッド

        /// <summary>
        /// 引数に指定したTurnのデータを返す
        /// このTurn数に対応するデータがない時は範囲外のTurnを現在のTurnデータに変換してから返す
        /// Turn 0 はない予定
        /// </summary>
        /// <param name="turn">取得するデータのTurn</param>
        /// <returns>取得したコスミックのかけらの抽選テーブルデータ</returns>
        private TurnByCosmicFragmentData GetDataByTurn(int turn)
        {
            // Rows are looked up by the turn's decimal string, so keys must run "1" to Count
            // without gaps: with 5 rows, turn 8 reads "5" and turn 0 or below reads "1"; an empty
            // table or a missing key makes the indexer throw KeyNotFoundException.
            var key = turn;
            if (turn <= 0)
            {
                key = 1;// 0の場合のリスト要素を作る場合はここを0に
            }
            else if (turn > this.RatioTable.Count)
            {
                key = this.RatioTable.Count;
            }

            return this.RatioTable[key.ToString()];
        }

        #endregion

    }
}
