/*
 * Abstract stage definition holding the setup for one battle: leaders, life totals, decks,
 * starting resources, speech cue IDs and rewards. Every value is a settable property. The only
 * behavior is GetOpponentLeaderSkillParam, which packs the three leader skill strings into a keyed
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    /// <summary>
    /// ステージ情報のベース
    /// </summary>
    public abstract class StageDataBase
    {
        public int ID { get; set; }

        public int Number { get; set; }

        public string Title { get; set; }

        public string TitleKey { get; set; }
        
        public string Comment { get; set; }

        public string CommentKey { get; set; }

        public string BattlefieldImage { get; set; }

        public bool MeFirst { get; set; }

        public string MyLeader { get; set; }

        public string OpponentLeader { get; set; }

        /// <summary>
        /// GetOpponentLeaderSkillParam does not check this flag; it builds the parameters either
        /// way.
        /// </summary>
        public bool OpponentLeaderSkillUsable { get; set; }

        /// <summary>
        /// LeaderSkillValue1 to LeaderSkillValue3 are exposed by GetOpponentLeaderSkillParam under
        /// the keys LeaderValue1 to LeaderValue3.
        /// </summary>
        public string LeaderSkillValue1 { get; set; }

        public string LeaderSkillValue2 { get; set; }

        public string LeaderSkillValue3 { get; set; }

        public int MyLife { get; set; }

        public int OpponentLife { get; set; }

        public string MyDeck { get; set; }

        /// <summary>
        /// Unlike MyDeck, which is a plain string, the opponent's deck is held as a structured
        /// DeckInfo object.
        /// </summary>
        public EvtaRel.DeckInfo OpponentDeck { get; set; }

        public StageClearData ClearData { get; set; }

        public string FirstWinReward { get; set; }

        public string RepeatWinReward { get; set; }

        public string PlaylistName { get; set; }

        /// <summary>
        /// 自分の初期リソース
        /// </summary>
        public int MyInitialResource { get; set; }

        /// <summary>
        /// 相手の初期リソース
        /// </summary>
        public int OpponentInitialResource { get; set; }

        /// <summary>
        /// 場の初期リソース
        /// </summary>
        public int InitialFieldResource { get; set; }
        
        /// <summary>
        /// 一番戦い始めるSpeechCueID
        /// </summary>
        public string StartStageMySpeech { get; set; }
        
        public string StartStageMySpeechKey { get; set; }

        /// <summary>
        /// 二番戦い始めるSpeechCueID
        /// </summary>
        public string StartStageOpponentSpeech { get; set; }
        
        public string StartStageOpponentSpeechKey { get; set; }

        /// <summary>
        /// 勝つ譲るSpeechCueID
        /// </summary>
        public string WinSpeech { get; set; }
        
        public string WinSpeechKey { get; set; }

        /// <summary>
        /// 负けしまいの時SpeechCueID
        /// </summary>
        public string LoseSpeech { get; set; }
        
        public string LoseSpeechKey { get; set; }

        /// <summary>
        /// Builds a new dictionary on every call, so callers may change it without affecting this
        /// stage or later calls.
        /// </summary>
        public Dictionary<string, string> GetOpponentLeaderSkillParam()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // The three keys are fixed and distinct, so Add cannot throw. A null skill value is
            // stored as a null entry rather than being left out.
            dic.Add("LeaderValue1", LeaderSkillValue1);
            dic.Add("LeaderValue2", LeaderSkillValue2);
            dic.Add("LeaderValue3", LeaderSkillValue3);
            return dic;
        }
    }
}
