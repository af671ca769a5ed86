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

		/// <summary>
		/// Height of the slot made for this row before a view is bound to it: the pool's row
		/// sample for this ChatType is filled with this data and measured.
		/// </summary>
		float ViewHeight
		{
			get
			{
				var sample = UnityEngine.Object.FindObjectOfType<GuildChatScrollItemPool>()?.GetScrollItemSample(ChatType);
				if (sample == null)
					return 0f;
				sample.SetData(this);
				return (sample as IHeight)?.Height ?? 0f;
			}
		}

		/// <summary>
		/// Called once this row's slot lies in the viewport: shows this data in the view there.
		/// </summary>
		void OnViewStart(ScrollItem item)
		{
			item?.SetData(this);
		}
	}
}
