/*
 * Holds the whole state of one duel (turn, phase, both players, battlefield, flags, timers) and
 * advances it. ExecuteAction has DuelProcessor expand an action into executions and applies each
 * one. It then runs TriggerProcessor over and over until a round fires nothing or the duel has
 * ended, and returns every applied execution as a type name with a JSON body. A duel is built
 * fresh from a DuelParameter, deep-copied for simulation, or read back from JSON or base64 BSON.
 * After reading, the card factory and tables are reattached and each character is rebound to its
 * card. Owner, name and controller lookups throw on unknown ids, while FindCardDesc returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Melvezo;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using EvtaRel.Data;
using EvtaRel.Duel.AI;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Serialization;

namespace EvtaRel.Duel
{
	public partial class Duel : IDuel, ICloneable
	{
		/// <summary>
		/// These four UI-facing fields are not parameters of the JSON constructor. Json.NET fills
		/// them as plain public fields after construction, and the copy constructor copies them by
		/// hand.
		/// </summary>
		public string checkCardName = string.Empty;
		public int preCheckCardID = -1;    // 동명카드 없을연을 위해 카드 클릭
        public string dialogueKeyWhenBlock = string.Empty;  // 룬카드를 2장 내는 행동을 막을 때 보일 말풍선 대사키
        public string checkDetailPopupCardName = string.Empty;

        /// <summary>
        /// Static settings used only when ProcessExecution writes an execution body. Unlike the
        /// state serializers below, they carry no binder and no reference preservation, and this
        /// file never reads those bodies back.
        /// </summary>
        private static readonly JsonSerializerSettings jsonSerializerSetting = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto
        };

        /// <summary>
        /// Json.NET matches these parameter names to the saved property names. The copy constructor
        /// also chains here, so a new persisted member must be added both to this list and to that
        /// call.
        /// </summary>
        [JsonConstructor]
        public Duel(
                int turn,
                int campaignStartTurn,
                PlayerNo turnSide,
                Phase phase,
                bool isDuelEnd,
                PlayerNo winner,
                DuelParameter.DuelType duelType,
                int stageID,
                Battlefield battlefield,
                PlayerNo myPlayerNo,
                Queue<UsedEventCardInfo> usedEventCardInfos,
                Queue<UsedTriggerEventCardInfo> usedTriggerEventCardInfos,
                UsedEventCardInfo lastUsedEventCardInfo,
                Player[] players,
                List<DuelFlag> flags,
                int conditionId,
                Wave wave,
                List<string> notToDrawCardsList,
                List<AIPlayer> aiPlayers,
                int campaignStep,
                Dictionary<string, string> dialogues,
                int[] initialPlayerResource,
                int initialFieldResource,
                DateTime duelTimerStartTime,
                TimeSpan duelTime,
                DateTime mainPhaseEndTime,
                int aiPanelty,
                bool isDebugUsable,
                int duelVersion,
                List<int> turnTimeTable,
                BattleConfigData battleConfig
            )
        {
            Turn = turn;
            CampaignStartTurn = campaignStartTurn;
            TurnSide = turnSide;
            Phase = phase;
            IsDuelEnd = isDuelEnd;
            Winner = winner;
            DuelType = duelType;
            StageID = stageID;
            Battlefield = battlefield;
            Flags = flags;
            MyPlayerNo = myPlayerNo;
            // Builds a new array indexed by the PlayerNo values, so the caller's array is not
            // shared. The input needs entries at both player indices.
            this.players = new Player[] { players[(int)PlayerNo.Player1], players[(int)PlayerNo.Player2] };
            UsedEventCardInfos = usedEventCardInfos;
            UsedTriggerEventCardInfos = usedTriggerEventCardInfos;
            LastUsedEventCardInfo = lastUsedEventCardInfo;
            // Restores the counter, so GetNextConditionId continues from the saved value instead
            // of restarting at DuelConstant.ConditionStartId.
            this.conditionId = conditionId;
            Wave = wave;
            NotToDrawCardsList = notToDrawCardsList;
            AIPlayers = aiPlayers;
            InitialPlayerResource = initialPlayerResource;
            InitialFieldResource = initialFieldResource;
            CampaignStep = campaignStep;
            Dialogues = dialogues;
            DuelTimerStartTime = duelTimerStartTime;
            DuelTime = duelTime;
            MainPhaseEndTime = mainPhaseEndTime;
            AIPanelty = aiPanelty;
            IsDebugUsable = isDebugUsable;
            DuelVersion = duelVersion;
            TurnTimeTable = turnTimeTable;
            BattleConfig = battleConfig;
        }

        /// <summary>
        /// A new duel as DuelModule.CreateDuel makes it: empty board, both players with their leader, HP and deck (in the
        /// library, unshuffled until DuelActionStartDuel), one AI seat each; turn 0 in TurnBeginPhase.
        /// </summary>
        public Duel(DuelParameter p, ICardFactory cardFactory, TriggerTable triggerTable, CardLevelEnhanceTable cardEnhanceTable, TurnByCosmicFragmentTable turnByCosmicFragmentTable, BattleConfigData battleConfig)
        {
            // Init must run first. It creates the empty flag list, both queues and the
            // battlefield, and sets the condition counter that the lines below leave untouched.
            Init();
            CardFactory = cardFactory; TriggerTable = triggerTable; CardEnhanceTable = cardEnhanceTable; TurnByCosmicFragmentTable = turnByCosmicFragmentTable;
            // No config (BattleConfigFactory gives null while "UseBattleConfig" is off) plays by the default rules, which
            // ExhaustCondition reads without a null check.
            BattleConfig = battleConfig ?? new BattleConfigData();
            DuelType = p.Type; StageID = p.stageID; MyPlayerNo = p.MyPlayerNo; IsDebugUsable = p.UseDevOption; AIPanelty = p.AIPenaltyStat; TurnTimeTable = p.TurnTimeTable;
            InitialPlayerResource = p.InitialPlayerResources; InitialFieldResource = p.InitialFieldResource; DuelVersion = DuelConstant.DuelVersion;
            NotToDrawCardsList = new List<string>(); AIPlayers = new List<AIPlayer>();
            players = new Player[2];
            // One pass per seat, Player1 then Player2. AIPlayers gets one entry per pass in that
            // order, and GetAIPlayer indexes that list by (int)playerNo.
            foreach (var pno in new[] { PlayerNo.Player1, PlayerNo.Player2 })
            {
                players[(int)pno] = new Player(pno, p.GetInitialHP(pno), p.GetMaxHP(pno), p.GetLeader(pno));
                // The deck is made after the Player exists and is given this duel, so the duel
                // must be constructed far enough by this point.
                players[(int)pno].SetDeck(p.InstantiateDeck(this, pno));
                // A null AIModes array disables AI for both seats. A null AIScores array gives
                // each seat a null score entry.
                AIPlayers.Add(new AIPlayer(p.AIModes == null ? AIMode.Disable : p.AIModes[(int)pno], p.AIScores == null ? null : p.AIScores[(int)pno]));
            }
            // Neutral marks "no winner yet". DuelTime starts at zero because UpdateDuelTime and
            // EndDuel only add to it.
            Turn = 0; TurnSide = PlayerNo.Player1; Phase = Phase.TurnBeginPhase; Winner = PlayerNo.Neutral; DuelTime = TimeSpan.Zero;
        }

        /// <summary>
        /// A deep copy for simulation; it shares only the tables and the card factory, and its characters point at its own cards.
        /// </summary>
        public Duel(Duel o)
            : this(o.Turn, o.CampaignStartTurn, o.TurnSide, o.Phase, o.IsDuelEnd, o.Winner, o.DuelType, o.StageID, new Battlefield(o.Battlefield), o.MyPlayerNo,
                   CopyCollection.Clone(o.UsedEventCardInfos), CopyCollection.Clone(o.UsedTriggerEventCardInfos), o.LastUsedEventCardInfo, o.players.Select(x => new Player(x)).ToArray(),
                   new List<DuelFlag>(o.Flags), o.conditionId, o.Wave == null ? null : new Wave(o.Wave), o.NotToDrawCardsList == null ? null : new List<string>(o.NotToDrawCardsList),
                   o.AIPlayers?.Select(x => x == null ? null : new AIPlayer(x)).ToList(), o.CampaignStep, o.Dialogues, o.InitialPlayerResource, o.InitialFieldResource,
                   o.DuelTimerStartTime, o.DuelTime, o.MainPhaseEndTime, o.AIPanelty, o.IsDebugUsable, o.DuelVersion, o.TurnTimeTable, o.BattleConfig)
        {
            // The factory and tables are shared by reference rather than copied. They are not
            // constructor parameters, so they are set here.
            CardFactory = o.CardFactory; TriggerTable = o.TriggerTable; CardEnhanceTable = o.CardEnhanceTable; TurnByCosmicFragmentTable = o.TurnByCosmicFragmentTable;
            // These members are outside the JSON constructor's list, so the copy takes them over
            // by hand. Dialogues, InitialPlayerResource, TurnTimeTable, BattleConfig and
            // LastUsedEventCardInfo were passed above as the same references.
            LastAttackerName = o.LastAttackerName; MustLastBattleLineAttack = o.MustLastBattleLineAttack; NeedMatchStateUpdate = o.NeedMatchStateUpdate; NeedUnoccupiedStateUpdate = o.NeedUnoccupiedStateUpdate;
            currentDetailCard = o.currentDetailCard; checkCardName = o.checkCardName; preCheckCardID = o.preCheckCardID; dialogueKeyWhenBlock = o.dialogueKeyWhenBlock; checkDetailPopupCardName = o.checkDetailPopupCardName;
            // Points each character at the CardDesc with its CardId among this copy's own players.
            // When FindCardDesc returns null, the character is left as the copied battlefield made
            // it.
            Battlefield.ForEachCharacter((slot, character) => { var card = FindCardDesc(character.CardId); if (card != null) character.SetCardDesc(card); });
        }

        public int Turn { get; set; } // 턴이 시작될 때만 증가시킬 것

        /// <summary>
        /// Counts turns since the current wave began, for example Turn 7 with Wave.StartTurn 5
        /// gives 2. With no wave it is 0.
        /// </summary>
        public int WaveTurn
        {
            get
            {
                if (Wave == null)
                    return 0;
                return Turn - Wave.StartTurn;
            }
        }
        public int CampaignStartTurn { get; set; }   // 캠페인 시작턴
        public int CampaignStep { get; set; }   // 캠페인 단계
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo TurnSide { get; set; }    // 현재 턴이 어느 플레이어의 턴인지 명시
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public Phase Phase { get; set; }
        /// <summary>
        /// Outside the constructors, IsDuelEnd and Winner change only through EndDuel, which sets
        /// them together exactly once.
        /// </summary>
        public bool IsDuelEnd { get; private set; }
		[JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
		public PlayerNo Winner { get; private set; }
        public string LastAttackerName { get; set; }
        public Battlefield Battlefield { get; private set; }
		public Queue<UsedEventCardInfo> UsedEventCardInfos { get; private set; }
		public Queue<UsedTriggerEventCardInfo> UsedTriggerEventCardInfos { get; private set; }


        /// <summary>
        /// DuelContractResolver never writes this member or the three tables below. Both
        /// deserializers and the copy constructor set them again from outside.
        /// </summary>
        public ICardFactory CardFactory { get; set; }

        public TriggerTable TriggerTable { get; set; } = null;

        public CardLevelEnhanceTable CardEnhanceTable { get; set; } = null;

        public TurnByCosmicFragmentTable TurnByCosmicFragmentTable { get; set; } = null;


        public List<int> TurnTimeTable { get; private set; } 


		
		/// <summary>
		/// Indexed by (int)PlayerNo. It is private, but the resolver writes non-public fields, and
		/// on reading it comes back through the constructor's players parameter.
		/// </summary>
		private readonly Player[] players = null;

		public PlayerNo MyPlayerNo { get; set; }
		[JsonProperty(ItemConverterType = typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public List<DuelFlag> Flags { get; private set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DuelParameter.DuelType DuelType { get; private set; }

        public int StageID { get; private set; }
        public readonly int DuelVersion;
        public readonly bool IsDebugUsable;

        // 두 플레이어의 초기 코스트
        public readonly int[] InitialPlayerResource;
        public readonly int InitialFieldResource;

        /// <summary>
        /// A running counter. GetNextConditionId pre-increments it, so the first id handed out
        /// after Init is DuelConstant.ConditionStartId + 1.
        /// </summary>
        private int conditionId;
        public UsedEventCardInfo LastUsedEventCardInfo { get; set; } = null;
        public Wave Wave { get; set; }
        public List<string> NotToDrawCardsList { get; set; }
        public string MustLastBattleLineAttack { get; set; } = null;
        public List<AIPlayer> AIPlayers { get; private set; }

		public bool NeedMatchStateUpdate { get; set; }
		public bool NeedUnoccupiedStateUpdate { get; set; }

        /// <summary>
        /// Copies made by the copy constructor share this same dictionary instance with the source.
        /// </summary>
        public Dictionary<string, string> Dialogues = null;

        public DateTime DuelTimerStartTime { get; set; } // 전투 후 대사 확인 중 소모되는 시간을 제외했을 때 넣어줌
        public TimeSpan DuelTime { get; private set; } // TimeSpan.Zero 로 초기화해줄 것
        public DateTime MainPhaseEndTime { get; set; }

        // AIPersonality 시스템 대응한 패널티 정도 | 레이드 진입시 정해짐
        public int AIPanelty { get; set; } = 0;

        /// <summary>
        /// Copied by reference into clones, so a clone and its source point at the same CardDesc
        /// here.
        /// </summary>
        public CardDesc currentDetailCard = null;

        public BattleConfigData BattleConfig { get; set; }

        #region [Public 함수]

        /// <summary>
        /// 지금 해당 CardID를 소유한 플레이어가 누구인지 알아옴
        /// </summary>
        public PlayerNo GetCardOwner(int cardID)
		{
			// Covers cards in either player's deck and their registered tokens. Anything else
			// throws rather than returning a default owner.
			var cardDesc = FindCardDesc(cardID);
			if (cardDesc == null)
				throw new Exception("게임에 존재하지 않는 CardID로 탐색을 시도함");
			return cardDesc.Owner;
		}

		/// <summary>
		/// 지금 해당 CardID에 적힌 카드 인덱스 명을 읽어옴
		/// </summary>
		public string GetCardName(int cardID)
		{
			var cardDesc = FindCardDesc(cardID);
			if (cardDesc != null)
				return cardDesc.Name;
			throw new Exception("게임에 존재하지 않는 CardID로 탐색을 시도함");
		}

		/// <summary>
		/// 현재 게임보드에 있는 대상의 컨트롤러를 읽어옴.
		/// 본 함수와 GetCardOwner의 차이점은, 정복으로 본진이 누구인지에 관계없이 게임보드에 올라간 대상 소유의 '입장'을 알아내는 것. 
		/// 리더의 CardID가 인자로 들어가도 상관없음. 게임보드에 존재하지 않으면 닉테
		/// </summary>
		public PlayerNo GetController(int cardId)
		{
			// The card's own Controller is preferred. The fixed leader ids are a fallback used
			// only when FindCardDesc finds no card with that id.
			var cardDesc = FindCardDesc(cardId);
			if (cardDesc != null)
				return cardDesc.Controller;

			if (cardId == DuelConstant.Player1LeaderId)
				return PlayerNo.Player1;
			if (cardId == DuelConstant.Player2LeaderId)
				return PlayerNo.Player2;

			throw new Exception("게임에 존재하지 않는 CardID로 탐색을 시도함");
		}

		public Player GetPlayer(PlayerNo playerNo)
		{
			// No range check. A PlayerNo whose integer value is not a valid index of the
			// two-element array throws IndexOutOfRangeException.
			return players[(int)playerNo];
		}

		public Player UserPlayer => GetPlayer(MyPlayerNo);
		public Player OpponentPlayer => GetPlayer(PlayerNoExtMethod.GetOppositePlayerNo(MyPlayerNo));

		public void ForeachPlayer(System.Action<Player> action)
		{
			// The active side always comes first. With TurnSide Player2, the action runs for
			// Player2 and then for Player1.
			var players = new List<PlayerNo> { TurnSide, TurnSide.GetOppositePlayerNo() };

			foreach (PlayerNo player in players)
			{
				var p = GetPlayer(player);
				action(p);
			}
		}

		public IDuelAction CreateEndPhaseAction(bool byTimeout)
		{
			return CreateEndPhaseAction(TurnSide, this.Phase, byTimeout);
		}

		public static IDuelAction CreateEndPhaseAction(PlayerNo turnSide, Phase phase, bool byTimeout = false)
		{
			// Only these five phases have an end action. Any other phase yields null, which
			// ExecuteAction turns into an empty result, so nothing happens.
			switch (phase)
			{
				case Phase.TurnBeginPhase:
					return new DuelActionEndTurnBeginPhase(turnSide);

				case Phase.EveryTurnTriggerPhase:
					return new EndEveryTurnTriggerPhase(turnSide);

				case Phase.MainPhase:
					// The timeout flag reaches only the main-phase end action. The other phases
					// ignore byTimeout.
					return new DuelActionEndMainPhase(turnSide, byTimeout);

				case Phase.DrawPhase:
					return new DuelActionEndDrawPhase(turnSide);

				case Phase.TurnEndPhase:
					return new EndTurnEndPhase(turnSide);
			}
			return null;
		}

		public IDuelAction CreateConcedeDuelAction(PlayerNo playerNo)
		{
			return new DuelActionGiveUpDuel(playerNo);
		}

		public void EndDuel(PlayerNo winner, DateTime duelEndTime, bool isForceLose)
		{
			// Only the first call counts. Later calls cannot change the winner or add time again.
			if (IsDuelEnd)
				return;

			IsDuelEnd = true;
			Winner = winner;
			// Adds the span since the last timer start. For example, DuelTime 300 s plus 210 s
			// since DuelTimerStartTime gives 510 s.
			DuelTime += duelEndTime - DuelTimerStartTime;

			// Reward status is updated only after the total time is final, because each player is
			// passed the finished DuelTime.
			foreach (var p in players)
			{
				p.UpdatePlayerRewardStatus(this, DuelTime, isForceLose);
			}
		}

		public bool AbleToGetLoseReward(PlayerNo playerNo)
		{
			var player = GetPlayer(playerNo);
			return player.AbleToGetReward;
		}

		public List<DuelExecutionItem> ForceLose(PlayerNo loserPlayerNo)
		{
			var result = new List<DuelExecutionItem>();

			if (IsDuelEnd)
				return result;

			var winnerPlayerNo = loserPlayerNo.GetOppositePlayerNo();
			// Ends the duel through a recorded execution rather than calling EndDuel directly, so
			// the result list carries it like any other step. The end time is taken as UTC now.
			var endDuelExecution = new Execution.EndDuel(winnerPlayerNo, DateTime.UtcNow, false, true);
			result.Add(ProcessExecution(this, endDuelExecution));

			return result;
		}

		public int GetTimeoutCount(PlayerNo playerNo)
		{
			var player = GetPlayer(playerNo);
			return player.GetFlagCount(PlayerFlag.TurnTimeout);
		}


		/// <summary>
		/// 한 플레이어의 턴이 종료되어 DuelTime을 업데이트 할 때 호출됨
		/// 현재 듀얼 시간에 지금까지 흐른 시간을 더하고, 카운팅 시작점을 초기화 함
		/// </summary>
		/// <param name="time">말 그대로 현재 시간</param>
		public void UpdateDuelTime(DateTime time)
		{
			// Adds the elapsed span, then moves the start point to now, so the next update or
			// EndDuel does not count the same span twice. Start at 0 s and update at 40 s:
			// DuelTime grows by 40 and the start becomes 40.
			DuelTime += time - DuelTimerStartTime;
			DuelTimerStartTime = time;
		}


		public int GetNextTokenId(PlayerNo playerNo)
		{
			var player = GetPlayer(playerNo);
			return player.GetNextTokenId();
		}

		public void RegisterTokenCard(PlayerNo playerNo, CardDesc card)
		{
			var player = GetPlayer(playerNo);
			player.AddTokenCard(card);
		}

		public int GetNextConditionId()
		{
			// Pre-increment: a counter at 100 returns 101 and stores 101.
			return ++conditionId;
		}

		public void RegisterConditionId(int inputConditionId)
		{
			// Overwrites the counter, so the next GetNextConditionId returns inputConditionId + 1.
			conditionId = inputConditionId;
		}

		public CardDesc FindCardDesc(int id)
		{
			// Players are searched in array order, each deck before that player's tokens. The
			// first match wins, and null means no card has this id.
			foreach (var p in players)
			{
				var deck = p.GetDeck();
				var cardDesc = deck.FindCardById(id);
				if (cardDesc != null)
					return cardDesc;

				var tokenDesc = p.FindTokenCardById(id);
				if (tokenDesc != null)
					return tokenDesc;
			}
			return null;
		}
		public Leader GetLeader(PlayerNo playerNo)
		{
			var player = GetPlayer(playerNo);
			return player.Leader;
		}
		public static int GetLeaderId(PlayerNo playerNo)
		{
			// Any value other than Player1, Neutral included, maps to Player2's leader id.
			return playerNo == PlayerNo.Player1 ? DuelConstant.Player1LeaderId : DuelConstant.Player2LeaderId;
		}

		public static bool IsLeaderId(int id)
		{
			return id == DuelConstant.Player1LeaderId || id == DuelConstant.Player2LeaderId;
		}

		public bool HasFlag(DuelFlag duelFlag)
		{
			// A linear search of the list. SetFlagList keeps entries unique through AddIfNotExist.
			return Flags.Contains(duelFlag);
		}

		public AIPlayer GetAIPlayer(PlayerNo playerNo)
		{
			// No bounds check. The list must hold an entry at this player's index, as the
			// DuelParameter constructor builds it.
			return AIPlayers[(int)playerNo];
		}

		#endregion 

		#region [프라이빗 함수]

		private void Init()
		{
			Flags = new List<DuelFlag>();
			UsedEventCardInfos = new Queue<UsedEventCardInfo>();
			Battlefield = new Battlefield();
			UsedTriggerEventCardInfos = new Queue<UsedTriggerEventCardInfo>();
			LastUsedEventCardInfo = null;
			// The condition counter restarts here, so the fresh-duel constructor relies on Init
			// running before any condition id is handed out.
			conditionId = DuelConstant.ConditionStartId;
		}

		private void SetFlagList(IEnumerable<DuelFlag> inputFlags)
		{
			foreach (var flag in inputFlags)
			{
				Flags.AddIfNotExist(flag);
			}
		}
		#endregion

		#region [액션 및 이펙트 프로세싱]

		public List<DuelExecutionItem> ExecuteAction(string actionName, string actionData)
		{
			// A name that resolves to no type, or to a type that is not an IDuelAction, yields
			// null, and the overload below then returns an empty list.
			var action = InstantiateAction(actionName, actionData);
			return ExecuteAction(action);
		}

		public List<DuelExecutionItem> ExecuteAction(IDuelAction action)
		{
			var result = new List<DuelExecutionItem>();

			if (action == null)
				return result;

			// DuelProcessor only turns the action into executions. None of them is applied to the
			// duel until the Select below is enumerated.
			var executions = DuelProcessor.ProcessAction(this, action);

			// 이벤트 카드 => ex) 1회용 능력치 변경, 넥서스 힐, 적 드로우 강제
			// 이펙트 차례 ex) 캐릭터 소환(이펙트) 은 다른 이펙트의 처리가 모두 끝난 후 수행 => 대주기의 가호에 의해 보호받는 아군캐릭 소환
			// 유지 이펙트는 맨 마지막에 처리 => 대주기의 가호에 의해 보호받는 아군캐릭 소환 => 마커 변경
			// 이펙트 실행 결과로 소환된 새 캐릭터에 매달리는 캐릭터 소환 이펙트 => 상흔의 수호대 효과로 소환된 무의 저주인형1에 매달리는 무의 저주인형2
			// 상처 축적(유지 이펙트) => 상흔의 수호대가 소환된 직후에 벌어지는 상흔 마커 부여에 대한 처리

			var executionItems = executions.Select(x => ProcessExecution(this, x));
			// The Select is lazy, so this AddRange is where each execution is actually applied to
			// the duel, one by one in order.
			result.AddRange(executionItems);

			while (true)
			{
				// Triggers are checked only after every execution of the action has been applied.
				// Each round applies what fired and then looks again, because those results can
				// fire further triggers.
				var triggerResults = TriggerProcessor.ProcessTrigger(this);
				var items = triggerResults.Select(x => ProcessExecution(this, x));
				result.AddRange(items);

				// The loop stops on the first empty round. It also stops right after the round in
				// which the duel ended, so no triggers run on a finished duel.
				if (triggerResults.Count == 0 || IsDuelEnd)
					break;
			}

			return result;
		}
		private static IDuelAction InstantiateAction(string actionName, string actionData)
		{
			// The name is resolved only within the EvtaRel.Duel.Action namespace of the assembly
			// holding Duel. An unknown name gives null, and ExecuteAction then returns an empty list.
			Type type = typeof(Duel).Assembly.GetType("EvtaRel.Duel.Action." + actionName);
			if (type != null)
				return JsonConvert.DeserializeObject(actionData, type) as IDuelAction;

			return null;
		}

		/// <summary>
		/// Applies the execution first and serializes it afterwards, so the recorded body shows the
		/// state after processing. TypeNameHandling.Auto adds $type only where the declared type
		/// differs from the runtime type.
		/// </summary>
		/// <summary>
		/// Applies one execution to this duel without recording it (DuelProcessor.ProcessDuelExecution).
		/// </summary>
		public void ProcessDuelExecution(IExecution execution) => DuelProcessor.ProcessDuelExecution(this, execution);

		/// <summary>
		/// Applies the execution to the duel it is given, which every caller in this file passes as
		/// this, and records the result.
		/// </summary>
		private DuelExecutionItem ProcessExecution(Duel duel, IExecution execution)
		{
			string typeName = string.Empty;
			string body = string.Empty;

            DuelProcessor.ProcessDuelExecution(duel, execution);

            // Only the short class name is kept, without its namespace.
            typeName = execution.GetType().Name;
            body = JsonConvert.SerializeObject(execution, jsonSerializerSetting);

            return new DuelExecutionItem(typeName, body);
		}
        #endregion 

        /// <summary>
        /// The settings match Serialize's type names and reference ids. The binder rejects any
        /// $type outside the allowed set before an object is created.
        /// </summary>
        public static Duel Deserialize(string json, ICardFactory cardFactory, TriggerTable triggerTable, CardLevelEnhanceTable cardEnhanceTable, TurnByCosmicFragmentTable turnByCosmicFragmentTable)
        {
            Duel duel = null;

            var settings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.All,
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                SerializationBinder = new DuelSerializationBinder()
            };
            duel = JsonConvert.DeserializeObject(json, settings) as Duel;
            duel.CardFactory = cardFactory;
            duel.TriggerTable = triggerTable;
            duel.CardEnhanceTable = cardEnhanceTable;
            duel.TurnByCosmicFragmentTable = turnByCosmicFragmentTable;

            // The resolver skipped each character's CardData and CardDesc, so both are rebuilt
            // here. The CardDesc is found by CardId, and the CardData comes from the factory by
            // that card's name.
            duel.Battlefield.ForEachCharacter((slot, character) =>
            {
                var card = duel.FindCardDesc(character.CardId);

                var cardName = card.Name;
                var cardData = cardFactory.GetCardData(cardName);
                character.CardData = cardData;

                character.SetCardDesc(card);
            });


            return duel;
        }


        /// <summary>
        /// Same steps as Deserialize, but the input is the base64 text of BSON, as written by
        /// SerializeToBase64Encoded.
        /// </summary>
        public static Duel DeserializeFromBase64Encoded(string binaryJson, ICardFactory cardFactory, TriggerTable triggerTable, CardLevelEnhanceTable cardEnhanceTable, TurnByCosmicFragmentTable turnByCosmicFragmentTable) {
            Duel duel = null;

            JsonSerializer serializer = new JsonSerializer();
            serializer.TypeNameHandling = TypeNameHandling.All;
            serializer.PreserveReferencesHandling = PreserveReferencesHandling.Objects;
            serializer.SerializationBinder = new DuelSerializationBinder();

            // Convert.FromBase64String throws FormatException when the text is not valid base64.
            var bytes = Convert.FromBase64String(binaryJson);
            using (var memoryStream = new MemoryStream(bytes))
            using (var reader = new BsonReader(memoryStream))
            {
                duel = serializer.Deserialize<Duel>(reader);
            }

            duel.CardFactory = cardFactory;
            duel.TriggerTable = triggerTable;
            duel.CardEnhanceTable = cardEnhanceTable;
            duel.TurnByCosmicFragmentTable = turnByCosmicFragmentTable;

            duel.Battlefield.ForEachCharacter((slot, character) =>
            {
                var card = duel.FindCardDesc(character.CardId);

                var cardName = card.Name;
                var cardData = cardFactory.GetCardData(cardName);
                character.CardData = cardData;

                character.SetCardDesc(card);
            });

            return duel;
        }
     

        public string Serialize()
        {
            
            // Writes every instance member, public or not, through DuelContractResolver. Full type
            // names and reference ids are included so that Deserialize can rebuild the same object
            // graph.
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new DuelContractResolver(),
                TypeNameHandling = TypeNameHandling.All,
                PreserveReferencesHandling = PreserveReferencesHandling.Objects
            };

            return JsonConvert.SerializeObject(this, settings);
        }

        public string SerializeToBase64Encoded()
        {
            // Same settings as Serialize, but the output is BSON in memory, returned as base64
            // text.
            JsonSerializer serializer = new JsonSerializer();
            serializer.ContractResolver = new DuelContractResolver();
            serializer.TypeNameHandling = TypeNameHandling.All;
            serializer.PreserveReferencesHandling = PreserveReferencesHandling.Objects;

            using (var memoryStream = new MemoryStream())
            using (var writer = new BsonWriter(memoryStream))
            {
                serializer.Serialize(writer, this);
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        internal class DuelSerializationBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The base binder resolves the name first. The result is then checked, and a
                // disallowed type fails the whole read.
                var type = base.BindToType(assemblyName, typeName);
                if (!IsAllowedType(type))
                    throw new JsonSerializationException("Type '" + typeName + "' is not allowed in duel state.");
                return type;
            }

            private static bool IsAllowedType(Type type)
            {
                // An array is judged by its element type, so int[] passes and an array of a
                // rejected type fails.
                if (type.IsArray)
                    return IsAllowedType(type.GetElementType());

                // Every type argument must pass first. Dictionary<string,int> is then allowed
                // because its definition is in System.Collections.Generic, while Queue<Uri> fails
                // on Uri.
                if (type.IsGenericType)
                {
                    if (!type.GetGenericArguments().All(IsAllowedType))
                        return false;
                    type = type.GetGenericTypeDefinition();
                    if (type.Namespace == "System.Collections.Generic" || type == typeof(Nullable<>))
                        return true;
                }

                // Any type from the assembly that declares Duel is allowed, including generic
                // definitions from it whose arguments passed.
                if (type.Assembly == typeof(Duel).Assembly)
                    return true;

                // Outside that assembly, only primitives, enums and these listed value and string
                // types are allowed. A generic type from another namespace, such as
                // Tuple<int,int>, fails here.
                return type.IsPrimitive
                    || type.IsEnum
                    || type == typeof(string)
                    || type == typeof(decimal)
                    || type == typeof(DateTime)
                    || type == typeof(TimeSpan)
                    || type == typeof(Guid);
            }
        }

        private class DuelContractResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                // Takes public and non-public instance properties and fields alike, so private
                // state such as players and conditionId is written too.
                var properties = type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Select(p => base.CreateProperty(p, memberSerialization))
                    .Union(type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Select(f => base.CreateProperty(f, memberSerialization)))
                    .ToList();

                properties.ForEach(p => {
                        // Shared tables, the factory and CardData are not written. Loading
                        // restores them from the objects passed to Deserialize.
                        if (p.PropertyType == typeof(ICardFactory)
                            || p.PropertyType == typeof(TriggerTable)
                            || p.PropertyType == typeof(CardLevelEnhanceTable)
                            || p.PropertyType == typeof(CardData)
                            || p.PropertyType == typeof(TurnByCosmicFragmentTable))
                        {
                            p.ShouldSerialize = instacnce => false;
                        }

                        // A character's CardDesc is not written. Loading rebinds it by CardId, and
                        // the copy constructor does the same for copies.
                        if(type == typeof(Character) && p.PropertyType == typeof(CardDesc))
                        {
                            p.ShouldSerialize = instacnce => false;
                        }

                        // Forces every member to be both read and written by this resolver,
                        // including ones with private setters or no public access.
                        p.Writable = true;
                        p.Readable = true;
                    });

                return properties;
            }
        }

        public object Clone()
		{
			// A deep copy through the copy constructor. The factory, the tables and the references
			// listed there stay shared.
			var clone = new Duel(this);
			return clone;
		}

	}


}
