/*
 * Declares three quest kinds, QuestGroup, Quest and Mission, as named enum values created once in
 * the static constructor, with raw names equal to their field names.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using SilvervineServerEngine;

namespace EvtaRel
{
	public class QuestType : EnumImpl<QuestType>
	{
		static QuestType()
		{
			QuestGroup = new QuestType("QuestGroup");
			Quest = new QuestType("Quest");
			Mission = new QuestType("Mission");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private QuestType(string name) : base(name) { }

		// ReSharper disable InconsistentNaming
		public static readonly QuestType QuestGroup;
		public static readonly QuestType Quest;
		public static readonly QuestType Mission;
		// ReSharper restore InconsistentNaming
	}
}
