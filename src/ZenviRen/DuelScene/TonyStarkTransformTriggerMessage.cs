/*
 * Carries what the transform presentation shows: whether a transform happens, the shard count per
 * slot, and two card names.
 */
using UnityEngine;
using ZenviRen.Data;
using EvtaRel;
using Melvezo;
using DG.Tweening;

namespace ZenviRen.DuelScene
{
	public class TonyStarkTransformTriggerMessage : TriggerPresentationMessageBase
	{
		public bool IsTransform;
		public EnumDictionary<SlotEnum, int> SlotShardCount;
		public string OriginName;
		public string TargetName;
	}
}
