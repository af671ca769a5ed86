/*
 * Defines the raw group and reward rows deserialized from the attendance tables, and the group
 * object built from them. The raw classes are mapped field by field, so the JSON keys must match
 * the field names. The group constructor copies the raw fields and turns the integer offsets into
 * a Vector3. It replaces a missing end date with DateTime.MaxValue and wraps the completion
 * product in a ProductData. The daily rewards are built by the caller and passed in.
 */
using System;
using System.Collections.Generic;
using EvtaRel;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Data
{
    public class AttendanceRewardGroupData
    {
        public readonly string Name;
        public readonly string TitleKey;
        public readonly string SubtitleKey;
        public readonly string DescKey;
        public readonly string ImagePath;
        public readonly Vector3 ImageOffset;
        public readonly DateTime StartDate;
        public readonly DateTime EndDate;
        /// <summary>
        /// Unlike the other fields, Repeat is not readonly and can be changed after construction.
        /// </summary>
        public bool Repeat;
        public readonly ProductData CompleteReward;
        public readonly List<ProductData> DailyRewards;

        public AttendanceRewardGroupData(AttendanceRewardGroupRawData rawData, List<ProductData> dailyRewards)
        {
            Name = rawData.Name;
            TitleKey = rawData.TitleKey;
            SubtitleKey = rawData.SubtitleKey;
            DescKey = rawData.DescKey;
            ImagePath = rawData.ImagePath;
            // The two-argument Vector3 constructor sets z to 0. For example, offsets 10 and -5
            // give (10, -5, 0).
            ImageOffset = new Vector3(rawData.ImageOffsetX, rawData.ImageOffsetY);
            StartDate = rawData.StartDate;
            // A null end date becomes DateTime.MaxValue, which is later than any other date in a
            // comparison.
            EndDate = rawData.EndDate ?? DateTime.MaxValue;
            Repeat = rawData.Repeat;
            CompleteReward = new ProductData(rawData.ProductType, rawData.ProductName, rawData.ProductCount, rawData.ProductImage);
            // This stores a reference to the caller's list.
            DailyRewards = dailyRewards;
        }
    }

    [JsonObject(MemberSerialization.Fields)]
    public class AttendanceRewardGroupRawData
    {
        public string Name;
        public string TitleKey;
        public string SubtitleKey;
        public string DescKey;
        public string ImagePath;
        public int ImageOffsetX;
        public int ImageOffsetY;
        public DateTime StartDate;
        /// <summary>
        /// EndDate is nullable, so a group with no end date can be told apart from one with a date.
        /// </summary>
        public DateTime? EndDate;
        public bool Repeat;
        public ProductType ProductType;
        public string ProductName;
        public int ProductCount;
        public string ProductImage;
    }

    [JsonObject(MemberSerialization.Fields)]
    public class AttendanceRewardRawData
    {
        public string Id;
        /// <summary>
        /// Group holds the Name of the group row this reward belongs to. The repository matches on
        /// this value.
        /// </summary>
        public string Group;
        public int Index;
        public ProductType ProductType;
        public string ProductName;
        public int ProductCount;
    }
}
