using DG.Tweening;
using UnityEngine;


namespace ZenviRen.DuelScene
{
	/// <summary>
	/// Step for a hit on a leader; it lasts the leader hit time.
	/// </summary>
	public class PlayLeaderHitShot : PresentationShotBase
	{
		public PlayLeaderHitShot(EvtaRel.PlayerNo playerNo)
		{
			messages.Add(duration, new ZenviRen.Presentation.HitLeaderMessage { Player = playerNo });
			duration += ZenviRen.Data.DB.PresentationDataRepository.Data.Leader.LeaderHitDuration;
		}
	}
}
