/*
 * UniClipboard is a static front that passes SetText and GetText to one IBoard held in a static
 * field. The board is built lazily on first use and then reused for every later call, so all
 * callers share that one instance.
 */
using UnityEngine;
using System.Runtime.CompilerServices;



public class UniClipboard
{
	private static IBoard _board;
	[MethodImpl(MethodImplOptions.NoInlining)]
	public UniClipboard()
	{
		
	}

	private static IBoard board
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			// First access creates an AndroidBoard, and later accesses return the cached one.
			if (_board == null)
			{
				_board = new AndroidBoard();
			}
			return _board;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static void SetText(string str)
	{
		board.SetText(str);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static string GetText()
	{
		return board.GetText();
	}

	internal static bool AlwaysTrue()
	{
		return true;
	}

	internal static bool AlwaysFalse()
	{
		return false;
	}
}
