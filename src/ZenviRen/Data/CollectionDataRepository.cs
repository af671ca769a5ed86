/*
 * Builds the collection tables at construction. One encoded JSON sheet, keyed by row and then by
 * column name, is read once and passed in turn to five initializers, and each initializer keeps
 * only the rows whose Type column equals one CollectionType name. Every initializer turns its rows
 * into CollectionData, derives reward keys from the row's Name and stores the result in
 * CollectionDictionary under that Name, so all five types share one key space. Season rows take
 * their card names from the card repository rather than from the sheet. Minion rows take their
 * card names from a second file, which also fills MinionCollectionDictionary.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Protocol;
using EvtaRel;
using EvtaRel.Data;
using IxmeZa;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    public class CollectionDataRepository
    {
        //데이터 경로
        private readonly string dataPath;

        /// <summary>
        /// Holds the collections of every type, keyed by the sheet's Name column. Dictionary.Add
        /// throws on a repeated key, so a name must be unique across all collection types, not only
        /// within one type.
        /// </summary>
        public Dictionary<string, CollectionData> CollectionDictionary { get; private set; }

        /// <summary>
        /// InitializeMinionCollection assigns the dictionary deserialized from
        /// Data/CollectionMinionData in place of the empty one made in the constructor.
        /// </summary>
        public Dictionary<string, MinionCollectionData> MinionCollectionDictionary { get; private set; }

        /// <summary>
        /// 컬렉션 표(이름 → 열 이름 → 값)를 읽어 종류별로 만든다. 시즌 컬렉션이 카드 표를 읽으므로 카드 저장소 다음에 만든다.
        /// </summary>
        public CollectionDataRepository()
        {
            dataPath = "Data/CollectionData";
            CollectionDictionary = new Dictionary<string, CollectionData>();
            MinionCollectionDictionary = new Dictionary<string, MinionCollectionData>();

            var text = BundleResources.LoadEncodedText(dataPath);
            // If the load returns null, the empty JSON object gives an empty sheet, so no
            // CollectionData is built, although the minion file is still loaded.
            var data = JsonSheet<string, Dictionary<string, string>>.Deserialize(text ?? "{}");
            // Each of the five calls filters the whole sheet by Type. A row whose Type matches
            // none of them is skipped, and a row lacking a Type column throws KeyNotFoundException
            // in the first filter.
            InitializeTeamCollection(data);
            InitializeSeasonCollection(data);
            InitializeSpecialCollection(data);
            InitializeSpecialStarCollection(data);
            InitializeMinionCollection(data);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeTeamCollection(JsonSheet<string, Dictionary<string, string>> data)
        {
            foreach (Dictionary<string, string> child in data.Values.Where(x => x["Type"] == CollectionType.TeamCard.ToString()))
            {
                var name = child["Name"];

                // Enum.Parse turns the Type column back into the enum, and the filter above
                // guarantees it names TeamCard. Every column read here must exist, or the indexer
                // throws.
                CollectionData collectionData = new CollectionData
                {
                    Name = name,
                    Type = (CollectionType)System.Enum.Parse(typeof(CollectionType), child["Type"]),
                    DisplayNameKey = child["DisplayNameKey"],
                    DisplayName = child["DisplayName"],
                    TeamDescriptionKey = child["TeamDescriptionKey"],
                    TeamDescription = child["TeamDescription"],
                    CardNameList = child["CardNameList"].Split('/').ToList(),
                    CompleteProductImage = child["CompleteProductImage"],
                };
                // Reward keys come from the name, so a row named Fire yields Fire_Complete and
                // Fire_Repeat. MaxCount and RepeatRewardCount must parse as integers, or int.Parse
                // throws and construction stops.
                collectionData.Rewards = new Protocol.ProgressRewardData(int.Parse(child["MaxCount"]), collectionData.Name + "_Complete", int.Parse(child["RepeatRewardCount"]), collectionData.Name + "_Repeat");
                CollectionDictionary.Add(name, collectionData);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeSeasonCollection(JsonSheet<string, Dictionary<string, string>> data)
        {
            // The card list is read once before the loop, so every season row filters the same
            // full list.
            var cardList = DB.CardDataRepository.GetAllCard();

            foreach (Dictionary<string, string> child in data.Values.Where(x => x["Type"] == CollectionType.SeasonCard.ToString()))
            {
                var seasonName = child["Name"];

                // Season rows read no CardNameList or description columns. Their card list is
                // every card whose season equals this row's Name, that is not boosterBan and whose
                // progress is Completed, kept in the repository's order.
                CollectionData collectionData = new CollectionData
                {
                    Name = seasonName,
                    Type = (CollectionType)System.Enum.Parse(typeof(CollectionType), child["Type"]),
                    DisplayNameKey = child["DisplayNameKey"],
                    DisplayName = child["DisplayName"],
                    CardNameList = cardList.Where(x => x.boosterBan == false && x.progress == Progress.Completed && x.season == seasonName).Select(x => x.name).ToList(),
                    CompleteProductImage = child["CompleteProductImage"],
                };
                collectionData.Rewards = new Protocol.ProgressRewardData(int.Parse(child["MaxCount"]), collectionData.Name + "_Complete", int.Parse(child["RepeatRewardCount"]), collectionData.Name + "_Repeat");
                CollectionDictionary.Add(seasonName, collectionData);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeSpecialCollection(JsonSheet<string, Dictionary<string, string>> data)
        {
            foreach (Dictionary<string, string> child in data.Values.Where(x => x["Type"] == CollectionType.SpecialCard.ToString()))
            {
                var name = child["Name"];

                // Only special-card rows read UnlockKey. The card list comes from the
                // slash-separated CardNameList column, so "A/B/C" becomes A, B and C.
                CollectionData collectionData = new CollectionData
                {
                    Name = name,
                    Type = (CollectionType)System.Enum.Parse(typeof(CollectionType), child["Type"]),
                    UnlockKey = child["UnlockKey"],
                    DisplayNameKey = child["DisplayNameKey"],
                    DisplayName = child["DisplayName"],
                    TeamDescriptionKey = child["TeamDescriptionKey"],
                    TeamDescription = child["TeamDescription"],
                    CardNameList = child["CardNameList"].Split('/').ToList(),
                    CompleteProductImage = child["CompleteProductImage"],                   
                };
                collectionData.Rewards = new Protocol.ProgressRewardData(int.Parse(child["MaxCount"]), collectionData.Name + "_Complete", int.Parse(child["RepeatRewardCount"]), collectionData.Name + "_Repeat");
                CollectionDictionary.Add(name, collectionData);
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeSpecialStarCollection(JsonSheet<string, Dictionary<string, string>> data)
        {
            foreach (Dictionary<string, string> child in data.Values.Where(x => x["Type"] == CollectionType.SpecialStar.ToString()))
            {
                var name = child["Name"];

                // Special-star rows get an empty card list, and no card names are read for them.
                CollectionData collectionData = new CollectionData
                {
                    Name = name,
                    Type = (CollectionType)System.Enum.Parse(typeof(CollectionType), child["Type"]),
                    DisplayNameKey = child["DisplayNameKey"],
                    DisplayName = child["DisplayName"],
                    TeamDescriptionKey = child["TeamDescriptionKey"],
                    TeamDescription = child["TeamDescription"],
                    CardNameList = new List<string>(),
                    CompleteProductImage = child["CompleteProductImage"],
                };
                collectionData.Rewards = new Protocol.ProgressRewardData(int.Parse(child["MaxCount"]), collectionData.Name + "_Complete", int.Parse(child["RepeatRewardCount"]), collectionData.Name + "_Repeat");
                CollectionDictionary.Add(name, collectionData);
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeMinionCollection(JsonSheet<string, Dictionary<string, string>> data)
        {
            // The minion file is loaded before the loop runs, so MinionCollectionDictionary is
            // filled even when the sheet has no minion row.
            MinionCollectionDictionary = BundleResources.LoadEncodedJson<Dictionary<string, MinionCollectionData>>("Data/CollectionMinionData");
            foreach (Dictionary<string, string> child in data.Values.Where(x => x["Type"] == CollectionType.Minion.ToString()))
            {
                var name = child["Name"];

                CollectionData collectionData = new CollectionData
                {
                    Name = name,
                    Type = (CollectionType)System.Enum.Parse(typeof(CollectionType), child["Type"]),
                    DisplayNameKey = child["DisplayNameKey"],
                    DisplayName = child["DisplayName"],
                    TeamDescriptionKey = child["TeamDescriptionKey"],
                    TeamDescription = child["TeamDescription"],
                    CardNameList = new List<string>(),
                    CompleteProductImage = child["CompleteProductImage"],
                };

                // Every minion row receives the names from all MinionCollectionData entries,
                // joined in the dictionary's enumeration order; for example, entries "A/B" and "C"
                // give A, B and C.
                foreach (var item in MinionCollectionDictionary.Values)
                {
                    var names = item.CardNameList.Split('/');
                    if (names.Any() == false)
                        Melvezo.Trace.Error("미니언 데이터가 누락되었습니다.");
                    
                    collectionData.CardNameList.AddRange(names);
                }
                
                // The reward keys use the same Name-based scheme as the other collection types.
                collectionData.Rewards = new Protocol.ProgressRewardData(int.Parse(child["MaxCount"]), collectionData.Name + "_Complete", int.Parse(child["RepeatRewardCount"]), collectionData.Name + "_Repeat");
                CollectionDictionary.Add(name, collectionData);
            }
        }
    }
}
