/*
 * Sample scroll item data carrying only an item index.
 */
namespace ZenviRen.UI
{
    public class SrollItemDataSample : IScrollItemData
    {
        public int Index;
    }
}
