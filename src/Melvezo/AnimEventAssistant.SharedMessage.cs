/*
 * A single static Happend message object shared by every AnimEventAssistant.
 */
namespace Melvezo
{
	public partial class AnimEventAssistant
	{
		static Happend happendMsg;
	}
}
