namespace Melvezo
{
	public partial class ModuleSetup
	{
		/// <summary>
		/// Module class registered while this object lives; empty does nothing.
		/// </summary>
		public string ModuleName;
	}
}
