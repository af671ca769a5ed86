/*
 * Internal sequencing modes: append or join.
 */
namespace ZenviRen.UI.StateSelector
{
	internal enum SeqType
	{
		Append,
		Join
	}
}
