/*
 * Three ways a character box background is drawn: battlefield, color or image.
 */
namespace ZenviRen.Cutscene
{
	public enum CharacterBoxBackgroundType
	{
		BattlefieldBackground,
		Color,
		Image
	}
}
