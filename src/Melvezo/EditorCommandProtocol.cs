/*
 * Message protocol for editor commands, with the default port that clients connect to.
 */
using UnityEngine;

namespace Melvezo
{
	
	public class EditorCommandProtocol : MessageProtocol
	{
        public const int	DEFAULT_PORT = 54321;
	}
}
