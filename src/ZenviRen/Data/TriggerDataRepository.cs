/*
 * Builds the trigger tables from bundled encoded text when the repository is constructed. The
 * static constructor sets the three resource paths before the first instance loads them. The
 * current and old trigger sheets fall back to empty sheets when their text is missing. The card
 * and leader sheets are loaded the same way and passed to InitializeTriggerValue.
 * GetTriggerValueByLevel picks either the base trigger values or level-specific ones, which it
 * reads by property name through reflection.
 */
using EvtaRel.Duel;
using EvtaRel.Data;
using System.Reflection;
using System.Collections.Generic;

namespace ZenviRen.Data
{
    public class TriggerDataRepository : TriggerTable
    {
        static readonly string dataPath;
        static readonly string oldDataPath;
        static readonly string notReadyCardPath;

        /// <summary>
        /// 듀얼이 읽는 트리거 표: 이 저장소 자신.
        /// </summary>
        public TriggerTable Table => this;

        /// <summary>
        /// 트리거 표를 읽고, 카드와 리더 표로 레벨별 인자를 채운다. 없는 표는 빈 표가 된다 (미대응 목록만 null).
        /// </summary>
        public TriggerDataRepository()
        {
            TriggerDataTable = LoadSheet<List<TriggerData>>(dataPath) ?? EvtaRel.JsonSheet<string, List<TriggerData>>.Deserialize("{}");
            OldTriggerDataTable = LoadSheet<List<TriggerData>>(oldDataPath) ?? EvtaRel.JsonSheet<string, List<TriggerData>>.Deserialize("{}");
            TriggerNotReadyCardList = LoadSheet<TriggerNotReadyCardData>(notReadyCardPath);

            var cardSheet = LoadSheet<CardData>("Data/CardData") ?? EvtaRel.JsonSheet<string, CardData>.Deserialize("{}");
            var leaderSheet = LoadSheet<LogicLeaderData>($"Design/Character/{Path.LeaderOutput}") ?? EvtaRel.JsonSheet<string, LogicLeaderData>.Deserialize("{}");
            InitializeTriggerValue(cardSheet, leaderSheet);
        }

        static EvtaRel.JsonSheet<string, T> LoadSheet<T>(string path) where T : class
        {
            var text = IxmeZa.BundleResources.LoadEncodedText(path);
            // Missing text returns null rather than an empty sheet, so each caller decides its own
            // fallback.
            return text == null ? null : EvtaRel.JsonSheet<string, T>.Deserialize(text);
        }

        public bool IsImplemented(string name)
        {
            // Only the current table is consulted; a name present just in the old table counts as
            // not implemented.
            return TriggerDataTable.Get(name) != null;
        }

        public static List<string> GetTriggerValueByLevel(CardData cardData, int level)
        {
            List<string> triggerValueList = new List<string>();
            // With maxCardLevel 3, levels 2 to 4 read the Level1 to Level3 fields, while level 1
            // and level 5 or higher use the base fields. Level 0 or below takes the else branch
            // and builds names such as triggerValue1Level-1, which match no property and yield
            // empty strings.
            if (level == 1 || (cardData.maxCardLevel + 1) < level)
            {
                triggerValueList.Add(cardData.triggerValue1);
                triggerValueList.Add(cardData.triggerValue2);
                triggerValueList.Add(cardData.triggerValue3);
            }
            else
            {
                triggerValueList.Add(GetCardDataPropertyByName(cardData, $"triggerValue1Level{level - 1}"));

                triggerValueList.Add(GetCardDataPropertyByName(cardData, $"triggerValue2Level{level - 1}"));

                triggerValueList.Add(GetCardDataPropertyByName(cardData, $"triggerValue3Level{level - 1}"));
            }
            return triggerValueList;
        }

        static string GetCardDataPropertyByName(CardData cardData, string name)
        {
            string value;
            // The lookup finds public properties only, so a missing name or a public field gives
            // an empty string, not null.
            PropertyInfo info = typeof(CardData).GetProperty(name);
            if (info != null)
            {
                // A property that exists but holds null yields null, like an unset base field.
                value = info.GetValue(cardData, null)?.ToString();
            }
            else
            {
                value = string.Empty;
            }
            return value;
        }

        /// <summary>
        /// Runs before the first instance is built, so the paths are set by the time the instance
        /// constructor loads them.
        /// </summary>
        static TriggerDataRepository()
        {
            dataPath = "Data/TriggerData";
            oldDataPath = "Data/TriggerData_Old";
            notReadyCardPath = "Data/TriggerNotReadyCardList";
        }
    }
}
