/*
 * Builds typed guild messages from server text shaped as a JSON array. The first element names the
 * type, and a static string-to-index table, built on the first call and reused, selects which
 * subclass to create. Later elements fill that subclass's payload fields, but only when the array
 * is long enough, so shorter arrays give messages with default values. Any type string not in the
 * table throws. DonationUser is a separate record of one donor's id, name, card, count, image and
 * level.
 */
using Melvezo;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine;
using System;
using System.Collections.Generic;

namespace ZenviRen
{
	class GuildMessage : MessageBase
	{
		static Dictionary<string, int> typeIndexDic;
		public GuildMessage() : base() { }

		public static GuildMessage Parse(String msg)
		{
			// JArray.Parse throws when the text is not a JSON array.
			var root = JArray.Parse(msg);
			var typeString = root[0].Value<String>();
			if (typeString == null)
				throw new Exception("알 수 없는 메시지 타입: " + typeString);

			if (typeIndexDic is null)
			{
				var typeIndexMap = new Dictionary<string, int>(8);

				typeIndexMap.Add("accepted", 0);
				typeIndexMap.Add("kicked", 1);
				typeIndexMap.Add("rejected", 2);
				typeIndexMap.Add("level_and_exp_changed", 3);
				typeIndexMap.Add("join_requested", 4);
				// Requested, canceled and rejected joins share index 4, so all three produce
				// GuildJoinRequestedMessage carrying the current request count.
				typeIndexMap.Add("join_canceled", 4);
				typeIndexMap.Add("join_rejected", 4);
				typeIndexMap.Add("card_donated", 5);
				typeIndexDic = typeIndexMap;
			}

			if (typeIndexDic.TryGetValue(typeString, out var typeIndex))
			{
				switch (typeIndex)
				{
					case 0: return new GuildAcceptedMessage();
					case 1: return new GuildKickedMessage();
					case 2: return new GuildJoinRejectMessage();
					case 3:
						// ["level_and_exp_changed", 5, 1200] gives Level 5 and Exp 1200, while a
						// shorter array leaves both at 0.
						if (root.Count < 3)
							return new GuildLevelExpUpMessage();
						else
						{
							var message = new GuildLevelExpUpMessage();
							message.Level = root[1].Value<int>();
							message.Exp = root[2].Value<int>();
							return message;
						}
					case 4:
						// ["join_requested", 3] sets JoinRequestCount to 3, and without the second
						// element it stays 0.
						if (root.Count < 2)
							return new GuildJoinRequestedMessage();
						else
						{
							var message = new GuildJoinRequestedMessage();
							message.JoinRequestCount = root[1].Value<int>();
							return message;
						}
					case 5:
						if (root.Count < 2)
							return new GuildCardDonatedMessage();
						else
						{
							var message = new GuildCardDonatedMessage();
							// The second element must be a JSON object, or the cast throws
							// InvalidCastException.
							message.Patch = ((JObject)root[1]).ToObject<SilvervineServerEngine.DocumentPatch>();
							return message;
						}
				}
			}
			// Reached for any type string that is not a key in the table.
			throw new Exception("알 수 없는 메시지 타입: " + typeString);
		}
	}

	class GuildAcceptedMessage : GuildMessage
	{
		public GuildAcceptedMessage() : base()
		{
		}
	}

	class GuildKickedMessage : GuildMessage
	{
		public GuildKickedMessage() : base()
		{
		}
	}

	class GuildJoinRejectMessage : GuildMessage
	{
		public GuildJoinRejectMessage() : base()
		{
		}
	}

	class GuildLevelExpUpMessage : GuildMessage
	{
		public int Level;
		public int Exp;
		public GuildLevelExpUpMessage() : base()
		{
		}
	}

	class GuildJoinRequestedMessage : GuildMessage
	{
		public int JoinRequestCount;
		public GuildJoinRequestedMessage() : base()
		{
		}
	}

	class GuildCardDonatedMessage : GuildMessage
	{
		public SilvervineServerEngine.DocumentPatch Patch;
		public GuildCardDonatedMessage() : base()
		{
		}
	}

	public class DonationUser
	{
		public long UserId;
		public string UserName;
		public string CardName;
		public int DonationCount;
		public string ProfileImage;
		public int UserLevel;
	}
}
