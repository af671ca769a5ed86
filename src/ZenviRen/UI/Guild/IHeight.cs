/*
 * Contract for anything that exposes a read-only float Height.
 */
namespace ZenviRen.UI.Guild
{
	public interface IHeight
	{
		float Height { get; }
	}
}
