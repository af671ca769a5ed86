/*
 * Attendance reward states: received, current or locked.
 */
namespace ZenviRen.UI
{
	public enum AttendanceRewardState
	{
		Received,
		Current,
		Locked
	}
}
