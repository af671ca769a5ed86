/*
 * Internal states of a comics page, from preparing and playing through touch handling to page
 * transitions.
 */
namespace ZenviRen.Cutscene
{
	internal enum ComicsPageState
	{
		None,
		PreparePlaying,
		Playing,
		PlayingEnd,
		WaitingCut,
		Waiting,
		TouchBegin,
		TouchTracking,
		TouchReleased,
		MoveToNextPage,
		Transiting
	}
}
