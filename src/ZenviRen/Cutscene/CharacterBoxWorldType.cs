/*
 * World-map character box layouts; the world 1 trio has left-weighted and right-weighted forms.
 */
namespace ZenviRen.Cutscene
{
	public enum CharacterBoxWorldType
	{
		World1Duo,
		World1TrioLeftWeighted,
		World1TrioRightWeighted,
		World2Duo,
		World2Trio,
		World3,
		World4
	}
}
