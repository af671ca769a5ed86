/*
 * Adds the source card's name to the usual trigger fields.
 */
using ZenviRen.Data;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.DuelScene
{
	public class SharpshootersArrowTriggerMessage : TriggerPresentationMessageBase
	{
		public string SourceCardName;
	}
}
