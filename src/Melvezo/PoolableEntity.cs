/*
 * Spawns a pooled T with no setup arguments; the entity is returned even when OnSetup fails, and
 * in that case it stays unregistered.
 */
namespace Melvezo
{
public abstract class PoolableEntity<T> : PoolableEntityBase where T : EntityBase, new()
{
	protected abstract bool OnSetup();



	public static T Spawn()
	{
		T			e = (T)Pool.Spawn<T>();
		(e as PoolableEntity<T>).Setup();

		return e;
	}

	private void Setup()
	{
		Cleanup();
		
		EntitySystem.Inject(this);

		if (!OnSetup())
		{
			OnCleanup();
			EntitySystem.Uninject(this);
			return;
		}
		EntitySystem.Register(this);
		IsInitialized = true;
	}
}
}
