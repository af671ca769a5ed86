/*
 * Contract that switches to a state by name and returns a bool.
 */
namespace ZenviRen.UI.StateSelector
{
	public interface IStateSelector
	{
		bool Set(string name);
	}
}
