#nullable enable

namespace ZenviRen.BattlefieldInformation
{
    using System.Collections.Generic;
    using EvtaRel;
    using EvtaRel.Duel;

    /// <summary>
    /// Read-only snapshot of one entry in an AI player's wave deck.
    /// </summary>
    public class WaveDeckInformation
    {
        /// <summary>
        /// 슬롯 리스트
        /// </summary>
        public readonly List<SlotEnum> SlotList;

        /// <summary>
        /// 웨이브 덱의 이름
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// 웨이브 덱의 레벨
        /// </summary>
        public readonly int Level;

        /// <summary>
        /// 웨이브 알림 정보
        /// </summary>
        public readonly int Notice;

        /// <summary>
        /// 웨이브 덱의 영입 옵션
        /// </summary>
        public readonly RecruitOption RecruitOption;

        public WaveDeckInformation(WaveDeckData waveDeckData)
        {
            SlotList = waveDeckData.SlotList;
            Name = waveDeckData.Name;
            Level = waveDeckData.Level;
            Notice = waveDeckData.Notice;
            RecruitOption = waveDeckData.Option;
        }
    }
}
