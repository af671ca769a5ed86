/*
 * Internal tween kinds: alpha, color, move, scale and rotation variants, and two shakes.
 */
namespace ZenviRen.UI.StateSelector
{
	internal enum TweenType
	{
		Alpha,
		Color,
		Move,
		MoveX,
		MoveY,
		Scale,
		ScaleX,
		ScaleY,
		Rotation,
		ShakeScale,
		ShakePosition
	}
}
