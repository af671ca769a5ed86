/*
 * Contract for something whose playback can jump ahead, change speed and report when it is
 * complete.
 */
namespace ZenviRen.Presentation
{
	public interface IHolderable
	{
		void JumpTime(float seconds);
		void SetTimeScale(float scale);
		bool IsComplete();
	}
}
