/*
 * Assigns each portrait a distinct card asset bundle name. Decide first builds one shuffled
 * candidate list per portrait, then backtracks depth-first over the portraits in order, giving
 * each one the first candidate that no earlier portrait holds. On success it pairs every portrait
 * with its decision in a PortraitBundleSet; if no full assignment exists, the set comes back
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviRen.AssetBundle.DownloadPresentation
{
    public partial class PortraitBundleDecisionMaker
    {
        /// <summary>
        /// This single generator is shared by every instance, so all shuffles draw from one
        /// sequence.
        /// </summary>
        static Random random = new Random();

        List<string> validAssetBundleNames;
        List<string>[] candidateLists;
        string[] decisions;

        public PortraitBundleDecisionMaker(List<string> validAssetBundleNames, List<SwappablePortrait> portraits)
        {
            this.validAssetBundleNames = validAssetBundleNames;
            this.portraits = portraits;
        }

        public PortraitBundleSet Decide()
        {
            // This rebuilds both candidateLists and decisions, so each call to Decide starts from
            // an all-null assignment.
            GenerateCandidateLists();

            var result = new PortraitBundleSet();

            var isSucceeded = TryMakeCombinationRecursively(0);

            if (isSucceeded)
            {
                for (int index = 0; index < portraits.Count; index++)
                {
                    result.Add(portraits[index], decisions[index]);
                }
            }

            return result;
        }

        void GenerateCandidateLists()
        {
            candidateLists = new List<string>[portraits.Count];

            decisions = new string[portraits.Count];

            IEnumerable<string> forProcess;
            for (int index = 0; index < portraits.Count; index++)
            {
                forProcess = TakeCandidatesFrom(portraits[index]);

                Shuffle(ref forProcess);

                candidateLists[index] = forProcess.ToList();
            }
        }

        IEnumerable<string> TakeCandidatesFrom(SwappablePortrait portrait)
        {
            // Candidates are names that are both valid and whitelisted. Those not shown by any
            // portrait are preferred. If none remain, only this portrait's own shown name is
            // excluded, and after that the full set is used: with candidates {A,B}, all shown, and
            // own A, the result is {B}.
            var candidates = validAssetBundleNames.Intersect(portrait.WhiteList.SelectedCardAssetBundleNames);

            var exceptedCandidates = candidates.Except(CurrentlyShownCardBundleNames());

            if (!exceptedCandidates.Any())
            {
                exceptedCandidates = candidates.Except(new[]
                {
                    CurrentlyShownCardBundleNameOf(portrait)
                });
            }

            return exceptedCandidates.Any() ? exceptedCandidates : candidates;
        }

        IEnumerable<string> CurrentlyShownCardBundleNames()
        {
            return portraits.Select(portrait => CurrentlyShownCardBundleNameOf(portrait));
        }

        string CurrentlyShownCardBundleNameOf(SwappablePortrait portrait)
        {
            return portrait.NextBundleToSwap == null ? string.Empty : portrait.NextBundleToSwap.CardAssetBundleName;
        }

        bool TryMakeCombinationRecursively(int currentDepth)
        {
            if (currentDepth >= candidateLists.Length)
            {
                return true;
            }

            var candidateList = candidateLists[currentDepth];

            foreach (var candidate in candidateList)
            {
                // Slots deeper than currentDepth are null here, so only earlier choices block a
                // candidate.
                if (decisions.Contains(candidate))
                {
                    continue;
                }

                decisions[currentDepth] = candidate;

                if (TryMakeCombinationRecursively(currentDepth + 1))
                {
                    return true;
                }

                // Without this reset, a failed choice left here would still block that name at
                // shallower depths after this call returns false.
                decisions[currentDepth] = null;
            }

            return false;
        }

        void Shuffle(ref IEnumerable<string> shuffleTarget)
        {
            string[] shuffled = shuffleTarget.ToArray();

            var rest = shuffled.Length;

            // A Fisher–Yates pass swaps each slot, from last to second, with a random slot at or
            // below it. For 3 items, slot 2 swaps with one of 0..2, then slot 1 with one of 0..1.
            while (rest > 1)
            {
                rest--;

                var swapIndex = random.Next(rest + 1);

                var value = shuffled[swapIndex];

                shuffled[swapIndex] = shuffled[rest];

                shuffled[rest] = value;
            }

            shuffleTarget = new List<string>(shuffled);
        }
    }
}
