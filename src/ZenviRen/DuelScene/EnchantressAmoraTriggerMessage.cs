/*
 * Message for the EnchantressAmora trigger, carrying the card transforms the effect acts on.
 */
using System.Collections.Generic;
using UnityEngine;


using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
	public class EnchantressAmoraTriggerMessage : TriggerPresentationMessageBase
	{
        public List<Transform> TargetCards;
    }
}
