/*
 * Issues IdKey values from one SyncLong counter. SetSeed repositions the counter, and each
 * Generate wraps whatever Seed.Increase() returns.
 */
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class IdKeyGenerator
	{
		public SyncLong Seed;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IdKeyGenerator(long seed = 0)
		{
			Seed = new SyncLong(seed);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetSeed(long seed)
		{
			Seed.Set(seed);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IdKey Generate()
		{
			return new IdKey(Seed.Increase());
		}
	}
}
