/*
 * Shows one chapter's stages in a scroll list. SetData stores the chapter list and dispatches
 * SetDataComplete, but the stage items are filled only when a ChangeDifficulty message arrives.
 * That fill picks the list entry at the difficulty's integer value. Disabling the item drops the
 * stored list, so difficulty changes are ignored until SetData runs again.
 */
using EvtaRel.Data;
using Melvezo;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;

namespace ZenviRen.UI.SpecialMission
{
    public class ChapterScrollItem : ScrollItem
    {
        public class ChangeDifficulty : MessageBase
        {
            public StageDifficulty StageDifficulty;
        }

        public class SetDataComplete : MessageBase { }

        List<StageInfoItem> stageList;
        List<SpecialMissionChapterData> ChapterDataList;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Awake()
        {
            base.Awake();
            stageList = new List<StageInfoItem>(GetComponentsInChildren<StageInfoItem>());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDisable()
        {
            ChapterDataList = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetData(IScrollItemData scrollData)
        {
            ChapterDataList = (scrollData as ChapterScrollData).ChapterDataList;
            new SetDataComplete().Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetData(StageDifficulty difficulty)
        {
            if (ChapterDataList == null)
                return;

            // A difficulty beyond the stored list is ignored, leaving the stage items as they
            // were.
            if (ChapterDataList.Count <= (int)difficulty)
                return;

            for (int i = 0; i < stageList.Count; ++i)
            {
                // Missions needs at least as many entries as there are stage items; a null entry
                // hides its item instead of filling it.
                var stageData = ChapterDataList[(int)difficulty].Missions[i];

                if (stageData != null)
                {
                    stageList[i].SetActive(true);

                    stageList[i].SetData(stageData, difficulty);
                }
                else
                {
                    stageList[i].SetActive(false);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        void OnHandler(ChangeDifficulty msg)
        {
            SetData(msg.StageDifficulty);
        }
    }
}
