/*
 * Contract for objects with a parameterless Parse step.
 */
namespace ZenviRen
{
	public interface IParsable
	{
		void Parse();
	}
}
