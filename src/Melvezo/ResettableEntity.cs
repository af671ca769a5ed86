/*
 * Resettable entity with no setup arguments; calling Setup again resets it, since Setup starts
 * with Cleanup every time.
 */
namespace Melvezo
{
public abstract class ResettableEntity : EntityBase, IResettableEntity
{
	protected abstract bool OnSetup();



	public void Setup()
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
