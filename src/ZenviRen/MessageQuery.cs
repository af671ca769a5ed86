/*
 * Parses friend notifications from JSON arrays of the form [type, name]. "invited" yields a
 * FriendInvitedMessage and "accepted" yields a FriendAcceptedMessage, each holding the second
 * element as its name, and any other type string throws. HasFriendRequestQuery carries a single
 * bool marked as the query's reply.
 */
using Melvezo;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.CompilerServices;

namespace ZenviRen
{
	public class FriendMessage : MessageBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static FriendMessage Parse(string msg)
		{
			JArray jArray = JArray.Parse(msg);
			string messageType = jArray[0].Value<string>();
			if (messageType == "invited")
			{
				return new FriendInvitedMessage(jArray[1].Value<string>());
			}
			if (messageType == "accepted")
			{
				return new FriendAcceptedMessage(jArray[1].Value<string>());
			}
			// The type comparison is exact and case-sensitive, so anything else, including
			// "Invited", ends here.
			throw new Exception("알 수 없는 메시지 타입");
		}
	}

	public class FriendInvitedMessage : FriendMessage
	{
		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FriendInvitedMessage(string name)
		{
			Name = name;
		}
	}

	public class FriendAcceptedMessage : FriendMessage
	{
		public string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get;
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FriendAcceptedMessage(string name)
		{
			Name = name;
		}
	}

	public class HasFriendRequestQuery : QueryBase
	{
		[QueryReply]
		public bool HasFriendRequest;
	}
}
