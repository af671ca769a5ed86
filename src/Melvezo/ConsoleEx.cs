/*
 * Saves and restores the console's foreground and background colors on a shared static stack. Each
 * PushTextColor overload stores the current pair before applying any new color, and PopColor
 * restores the pair, so calls must be paired like brackets.
 */
using System;
using System.Collections.Generic;

namespace Melvezo
{
    public static class ConsoleEx
    {
		struct TextColor
		{
			public ConsoleColor FgColor;
			public ConsoleColor BgColor;
		};

		private static Stack<TextColor> colors = new Stack<TextColor>();

		public static void PushTextColor()
		{
			TextColor color = new TextColor();
			color.FgColor = Console.ForegroundColor;
			color.BgColor = Console.BackgroundColor;

			colors.Push(color);
		}

		public static void PushTextColor(ConsoleColor fgColor)
		{
			PushTextColor();
			Console.ForegroundColor = fgColor;
		}

		public static void PushTextColor(ConsoleColor fgColor, ConsoleColor bgColor)
		{
			PushTextColor();
			Console.ForegroundColor = fgColor;
			Console.BackgroundColor = bgColor;
		}

		public static void PopColor()
		{
			// Calling this without a matching push empties nothing and throws
			// InvalidOperationException from Stack.Pop.
			var color = colors.Pop();

			Console.ForegroundColor = color.FgColor;
			Console.BackgroundColor = color.BgColor;
		}
    }
}
