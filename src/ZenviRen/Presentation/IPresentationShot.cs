/*
 * A presentation shot with a settable extra delay; Build returns a float, and the shot's messages
 * come as a timeline list.
 */
namespace ZenviRen.Presentation
{
	public interface IPresentationShot
	{
		float AdditionalDelay { get; set; }
		float Build();
		TimelineList<PresentationMessageBase> GetMessages();
	}
}
