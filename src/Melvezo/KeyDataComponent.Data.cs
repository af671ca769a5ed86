namespace Melvezo
{
	public partial class KeyDataComponent
	{
		/// <summary>
		/// The key paths and values applied to the instance (see the usage above the class).
		/// </summary>
		public KeyData Data = new KeyData();
	}
}
