/*
 * Two MessageBase types that each carry one Name string and no behavior.
 */
using ZenviRen.Presentation;
using Melvezo;

namespace ZenviRen.DailyMission
{
	public class OpenMissionRewards : MessageBase
	{
		public string Name;
	}

	public class MoveToMissionObjective : MessageBase
	{
		public string Name;
	}
}
