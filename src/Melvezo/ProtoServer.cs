/*
 * Initializes the persistence system with a default Setting, so the key generator starts from seed
 * 0.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class ProtoServer
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InitializePersistencySystem()
		{
			PersistenceSystem.Setting s = new PersistenceSystem.Setting();
			PersistenceSystem.Initialize(s);
		}

	}
}
