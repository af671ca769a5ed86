/*
 * Scroll list item contract: a settable index, data binding, and updates on each scroll.
 */
namespace ZenviRen.UI
{
	public interface IScrollItem
	{
		int Index { get; set; }

		void SetData(IScrollItemData data);

		void UpdateItem(MVScrollRect.ScrollUpdateData updateData);
	}
}
