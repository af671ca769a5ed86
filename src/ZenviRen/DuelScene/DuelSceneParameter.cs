/*
 * Holds the setup for a duel scene: player names, a stage ID, a background image and the latest
 * presentation messages for leader, briefing, wave, mission, objective icons and leader HP hiding,
 * serialized by Newtonsoft.Json with only [JsonProperty] members included. RecoverMessage
 * re-dispatches the stored messages in a fixed order, and AddObjectiveControllerMessage is ignored
 * while it runs. Campaign, special-mission and operation subclasses look their data up by StageId
 * on every access. The campaign one records at construction whether the stage was uncleared. PvP
 * and challenge parameters pass stage ID 0 and carry room or tier info instead.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Presentation;
using Newtonsoft.Json;

namespace ZenviRen.DuelScene
{
    [JsonObject(MemberSerialization.OptIn)]
    public partial class DuelSceneParameter
    {
        // 味方キャラ名
        [JsonProperty]
        public string MyName;

        // 敵キャラ名
        [JsonProperty]
        public string OpponentName;

        /// <summary>
        /// 進攻隊長情報
        /// </summary>
        [JsonProperty]
        public ChangeLeaderMessage ChangeLeaderMessage { get; set; }

        /// <summary>
        /// ミッション開始前準備情報
        /// </summary>
        [JsonProperty]
        public BriefingMissionInfoMessage BriefingMessage { get; set; }

        /// <summary>
        /// WAVE情報
        /// </summary>
        [JsonProperty]
        public SetWaveProgressMessage SetWaveProgressMessage { get; set; }

        /// <summary>
        /// ミッション情報
        /// </summary>
        [JsonProperty]
        public ShowMissionMessage ShowMissionMessage { get; set; }
 
        /// <summary>
        /// ミッションに表示されるアイコン情報
        /// </summary>
        [JsonProperty]
        public List<SetObjectiveControllerMessage> SetObjectiveControllerMessages { get; set; }

        /// <summary>
        /// サブ战略
        /// </summary>
        [JsonProperty]
        public SubObjectiveBase[] SubObjectives { get; protected set; }

        /// <summary>
        /// 進攻隊長のHP閉じ情報
        /// </summary>
        [JsonProperty]
        public SetLeaderHideHpMessage SetLeaderHideHpMessage { get; set; }
        
        /// <summary>
        /// ステージID
        /// </summary>
        [JsonProperty]
        public int StageId { get; private set; }

        /// <summary>
        /// 戦場の背景画像
        /// </summary>
        [JsonProperty]
        public string BattlefieldImage;

        /// <summary>
        /// Guarantees a non-null objective list, which AddObjectiveControllerMessage indexes
        /// without a null check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DuelSceneParameter()
        {
            SetObjectiveControllerMessages = new List<SetObjectiveControllerMessage>();
        }

        /// <summary>
        /// Chains to this() so the objective list exists before the fields are set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DuelSceneParameter(string myName, string opponentName, int stageId) : this()
        {
            MyName = myName;
            OpponentName = opponentName;
            StageId = stageId;
        }

        /// <summary>
        /// メッセージなどを再送信する
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RecoverMessage()
        {
            // Raised for the whole dispatch so any AddObjectiveControllerMessage call reached
            // during it returns early.
            isRecovering = true;

            // Dispatch order is leader, briefing, wave, mission, objective icons in list order,
            // then leader HP hiding; each null message is skipped.
            if (ChangeLeaderMessage != null) ChangeLeaderMessage.Dispatch();

            if (BriefingMessage != null) BriefingMessage.Dispatch();
            if (SetWaveProgressMessage != null) SetWaveProgressMessage.Dispatch();
            if (ShowMissionMessage != null) ShowMissionMessage.Dispatch();

            // The list has a public setter and is serialized, so it can be null here even though
            // the constructor creates it.
            if (SetObjectiveControllerMessages != null)
            {
                foreach (var msg in SetObjectiveControllerMessages)
                {
                    msg.Dispatch();
                }
            }

            if (SetLeaderHideHpMessage != null) SetLeaderHideHpMessage.Dispatch();

            // Lowered only after every message has been dispatched, re-enabling normal recording.
            isRecovering = false;
        }

        /// <summary>
        /// 同じタイプはひとつしかない
        /// </summary>
        /// <param name="msg"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddObjectiveControllerMessage(SetObjectiveControllerMessage msg)
        {
            // Returning here also keeps the list from being modified while the foreach in
            // RecoverMessage is iterating it.
            if (isRecovering)
            {
                return;
            }

            var t = msg.Type;

            // Walks backwards so RemoveAt does not shift entries not yet visited. Every entry of
            // the same Type goes, e.g. [A1, B, A2] plus A3 becomes [B, A3].
            for (int i = SetObjectiveControllerMessages.Count - 1; 0 <= i; i--)
            {
                var message = SetObjectiveControllerMessages[i];

                if (message.Type == t)
                {
                    SetObjectiveControllerMessages.RemoveAt(i);
                }
            }

            // Appended last, so after a replacement this type is dispatched after the other
            // objective types on recovery.
            SetObjectiveControllerMessages.Add(msg);
        }

        /// <summary>
        /// サブ戦略配置
        /// </summary>
        /// <param name="subObjectives"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSubObjectives(SubObjectiveBase[] subObjectives)
        {
            // Stores the array reference as given, with no copy or null check.
            this.SubObjectives = subObjectives;
        }

        /// <summary>
        /// 復帰中フラグ
        /// </summary>
        bool isRecovering;
    }

    /// <summary>
    /// キャンペーンデュエルシーン用パラメータ
    /// </summary>
    public class CampaignDuelSceneParameter : DuelSceneParameter
    {
        /// <summary>
        /// ステージデータ
        /// </summary>
        public Data.CampaignStageData StageData { get { return Data.DB.CampaignStageDataManager.GetStageDataByID(this.StageId); } }

        /// <summary>
        /// ステージ番号
        /// </summary>
        public int StageNumber { get { return this.StageData.Number; } }

        /// <summary>
        /// 初クリアかどうか
        /// </summary>
        public bool NeverClearedBefore { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="myName"></param>
        /// <param name="opponentName"></param>
        /// <param name="stageId"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public CampaignDuelSceneParameter(string myName, string opponentName, int stageId)
            : base(myName, opponentName, stageId)
        {
            // まだ未クリアかどうか見る
            this.NeverClearedBefore = !this.StageData.ClearData.IsCleared();
        } 
    }

    /// <summary>
    /// 特殊任務用デュエルシーン用パラメータ
    /// </summary>
    public class SpecialMissionDuelSceneParameter : DuelSceneParameter
    {
        /// <summary>
        /// ミッションデータ
        /// </summary>
        [JsonIgnore]
        public ZenviRen.Data.SpecialMissionData MissionData { get { return ZenviRen.Data.DB.SpecialMissionDataManager.GetMissionDataByID(this.StageId); } }

        /// <summary>
        /// ミッション番号
        /// </summary>
        [JsonIgnore]
        public int MissionNumber { get { return this.MissionData.Number; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecialMissionDuelSceneParameter() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="myName"></param>
        /// <param name="opponentName"></param>
        /// <param name="stageId"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecialMissionDuelSceneParameter(string myName, string opponentName, int stageId)
            : base(myName, opponentName, stageId)
        {

        }
    }
    /// <summary>
    /// Event用デュエルシーン用パラメータ
    /// </summary>
    public class EventModeDuelSceneParameter : DuelSceneParameter
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventModeDuelSceneParameter() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="myName"></param>
        /// <param name="opponentName"></param>
        /// <param name="stageId"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventModeDuelSceneParameter(string myName, string opponentName, int stageId)
            : base(myName, opponentName, stageId)
        {

        }
    }
    /// <summary>
    /// 作戰用デュエルシーン用パラメータ
    /// </summary>
    public class OperationDuelSceneParameter : DuelSceneParameter
    {
        /// <summary>
        /// ステージデータ
        /// </summary>
        [JsonIgnore]
        public ZenviRen.Data.OperationData StageData { get { return ZenviRen.Data.DB.OperationDataManager.GetOperationDataByID(this.StageId); } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="myName"></param>
        /// <param name="opponentName"></param>
        /// <param name="stageId"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public OperationDuelSceneParameter(string myName, string opponentName, int stageId)
            : base(myName, opponentName, stageId)
        {
        }
    }
    /// <summary>
    /// PvP用デュエルシーン用パラメータ
    /// </summary>
    public class PVPDuelSceneParameter : DuelSceneParameter
    {
        /// <summary>
        /// Room info for the match; this subclass has no stage, so StageId stays 0.
        /// </summary>
        public ZenviRen.Protocol.PVPRoomInfo RoomInfo;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="myName"></param>
        /// <param name="opponentName"></param>
        /// <param name="roomInfo"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public PVPDuelSceneParameter(string myName, string opponentName, ZenviRen.Protocol.PVPRoomInfo roomInfo)
            : base(myName, opponentName, 0)
        {
            // Base receives stage ID 0; the room info is kept exactly as passed, null included.
            this.RoomInfo = roomInfo;
        }
    }

    /// <summary>
    /// Challenge用デュエルシーン用パラメータ
    /// </summary>
    public class ChallengeDuelSceneParameter : DuelSceneParameter
    {
        /// <summary>
        /// Plain pair of a tier string and a score, one instance per side of the challenge.
        /// </summary>
        public class TierInfo
        {
            public string Tier;
            public int Score;
        }

        public TierInfo MyTierInfo;
        public TierInfo OppTierInfo;

        /// <summary>
        /// Passes stage ID 0 to the base, since a challenge is identified by the tier info rather
        /// than a stage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChallengeDuelSceneParameter(string myName, string opponentName, TierInfo myTierInfo, TierInfo oppTierInfo)
            : base(myName, opponentName, 0)
        {
            // Both tier infos are stored as given with no null check, so readers must handle a
            // missing side.
            MyTierInfo = myTierInfo;
            OppTierInfo = oppTierInfo;
        }
    }
}
