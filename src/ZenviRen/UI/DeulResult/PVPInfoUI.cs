/*
 * Shows both players' names and the match play time, and lets the opponent's deck be opened in a
 * popup. Awake wires the deck button and hides the panel. Initialize fills the texts, stores the
 * deck info, then shows the panel. A click reads whatever deck info Initialize last stored.
 */
using ZenviRen.Localization;
using Melvezo;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DeulResult
{
    public class PVPInfoUI : MVUIPartBehaviour
    {
        [SceneObject("./PlayTime/Text")]
        private Text playTimeText;

        [SceneObject("./OpponentName/NameText")]
        private Text OpponentNameText;

        [SceneObject("./MyName/NameText")]
        private Text myNameText;

        [SceneObject("./OpponentDeckButton")]
        private Button opponentDeckButton;
        /// <summary>
        /// Read by the deck button's click handler at click time. It stays null if the button is
        /// pressed before Initialize runs.
        /// </summary>
        EvtaRel.DeckInfo opponentDeckInfo = null;

        public bool Interactable { get => this.opponentDeckButton.interactable; set => this.opponentDeckButton.interactable = value; }
        protected override void Awake()
        {
            base.Awake();
            this.opponentDeckButton.onClick.AddListener(() =>
            {
                var popup = new UI.DeckInfoPopup.Show();
                popup.DeckInfo = this.opponentDeckInfo;
                popup.Dispatch();
            });
            this.gameObject.SetActive(false);
        }

        public void Initialize(TimeSpan playTime, string myName, string OpponentName, EvtaRel.DeckInfo opponentDeckInfo)
        {
            // Only the Minutes and Seconds components are used, with seconds padded to two digits,
            // so 125 seconds shows as 'PLAY TIME 2:05'.
            this.playTimeText.CheckDefaultFont().text = string.Format("PLAY TIME {0}:{1:00}", playTime.Minutes, playTime.Seconds);
            this.myNameText.CheckDefaultFont().text = myName;
            this.OpponentNameText.CheckDefaultFont().text = OpponentName;
            this.opponentDeckInfo = opponentDeckInfo;

            this.gameObject.SetActive(true);
        }
    }
}
