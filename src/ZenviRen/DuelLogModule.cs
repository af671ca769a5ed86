/*
 * Collects duel log entries from dispatched messages into DuelLogList and, for most of them, also
 * adds a text row to a scroll view. A RecordDuelLog message only stores an entry and adds no row.
 * Battle-line attack and discard messages build Korean sentences whose card names go through
 * CreateTranslatedNameList, which looks up each name's card data and translates its alias key. The
 * toggle handler shows or hides the scroll view. DuelLogList is created in OnRegistered, and every
 * handler adds to it, so it has to exist before any message arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using Object = UnityEngine.Object;
using EvtaRel;
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Data;
using EvtaRel.Duel;

namespace ZenviRen
{
    using static ZenviRen.Data.DB;
    partial class DuelLogModule : Module
    {
        public class RecordDuelLog : MessageBase
        {
            public PlayerNo PlayerNo { get; set; }
            public string LogMessage { get; set; }
        }

        [SceneObject("DuelLogCanvas/ScrollView/Content")]
        private Transform content;
        public List<DuelLogText> DuelLogList { get; private set; }

        public override void OnRegistered()
        {
            // With the option on, only the button is activated and the view keeps the active state
            // it already had. With it off, the view is hidden.
            if (Options.DuelLogButtonState == true)
            {
                toggleDuelLogButton.SetActive(true);
            }
            else
            {
                scrollView.SetActive(false);
            }
            DuelLogList = new List<DuelLogText>();
        }

        [Handler]
        void OnHandle(RecordDuelLog message)
        {
            // The entry is kept in DuelLogList but gets no UI row, so it never appears in the
            // on-screen log.
            DuelLogText duelLogText = new DuelLogText(message.PlayerNo, message.LogMessage);
            DuelLogList.Add(duelLogText);
        }

        [Handler]
        void OnHandle(ShowBattleLog msg)
        {
            AddLogText(PlayerNo.Neutral, msg.BattleLogText);
        }

        [Handler]
        void OnHandle(SetTurnSideMessage msg)
        {
            string message = msg.IsMyTurn ? "나의 차례 시작" : "상대방의 차례 시작";
            AddLogText(PlayerNo.Neutral, message);
        }

        [Handler]
        void OnHandle(RecordBattleLineAttackDuelLogMessage msg)
        {
            List<string> nameList = msg.CharacterNameList;
            string translatedNameList = CreateTranslatedNameList(nameList);
            // IsMyLeader picks dealt versus taken wording, so a Damage of 5 gives "5의 피해를 주었다!" or
            // "5의 피해를 입었다!".
            string text = msg.IsMyLeader ? string.Format("{0}의 피해를 주었다!", msg.Damage) : string.Format("{0}의 피해를 입었다!", msg.Damage);
            // The count comes from the raw name list. Names A and B translated to X and Y give "[
            // X, Y ]의 2인 배틀라인 공격! " followed by the damage text.
            string message = string.Format("{0}의 {1}인 배틀라인 공격! {2}", translatedNameList, nameList.Count, text);

            AddLogText(msg.PlayerNo, message);
        }

        [Handler]
        void OnHandle(RecordDiscardDuelLogMessage msg)
        {
            List<string> nameList = msg.CharacterNameList;
            string message;
            // Drawn card names are shown only when the discard is visualized or it is the own
            // leader's. Otherwise a generic line keeps the drawn cards hidden.
            if (msg.IsVisualized || msg.IsMyLeader)
            {
                string translatedNameList = CreateTranslatedNameList(nameList);
                message = msg.IsMyLeader ? "내가 카드를 교체하여 {0} 드로우했다." : "상대방이 카드를 교체하여 {0} 드로우했다.";
                message = string.Format(message, translatedNameList);
            }
            else
            {
                message = "상대방이 카드를 교체했다.";
            }

            AddLogText(msg.PlayerNo, message);
        }

        [Handler("ToggleDuelLog")]
        void OnHandleDuelLogButton(MVUIInputModule.MVUIClick msg)
        {
            bool isActive = scrollView.transform.GetActiveSelf();

            if (isActive == true)
            {
                scrollView.SetActive(false);
                return;
            }

            // Reaching here means the view was hidden, so this click opens it.
            scrollView.SetActive(true);

            // BugFix : 로그 박스가 리셋되지 않아 최신 내용을 보는 데 어려움이 있음
            var scrollRect = scrollView.GetComponent<ScrollRect>();
            // With the default bottom-to-top direction, a value of 1 is the top of the content.
            // New rows are inserted first, so the view opens on the newest entry.
            scrollRect.verticalScrollbar.value = 1.0f;
        }

        void AddLogText(PlayerNo playerNo, string text)
        {
            // Duel Log 남기기
            var log = new DuelLogText(playerNo, text);
            DuelLogList.Add(log);
            
            // Debug UI에 추가하기
            AddTextComponent(log.LogMessage);
        }

        void AddTextComponent(string text)
        {
            var logRow = Object.Instantiate(textGameObject, content);
            // Index 0 places the newest row above all older ones.
            logRow.transform.SetSiblingIndex(0);

            logRow.GetComponent<Text>().text = text;
            logRow.SetActive(true);
        }

        /// <summary>
        /// Wraps the translated names as "[ a, b ]". An empty list yields only the opening "[ ".
        /// </summary>
        static string CreateTranslatedNameList(List<string> nameList)
        {
            string translateNameList = "[ ";
            for (int i = 0; i < nameList.Count; i++)
            {
                string name = nameList[i];
                string translatedName = GetTranslatedName(name);
                // The last name closes the bracket, so a single name A gives "[ A ]".
                if (i == nameList.Count - 1)
                {
                    translateNameList += $"{translatedName} ]";
                }
                else
                {
                    translateNameList += $"{translatedName}, ";
                }
            }
            return translateNameList;
        }

        static string GetTranslatedName(string cardName)
        {
            var cardData = GetCardData(cardName);
            // The displayed name is the translation of the card's currentAliasKey, not the raw
            // name from the message.
            return TranslateText(cardData.currentAliasKey);
        }

        static CardData GetCardData(string cardName)
        {
            return CardDataRepository.GetCardData(cardName);
        }

        static string TranslateText(string key)
        {
            return LocalizationDataRepository.TranslateText(key);
        }
    }
}
