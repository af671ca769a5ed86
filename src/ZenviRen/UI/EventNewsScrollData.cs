
/*
 * Extends the event scroll entry with two counts, either of which may be null.
 */
namespace ZenviRen.UI;

public class EventNewsScrollData : EventScrollData
{
	public int? ClearCount { get; set; }

	public int? MaxCount { get; set; }
}
