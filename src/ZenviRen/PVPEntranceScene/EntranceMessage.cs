/*
 * Defines the messages sent during the PVP entrance sequence, all nested under one shared base
 * type.
 */
using ZenviRen.DuelScene;
using EvtaRel.Duel;
using Melvezo;

namespace ZenviRen.PVPEntranceScene
{
	public class EntranceMessage : MessageBase
	{
		public class PVPEntranceStart : EntranceMessage
		{
			public DuelSceneParameter DuelSceneParameter;

			public DuelParameter DuelParameter;

			public bool DelayedStartDebug;

			public ChallengeDuelSceneParameter.TierInfo MyTierInfo;

			public ChallengeDuelSceneParameter.TierInfo OpponentTierInfo;
		}

		public class PVPEntranceReady : EntranceMessage
		{
			/// <summary>
			/// Readiness flags for the sequence and for the duel scene, plus whether the duel has
			/// already begun.
			/// </summary>
			public bool SequenceReady;

			public bool DuelSceneReady;

			public bool DuelStarted;
		}

		public class DuelSceneInitReady : EntranceMessage
		{
		}

		public class SlotEffectEnd : EntranceMessage
		{
		}
	}
}
