using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using EvtaRel;
using DG.Tweening;
using DuelDataAccess;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// Message type carrying the trigger for this step.
	/// </summary>
	public class NightmareSetLeaderHpHalfTriggerMessage : PresentationMessageBase
	{
		public TriggerPresentationData Trigger;
	}
	
	public class NightmareSetLeaderHpHalfTriggerShot : TriggerShotBase
	{
	}
}
