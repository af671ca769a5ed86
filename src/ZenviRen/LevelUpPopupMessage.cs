/*
 * Asks for the level-up popup, with close callback and layer choice.
 */
using System;
using Melvezo;

namespace ZenviRen
{
	public class LevelUpPopupMessage : MessageBase
	{
		public Action OnClickClose;
		public bool UseTopmostLayer;
	}
}
