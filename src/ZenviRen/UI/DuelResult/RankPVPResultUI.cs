/*
 * Fills the ranked PVP result panel from an Initialize message. It sets a row of record markers,
 * sized by the target tier's trophy count and lit up to the score, plus a win-streak marker and
 * the PVPInfoUI details. Awake collects the markers and hides the panel; the handler sets
 * everything and then shows it.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.UI.DeulResult;
using ZenviRen.UI.StateSelector;
using Melvezo;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.UI.DuelResult
{
    public partial class RankPVPResultUI : MVUIPartBehaviour
    {
        [SerializeField] private GameObject winningStreak;
        public class Initialize : MessageBase
        {
            public bool IsWinStreak;
            public string MyName;
            public string OpponentName;
            public EvtaRel.DeckInfo OpponentDeckInfo;
            public TimeSpan PlayTime;
            public int ToScore;
            public PVPTierData ToTier;
        }

        [SceneObject("./RecordGroup")]
        private Transform recordGroup;

        [SceneObject("./PVPInfoUI")]
        private PVPInfoUI pvpInfoUI;

        List<StateSelector_V3> recordList;


        protected override void Awake()
        {
            base.Awake();
            this.recordList = new List<StateSelector_V3>(this.recordGroup.GetComponentsInChildren<StateSelector_V3>());
            // GetComponentsInChildren returns hierarchy order, so after reversing, index 0 is the
            // last marker under RecordGroup.
            this.recordList.Reverse();
            this.gameObject.SetActive(false);
        }

        [Handler]
        void Handler(Initialize msg)
        {
            // Markers below ToTier.Trophy are shown and the rest hidden. Shown markers are Active
            // below ToScore and Deactive from ToScore on. With Trophy 5 and ToScore 3, markers 0–2
            // are Active, 3–4 Deactive, and any further ones hidden.
            for (int i = 0; i < this.recordList.Count; i++)
            {
                if (i < msg.ToTier.Trophy)
                {
                    this.recordList[i].SetActive(true);
                    this.recordList[i].Set(i >= msg.ToScore ? "Deactive" : "Active");
                }
                else
                {
                    this.recordList[i].SetActive(false);
                }
            }
            this.winningStreak.SetActive(msg.IsWinStreak);
            this.pvpInfoUI.Initialize(msg.PlayTime, msg.MyName, msg.OpponentName, msg.OpponentDeckInfo);
            this.gameObject.SetActive(true);

        }
    }
}
