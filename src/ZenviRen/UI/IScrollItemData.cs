namespace ZenviRen.UI
{
	/// <summary>
	/// The data of one row of an MVScrollRect list, handed to its IScrollItem.SetData.
	/// </summary>
	public interface IScrollItemData
	{
	}
}
