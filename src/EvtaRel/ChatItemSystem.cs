/*
 * Builds or wraps a chat item of kind "system" that carries one subtype string, which SubType
 * reads back through ReadString(0).
 */
using System.Runtime.CompilerServices;
using SilvervineServerEngine;

namespace EvtaRel
{
	public class ChatItemSystem : GuildChatItem
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ChatItemSystem(Timestamp time, string subType) : base(new ChatItem("system", time, new string[] { subType }))
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ChatItemSystem(ChatItem item) : base(item)
		{
		}

		public string SubType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ReadString(0);
			}
		}
	}
}
