/*
 * Scroll row data wrapping one stage's record for StageInfoScrollItem.
 */
using ZenviRen.Data;

namespace ZenviRen.Worldmap
{
    //___EXTENSION_BEGIN___
    public class StageInfoScrollData : UI.IScrollItemData
    {
        public StageDataBase StageData;
    }
}
//___EXTENSION_END___
