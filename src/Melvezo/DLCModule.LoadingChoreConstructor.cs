using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public partial class DLCModule
	{
		partial class LoadingChore
		{
			/// <summary>
			/// Loads the DLC's list and contents; the request is kept to be answered when loading ends.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public LoadingChore(LoadedDLC dlc, LoadRequest req)
			{
				DLC = dlc;
				requests = new List<LoadRequest> { req };
				progressMsg = new DownloadProgress();
			}
		}
	}
}
