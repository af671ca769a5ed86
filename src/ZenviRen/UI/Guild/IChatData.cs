namespace ZenviRen.UI.Guild
{
	/// <summary>
	/// ChatIndex is a long, wider than the int Index on IScrollItem.
	/// </summary>
	public interface IChatData : IScrollItemData
	{
		ChatType ChatType { get; set; }

		string ChatText { get; set; }

		long ChatIndex { get; set; }
	}
}
