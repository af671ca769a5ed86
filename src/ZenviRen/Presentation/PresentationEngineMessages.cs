/*
 * Messages that change presentation playback speed or jump playback ahead in seconds.
 */
namespace ZenviRen.Presentation
{
	public class PresentationChangeTimeScaleMessage : PresentationMessageBase
	{
		public float TimeScale;
	}

	public class PresentationTimeJumpMessage : PresentationMessageBase
	{
		public float JumpSeconds;
	}
}
