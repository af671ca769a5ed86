/*
 * Holds one side's duel state: HP, resources, leader, records, logs, the card zones (deck,
 * library, used zone, hand), a token card list, a multiset of flags and a list of conditions. The
 * library, used zone and hand are each built from this player's deck and token list, so those two
 * objects must exist before the zones and stay the same instances while the zones use them. There
 * are three ways to build a player: a fresh one through Init, a deep copy for Clone that rebuilds
 * the zones against the copied deck and token list, and a JSON constructor that takes every part
 * as stored. Flags are kept as (PlayerFlag, int) pairs in insertion order with duplicates allowed,
 * and the counting, taunt lookup and cost adjustment methods all scan that list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// カードゲーム-プレイヤースクリプト
    /// </summary>
    public partial class Player : System.ICloneable
    {
        #region 定数
        /// <summary>
        /// Init seeds tokenId from this value and GetNextTokenId pre-increments it, so the first
        /// token ID issued to Player1 is 10001.
        /// </summary>
        public static readonly int   Player1TokenStartId = 10000; //!< 先攻のトークンカードID開始番号
        /// <summary>
        /// Any PlayerNo other than Player1 gets this seed in Init, so its first issued token ID is
        /// 20001.
        /// </summary>
        public static readonly int   Player2TokenStartId = 20000; //!< 後攻のトークンカードID開始番号
        #endregion

        #region フィールド
        public readonly int InitialHp; //!< 初期体力

        /// <summary>
        /// Holds the last issued token ID, or the ID of the last card passed to AddTokenCard,
        /// whichever happened most recently.
        /// </summary>
        private int      tokenId;  //!< 最後に発行したトークンID
        private Deck     deck;     //!< デッキ
        private Library  library;  //!< 山札
        private UsedZone usedZone; //!< 使用済みゾーン
        private Hand     hand;     //!< 手札

        /// <summary>
        /// Json.NET writes this list with an $id so that any other serialized reference to the same
        /// list instance can point back to it with $ref instead of writing a separate copy.
        /// </summary>
        [JsonProperty(IsReference = true)]
        private List<CardDesc> tokenCardList; //!< トークンカードリスト

        /// <summary>
        /// A multiset rather than a map: SetFlag appends even when the key is already present, and
        /// the value is -1 when no value is given. Order matters, because GetTauntCardId takes the
        /// first match and GetCardCost walks from the end.
        /// </summary>
        private readonly List<KeyValuePair<PlayerFlag, int>> flags      = new List<KeyValuePair<PlayerFlag, int>>(); //!< プレイヤーフラグ
        private readonly List<PlayerCondition>               conditions = new List<PlayerCondition>();               //!< プレイヤー状態
        #endregion

        #region コンストラクタ
        /// <summary>
        /// PlayerNo is assigned before Init runs, because Init reads it to choose the token ID
        /// seed.
        /// </summary>
        public Player(PlayerNo playerNo, int initialHp, int maxHp, Leader leader)
        {
            PlayerNo = playerNo; InitialHp = initialHp; HP = initialHp; MaxHp = maxHp; Leader = leader;
            Init();
        }

        /// <summary>
        /// The deck and token list are copied first, and the three zones are then cloned against
        /// those new copies, so the clone's zones refer to the clone's own deck rather than the
        /// source's. Flag pairs are value types, so the copied list is independent, and each
        /// condition is cloned individually. Leader and LastUsedAction are assigned directly. The
        /// action log list is a new list, but it holds the same log entries as the source.
        /// </summary>
        public Player(Player o)
        {
            InitialHp = o.InitialHp; HP = o.HP; MaxHp = o.MaxHp; Leader = o.Leader; PlayerNo = o.PlayerNo; tokenId = o.tokenId;
            Records = (PlayerRecords)o.Records.Clone(); deck = o.deck.Clone(); tokenCardList = (List<CardDesc>)CopyCollection.Clone(o.tokenCardList);
            library = o.library.Clone(deck, tokenCardList); usedZone = o.usedZone.Clone(deck, tokenCardList); hand = o.hand.Clone(deck, tokenCardList);
            flags = new List<KeyValuePair<PlayerFlag, int>>(o.flags); conditions = o.conditions.Select(c => (PlayerCondition)c.Clone()).ToList();
            UseCardRecords = (Archive)o.UseCardRecords.Clone(); ShowedCardRecords = new Dictionary<string, int>(o.ShowedCardRecords); LastUsedAction = o.LastUsedAction;
            ActionLogList = new List<ActionLogBase>(o.ActionLogList); MaxResourceCount = o.MaxResourceCount; ResourceCount = o.ResourceCount;
            AbleToGetReward = o.AbleToGetReward; IgnoreDamage = o.IgnoreDamage; IgnoreConsumeResource = o.IgnoreConsumeResource;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public Player(int initialHp
                    , int hp
                    , int maxHp
                    , PlayerRecords records
                    , Leader leader
                    , Deck deck
                    , PlayerNo playerNo
                    , List<CardDesc> tokenCardList
                    , int tokenId
                    , Library library
                    , UsedZone usedZone
                    , Hand hand
                    , List<KeyValuePair<PlayerFlag, int>> flags
                    , List<PlayerCondition> conditions
                    , Archive useCardRecords
                    , Dictionary<string, int> showedCardRecords
                    , Dictionary<string, bool> battleConfig
                    , LastUsedAction lastUsedAction
                    , List<ActionLogBase> actionLogList
                    , int maxResourceCount
                    , int resourceCount
                    , bool ableToGetReward
                     )
        {
            // Json.NET matches these parameters to the JSON property names, and each stored object
            // is taken as is, without copying. The zones therefore refer to whatever deck and
            // token list instances the deserializer handed in.
            InitialHp              = initialHp;
            HP                     = hp;
            Leader                 = leader;
            MaxHp                  = maxHp;
            PlayerNo               = playerNo;
            Records                = records;
            this.deck              = deck;
            this.tokenCardList     = tokenCardList;
            this.tokenId           = tokenId; // トークンIDは発行順に降っていくだけなので、シリアライズして保存しておく
            this.library           = library;
            this.usedZone          = usedZone;
            this.hand              = hand;
            this.flags             = flags;
            this.conditions        = conditions;
            UseCardRecords         = useCardRecords;
            ShowedCardRecords      = showedCardRecords;
            LastUsedAction         = lastUsedAction;
            ActionLogList          = actionLogList;
            MaxResourceCount       = maxResourceCount;
            ResourceCount          = resourceCount;
            AbleToGetReward        = ableToGetReward;
            // These two flags are not restored from JSON, so a deserialized player always starts
            // with both cleared. The copy constructor, in contrast, carries them over.
            IgnoreDamage           = false;
            IgnoreConsumeResource  = false;
        }
        #endregion

        #region プロパティ
        public int HP { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } //!< 体力
        public int MaxHp { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } //!< 最大体力
        public PlayerRecords Records { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } //!< プレイヤーレコード
        /// <summary>
        /// Changed after construction only through SetMaxResourceCount. Init starts it at
        /// DuelConstant.DefaultResourceCountMax.
        /// </summary>
        public int MaxResourceCount { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; } //!< リソース最大数
        public int ResourceCount { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } //!< リソース数
        public PlayerNo PlayerNo { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; } //!< プレイヤー番号
        public Leader Leader { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; } //!< リーダー
        public Archive UseCardRecords { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } //!< 使用カード履歴
        public Dictionary<string, int> ShowedCardRecords { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } //!< 公開カード表示履歴
        public LastUsedAction LastUsedAction { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } //!< 最後に使用したアクション
        public List<ActionLogBase> ActionLogList { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; } //!< アクションログリスト
        /// <summary>
        /// Written only by the constructors and UpdatePlayerRewardStatus.
        /// </summary>
        public bool AbleToGetReward { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; } //!< 報酬取得可能かどうか
        /// <summary>
        /// Written only by the constructors and SetIgnoreDamage.
        /// </summary>
        public bool IgnoreDamage { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; } //!< ダメージを無視する
        /// <summary>
        /// Written only by the constructors and SetIgnoreConsumeResource.
        /// </summary>
        public bool IgnoreConsumeResource { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; } //!< リソース消費を無視する

        #endregion

        #region 公開関数
        /// <summary>
        /// 初期化
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Init()
        {
            // The deck and token list are created before the library, used zone and hand because
            // each zone receives them as constructor arguments.
            deck                  = new Deck();
            tokenCardList         = new List<CardDesc>();
            // Example: PlayerNo.Player1 gives 10000, and any other player number gives 20000.
            tokenId               = PlayerNo == PlayerNo.Player1 ? Player1TokenStartId : Player2TokenStartId;
            library               = new Library(deck, tokenCardList);
            usedZone              = new UsedZone(deck, tokenCardList);
            hand                  = new Hand(deck, tokenCardList);
            UseCardRecords        = new Archive();
            ShowedCardRecords     = new Dictionary<string, int>();
            LastUsedAction        = null;
            ActionLogList         = new List<ActionLogBase>();
            MaxResourceCount      = DuelConstant.DefaultResourceCountMax;
            Records               = new PlayerRecords();
            // A new player starts with zero resources, while its resource maximum starts at the
            // default.
            ResourceCount         = 0;
            IgnoreDamage          = false;
            IgnoreConsumeResource = false;
            AbleToGetReward       = false;
        }

        /// <summary>
        /// デッキの設定
        /// </summary>
        /// <param name="inputDeck">デッキ</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDeck(Deck inputDeck)
        {
            // The deck passed in is handed to the existing deck object's SetDeck rather than
            // replacing the field, so the zones built around that deck keep the same instance.
            deck.SetDeck(inputDeck);
            var cardList              = deck.GetCards();

            // Each deck card ID is appended to the library in GetCards order. The library is not
            // cleared first, so any entries already in it stay.
            foreach (var card in cardList)
            {
                library.Enqueue(card.CardId);
            }
        }

        /// <summary>
        /// デッキレベルの設定
        /// </summary>
        /// <param name="inputDeck">デッキ</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDeckLevel(List<CardDesc> inputDeck)
        {
            // Every deck card whose Name equals the name of an input card takes that card's Level.
            // If several input cards share a name, the last one in inputDeck wins. Deck cards with
            // no match keep their current level.
            var cardList = deck.GetCards();
            foreach (var card in cardList)
            {
                foreach (var inputCard in inputDeck)
                {
                    if (inputCard.Name == card.Name)
                    {
                        card.Level = inputCard.Level;
                    }
                }
            }
        }

        /// <summary>
        /// 山札の設定
        /// </summary>
        ///<param name="cards">カードリスト</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLibrary(List<CardDesc> cards)
        {
            // The library is cleared first, so afterwards it holds exactly the given cards in the
            // given order.
            library.Clear();
            library.AddRange(cards);
        }

        /// <summary>
        /// 体力の設定
        /// </summary>
        /// <param name="hp">体力</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetHp(int hp)
        {
            // Only the upper bound is applied. Example: with MaxHp 20, an hp of 25 stores 20,
            // while an hp of -3 is stored as -3.
            HP = System.Math.Min(MaxHp, hp);
        }

        /// <summary>
        /// デッキの取得
        /// </summary>
        /// <returns>デッキ</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Deck GetDeck()
        {
            return deck;
        }

        /// <summary>
        /// 新しいデッキを設定する
        /// </summary>
        /// <param name="duel">デュエルインスタンス</param>
        /// <param name="deckInfo">デッキ情報</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetNewDeck(Duel duel, DeckInfo deckInfo)
        {
            // Finds the smallest CardId in the current deck and passes it to the new Deck as its
            // starting ID. Example: IDs 3, 7 and 5 give 3. An empty deck leaves int.MaxValue.
            int nextTokenId = int.MaxValue;
            foreach (var card in deck.GetCards())
            {
                if (nextTokenId > card.CardId)
                {
                    nextTokenId = card.CardId;
                }
            }

            // The existing deck object is updated in place, so the zones keep their reference to
            // it. The library is not refilled here.
            deck.SetDeck(new Deck(duel, deckInfo, PlayerNo, nextTokenId));
        }

        /// <summary>
        /// 新リーダー設定
        /// </summary>
        /// <param name="leader">リーダーデータ</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetNewLeader(Leader leader)
        {
            // Has the same effect as ChangeLedaer.
            Leader = leader;
        }

        /// <summary>
        /// 山札オブジェクトの取得
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Library GetLibrary()
        {
            // Returns the live library object, so changes a caller makes to it affect this player.
            return library;
        }

        /// <summary>
        /// 場(ユーズど)カードから使用済みゾーンのオブジェクトを取得
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UsedZone GetUsedZone()
        {
            // Returns the live used zone object, so changes a caller makes to it affect this
            // player.
            return usedZone;
        }

        /// <summary>
        /// 手札オブジェクトの取得
        /// </summary>
        /// <returns>手札オブジェクト</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Hand GetHand()
        {
            // Returns the live hand object, so changes a caller makes to it affect this player.
            return hand;
        }

        /// <summary>
        /// 手札にカードを追加
        /// </summary>
        /// <param name="card">カード</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddHandCard(CardDesc card)
        {
            // Each call appends one DrawCard flag, so GetFlagCount(PlayerFlag.DrawCard) counts the
            // cards added through this method since that flag was last reset.
            SetFlag(PlayerFlag.DrawCard);
            hand.AddCard(card.CardId);
        }

        /// <summary>
        /// プレイヤーフラグの取得
        /// </summary>
        /// <returns>フラグ</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<KeyValuePair<PlayerFlag, int>> GetFlags()
        {
            // Returns the live list, not a copy, so callers can change this player's flags through
            // it.
            return flags;
        }

        /// <summary>
        /// プレイヤーフラグの設定（複数設定可能）
        /// </summary>
        /// <param name="inputFlags">設定するPlayerFlagのリスト</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetFlags(List<KeyValuePair<PlayerFlag, int>> inputFlags)
        {
            // Every input pair is appended, even when the same key is already present.
            foreach (var input in inputFlags)
            {
                flags.Add(new KeyValuePair<PlayerFlag, int>(input.Key, input.Value));
            }
        }

        /// <summary>
        /// プレイヤーフラグの存在確認
        /// </summary>
        /// <param name="flag">PlayerFlag</param>
        /// <returns>true:成功、false:失敗</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasFlag(PlayerFlag flag)
        {
            // Only the key is compared, and the stored value is ignored.
            foreach (var pair in flags)
            {
                if (pair.Key == flag)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// プレイヤーフラグの設定。重複して設定されます。
        /// </summary>
        /// <param name="flag">設定するPlayerFlag</param>
        /// <param name="value">値</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetFlag(PlayerFlag flag, int value = -1)
        {
            // The default of -1 is the same value UnsetFlag treats as "any value".
            flags.Add(new KeyValuePair<PlayerFlag, int>(flag, value));
        }

        /// <summary>
        /// プレイヤーフラグの取得
        /// </summary>
        /// <param name="flag">取得したいPlayerFlag</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetFlagCount(PlayerFlag flag)
        {
            int count = 0;

            // Counts every entry with the key, whatever its value.
            foreach (var pair in flags)
            {
                if (pair.Key == flag)
                {
                    count++;
                }
            }

            return count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int? GetTauntCardId()
        {
            // Returns the value of the first BattleLineTaunt entry in list order, or null if there
            // is none.
            foreach (var pair in flags)
            {
                if (pair.Key == PlayerFlag.BattleLineTaunt)
                {
                    return pair.Value;
                }
            }

            return null;
        }

        /// <summary>
        /// 挑発フラグの設定
        /// </summary>
        /// <param name="tauntCardId">挑発したいカードID</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetBattleLineTauntFlag(int tauntCardId)
        {
            KeyValuePair<PlayerFlag, int> pair;

            // All existing taunt entries are removed before the new one is appended, so this
            // method leaves exactly one BattleLineTaunt entry, holding tauntCardId.
            if (HasFlag(PlayerFlag.BattleLineTaunt))
            {
                ResetFlag(PlayerFlag.BattleLineTaunt);
            }

            pair = new KeyValuePair<PlayerFlag, int>(PlayerFlag.BattleLineTaunt, tauntCardId);

            flags.Add(pair);
        }

        /// <summary>
        /// プレイヤーフラグの解除。該当するものを全て解除します。
        /// </summary>
        /// <param name="flag">解除したいPlayerFlag</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetFlag(PlayerFlag flag)
        {
            // Remove matches on both key and value, so it may take out an earlier identical pair
            // instead of the one at index i. The walk from the end still revisits each shifted
            // entry, so when it finishes no entry with this key remains.
            for(int i = flags.Count - 1; i >= 0; i--)
            {
                KeyValuePair<PlayerFlag, int> input = flags[i];

                if (input.Key != flag)
                {
                    continue;
                }

                flags.Remove(flags[i]);
            }
        }

        /// <summary>
        /// プレイヤーフラグの解除。
        /// </summary>
        /// <param name="flag">解除したいPlayerFlag</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UnsetFlag(PlayerFlag flag, int value = -1)
        {
            for(int i = flags.Count - 1; i >= 0; i--)
            {
                var input = flags[i];

                if (input.Key != flag)
                {
                    continue;
                }

                // A value of -1 matches any stored value. Any other value must equal the stored
                // one exactly.
                if (value != -1 && value != flags[i].Value)
                {
                    continue;
                }

                // Removes a single matching entry and stops at once. It returns false only when no
                // entry matched.
                flags.Remove(flags[i]);
                return true;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCondition(PlayerCondition playerCondition)
        {
            // Conditions are appended with no check for an existing ConditionId, so IDs can
            // repeat.
            conditions.Add(playerCondition);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<PlayerCondition> GetConditions()
        {
            return conditions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetConditionElapsedTurn(int conditionId, int turn)
        {
            // Every condition with the given ID is updated, not just the first one.
            foreach (var condition in conditions)
            {
                if (condition.ConditionId == conditionId)
                {
                    condition.ElapsedTurn = turn;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveCondition(Duel duel, int conditionId)
        {
            // The walk runs from the end and stops after the first match, so only the most
            // recently added condition with this ID is removed.
            for (int i = conditions.Count - 1; i >= 0; i--)
            {
                if (conditions[i].ConditionId == conditionId)
                {
                    conditions.RemoveAt(i);
                    break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T FindCondition<T>() where T : PlayerCondition
        {
            // Returns the first condition in list order that is a T or a subclass of T, or null if
            // there is none.
            foreach (PlayerCondition condition in conditions)
            {
                T typeCondition = condition as T;
                if (typeCondition != null)
                {
                    return typeCondition;
                }
            }

            return null;
        }

        /// <summary>
        /// アクションログリストの取得
        /// </summary>
        /// <param name="logType">ログタイプ</param>
        /// <returns>アクションログリスト</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ActionLogBase> GetActionLogList(ActionLogType logType)
        {
            // The result is always a new list, including when the log is empty, so callers can
            // change the result without affecting ActionLogList. The log entries themselves are
            // shared with it.
            List<ActionLogBase> list = new List<ActionLogBase>();

            if(ActionLogList.Count > 0)
            {
                list = ActionLogList.FindAll(log => log.Type == logType);
            }

            return list;
        }

        /// <summary>
        /// アクションログリストの取得
        /// </summary>
        /// <param name="turn">昨年ログの実行契機となったターン</param>
        /// <returns>アクションログリスト</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ActionLogBase> GetActionLogList(int turn)
        {
            List<ActionLogBase> list = new List<ActionLogBase>();

            if(ActionLogList.Count > 0)
            {
                // Keeps only the entries whose Turn equals the given turn.
                list = ActionLogList.FindAll(log => log.Turn == turn);
            }

            return list;
        }

        /// <summary>
        /// アクションログリストの取得
        /// </summary>
        /// <param name="logType">ログタイプ</param>
        /// <param name="turn">昨年ログの実行契機となったターン</param>
        /// <returns>アクションログリスト</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ActionLogBase> GetActionLogList(ActionLogType logType, int turn)
        {
            List<ActionLogBase> list = new List<ActionLogBase>();

            if(ActionLogList.Count > 0)
            {
                // An entry must match both the type and the turn to be kept.
                list = ActionLogList.FindAll(log => log.Type == logType && log.Turn == turn);
            }

            return list;
        }

        /// <summary>
        /// トークンカードリストにトークンカードを追加
        /// </summary>
        /// <param name="tokenCard">トークンカード</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddTokenCard(CardDesc tokenCard)
        {
            // The counter jumps to the added card's ID. Example: if tokenId is 10003 and a card
            // with ID 10010 is added, the next GetNextTokenId returns 10011. A card with a lower
            // ID moves the counter back down.
            tokenCardList.Add(tokenCard);
            tokenId = tokenCard.CardId;
        }

        /// <summary>
        /// 次のトークンIDの取得
        /// </summary>
        /// <returns>トークンID</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int  GetNextTokenId()
        {
            // Pre-increment both stores and returns the new value, so each call uses up an ID even
            // if no card is ever made with it.
            return ++tokenId;
        }

        /// <summary>
        /// トークンカードの取得。存在しなければnullを返す
        /// </summary>
        /// <param name="cardId">トークンカードID</param>
        /// <returns>トークンカード</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CardDesc FindTokenCardById(int cardId)
        {
            // Returns the first card with the ID, or null when none matches.
            return tokenCardList.FirstOrDefault(card => card.CardId == cardId);
        }

        /// <summary>
        /// トークンカードの取得。存在しなければnullを返す
        /// </summary>
        /// <param name="cardName">トークンカード名称</param>
        /// <returns>トークンカード</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CardDesc FindTokenCardByName(string cardName)
        {
            return tokenCardList.FirstOrDefault(card => card.Name == cardName);
        }

        /// <summary>
        /// トークンカードリストの取得
        /// </summary>
        /// <returns>トークンカードリスト</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<CardDesc> GetTokenCardList()
        {
            // Returns the same list instance that the zones were built with, not a copy.
            return tokenCardList;
        }

        /// <summary>
        /// リソースの最大数を設定
        /// </summary>
        /// <param name="maxCount">リソース最大数</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetMaxResourceCount(int maxCount)
        {
            MaxResourceCount = maxCount;
        }

        /// <summary>
        /// プレイヤーが報酬を獲得できるかを更新する
        /// </summary>
        /// <param name="duel"></param>
        /// <param name="duelTime"></param>
        /// <param name="isForceLose"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdatePlayerRewardStatus(Duel duel, System.TimeSpan duelTime, bool isForceLose = false)
        {
            // The checks are taken in order. Being the winner grants the reward even when
            // isForceLose is true. A forced loss then denies it. A duel that lasted at least
            // MinimumRewradGameSecond grants it. Otherwise the reward is granted only when HP is 0
            // or below. Example: a loser that was not forced to lose, in a short duel, gets false
            // at HP 5 and true at HP 0.
            if (duel.Winner == PlayerNo)
            {
                AbleToGetReward = true;
            }
            else if (isForceLose)
            {
                AbleToGetReward = false;
            }
            else if (duelTime.TotalSeconds >= DuelConstant.MinimumRewradGameSecond)
            {
                AbleToGetReward = true;
            }
            else
            {
                AbleToGetReward = this.HP <= 0;
            }
        }

        /// <summary>
        /// リーダー変更
        /// </summary>
        /// <param name="ledaer">リーダー</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeLedaer(Leader ledaer)
        {
            // Has the same effect as SetNewLeader.
            Leader = ledaer;
        }

        /// <summary>
        /// クローンオブジェクトの作成
        /// </summary>
        /// <returns>クローンオブジェクト</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            // The copy constructor makes the deep copy, rebuilding the zones against the copied
            // deck and token list.
            Player player = new Player(this);
            return player;
        }

        /// <summary>
        /// ダメージ無視を設定
        /// </summary>
        /// <param name="ignoreDamage">trueだったら無視する</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetIgnoreDamage(bool ignoreDamage)
        {
            IgnoreDamage = ignoreDamage;
        }

        /// <summary>
        /// リソース消費無視を設定
        /// </summary>
        /// <param name="ignoreConsume">trueだったら無視する</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetIgnoreConsumeResource(bool ignoreConsume)
        {
            IgnoreConsumeResource = ignoreConsume;
        }

        /// <summary>
        /// カードコストの取得
        /// </summary>
        /// <returns>カードのコスト</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetCardCost(int cost)
        {
            // フラグによる補正
            int result = cost;
            // Flags are walked newest first, and their values are ignored. A CardCostZero wipes
            // any raises that are newer than it, while raises older than it are added afterwards.
            // Example: with cost 3 and flags [Raise, Zero, Raise], the newest Raise gives 4, the
            // Zero gives 0 and the oldest Raise gives 1.
            for (int i = flags.Count - 1; i >= 0; i--)
            {
                KeyValuePair<PlayerFlag, int> flag = flags[i];

                if (flag.Key == PlayerFlag.CardCostRaise)
                {
                    result++;
                }

                if (flag.Key == PlayerFlag.CardCostZero)
                {
                    result = 0;
                }
            }

            return result;
        }
        #endregion

        #region カードデータ上書き用関数

        /// <summary>
        /// カードデータを上書き可能にする処理。
        /// </summary>
        ///
        /// <param name="duel">デュエルインスタンス</param>
        /// <param name="playerNo">プレイヤー番号</param>
        /// <param name="cardInfos">上書きするカード情報</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeCardInfo(Duel duel, PlayerNo playerNo, List<CardInfo> cardInfos, int startId)
        {
            // After the deck applies the new card info, the library is emptied and refilled with
            // every deck card ID in GetCards order. Any earlier library order or removals are
            // lost, and the hand and used zone are left as they were.
            deck.ChangeCardInfo(duel, playerNo, cardInfos, startId);

            library.Clear();
            var cardList = deck.GetCards();

            foreach (var cards in cardList)
            {
                library.Enqueue(cards.CardId);
            }
        }
        #endregion
    }
}
