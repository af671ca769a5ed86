/*
 * Defines the four guild ranks as ordered enum values: Member 1, Elder 2, CoLeader 3 and Leader 4.
 * The comparison operators from OrderedEnumImpl rank them by these numbers; for example, Elder >=
 * Member holds because 2 >= 1.
 */
using System.Runtime.CompilerServices;
using SilvervineServerEngine;
using Newtonsoft.Json;

namespace EvtaRel
{
	[JsonConverter(typeof(CustomClassFieldConverter<GuildRank, string>))]
	public class GuildRank : OrderedEnumImpl<GuildRank>
	{
		static GuildRank()
		{
			Member = new GuildRank("Member", 1);
			Elder = new GuildRank("Elder", 2);
			CoLeader = new GuildRank("CoLeader", 3);
			Leader = new GuildRank("Leader", 4);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private GuildRank(string name, int order)
			: base(name, order)
		{
		}

		// ReSharper disable InconsistentNaming
		public static readonly GuildRank Member;
		public static readonly GuildRank Elder;
		public static readonly GuildRank CoLeader;
		public static readonly GuildRank Leader;
		// ReSharper restore InconsistentNaming
	}
}
