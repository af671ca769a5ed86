/*
 * Declares the static field that holds an EditorControlLock instance.
 */
namespace Melvezo
{
	public partial class EditorControlLock
	{
		static EditorControlLock instance;
	}
}
