/*
 * EditorBoard reads and writes clipboard text directly through Unity's
 * GUIUtility.systemCopyBuffer, so both calls act on the system clipboard as Unity exposes it; its
 * constructor does no work.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

internal class EditorBoard : IBoard
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	public EditorBoard()
	{
		
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetText(string str)
	{
		GUIUtility.systemCopyBuffer = str;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public string GetText()
	{
		return GUIUtility.systemCopyBuffer;
	}
}
