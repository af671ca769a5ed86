/*
 * Spawns a pooled T and runs the two-argument setup; when OnSetup returns false, OnCleanup and
 * Uninject undo the injection, and the entity is still returned unregistered.
 */
namespace Melvezo
{
public abstract class PoolableEntity<T,T1,T2> : PoolableEntityBase where T : EntityBase, new()
{
	protected abstract bool OnSetup(T1 arg1, T2 arg2);



	public static T Spawn(T1 arg1, T2 arg2)
	{
		T			e = (T)Pool.Spawn<T>();
		var pe = e as PoolableEntity<T,T1,T2>;

		pe.Setup(arg1, arg2);
		return e;
	}

	private void Setup(T1 arg1, T2 arg2)
	{
		Cleanup();
		
		EntitySystem.Inject(this);

		if (!OnSetup(arg1, arg2))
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
