/*
 * Decides whether the user has card-collection or special-mission chapter rewards that could be
 * claimed but have not been. Progress is either the number of a collection's cards the user owns
 * (via cardModule) or the stars earned on story stages in a chapter's range, and it is compared
 * with thresholds from the collection's reward data. If serverData holds a ProgressRewardRow for
 * the collection, the next threshold past its lastReward comes from IsAcquirable and
 * CalcNextReward. Otherwise the first threshold (period, or max when period is null) is used. The
 * class keeps no state of its own, so each call reads current card, history and reward rows
 * afresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Protocol;
using ZenviRen.Data;
using Melvezo;
using MVTCG.Network;

namespace ZenviRen
{
    using static ZenviRen.Data.DB;
    public class CollectionModule : Module
    {
        /// <summary>
        /// Not assigned anywhere in this class and expected to be set through the [Injection]
        /// attribute; every public method below dereferences it for ProgressRewardRow and
        /// StoryHistory.
        /// </summary>
        [Injection]
        private ServerDataModule serverData;

        /// <summary>
        /// Used in two ways: GetAllCards for the intersection in GetCollectionProgress, and GetCard
        /// returning non-null as the ownership test elsewhere.
        /// </summary>
        [Injection]
        private CardModule cardModule;

        public int? GetCollectionProgress(string key)
        {
            // Returns null only when key is not a collection; a known key with no owned cards
            // gives 0.
            var cDict = CollectionDataRepository.CollectionDictionary;
            if (cDict.ContainsKey(key))
            {
                var nameList = cDict[key].CardNameList;
                var temps    = cardModule.GetAllCards().Select(x => x.cardName.RawValue);
                // Intersect is set-based, so duplicates count once: names {A, B, C} with owned
                // cards A, A, C gives 2.
                return nameList.Intersect(temps).Count();
            }
            return null;
        }

        public bool HasNotReceivedCardBookReward()
        {
            // Short-circuits on the first true. SpecialCard is not among these types, so the
            // SpecialCard gating below is not reached from this method.
            return HasNotReceivedCardReward(CollectionType.TeamCard) ||
                   HasNotReceivedCardReward(CollectionType.Minion) ||
                   HasNotReceivedCardReward(CollectionType.SeasonCard);
        }

        public bool HasNotReceivedCardReward(CollectionType type)
        {
            foreach (var data in CollectionDataRepository.CollectionDictionary.Values.Where(x => x.Type == type))
            {
                // For SpecialCard, the text after the last underscore of the name picks a feature
                // entry; "X_3" checks "SpecialMission3", and a nonzero value skips the collection.
                if (data.Type == CollectionType.SpecialCard)
                {
                    string index   = data.Name.Split('_').Last();
                    if ((int) Melvezo.FeatureMatrix.Get("SpecialMission" + index) != 0) continue;
                    var query = new UnlockMessage.IsAvailableProgressQuery(data.UnlockKey);
                    // Skips only when the query succeeds and reports unavailable; if the query
                    // fails, the collection is still checked.
                    if (query.Query() && !query.IsAvailable) continue;
                }

                // Owned-card count used only when no progress row exists; the row branch counts
                // through GetCollectionProgress instead.
                var cardList    = data.CardNameList.FindAll((x) => cardModule.GetCard(x) != null);
                var progressRow = serverData.User.ProgressRewardRow.ReadByKey(data.Name);

                if (progressRow != null)
                {
                    // Progress is looked up by the row's own name, and .Value requires that name
                    // to be a collection key.
                    int? progress     = GetCollectionProgress(progressRow.name);
                    bool isAcquirable = IsAcquirable(progressRow, data.Rewards, progress.Value);
                    if (isAcquirable) return true;
                }
                else
                {
                    int? periodMax  = data.Rewards.period;

                    // With no claim recorded, the first threshold is period, or max when period is
                    // null: period 5 and max 20 makes 5 owned cards enough.
                    int maxReward = (int) (periodMax == null ? data.Rewards.max : periodMax);

                    if (cardList.Count >= maxReward) return true;
                }
            }
            return false;
        }

        public bool HasNotReceivedStarReward()
        {
            var stories = serverData.User.StoryHistory.ReadAll();
            foreach (var chapter in SpecialMissionDataManager.ChapterDataTable.Values)
            {
                var minStageId = chapter.MissionIDFrom;
                var maxStageId = chapter.MissionIDTo;
                // Stage range is inclusive at both ends, and stageId is parsed on every
                // comparison; a non-numeric stageId throws FormatException.
                var query      = stories.Where(x => minStageId <= int.Parse(x.stageId) && int.Parse(x.stageId) <= maxStageId);
                int gainStar   = query.Sum(x => CountStar(x));

                var key          = $"{chapter.Difficulty}Star_{chapter.ChapterNumber}";
                // The indexer throws KeyNotFoundException when a chapter has no matching star
                // collection, so every chapter needs a "{Difficulty}Star_{ChapterNumber}" entry.
                var collectData  = CollectionDataRepository.CollectionDictionary[key];
                var progressData = serverData.User.ProgressRewardRow.ReadByKey(key);
                if (progressData != null)
                {
                    var acquirable = IsAcquirable(progressData, collectData.Rewards, gainStar);
                    if (acquirable) return true;
                    continue; // 수령처리 done
                }

                // 수령처리 하지 않고 마지막 보상 이후의 Star 개수가 Max 보다 크다면 수령상태
                int? periodMax = collectData.Rewards.period;

                int maxReward = (int) (periodMax == null ? collectData.Rewards.max : periodMax);

                if (gainStar >= maxReward) return true;
            }
            return false;
        }

        public bool HasNotReceivedCardReward(int chapterIndex)
        {
            // chapterIndex is a key of ChapterDataTable, not a position, and a missing key throws.
            var chapterData = SpecialMissionDataManager.ChapterDataTable[chapterIndex];
            string   key        = $"{chapterData.Difficulty}Card_{chapterData.ChapterNumber}";
            var      collection = CollectionDataRepository.CollectionDictionary[key];
            var      cardList   = collection.CardNameList.FindAll((x) => cardModule.GetCard(x) != null);
            int      cardNum    = cardList.Count;

            // The row is looked up by the collection's Name here, while the star methods use the
            // composed key string.
            var progressRow = serverData.User.ProgressRewardRow.ReadByKey(collection.Name);
            if (progressRow != null)
            {
                bool isAcquirable = IsAcquirable(progressRow, collection.Rewards, cardNum);
                if (isAcquirable) return true;
                return false;
            }

            // 수령처리 하지 않았다면 마지막 보상 이후의 카드량이 Max 보다 크다면 수령상태
            int? periodMax = collection.Rewards.period;

            int maxReward = (int) (periodMax == null ? collection.Rewards.max : periodMax);

            if (cardNum >= maxReward) return true;

            return false;
        }

        public bool HasNotReceivedStarReward(int chapterIndex)
        {
            var stories    = serverData.User.StoryHistory.ReadAll();
            var chapterData = SpecialMissionDataManager.ChapterDataTable[chapterIndex];
            var minStageId = chapterData.MissionIDFrom;
            var maxStageId = chapterData.MissionIDTo;
            var query      = stories.Where(x => minStageId <= int.Parse(x.stageId) && int.Parse(x.stageId) <= maxStageId);
            int gainStar   = query.Sum(x => CountStar(x));

            var key          = $"{chapterData.Difficulty}Star_{chapterData.ChapterNumber}";
            var collectData  = CollectionDataRepository.CollectionDictionary[key];
            var progressData = serverData.User.ProgressRewardRow.ReadByKey(key);
            if (progressData != null)
            {
                var acquirable = IsAcquirable(progressData, collectData.Rewards, gainStar);
                if (acquirable) return true;
                return false;
            }
            // 수령처리 하지 않고 마지막 보상 이후의 Star 개수가 Max 보다 크다면 수령상태
            int? periodMax = collectData.Rewards.period;

            int maxReward = (int) (periodMax == null ? collectData.Rewards.max : periodMax);

            if (gainStar >= maxReward) return true;
            return false;
        }

        public bool HasNotReceivedSpecialMissionReward(StageDifficulty difficulty)
        {
            var chapterList = SpecialMissionDataManager.ChapterDataTable.Values.Where(x => x.Difficulty == difficulty);
            foreach (var chapterData in chapterList)
            {
                // A nonzero feature value skips both the card and the star checks for this
                // chapter.
                if ((int) Melvezo.FeatureMatrix.Get("SpecialMission" + chapterData.ChapterNumber) != 0) continue;

                //카드 보상
                {
                    string key = $"{chapterData.Difficulty}Card_{chapterData.ChapterNumber}";
                    var    collectData = CollectionDataRepository.CollectionDictionary[key];
                    // Unlock key가 없는 (모험 미션이 없는) 난이도의 보상을 받지 않도록 함
                    var query = new UnlockMessage.IsAvailableProgressQuery(collectData.UnlockKey);
                    // This continue moves to the next chapter, so a locked card collection also
                    // skips this chapter's star check.
                    if (query.Query() && !query.IsAvailable) continue;
                    var cardList    = collectData.CardNameList.FindAll(x => cardModule.GetCard(x) != null);
                    int cardNum     = cardList.Count;
                    int? periodMax  = collectData.Rewards.period;
                    int maxReward    = (int) (periodMax == null ? collectData.Rewards.max : periodMax);
                    var progressData = serverData.User.ProgressRewardRow.ReadByKey(collectData.Name);
                    if (progressData != null)
                    {
                        var acquirable = IsAcquirable(progressData, collectData.Rewards, cardNum);
                        if (acquirable) return true;
                    }
                    else if (cardNum >= maxReward) return true;
                }

                //별 보상
                {
                    // History is read again for each chapter in the loop.
                    var stories = serverData.User.StoryHistory.ReadAll();
                    var minStageId = chapterData.MissionIDFrom;
                    var maxStageId = chapterData.MissionIDTo;
                    var query = stories.Where(x =>
                        minStageId <= int.Parse(x.stageId) && int.Parse(x.stageId) <= maxStageId);
                    int gainStar = query.Sum(x => CountStar(x));

                    var key = $"{chapterData.Difficulty}Star_{chapterData.ChapterNumber}";
                    var collectData = CollectionDataRepository.CollectionDictionary[key];
                    // Unlock key가 없는 (모험 미션이 없는) 난이도의 보상을 받지 않도록 함
                    var query2 = new UnlockMessage.IsAvailableProgressQuery(collectData.UnlockKey);
                    // No further checks follow in this chapter, so this continue only moves on to
                    // the next chapter.
                    if (query2.Query() && !query2.IsAvailable) continue;
                    var progressData = serverData.User.ProgressRewardRow.ReadByKey(key);
                    if (progressData != null)
                    {
                        var acquirable = IsAcquirable(progressData, collectData.Rewards, gainStar);
                        if (acquirable) return true;
                    }
                    else
                    {
                        // 수령처리 하지 않고 마지막 보상 이후의 Star 개수가 Max 보다 크다면 수령상태
                        int? periodMax = collectData.Rewards.period;

                        int maxReward = (int) (periodMax == null ? collectData.Rewards.max : periodMax);

                        if (gainStar >= maxReward) return true;
                    }
                }
            }
            return false;
        }

        public bool IsAcquirable(ProgressRewardRow row, ProgressRewardData data, int progress)
        {
            int? period = CalcNextReward(row.lastReward, data);
            // Example: period 10, max 25, lastReward 10 gives a next threshold of 20, so progress
            // 20 or more is acquirable; with lastReward 25 there is no next threshold and the
            // result is false.
            return period != null && period <= progress;
        }

        private int? CalcNextReward(int lastReward, ProgressRewardData data)
        {
            // Once lastReward reaches max, every step has been claimed and null is returned.
            if (data.max <= lastReward) return null;

            // Steps are the multiples of period below max, followed by max: period 10 and max 25
            // gives 10, 20, 25; a null period gives only 25.
            var steps = GenerateMultiple(data.period, data.max).Concat(new[]{data.max});
            // First cannot fail here, because max is in the steps and is greater than lastReward
            // at this point.
            int next = steps.First(x => lastReward < x);
            return next;
        }

        private IEnumerable<int> GenerateMultiple(int? value, int max)
        {
            if (value == null) yield break;
            var intValue = (int) value;
            
            int multiple = intValue;
            // A period equal to or above max produces no multiples, so max is the only step.
            if (multiple >= max) yield break;
            yield return multiple;
            while (false == ((multiple += intValue) >= max)) yield return multiple;
        }

        private int CountStar(StoryHistoryRow row)
        {
            var stars = new bool[] { row.star1, row.star2, row.star3 };
            // Result is 0 to 3, one for each true star flag.
            return stars.Count(x => x);
        }
    }
}
