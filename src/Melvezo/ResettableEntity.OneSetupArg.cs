/*
 * Entity reused in place: Setup with one argument cleans it, injects parts, and registers it only
 * when OnSetup returns true.
 */
namespace Melvezo
{
public abstract class ResettableEntity<T1> : EntityBase, IResettableEntity<T1>
{
	protected abstract bool OnSetup(T1 arg1);



	public void Setup(T1 arg1)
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
