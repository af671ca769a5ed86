/*
 * Resettable entity set up in place with two arguments: cleanup, part injection, OnSetup, then
 * registration and IsInitialized only on success.
 */
namespace Melvezo
{
public abstract class ResettableEntity<T1,T2> : EntityBase, IResettableEntity<T1,T2>
{
	protected abstract bool OnSetup(T1 arg1, T2 arg2);



	public void Setup(T1 arg1, T2 arg2)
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
