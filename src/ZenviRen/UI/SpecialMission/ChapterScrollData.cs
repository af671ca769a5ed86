/*
 * Scroll-list payload carrying the per-difficulty chapter data that ChapterScrollItem indexes by
 * StageDifficulty.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;

namespace ZenviRen.UI.SpecialMission
{
    public class ChapterScrollData : IScrollItemData
    {
        public List<SpecialMissionChapterData> ChapterDataList;
    }
}
