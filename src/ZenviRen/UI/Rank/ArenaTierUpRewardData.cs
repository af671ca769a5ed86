/*
 * Row data for one arena tier in the tier-up reward list.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable 414

namespace ZenviRen.UI.Rank
{
    public class ArenaTierUpRewardData : IScrollItemData
    {
        public PVPTierData TierData;
        public bool        IsCurrent;
    }
}
