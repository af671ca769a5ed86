using UnityEngine;

namespace Melvezo
{
	/// <summary>
	/// The inspector settings and boot state of InitialExecution, and the data of its Paused/Focused
	/// messages.
	/// </summary>
	public partial class InitialExecution
	{
		/// <summary>
		/// Bootstrap class to create, by its name in the script assembly; empty means the product
		/// name plus "Bootstrap".
		/// </summary>
		public string BootstrapName;

		/// <summary>
		/// Logs how long Awake took.
		/// </summary>
		public bool PrintBootTime;

		/// <summary>
		/// True from the start of Awake until the application quits.
		/// </summary>
		public static bool IsWorking { get; private set; }

		private IBootstrap bootstrap;
		private float awakingTime;

		public partial class Paused
		{
			public bool Pause;
		}

		public partial class Focused
		{
			public bool Focus;
		}
	}
}
