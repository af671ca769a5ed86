namespace Melvezo
{
	public partial class CollisionAssistant
	{
		// One message object of each kind, shared by every CollisionAssistant and valid only during
		// a Deliver call.
		static Enter enterMsg;
		static Exit exitMsg;
		static Stay stayMsg;
		static Enter2D enter2dMsg;
		static Exit2D exit2dMsg;
		static Stay2D stay2dMsg;
	}
}
