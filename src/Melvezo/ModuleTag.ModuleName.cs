namespace Melvezo
{
	public partial class ModuleTag
	{
		/// <summary>
		/// Module class registered by Register and removed by Unregister; empty means none.
		/// </summary>
		public string ModuleName;
	}
}
