/*
 * Wraps a SilvervineConnection as the RPC base and keeps it so subclasses can call PerformIO.
 */
using ZenviRen.Connect;
using Melvezo;
using UnityEngine;

namespace MVTCG.Network
{
	internal class RPC : ZenviRen.Protocol.SilvervineRPC
	{
		protected readonly SilvervineConnection Connection;

		public RPC(SilvervineConnection connection) : base(connection)
		{
			Connection = connection;
		}

		public void PerformIO()
		{
			Connection.PerformIO();
		}
	}
}
