/*
 * Loads every card definition from encoded bundle JSON, merges per-card detail data into it, and
 * derives a relation lookup and a content hash for each card. It then acts as the card factory:
 * CreateCard assembles a Card from the rule data plus presentation, view, face and offset data,
 * each fetched lazily by card name and cached in its own dictionary. All tables stay null until
 * Init or Reset runs, so those must be called before any lookup. ClearCaches drops the
 * presentation, view, face and box-offset caches so they reload from assets, while the card table,
 * the trigger and combat name lists and the battle-line offset cache are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using static ZenviRen.Data.DB;
using Melvezo;
using IxmeZa;
using Newtonsoft.Json;
using UnityEngine;
using EvtaRel;
using EvtaRel.Data;
using Random = UnityEngine.Random;

namespace ZenviRen.Data
{
    /// <summary>
    /// Card name strings passed to the lookup methods must match CardName raw values. The card
    /// table is keyed by CardName, while the caches and the relation table are keyed by the raw
    /// string.
    /// </summary>
    public class CardDataRepository : ICardFactory
    {
        /// <summary>
        /// Holds one CardData per CardName after Reset has merged the detail data into it. This is
        /// the source for the name lists, the dev random picks and CreateCard.
        /// </summary>
        private Dictionary<CardName, CardData> cardDataTable;

        private Dictionary<string, Dictionary<string, CardViewData>> viewDataCache; // Card별로 캐시 관리하기 위해 Dictionary of Dictionary

        /// <summary>
        /// Holds one face entry per card name. A placeholder is cached when the card's viewData
        /// asset is missing, so a missing asset is looked up only once.
        /// </summary>
        private Dictionary<string, CardViewFaceData> faceDataCache;

        /// <summary>
        /// Keyed by the resolved avatar name when the caller passes "Me", not by "Me" itself.
        /// </summary>
        private Dictionary<string, CharacterBoxOffsetData> characterBoxOffsetDataCache;

        /// <summary>
        /// ClearCaches does not reset this cache, so battle-line offsets survive a cache clear
        /// until the next Reset.
        /// </summary>
        private Dictionary<string, BattleLineAttackOffsetData> battleLineAttackOffsetDataCache;

        /// <summary>
        /// Caches each named presentation, including the default fallback stored under names whose
        /// file failed to load.
        /// </summary>
        private Dictionary<string, CardPresentationData> presentationDataCache;
        /// <summary>
        /// Returned for null, empty or "default" names and used as the fallback when a card's own
        /// presentation file is missing.
        /// </summary>
        private CardPresentationData defaultCardPresentationData;

        private Dictionary<string, TriggerPresentationData> triggerPresentationDataCache;
        /// <summary>
        /// Lists the trigger presentation names that may be loaded. GetTriggerPresentationData
        /// removes a name here when its file fails to load.
        /// </summary>
        private List<string> triggerPresentationTable;

        private List<string> combatPresentationTable;

        /// <summary>
        /// Keyed by the CardName raw value. It is rebuilt only by Reset, so it reflects the card
        /// table as it stood after the detail merge.
        /// </summary>
        private Dictionary<string, RelationData> relationDataTable;

        /// <summary>
        /// 듀얼이 카드를 만들 때 쓰는 카드 표: 이 저장소 자신.
        /// </summary>
        public ICardFactory Table => this;

        /// <summary>
        /// Leaves every table null. Init or Reset must follow before the repository is used.
        /// </summary>
        public CardDataRepository()
        {
        }

        /// <summary>
        /// Performs the same work as Reset.
        /// </summary>
        public void Init()
        {
            Reset();
        }

        /// <summary>
        /// Rebuilds all tables and caches from bundle data. The order matters: card data loads
        /// first, detail data merges into it, then relations and hashes are computed from the
        /// merged entries.
        /// </summary>
        public void Reset()
        {
            cardDataTable = new Dictionary<CardName, CardData>();
            viewDataCache = new Dictionary<string, Dictionary<string, CardViewData>>();
            faceDataCache = new Dictionary<string, CardViewFaceData>();
            characterBoxOffsetDataCache = new Dictionary<string, CharacterBoxOffsetData>();
            battleLineAttackOffsetDataCache = new Dictionary<string, BattleLineAttackOffsetData>();

            // Presentation 데이터 캐싱
            presentationDataCache = new Dictionary<string, CardPresentationData>();
            triggerPresentationDataCache = new Dictionary<string, TriggerPresentationData>();
            defaultCardPresentationData =
                BundleResources.LoadJson<CardPresentationData>("Data/DefaultCardPresentationData");

            // CardData 로드
            cardDataTable = BundleResources.LoadEncodedJson<Dictionary<CardName, CardData>>("Data/CardData");

            // CardData 합치기
            var dataTable =
                BundleResources.LoadEncodedJson<Dictionary<CardName, CardDetailData>>("Data/CardDetailData");
            // Detail entries are applied onto existing CardData objects. A detail key with no
            // matching card is skipped rather than creating a new card.
            foreach (var key in dataTable.Keys)
            {
                if (false == cardDataTable.ContainsKey(key))
                    continue;
            
                cardDataTable[key].SetCardDetailData(dataTable[key]);
            }

            triggerPresentationTable = BundleResources.LoadJson<List<string>>("Data/TriggerPresentationData");
            combatPresentationTable = BundleResources.LoadJson<List<string>>("Data/CombatPresentationData");

            // Copies the relation fields of each card into a RelationData so GetRelationData can
            // look them up by plain string.
            relationDataTable = cardDataTable.ToDictionary(x => x.Key.RawValue, x =>
                new RelationData(x.Value.RelationAllies, x.Value.RelationFoes, x.Value.RelationActions,
                    x.Value.RelationCharacters));

            // Hash 값 계산
            foreach (var cardData in cardDataTable.Values)
            {
                // The hash covers the serialized JSON of the merged card, so any change to a
                // serialized field changes the hash within a run.
                cardData.Hash = JsonConvert.SerializeObject(cardData).GetHashCode();
            }            
        }

        // 테이블을 다시 참조해서 번역이 다시 가능하도록
        public void UpdateTranslateHash()
        {
            // Recomputes each card's translated-text hash, for example after the active language
            // has changed.
            foreach (var cardData in cardDataTable.Values)
            {
                cardData.TranslateHash = GetTranslateHash(cardData);
            }
        }

        // 카드의 번역에 관련된 정보들을 캡슐화하여 해시값을 구함. 해시값을 캐싱하고 변화가 있으면 다시 번역하도록 유도.
        private int GetTranslateHash(CardData cardData)
        {
            // Concatenates the translations of every public CardData property whose name ends in
            // "Key", in reflection order, and hashes the result. Any change in a translated
            // string, or in which key a card uses, therefore changes the hash.
            StringBuilder sb = new StringBuilder();
            PropertyInfo[] properties = typeof(CardData).GetProperties();
            for (int i = 0; i < properties.Length; i++)
            {
                PropertyInfo prop = properties[i];
                if (!prop.Name.EndsWith("Key"))
                {
                    continue;
                }

                string value = prop.GetValue(cardData) as string;
                sb.Append(LocalizationDataRepository.TranslateText(value));
            }

            return sb.ToString().GetHashCode();
        }

        /// <summary>
        /// Replaces only the presentation, view, face and box-offset caches, reloading the default
        /// presentation. Later lookups fetch fresh data from assets.
        /// </summary>
        public void ClearCaches()
        {
            presentationDataCache = new Dictionary<string, CardPresentationData>();
            triggerPresentationDataCache = new Dictionary<string, TriggerPresentationData>();
            defaultCardPresentationData =
                BundleResources.LoadJson<CardPresentationData>("Data/DefaultCardPresentationData");

            viewDataCache = new Dictionary<string, Dictionary<string, CardViewData>>();
            faceDataCache = new Dictionary<string, CardViewFaceData>();
            characterBoxOffsetDataCache = new Dictionary<string, CharacterBoxOffsetData>();
        }

        /// <summary>
        /// Returns a new list, so changes to the list do not affect the table, though the CardData
        /// objects are shared.
        /// </summary>
        public List<CardData> GetAllCard()
        {
            return cardDataTable.Values.ToList();
        }

        /// <summary>
        /// Returns raw names in dictionary enumeration order, with no sorting.
        /// </summary>
        public List<string> GetAllCardNames()
        {
            var result = new List<string>();
            foreach (var cardName in cardDataTable.Keys)
            {
                result.Add(cardName.RawValue);
            }

            return result;
        }

        /// <summary>
        /// Counts only the melee and range character types.
        /// </summary>
        public List<string> GetAllCharacterCardNames()
        {
            var result = new List<string>();
            foreach (var kv in cardDataTable)
            {
                if (kv.Value.cardType == CardType.MeleeCharacterCard ||
                    kv.Value.cardType == CardType.RangeCharacterCard)
                {
                    result.Add(kv.Key.RawValue);
                }
            }

            return result;
        }

        public List<string> GetAllEventCardNames()
        {
            var result = new List<string>();
            foreach (var kv in cardDataTable)
            {
                if (kv.Value.cardType == CardType.EventCard)
                {
                    result.Add(kv.Key.RawValue);
                }
            }

            return result;
        }

        /// <summary>
        /// Excludes story-only cards. The result uses each card's name field rather than the
        /// dictionary key.
        /// </summary>
        public List<string> GetAllCardNamesbyProgress(Progress progress)
        {
            return cardDataTable.Values.Where(x => !x.storyOnly && x.progress == progress)
                .Select(x => x.name).ToList();
        }

        /// <summary>
        /// Each entry has the form "translated alias:raw name", so callers can split on the last
        /// colon to recover the raw name.
        /// </summary>
        public List<string> GetAllLocalizedCardNames()
        {
            var result = new List<string>();
            foreach (var kv in cardDataTable)
            {
                var name = LocalizationDataRepository.TranslateText(kv.Value.currentAliasKey);
                var pathName = kv.Key.RawValue;
                var nameWithPath = name + ":" + pathName;
                result.Add(nameWithPath);
            }

            return result;
        }

        /// <summary>
        /// Same "translated:raw" format as above, limited to melee and range character cards.
        /// </summary>
        public List<string> GetAllLocalizedCharacterCardNames()
        {
            var result = new List<string>();
            foreach (var kv in cardDataTable)
            {
                if (kv.Value.cardType == CardType.MeleeCharacterCard ||
                    kv.Value.cardType == CardType.RangeCharacterCard)
                {
                    var name = LocalizationDataRepository.TranslateText(kv.Value.currentAliasKey);
                    var pathName = kv.Key.RawValue;
                    var nameWithPath = name + ":" + pathName;
                    result.Add(nameWithPath);
                }
            }

            return result;
        }

        /// <summary>
        /// Throws if the name is not a key of the card table, because the dictionary indexer is
        /// used with no Dummy fallback. Every other piece of data comes from a cached lookup that
        /// falls back to a default or placeholder.
        /// </summary>
        public Card CreateCard(string name)
        {
            var cardData = cardDataTable[EnumImpl<CardName>.FromRawValue(name)];
            var cardPresentationData = GetCardPresentationData(name);
            var detailViewData = FindCardDetailViewData(name);
            var handViewData = FindCardHandViewData(name);
            var compactViewData = FindCardCompactViewData(name);
            var illustViewData = FindCardIllustViewData(name);
            var faceViewData = FindCardViewFaceData(name);
            var leaderViewData = FindCardLeaderViewData(name);
            var boxOffsetData = FindCharacterBoxOffsetData(name);
            var battleLineAttackOffsetData = FindBattleLineAttackOffsetData(name);
            return new Card(cardData, cardPresentationData, detailViewData, handViewData, compactViewData, illustViewData, faceViewData, leaderViewData, boxOffsetData, battleLineAttackOffsetData);
        }

        /// <summary>
        /// Builds a dev-only CardDesc for a character card picked by Random.Range. The cost is
        /// copied from the picked card's data.
        /// </summary>
        public CardDesc CreateRandomCharacterCard_Dev(PlayerNo playerNo, int cardID = 0, int level = 0)
        {
            var characterCardDataTable = new Dictionary<string, CardData>();

            // characterCard와 rangeCharacterCard만 키값으로
            foreach (var cardData in cardDataTable)
            {
                if (false == cardData.Value.cardType.IsCharacterCard())
                    continue;
                
                characterCardDataTable[cardData.Key.RawValue] = cardData.Value;
            }

            var cardTitles = new List<string>(characterCardDataTable.Keys);
            var titleIndex = Random.Range(0, cardTitles.Count - 1);
            var cardTitle = cardTitles[titleIndex];

            return new CardDesc(cardTitle, cardID, level, playerNo, characterCardDataTable[cardTitle].cost);
        }

        /// <summary>
        /// Dev-only pick restricted to event cards, built the same way as the character pick.
        /// </summary>
        public CardDesc CreateRandomActionCard_Dev(PlayerNo playerNo, int cardID = 0, int level = 0)
        {
            var eventCardDataTable = new Dictionary<string, CardData>();
            foreach (var cardData in cardDataTable)
            {
                if (cardData.Value.cardType != CardType.EventCard)
                    continue;
                
                eventCardDataTable[cardData.Key.RawValue] = cardData.Value;
            }

            var cardTitles = new List<string>(eventCardDataTable.Keys);

            var titleIndex = Random.Range(0, cardTitles.Count - 1);
            var cardTitle = cardTitles[titleIndex];

            return new CardDesc(cardTitle, cardID, level, playerNo, eventCardDataTable[cardTitle].cost);
        }

        /// <summary>
        /// Dev-only pick from every card type except leader cards.
        /// </summary>
        public CardDesc CreateRandomCard_Dev(PlayerNo playerNo, int cardID = 0, int level = 0)
        {
            var candidateCardDataTable = new Dictionary<string, CardData>();

            foreach (var cardData in cardDataTable)
            {
                if (cardData.Value.cardType == CardType.LeaderCard)
                    continue;
                
                candidateCardDataTable[cardData.Key.RawValue] = cardData.Value;
            }

            var cardTitles = new List<string>(candidateCardDataTable.Keys);
            var titleIndex = Random.Range(0, cardTitles.Count - 1);
            var cardTitle = cardTitles[titleIndex];

            return new CardDesc(cardTitle, cardID, level, playerNo, candidateCardDataTable[cardTitle].cost);
        }

        /// <summary>
        /// Names that are not CardName values resolve to the "Dummy" entry, so an unknown name
        /// yields the Dummy card instead of throwing.
        /// </summary>
        public CardData GetCardData(string name)
        {
            return (true == EnumImpl<CardName>.HasValue(name))
                ? cardDataTable[EnumImpl<CardName>.FromRawValue(name)]
                : cardDataTable[EnumImpl<CardName>.FromRawValue("Dummy")];
        }

        /// <summary>
        /// Checks for null, empty or "default" first, with the comparison made case-insensitive by
        /// ToUpper, so those names never reach the cache or the loader.
        /// </summary>
        public CardPresentationData GetCardPresentationData(string name)
        {
            // 스트링으로 The Dummy를 체킹하면 ":"이 Issue가 될 수 있으니 Default로 바꾸어서 지정합니다.
            if (name.IsNullOrEmpty() || name.ToUpper() == "DEFAULT")
                return defaultCardPresentationData;

            CardPresentationData result = null;
            if (presentationDataCache.TryGetValue(name, out result) == false)
            {
                result = BundleResources.LoadJson<CardPresentationData>("Data/Presentation/Card/" + name);
                // A missing presentation file is replaced by the default, and that replacement is
                // cached, so the file is not requested again until ClearCaches or Reset.
                result = result ?? defaultCardPresentationData;
                presentationDataCache[name] = result;
            }

            return result;
        }

        public TriggerPresentationData GetTriggerPresentationData(string presName)
        {
            // Names outside the allowed list return null without touching the asset loader.
            if (false == triggerPresentationTable.Contains(presName))
                return null;

            TriggerPresentationData result = null;
            if (triggerPresentationDataCache.TryGetValue(presName, out result) == false)
            {
                string jsonPath = "Data/Presentation/Trigger/" + presName;
                result = BundleResources.LoadJson<TriggerPresentationData>(jsonPath);
                // Only successful loads are cached. A failed load removes the name from the list,
                // so later calls return null early and GetAllTriggerPresNames stops listing it.
                if (result != null)
                    triggerPresentationDataCache[presName] = result;
                else
                    triggerPresentationTable.Remove(presName);
            }

            return result;
        }

        public List<string> GetAllTriggerPresNames()
        {
            // Returns the internal list itself, so callers see later removals, and any change a
            // caller makes alters which names can load.
            return triggerPresentationTable;
        }

        public CombatPresentationData GetCombatPresentationData(string presName)
        {
            // Combat presentations are not cached. Each call with a listed name loads the JSON
            // again.
            if (false == combatPresentationTable.Contains(presName))
                return null;

            var jsonPath = "Data/Presentation/Combat/" + presName;
            return BundleResources.LoadJson<CombatPresentationData>(jsonPath);
        }

        public List<string> GetAllCombatPresNames()
        {
            // Returns the internal list itself, not a copy.
            return combatPresentationTable;
        }

        /// <summary>
        /// Each view-type accessor from here through the Leader one delegates to FindCardViewData,
        /// so they share one cache entry per card.
        /// </summary>
        public CardViewData FindCardDetailViewData(string name)
        {
            return FindCardViewData(name, CardViewType.Detail);
        }

        public CardViewData FindCardHandViewData(string name)
        {
            return FindCardViewData(name, CardViewType.Hand);
        }

        public CardViewData FindCardCompactViewData(string name)
        {
            return FindCardViewData(name, CardViewType.Compact);
        }

        public CardViewData FindCardIllustViewData(string name)
        {
            return FindCardViewData(name, CardViewType.Illust);
        }

        public CardViewData FindCardLeaderViewData(string name)
        {
            return FindCardViewData(name, CardViewType.Leader);
        }

        /// <summary>
        /// Loads the card's viewData asset once and caches all of its view types together under the
        /// card name. Later calls for any view type of that card only read from the cache.
        /// </summary>
        public CardViewData FindCardViewData(string name, CardViewType type)
        {
            // 캐싱된게 있으면 캐싱된걸 반환한다.
            if (false == viewDataCache.TryGetValue(name, out var views))
            {
                // json에서 cardViewData들을 가져오고 캐싱한다.
                var container = ZenviRen.AssetBundle.AssetBundleManager.LoadCardJsonAsset<CardViewDataContainer>(name, "viewData", true);
                // A null container or a null view set becomes an empty dictionary, which is cached
                // so the failed load is not retried.
                views = container?.CardViewDataSet;

                // json 데이터가 유효하지 않다면 빈 card view data를 반환한다.
                views = views ?? new Dictionary<string, CardViewData>();

                viewDataCache[name] = views;

                // Hash 값 계산
                foreach (var viewType in views.Keys)
                {
                    // Each view's hash is computed from its serialized JSON when the card's views
                    // are first cached.
                    views[viewType].Hash = JsonConvert.SerializeObject(views[viewType]).GetHashCode();
                }
            }

            // 라이브러리 종류별로 가지고 있는 CardViewData를 반환한다.
            if (false == views.TryGetValue(type.ToString(), out var res) || res == null)
            {
                // A view type missing from the asset yields a fresh placeholder on every call. The
                // placeholder is not stored, so separate calls return separate instances.
                res = new CardViewData(name, type);
            }

            return res;
        }

        /// <summary>
        /// Reads the same viewData container as the view lookup but loads it separately, caching
        /// the Face section or a placeholder.
        /// </summary>
        public CardViewFaceData FindCardViewFaceData(string name)
        {
            CardViewFaceData result = null;
            if (faceDataCache.TryGetValue(name, out result) == false)
            {
                var container = ZenviRen.AssetBundle.AssetBundleManager.LoadCardJsonAsset<CardViewDataContainer>(name, "viewData", true);
                if (container != null)
                {
                    result = container.Face;
                }

                result = result ?? new CardViewFaceData(name);
                faceDataCache[name] = result;
            }

            return result;
        }

        public CharacterBoxOffsetData FindCharacterBoxOffsetData(string name)
        {
            // "Me" is replaced with the player's avatar name through the ref call before any cache
            // lookup. Data is therefore cached and loaded under the avatar's name.
            if (name.Equals("Me"))
            {
                ZenviRen.AssetBundle.AssetBundleManager.FindPlayerAvatarName(ref name);
            }
            CharacterBoxOffsetData result = null;
            if (characterBoxOffsetDataCache.TryGetValue(name, out result) == false)
            {
                var container = ZenviRen.AssetBundle.AssetBundleManager.LoadCardJsonAsset<CardViewDataContainer>(name, "viewData", true);
                if (container != null)
                {
                    result = container.CharacterBoxOffset;
                }

                result = result ?? new CharacterBoxOffsetData(name);
                characterBoxOffsetDataCache[name] = result;
            }

            return result;
        }

        /// <summary>
        /// Caches the container's battle-line offset section, or a placeholder built from the name
        /// when the asset or section is missing.
        /// </summary>
        public BattleLineAttackOffsetData FindBattleLineAttackOffsetData(string name)
        {
            BattleLineAttackOffsetData result = null;
            if (battleLineAttackOffsetDataCache.TryGetValue(name, out result) == false)
            {
                var container = ZenviRen.AssetBundle.AssetBundleManager.LoadCardJsonAsset<CardViewDataContainer>(name, "viewData", true);
                if (container != null)
                {
                    result = container.BattleLineAttackOffset;
                }

                result = result ?? new BattleLineAttackOffsetData(name);
                battleLineAttackOffsetDataCache[name] = result;
            }

            return result;
        }

        /// <summary>
        /// cutIn은 characterCount, cut은 cutInCharacterCount로 index를 가져온다. Ex) (3in3out cut) -> 3, 3
        /// </summary>
        /// <param name="name">캐릭터 종류 식별자</param>
        /// <param name="cutInCharacterCount"> CutIn시 출력되는 캐릭터 개체수 ex) 6in3out -> 6 </param>
        /// <param name="cutNumberFromCutIn"> CutIn(Attacker와 Defender가 결정되는 연출)으로 표시된 캐릭터 수에 Cut 한 캐릭터에 대한 수 ex) 6in5out -> 5  </param>
        /// <returns></returns>
        public BattleLineAttackCutOffset FindBattleLineAttackCutOffset(string name, int cutInCharacterCount,
            int cutNumberFromCutIn)
        {
            // Triangular indexing places every cut-in count in a block: count 1 uses index 0,
            // count 2 uses indices 1–2, count 3 uses 3–5. For 3in3out the index is (2*3)/2 + 3 − 1
            // = 5. For 6in5out it is (5*6)/2 + 5 − 1 = 19.
            int cutIndex = (((cutInCharacterCount - 1) * cutInCharacterCount) / 2) + cutNumberFromCutIn - 1;
            return FindBattleLineAttackCutOffset(name, cutIndex);
        }

        public BattleLineAttackCutOffset FindBattleLineAttackCutOffset(string name, int cutIndex)
        {
            // Uses the cached offset data, so a card without an asset still supplies a placeholder
            // to GetResultOffset.
            var battleLineAttackOffsetData = FindBattleLineAttackOffsetData(name);
            return battleLineAttackOffsetData.GetResultOffset(cutIndex);
        }

        // 해당 이름의 Card Template가 존재하는지 유무
        public bool Contains(string name)
        {
            // Checks only the CardName values, not the loaded table. A valid name with no CardData
            // still returns true.
            return EnumImpl<CardName>.HasValue(name);
        }

        public CardData GetCardData(CardDesc desc)
        {
            // Unlike the string overload, this one has no Dummy fallback and throws for names
            // missing from the table.
            return cardDataTable[EnumImpl<CardName>.FromRawValue(desc.Name)];
        }

        public RelationData GetRelationData(string cardName)
        {
            // Throws for names missing from the relation table, since the dictionary indexer is
            // used directly.
            return relationDataTable[cardName];
        }
    }
}
