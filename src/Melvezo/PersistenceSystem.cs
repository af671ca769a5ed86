/*
 * Static persistence state. Initialize seeds the shared key generator once and sets the flag.
 * Terminate then waits for that flag to be cleared.
 */
using System.Threading;
using System.Runtime.CompilerServices;

namespace Melvezo
{
	public class PersistenceSystem
	{
		public class Setting
		{
			public long KeySeed;
		}
		
		public static IdKeyGenerator KeyGen = new IdKeyGenerator();

		public class TerminateCall : MessageBase
		{
		}

		public static bool IsInitialized { get; private set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Initialize(Setting setting)
		{
			// A repeated Initialize leaves the seed unchanged and returns false.
			if (IsInitialized)
			{
				return false;
			}

			KeyGen.SetSeed(setting.KeySeed);
			IsInitialized = true;
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool RequestTerminate()
		{
			if (!IsInitialized)
			{
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Terminate()
		{
			// Terminate returns at once when the system was never initialized.
			if (!RequestTerminate())
				return;

			float st = TimeEx.RealtimeSinceStartup;
			// Loops, yielding with Sleep(0), until Cleanup clears IsInitialized or more than 3
			// seconds of real time have passed.
			while (IsInitialized)
			{
				float et = TimeEx.RealtimeSinceStartup;
				var delta = et - st;
				if (delta > 3.0f)
					break;
				Thread.Sleep(0);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void Cleanup()
		{
			IsInitialized = false;
		}
	}

}
