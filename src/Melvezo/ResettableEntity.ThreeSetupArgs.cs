/*
 * Resettable entity set up with three arguments; a false OnSetup triggers OnCleanup and Uninject,
 * leaving it unregistered and without setting IsInitialized.
 */
namespace Melvezo
{
public abstract class ResettableEntity<T1,T2,T3> : EntityBase, IResettableEntity<T1,T2,T3>
{
	protected abstract bool OnSetup(T1 arg1, T2 arg2, T3 arg3);



	public void Setup(T1 arg1, T2 arg2, T3 arg3)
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
