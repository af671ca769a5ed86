using DG.Tweening;
using DuelDataAccess;
using UnityEngine;


namespace ZenviRen.DuelScene
{
	/// <summary>
	/// Step for a hit on a leader.
	/// </summary>
	public class PlayLeaderHitShot : ZenviRen.Presentation.PresentationShotBase
	{
	}
}
