/*
 * Three-argument variant of the pooled spawn: Spawn takes a T from the shared pool, and Setup
 * injects parts, runs OnSetup and registers the entity only on success.
 */
namespace Melvezo
{
public abstract class PoolableEntity<T,T1,T2,T3> : PoolableEntityBase where T : EntityBase, new()
{
	protected abstract bool OnSetup(T1 arg1, T2 arg2, T3 arg3);



	public static T Spawn(T1 arg1, T2 arg2, T3 arg3)
	{
		T			e = (T)Pool.Spawn<T>();
		var pe = e as PoolableEntity<T,T1,T2,T3>;

		pe.Setup(arg1, arg2, arg3);
		return e;
	}

	private void Setup(T1 arg1, T2 arg2, T3 arg3)
	{
		Cleanup();
		
		EntitySystem.Inject(this);

		if (!OnSetup(arg1, arg2, arg3))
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
