/*
 * Writes trace messages to the console, each prefixed with a level tag: [I] for info, [W] in dark
 * yellow for warnings and [E] in yellow for errors. Exceptions are written in yellow as the
 * exception type name, message and stack trace. Every colored method saves the current foreground
 * color and restores it after writing.
 */
using System;

namespace Melvezo
{
    public class ConsoleTracer: Trace.ITracer
    {
        public void Info( string str )
        {
            // Prefix and message are written by two separate calls, so output from another thread
            // can land between them; ConsoleTracerMT serializes these calls.
            Console.Write("[I] ");
            Console.WriteLine( str );
        }
        
        public void Info( string format, params object[] args )
        {
            Console.Write( "[I] " );
            // Console.WriteLine formats with args, so a placeholder index beyond args.Length or a
            // stray brace in format throws FormatException.
            Console.WriteLine( format, args );
        }
            
        public void Warning( string str )
        {
            ConsoleColor old = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.DarkYellow;
            Console.Write( "[W] " );
            Console.WriteLine( str );
            Console.ForegroundColor = old;
        }
        
        public void Warning( string format, params object[] args )
        {
            ConsoleColor old = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.DarkYellow;
            Console.Write( "[W] " );
            Console.WriteLine( format, args );
            Console.ForegroundColor = old;
        }
        
        public void Error( string str )
        {
            ConsoleColor old = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.Write( "[E] " );
            Console.WriteLine( str );
            Console.ForegroundColor = old;
        }
        
        public void Error( string format, params object[] args )
        {
            ConsoleColor old = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.Write( "[E] " );
            Console.WriteLine( format, args );
            Console.ForegroundColor = old;
        }
        
        public void Exception( Exception e )
        {
            ConsoleColor old = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Yellow;
            // There is no [E] prefix here; the exception's type name takes the tag's place.
            Console.WriteLine( "[{0}] {1}", e.GetType().Name, e.Message );
            Console.WriteLine( e.StackTrace );
            Console.ForegroundColor = old;
        }
    }
}
