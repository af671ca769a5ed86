/*
 * Maps a screen aspect ratio (width divided by height) to the nearest entry in a fixed table of
 * supported layouts. GetClosestWiderResolution and GetClosestNarrowerResolution each run
 * GetClosestResolution first with a direction filter, then unfiltered, then fall back to Res_9X16.
 * GetClosestResolution scans the table in enum order. A SearchBehaviour predicate, picked by
 * GetSearchBehaviour, decides whether each candidate beats the best difference so far. The
 * predicates are cached in static fields that every instance shares, each built on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Data
{
    public class LeaderDataResolutions
    {
        /// <summary>
        /// Each member's integer value is its index into aspectRatios, so the enum and the list
        /// must keep the same order and length; the public search methods never return
        /// Res_Properly.
        /// </summary>
        public enum ScreenResolution
        {
            Res_Properly,
            Res_9X16,
            Res_9X18,
            Res_3X4,
        }

        private enum ResolutionSearchProtocol
        {
            All,
            Wider,
            Narrower
        }

        /// <summary>
        /// The first argument is the candidate ratio, the second the target ratio, the third the
        /// smallest difference accepted so far; true means the candidate becomes the new best.
        /// </summary>
        private delegate bool SearchBehaviour(float resolution, float comparetTo, float closest);

        /// <summary>
        /// GetSearchBehaviour fills these static caches the first time it is asked for each
        /// protocol.
        /// </summary>
        private static SearchBehaviour WiderSearch;
        private static SearchBehaviour NarrowerSearch;
        private static SearchBehaviour GeneralSearch;

        /// <summary>
        /// Screen, game 기기의 비율값 리스트
        /// </summary>
        private List<float> aspectRatios = new List<float>()
        {
            0f, // Res_Properly - It is not used currently.
            0.5625f, // Res_9X16
            0.5f, // Res_9X18
            0.75f, // Res_3X4
        };

        public int GetNumResolutions()
        {
            // Counts the enum members (four), which serves as the exclusive upper bound of the
            // search loop, so it must not exceed the length of aspectRatios.
            return Enum.GetNames(typeof(ScreenResolution)).Length;
        }

        public float GetDeviceAspectRatio()
        {
            var deviceAspectRatio = (float) Screen.width / Screen.height;

            // Prefers the aspect of the camera tagged MainCamera and uses the raw screen ratio
            // only when no such camera exists; the float cast keeps the screen division from
            // truncating to an integer.
            return Camera.main != null ? Camera.main.aspect : deviceAspectRatio;
        }

        public float GetAspectRatio(ScreenResolution resolution)
        {
            // Indexes the list directly by enum value, so a value cast from outside the enum's
            // range throws ArgumentOutOfRangeException.
            return aspectRatios[(int)resolution];
        }

        /** Search Functions **/

        private bool GetClosestResolution(float aspectRatio, out ScreenResolution result, ResolutionSearchProtocol protocol = ResolutionSearchProtocol.All)
        {
            // Set search behaviour.
            var behaviour = GetSearchBehaviour(protocol);

            // Set result temp container.
            result = ScreenResolution.Res_Properly;

            // Initialize.
            var numResolutions = GetNumResolutions();
            // Starting gap: a target more than 100 away from every table ratio matches nothing,
            // and the call returns false.
            var closestDifference = 100.0f;

            // Search
            for (var i = (int)ScreenResolution.Res_Properly + 1; i < numResolutions; i++) // Let's skip Res_Properly. Ignore it!
            {
                var key = (ScreenResolution)i;
                var candidateAspectRatio = GetAspectRatio(key);

                // Example with target 0.6: under Wider, 0.5625 and 0.5 are rejected and 0.75 wins
                // with a gap of 0.15, giving Res_3X4. Under Narrower, 0.5625 wins with a gap of
                // 0.0375, and 0.5 (gap 0.1) does not beat it. On a tie, the strict less-than keeps
                // the earlier enum entry.
                if (behaviour(candidateAspectRatio, aspectRatio, closestDifference))
                {
                    closestDifference = Math.Abs(candidateAspectRatio - aspectRatio);
                    result = key;
                }
            }

            // The loop never assigns Res_Properly, so false means no candidate passed the
            // predicate.
            return (result != ScreenResolution.Res_Properly);
        }

        private SearchBehaviour GetSearchBehaviour(ResolutionSearchProtocol protocol)
        {
            SearchBehaviour behaviour;

            switch (protocol)
            {
                case ResolutionSearchProtocol.Wider:

                    // A candidate narrower than the target is rejected; one equal to the target
                    // passes and gives a gap of 0.
                    if (WiderSearch == null) // Singleton
                        WiderSearch = (aspectRatio, compareAspectRatio, closestDifference) =>
                        {
                            if (aspectRatio < compareAspectRatio)
                                return false;

                            var difference = Math.Abs(aspectRatio - compareAspectRatio);

                            if (difference < closestDifference)
                                return true;

                            return false;
                        };
                    behaviour = WiderSearch;

                    break;

                case ResolutionSearchProtocol.Narrower:

                    if (NarrowerSearch == null) // Singleton
                        NarrowerSearch = (aspectRatio, compareAspectRatio, closestDifference) =>
                        {
                            // A candidate wider than the target is rejected; one equal to the
                            // target passes.
                            if (aspectRatio > compareAspectRatio)
                                return false;

                            var difference = Math.Abs(aspectRatio - compareAspectRatio);

                            if (difference < closestDifference)
                                return true;

                            return false;
                        };
                    behaviour = NarrowerSearch;

                    break;

                case ResolutionSearchProtocol.All:
                // Any protocol value other than Wider or Narrower uses the unfiltered gap
                // comparison.
                default:
                    if (GeneralSearch == null) // Singleton
                        GeneralSearch = (aspectRatio, compareAspectRatio, closestDifference) =>
                        {
                            var difference = Math.Abs(aspectRatio - compareAspectRatio);

                            if (difference < closestDifference)
                                return true;

                            return false;
                        };
                    behaviour = GeneralSearch;

                    break;
            }

            return behaviour;
        }

        /// <summary>
        /// Example: 0.8 has no table entry at or above it, so the unfiltered pass picks the nearest
        /// one, Res_3X4 (gap 0.05). The Res_9X16 fallback is reached only when the target is more
        /// than 100 away from every entry.
        /// </summary>
        public ScreenResolution GetClosestWiderResolution(float aspectRatio)
        {
            ScreenResolution result;

            // 먼저 넓은 비율 에서 검색
            if (GetClosestResolution(aspectRatio, out result, ResolutionSearchProtocol.Wider)) return result;

            // 없으면 전체에서 검색.
            if (GetClosestResolution(aspectRatio, out result)) return result;

            // 그래도 없으면 9X16 반환.
            return ScreenResolution.Res_9X16;
        }

        /// <summary>
        /// Example: 0.4 has no table entry at or below it, so the unfiltered pass picks Res_9X18
        /// (gap 0.1) over Res_9X16 (gap 0.1625).
        /// </summary>
        public ScreenResolution GetClosestNarrowerResolution(float aspectRatio)
        {
            ScreenResolution result;

            // 먼저 좁은 비율 에서 검색
            if (GetClosestResolution(aspectRatio, out result, ResolutionSearchProtocol.Narrower)) return result;

            // 좁은 없으면 전체에서 검색.
            if (GetClosestResolution(aspectRatio, out result)) return result;

            // 그래도 없으면 9X16 반환.
            return ScreenResolution.Res_9X16;
        }
    }
}
