/*
 * Answers GetMoneyQuery by reading the user's balance for one money type from the server data and
 * reporting the sum of its free and cash amounts.
 */
using Melvezo;
using MVTCG.Network;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using System.Security.Cryptography;
using IxmeZa;
using ZenviRen.Protocol;
using MVTCG;
using EvtaRel;
using ZenviRen.Sound;

namespace ZenviRen
{
	internal class MoneyModule : Module
	{
		#region queries
		public class GetMoneyQuery : QueryBase
		{
			public GetMoneyQuery(string key)
			{
				Key = key;
			}

			public string Key { get; set; }
			[QueryReply] public int Money;
		}
		#endregion

		[Injection] ServerDataModule serverData;

		[Handler] bool OnHandle(GetMoneyQuery msg)
		{
			// An unknown key reports the query as not handled and leaves Money unset.
			if (EnumImpl<MoneyType>.FromRawValue(msg.Key) == null)
				return false;

			msg.Money = 0;

			var row = serverData.User.Money.ReadByKey(EnumImpl<MoneyType>.FromRawValue(msg.Key));
			// A known type with no row still counts as handled and reports zero.
			if (row == null)
				return true;

			msg.Money = row.free + row.cash;
			return true;
		}
	}
}
