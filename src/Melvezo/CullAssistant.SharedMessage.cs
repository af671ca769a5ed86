/*
 * A single static Culled message object shared by every CullAssistant.
 */
namespace Melvezo
{
	public partial class CullAssistant
	{
		static Culled culledMsg;
	}
}
