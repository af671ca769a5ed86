/*
 * Extends the shared event scroll entry by attaching one stage group data record.
 */
using ZenviRen.Data;

namespace ZenviRen.UI;

public class EventModeScrollData : EventScrollData
{
	public EventModeStageGroupData StageGroupData { get; set; }
}
