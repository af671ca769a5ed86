/*
 * Base class whose virtual hooks a concrete bootstrap overrides to set up the game, and most of
 * the defaults do nothing. [Preserve] stops Unity's code stripping from removing the type.
 */
using UnityEngine;
using UnityEngine.Scripting;

namespace Melvezo
{
	[Preserve]
	public abstract class Bootstrap : IBootstrap
	{
		protected Bootstrap ()
		{
		}

		public virtual void BeginHook ()
		{

		}

		public virtual void EndHook ()
		{

		}

		public virtual void InitializeSystem ()
		{
			// Add initializing in below order. Framework first, Game system next.
			Platform.Initialize ();

			// Framework's systems initializes here.
			GameSystem.Initialize ();
		}

		public virtual void InitializeEnvironment ()
		{

		}

		public virtual void InitializeAssemblyCatalog (AssemblyCatalog catalog)
		{

		}

		public virtual void InitializeSerializer (MessageSerializer serializer)
		{
			// Every type the assembly catalog finds for ITagSerializeRoutine is handed to the
			// serializer to parse, one at a time.
			var types = GameSystem.AssemblyCatalog.Find <ITagSerializeRoutine> ();

			foreach	(var type in types)			serializer.Parse (type);
		}

		public virtual void InitializeWatcher ()
		{
			GameSystem.Watcher.RegisterDevVariableGroups ();
		}

		public virtual void InitializeModule ()
		{

		}
	}
}
