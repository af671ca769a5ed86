/*
 * Spawns a T from the shared pool and sets it up with one argument: cleanup, part injection,
 * OnSetup, and registration only when OnSetup returns true.
 */
namespace Melvezo
{
public abstract class PoolableEntity<T,T1> : PoolableEntityBase where T : EntityBase, new()
{
	protected abstract bool OnSetup(T1 arg1);



	public static T Spawn(T1 arg1)
	{
		T			e = (T)Pool.Spawn<T>();
		var pe = e as PoolableEntity<T,T1>;

		pe.Setup(arg1);
		return e;
	}

	private void Setup(T1 arg1)
	{
		Cleanup();
		
		EntitySystem.Inject(this);

		if (!OnSetup(arg1))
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
