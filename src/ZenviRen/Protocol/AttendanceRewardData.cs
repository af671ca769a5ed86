/*
 * Defines attendance reward data in three shapes. AttendanceRewardGroupRawData is a flat group row
 * with one product and an optional end date. AttendanceRewardRawData is one indexed product row
 * that names its group in Group. AttendanceRewardGroupData gathers a group's daily rewards into a
 * list, with a completion reward and a required end date.
 */
using EvtaRel;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.Protocol
{
    public class AttendanceRewardGroupData
    {
        public string Name;
        public DateTime StartDate;
        public DateTime EndDate;
        public bool Repeat;
        public ProductData CompleteReward;
        public List<ProductData> DailyRewards;


        /// <summary>
        /// The DailyRewards list is kept by reference, not copied, so later changes to the caller's
        /// list show up here.
        /// </summary>
        public AttendanceRewardGroupData(string Name, DateTime StartDate, DateTime EndDate, bool Repeat, ProductData CompleteReward, List<ProductData> DailyRewards)
        {
            this.Name = Name;
            this.StartDate = StartDate;
            this.EndDate = EndDate;
            this.Repeat = Repeat;
            this.CompleteReward = CompleteReward;
            this.DailyRewards = DailyRewards;
        }
    }


    public class AttendanceRewardGroupRawData
    {
        public string Name;
        public DateTime StartDate;
        /// <summary>
        /// This is nullable, while AttendanceRewardGroupData.EndDate is a plain DateTime, so a row
        /// without an end date needs a concrete date before a group object can hold it.
        /// </summary>
        public DateTime? EndDate;
        public bool Repeat;
        public ProductType ProductType;
        public string ProductName;
        public int ProductCount;


        public AttendanceRewardGroupRawData(string Name, DateTime StartDate, DateTime? EndDate, bool Repeat, ProductType ProductType, string ProductName, int ProductCount)
        {
            this.Name = Name;
            this.StartDate = StartDate;
            this.EndDate = EndDate;
            this.Repeat = Repeat;
            this.ProductType = ProductType;
            this.ProductName = ProductName;
            this.ProductCount = ProductCount;
        }
    }


    public class AttendanceRewardRawData
    {
        public string Id;
        public string Group;
        public int Index;
        public ProductType ProductType;
        public string ProductName;
        public int ProductCount;
    }
}
