/*
 * Shared base type that marks a message as a presentation message.
 */
using EvtaRel;
using EvtaRel.Data;
using UnityEngine;
using Melvezo;

namespace ZenviRen.Presentation
{
	public class PresentationMessageBase : MessageBase
	{
	}
}
