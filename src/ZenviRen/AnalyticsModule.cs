/*
 * Reports analytics through Unity Analytics: on registration it sets the device identifier as user
 * id and gender as unknown, and each handled Event or PositionEvent message becomes one
 * CustomEvent call, carrying either its parameter dictionary or a single position.
 */
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.Analytics;

namespace ZenviRen
{
	public class AnalyticsModule : Module
	{
		public class Event : MessageBase
		{
			public string Name;

			/// <summary>
			/// Starts empty so senders can add parameters without creating the dictionary.
			/// </summary>
			public Dictionary<string, object> Params = new Dictionary<string, object>();
		}

		public class PositionEvent : MessageBase
		{
			public string Name;

			public Vector3 Position;
		}

		/// <summary>
		///     Called when registered.
		/// </summary>
		public override void OnRegistered()
		{
			Analytics.SetUserId(SystemInfo.deviceUniqueIdentifier);
			Analytics.SetUserGender(Gender.Unknown);
		}

		/// <summary>
		///     アナリティクスイベントをフラッシュする
		/// </summary>
		public void Flush()
		{
			Analytics.FlushEvents();
		}

		[Handler]
		private void Handler(Event msg)
		{
			Analytics.CustomEvent(msg.Name, msg.Params);
		}

		[Handler]
		private void Handler(PositionEvent msg)
		{
			Analytics.CustomEvent(msg.Name, msg.Position);
		}
	}
}
