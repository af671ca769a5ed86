/*
 * Describes daily missions in two shapes. DailyMissionRawData is a flat row with a nullable
 * MaxLevel, objective columns, reward and grouping fields, optional DateTime bounds and seven
 * nullable weekday flags. DailyMissionData regroups the objective columns into an ObjectiveData
 * and holds a plain int MaxLevel. It also uses SilvervineServerEngine Timestamp values for start
 * and end, and replaces the seven flags with a single DayOfWeeks value.
 */
using System;
using EvtaRel;
using SilvervineServerEngine;
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    public class DailyMissionRawData
    {
        public string Name;
        public int? MaxLevel;
        public EvtaRel.ObjectiveType ObjectiveType;
        public string ObjectiveTarget;
        public string ObjectiveCondition;
        public int ObjectiveCount;
        public string RewardName;
        public bool IsUnique;
        public string GroupID;
        public int Order;
        public string RequiredEventFlag;
        public DateTime? StartDate;
        public DateTime? EndDate;
        /// <summary>
        /// Each weekday flag is bool?, so every day has three states (true, false and null), while
        /// DailyMissionData keeps only one DayOfWeeks value for the whole week.
        /// </summary>
        public bool? Sunday;
        public bool? Monday;
        public bool? Tuesday;
        public bool? Wednesday;
        public bool? Thursday;
        public bool? Friday;
        public bool? Saturday;


        public DailyMissionRawData(string Name, int? MaxLevel, EvtaRel.ObjectiveType ObjectiveType, string ObjectiveTarget, string ObjectiveCondition, int ObjectiveCount,
            string RewardName, bool IsUnique, string GroupID, int Order, string RequiredEventFlag, DateTime? StartDate, DateTime? EndDate, bool? Sunday, bool? Monday,
            bool? Tuesday, bool? Wednesday, bool? Thursday, bool? Friday, bool? Saturday)
        {
            this.Name = Name;
            this.MaxLevel = MaxLevel;
            this.ObjectiveType = ObjectiveType;
            this.ObjectiveTarget = ObjectiveTarget;
            this.ObjectiveCondition = ObjectiveCondition;
            this.ObjectiveCount = ObjectiveCount;
            this.RewardName = RewardName;
            this.IsUnique = IsUnique;
            this.GroupID = GroupID;
            this.Order = Order;
            this.RequiredEventFlag = RequiredEventFlag;
            this.StartDate = StartDate;
            this.EndDate = EndDate;
            this.Sunday = Sunday;
            this.Monday = Monday;
            this.Tuesday = Tuesday;
            this.Wednesday = Wednesday;
            this.Thursday = Thursday;
            this.Friday = Friday;
            this.Saturday = Saturday;
        }
    }


    /// <summary>
    /// Groups the four Objective columns of DailyMissionRawData under shorter names: Type, Target,
    /// Condition and Count.
    /// </summary>
    public class ObjectiveData
    {
        public EvtaRel.ObjectiveType Type;
        public string Target;
        public string Condition;
        public int Count;
    }

    public partial class DailyMissionData
    {
        public string Name;
        /// <summary>
        /// This is a plain int, while the raw MaxLevel is nullable, so a missing raw value needs a
        /// concrete number here.
        /// </summary>
        public int MaxLevel;
        public ObjectiveData Objective;
        public string RewardName;
        public bool IsUnique;
        public string GroupID;
        public int Order;
        public string RequiredEventFlag;
        /// <summary>
        /// These are Timestamp values, not DateTime, and both bounds are non-nullable, unlike the
        /// raw StartDate and EndDate.
        /// </summary>
        public Timestamp StartTime;
        public Timestamp EndTime;
        public DayOfWeeks AvailableDayOfWeeks;
    }
}
