/*
 * Battlefield layouts for character boxes, with duo and trio forms for the first two battlefields.
 */
namespace ZenviRen.Cutscene
{
	public enum CharacterBoxBattlefieldType
	{
		Battlefield1Duo,
		Battlefield1Trio,
		Battlefield2Duo,
		Battlefield2Trio,
		Battlefield3,
		Battlefield4
	}
}
