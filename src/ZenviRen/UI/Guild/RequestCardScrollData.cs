/*
 * Data for one scroll item: the card rows it shows.
 */
using System.Collections.Generic;
using ZenviRen.Protocol;
using ZenviRen.UI.Guild;

namespace ZenviRen.UI.Guild
{
	public class RequestCardScrollData : IScrollItemData
	{
		public List<CardRow> CardRowList;
	}
}
