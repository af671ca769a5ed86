/*
 * Two yield kinds: action or UI.
 */
namespace ZenviRen.Cutscene
{
	public enum YieldType
	{
		Action,
		UI
	}
}
