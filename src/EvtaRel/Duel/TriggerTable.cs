/*
 * Holds the card and leader trigger sheets and fills each trigger's parameter slots with concrete
 * values read by reflection from card and leader data. InitializeTriggerValue walks every key,
 * picks the old or new trigger list using the not-ready list, keeps slot 0 as the template and
 * rebuilds the other slots through CreateLeaderParameter, CreateParameter and
 * CreateParameterByLevel. GetTriggerDatas makes the same old/new choice when handing lists out, so
 * its lists carry resolved slots only after InitializeTriggerValue has run.
 */
using EvtaRel.Data;
using JetBrains.Annotations;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EvtaRel.Duel
{
    // デュエルのトリガーテーブル(データ)
    public class TriggerTable
    {
        // カードのトリガー記入一覧
        // Keyはカードのシリアルコードの文字列
        public JsonSheet<string, List<TriggerData>> TriggerDataTable { get; set; }

        // カードのトリガー記入一覧(おおよそ v19.0.0 以前のもの)
        // Keyはカードのシリアルコードの文字列
        public JsonSheet<string, List<TriggerData>> OldTriggerDataTable { get; set; }

        // 一部カードのトリガー未対応リスト
        public JsonSheet<string, TriggerNotReadyCardData> TriggerNotReadyCardList { get; set; }

        // 各能力値の取得値を毎レベルごとにキャッシュして保持します
        public void InitializeTriggerValue(JsonSheet<string, CardData> cardDataSheet, JsonSheet<string, LogicLeaderData> leaderDataDictionary)
        {
            // Each card key is looked up in the card sheet; non-leader entries of a key with no
            // card data are left as they are.
            foreach (var key in TriggerDataTable.Keys)
            {
                var card = cardDataSheet.Get(key);

                List<TriggerData> triggerDataList = null;
                // A key in the not-ready list takes its triggers from OldTriggerDataTable, the
                // same choice GetTriggerDatas makes, so the list rebuilt here is the one later
                // handed out; keys found only in OldTriggerDataTable are never visited, since the
                // loop runs over TriggerDataTable.Keys.
                if (TriggerNotReadyCardList != null && TriggerNotReadyCardList.Get(key) != null)
                {
                    triggerDataList = OldTriggerDataTable.Get(key);
                }
                else
                {
                    triggerDataList = TriggerDataTable.Get(key);
                }
				
                // A not-ready key with no old entry gives null here and is skipped.
                if (triggerDataList == null)
                {
                    continue;
                }

                foreach (var triggerData in triggerDataList)
                {
                    // Parameters is cleared and refilled in place, so the resolved slots replace
                    // the template slots on the stored TriggerData itself.
                    var parameters = triggerData.Parameters;
                    if (parameters == null)
                    {
                        continue;
                    }

                    if (triggerData.Trigger == TriggerType.LeaderSkill)
                    {
                        var leader = leaderDataDictionary.Get(key);
                        if (leader == null)
                        {
                            continue;
                        }

                        // Slot 0 holds the template with placeholder values and is read before
                        // Clear so it can be put back as slot 0; a leader skill then gets just one
                        // resolved slot, 1, from the leader row under the same key.
                        var param0 = CopyCollection.Clone(triggerData.Parameters[0]);

                        parameters.Clear();
                        parameters.Add(0, param0);
                        parameters.Add(1, CreateLeaderParameter(param0, leader));
                    }
                    else
                    {
                        if (card == null)
                        {
                            continue;
                        }

                        // Non-leader triggers get slot 1 from the card's base properties and one
                        // slot per level after it: with maxCardLevel 3 the keys become 0
                        // (template), 1 (base), 2, 3 and 4 (levels 1 to 3); with maxCardLevel 0 or
                        // less only slots 0 and 1 exist.
                        var param0 = CopyCollection.Clone(triggerData.Parameters[0]);

                        parameters.Clear();
                        parameters.Add(0, param0);
                        parameters.Add(1, CreateParameter(param0, card));

						// Lv1〜最大レベルの引数を作成する
						for (int i = 1; i <= card.maxCardLevel; i++)
                        {
                            parameters.Add(i + 1, CreateParameterByLevel(param0, card, i));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the template, replacing each value containing TriggerValue (case-sensitive) with
        /// the card property named by that value with its first letter lower-cased, then Level and
        /// the level: a value TriggerValueA at level 2 reads property triggerValueALevel2. A null
        /// property value becomes "0"; when no such public property exists the key is left out of
        /// the result.
        /// </summary>
        public Dictionary<string, string> CreateParameterByLevel(Dictionary<string, string> inputParameter, CardData cardData, int level)
        {
            var paramater = new Dictionary<string, string>();
            foreach (var param in inputParameter)
            {
                var cardValue = param.Value;
                if (cardValue.Contains("TriggerValue"))
                {
                    var propStr = char.ToLowerInvariant(cardValue[0]) + cardValue.Substring(1);

                    var propertyName = string.Format("{0}Level{1}",propStr, level);
                    var propInfo = typeof(CardData).GetProperty(propertyName);
                    if (propInfo != null)
                    {
                        var obj = propInfo.GetValue(cardData, null) ?? "0";
                        paramater.Add(param.Key, obj.ToString());
                    }
                }
                else
                {
                    paramater.Add(param.Key, param.Value);
                }
            }
            return paramater;
        }

        /// <summary>
        /// Same replacement as CreateParameterByLevel without the level suffix, so TriggerValueA
        /// reads property triggerValueA; a property name with no match leaves the key out, and
        /// other values are copied as they are.
        /// </summary>
        public Dictionary<string, string> CreateParameter(Dictionary<string, string> inputParameter, CardData cardData)
        {
            var paramater = new Dictionary<string, string>();
            foreach (var param in inputParameter)
            {
                var cardValue = param.Value;
                if (cardValue.Contains("TriggerValue"))
                {
                    var propStr = char.ToLowerInvariant(cardValue[0]) + cardValue.Substring(1);

                    var propInfo = typeof(CardData).GetProperty(propStr);
                    if (propInfo != null)
                    {
                        var obj = propInfo.GetValue(cardData, null) ?? "0";
                        paramater.Add(param.Key, obj.ToString());
                    }
                }
                else
                {
                    paramater.Add(param.Key, param.Value);
                }
            }
            return paramater;
        }

        /// <summary>
        /// Unlike the card variants, the value is used unchanged as the LogicLeaderData property
        /// name, with no lower-casing; a missing property leaves the key out and a null value
        /// becomes "0".
        /// </summary>
        public Dictionary<string, string> CreateLeaderParameter(Dictionary<string, string> inputParameter, LogicLeaderData leaderData)
        {
            var paramater = new Dictionary<string, string>();
            foreach (var param in inputParameter)
            {
                var leaderValue = param.Value;

                //"LeaderValue"を含んでいたら、指定されたパラメータに置換する
                if (leaderValue.Contains("LeaderValue"))
                {
                    var propInfo = typeof(LogicLeaderData).GetProperty(leaderValue);

                    if (propInfo != null)
                    {
                        // リフレクションで取得したデータをstring型に整形
                        var obj = propInfo.GetValue(leaderData, null) ?? "0";
                        // Dictionaryに再度格納
                        paramater.Add(param.Key, obj.ToString());
                    }
                }
                //"LeaderValue"を含んでいなければ、読み込んだリーダーデータをそのままDictionaryに格納
                else
                {
                    paramater.Add(param.Key, param.Value);
                }
            }

            return paramater;
        }


        /// <summary>
        /// カードの名称に該当するトリガーデータリストを返します
        /// このリストには、表示用の仮の項目はパースされて格納されていません
        /// </summary>
        /// <returns>トリガーデータリスト</returns>
        public List<TriggerData> GetTriggerDatas(string name, bool forceGetNewData = false)
        {
            // 対象リストが無い、もしくは強制的に新しいデータを使う場合、最新のデータを返す
            if (this.TriggerNotReadyCardList == null || forceGetNewData)
            {
                // With forceGetNewData a not-ready card gets its new-table list, whose parameters
                // InitializeTriggerValue did not rebuild, since for that key it rebuilt the old
                // list.
                return this.TriggerDataTable.Get(name);
            }

            // 対象リストに含まれていない場合、最新のデータを返す
            var triggerNotReadyCardData = this.TriggerNotReadyCardList.Get(name);
            if (triggerNotReadyCardData == null)
            {
                return this.TriggerDataTable.Get(name);
            }

            // 対象リストに含まれている場合、旧データを返す
            return this.OldTriggerDataTable.Get(name);
        }
    }
}
