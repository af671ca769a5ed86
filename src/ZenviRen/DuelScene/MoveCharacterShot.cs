namespace ZenviRen.DuelScene
{
	/// <summary>
	/// Move step that adds nothing to the base class.
	/// </summary>
	public class MoveCharacterShot : MoveCharacterShotBase
	{
	}
}
