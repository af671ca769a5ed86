namespace Melvezo
{
	public partial class DispatcherNodeComponent
	{
		/// <summary>
		/// The local dispatcher of this node; initialized on first use.
		/// </summary>
		Dispatcher dispatcher = new Dispatcher();
		bool isInitialized;
	}
}
