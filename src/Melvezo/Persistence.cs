/*
 * Declares the Save and Load request types, and Save carries a Target object.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class Persistence
	{
		public class Save : RequestBase
		{
			public object Target;
		}

		public class Load : RequestBase
		{
		}
	}
}
