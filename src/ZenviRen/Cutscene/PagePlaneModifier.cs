/*
 * Contract for changing a PagePlane; the plane is passed by ref, so the implementation may change
 * or replace the caller's value.
 */
namespace ZenviRen.Cutscene
{
	public interface PagePlaneModifier
	{
		void Modify(ref PagePlane plane);
	}
}
