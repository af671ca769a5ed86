/*
 * Lists every arena tier in a scroll view, in the reverse of the repository's order, and on a
 * SetMyTier message highlights the row whose tier name matches.
 */
using System.Collections.Generic;
using System;

using Melvezo;

using ZenviRen.UI;
using ZenviRen.Data;

namespace ZenviRen.UI.ArenaPreparation
{
    using static ZenviRen.Data.DB;
    public class RatingRangeList : MVUIPartBehaviour
    {
        public class SetMyTier : MessageBase
        {
            public string Tier;
        }

        [SceneObject("./")]
        MVScrollRect scrollRect;

        protected override void Awake()
        {
            base.Awake();
            scrollRect.Init();
        }

        protected override void Start()
        {
            base.Start();

            List<AdvancedArenaTierData> list = AdvancedArenaDataRepository.GetAllTierData();
            // Reversed in place, so the repository's last tier appears at the top.
            list.Reverse();
            scrollRect.SetData(list);
        }

        [Handler]
        void Handler(SetMyTier msg)
        {
            int index = scrollRect.GetData().FindIndex(scrollData => (scrollData as AdvancedArenaTierData).Name == msg.Tier);
            // An unknown tier name highlights nothing.
            if (index == -1)
                return;

            // Relies on item positions in the scroll view matching data positions.
            RatingRangeListItem item = scrollRect.GetItemList()[index] as RatingRangeListItem;
            item.ChangeToMyTier();
        }
    }
}
