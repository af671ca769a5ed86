/*
 * Describes one event stage group. RawData parses the JSON fields into a sorted stage id list and
 * a Monday-first list of allowed weekdays, and the constructor copies these into
 * EventModeStageGroupData. The group reports whether a moment falls inside its start–end window
 * and whether it runs on fewer than all seven weekdays. SetTime can replace the window after
 * loading.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using UnityEngine.Assertions;
using UnityEngine.Scripting;

namespace ZenviRen.Data
{
    public class EventModeStageGroupData
    {
        /// <summary>
        /// JSON fills the fields directly, the private stages string included, rather than going
        /// through properties.
        /// </summary>
        [JsonObject(MemberSerialization.Fields)]
        public class RawData
        {
            public readonly string Id;

            public readonly string CoverImagePath;

            public readonly string TitleKey;

            public readonly string Title;

            public readonly string CommentKey;

            public readonly string Comment;

            public readonly DateTime? StartTime;
            public readonly DateTime? EndTime;

            /// <summary>
            /// Only whether a day is present matters; its number is never read.
            /// </summary>
            public readonly int? Sunday;
            public readonly int? Monday;
            public readonly int? Tuesday;
            public readonly int? Wednesday;
            public readonly int? Thursday;
            public readonly int? Friday;
            public readonly int? Saturday;

            /// <summary>
            /// Stage ids as text, such as "1-3, 7": tokens are split on spaces or commas, and each
            /// token is a single id or an inclusive range.
            /// </summary>
            private readonly string stages;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public List<int> CreateStageIdList()
            {
                var separators = new char[] { ' ', ',' };
                var result = new List<int>();
                var errorMessage = $"EventModeStageGroupData.Stages 형식이 잘못되었습니다: {stages}";

                foreach (var token in stages.Split(separators, StringSplitOptions.RemoveEmptyEntries))
                {
                    var hyphenIndex = token.IndexOf('-');

                    // Both ends are included, and a start above its end adds nothing; a token that
                    // fails to parse throws, with the whole stages text in the message.
                    if (hyphenIndex != -1)
                    {
                        if (int.TryParse(token.Substring(0, hyphenIndex), out int start) && int.TryParse(token.Substring(hyphenIndex + 1), out int last))
                        {
                            for (var stageId = start; stageId <= last; ++stageId)
                                result.Add(stageId);
                        }
                        else
                            throw new InvalidOperationException(errorMessage);
                    }
                    else
                    {
                        if (int.TryParse(token, out int stageId))
                            result.Add(stageId);
                        else
                            throw new InvalidOperationException(errorMessage);
                    }
                }

                // Sorting makes the ids ascending whatever the token order, so "7 1-3" yields [1,
                // 2, 3, 7]; repeated ids are kept.
                result.Sort();

                return result;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public List<DayOfWeek> CreateAvailableDayOfWeekList()
            {
                var result = new List<DayOfWeek>();

                // 월요일을 가장 앞으로 둠
                if (Monday.HasValue)
                    result.Add(DayOfWeek.Monday);
                if (Tuesday.HasValue)
                    result.Add(DayOfWeek.Tuesday);
                if (Wednesday.HasValue)
                    result.Add(DayOfWeek.Wednesday);
                if (Thursday.HasValue)
                    result.Add(DayOfWeek.Thursday);
                if (Friday.HasValue)
                    result.Add(DayOfWeek.Friday);
                if (Saturday.HasValue)
                    result.Add(DayOfWeek.Saturday);
                if (Sunday.HasValue)
                    result.Add(DayOfWeek.Sunday);

                return result;
            }
        }

        public EventModeStageGroupData(RawData rawData)
        {
            Id = rawData.Id;
            CoverImagePath = rawData.CoverImagePath;
            TitleKey = rawData.TitleKey;
            Title = rawData.Title;
            CommentKey = rawData.CommentKey;
            Comment = rawData.Comment;
            StartTime = rawData.StartTime;
            EndTime = rawData.EndTime;
            StageIdList = rawData.CreateStageIdList();
            AvailableDayOfWeekSet = rawData.CreateAvailableDayOfWeekList();
        }

        public readonly string Id;
        public readonly string CoverImagePath;
        public readonly string TitleKey;
        public readonly string Title;
        public readonly string CommentKey;
        public readonly string Comment;

        public DateTime? StartTime { get; private set; }
        public DateTime? EndTime { get; private set; }

        public readonly List<int> StageIdList;

        public readonly List<DayOfWeek> AvailableDayOfWeekSet;

        /// <summary>
        /// The window is half-open, so a dateTime equal to EndTime is already outside; a missing
        /// start or end leaves that side open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsAvailable(DateTime dateTime)
            => (StartTime ?? DateTime.MinValue) <= dateTime && dateTime < (EndTime ?? DateTime.MaxValue);

        /// <summary>
        /// DayOfWeek has seven values, so Monday and Friday give 2 &lt; 7 and true, all seven give
        /// false, and an empty list also gives true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsDailyEvent()
            => AvailableDayOfWeekSet.Count < Enum.GetValues(typeof(DayOfWeek)).Length;

        /// <summary>
        /// Replaces the loaded window, so later IsAvailable calls and GetVisibleStageGroupDataList
        /// use these times.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTime(DateTime start, DateTime end)
        {
            StartTime = start;
            EndTime = end;
        }
    }
}
