namespace Melvezo
{
	public partial class UnityComponent
	{
		private bool isInitialized;

		/// <summary>
		/// Dispatcher of a DispatcherNodeComponent on the same GameObject, if any.
		/// </summary>
		private Dispatcher nodeDispatcher;

		private NodeForwarder nodeForwarder = new NodeForwarder();
	}
}
