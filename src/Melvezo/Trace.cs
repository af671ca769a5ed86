/*
 * Routes all static logging calls to one replaceable ITracer held in a static field. The static
 * constructor installs a UnityTracer, so messages reach the Unity console until SetTracer swaps in
 * another sink, such as NullTracer to silence output. Each Info, Warning, Error and Exception
 * method forwards its arguments unchanged to the current tracer. DebugLog adds optional rich-text
 * coloring, and HighlightColor produces the color string it takes.
 */
using System;
using System.Runtime.CompilerServices;
using Debug = UnityEngine.Debug;
namespace Melvezo
{
    public class Trace
    {
        /// <summary>
        /// Current sink, shared by every caller and every thread, so SetTracer affects all later
        /// calls.
        /// </summary>
        private static ITracer tracer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Trace()
        {
            tracer = new UnityTracer();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Trace()
        {
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetTracer(Trace.ITracer tracer_)
        {
            // The argument is not checked, so passing null makes every later logging call throw
            // NullReferenceException.
            tracer = tracer_;
        }

        /// <summary>
        /// Debug-only log line; color is a rich-text color such as HighlightColor returns.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DebugLog(string str, string color = null)
        {
            // Under the Conditional attribute, a call and its argument evaluation are removed
            // entirely unless DEBUG is defined where the call is made. A color of "#FF0000FF"
            // wraps the text as <color=#FF0000FF>text</color>.
            tracer.Info(color == null ? str : "<color=" + color + ">" + str + "</color>");
        }

        /// <summary>
        /// The color as a rich-text "#RRGGBBAA" string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string HighlightColor(UnityEngine.Color color)
        {
            // The implicit Color32 conversion scales each 0–1 channel to a byte, so (1, 0.2, 0, 1)
            // becomes 255, 51, 0, 255 and formats as "#FF3300FF".
            UnityEngine.Color32 c = color;
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", c.r, c.g, c.b, c.a);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Info(string str)
        {
            tracer.Info(str);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Info(string format, params object[] args)
        {
            tracer.Info(format, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Warning(string str)
        {
            tracer.Warning(str);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Warning(string format, params object[] args)
        {
            tracer.Warning(format, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Error(string str)
        {
            tracer.Error(str);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Error(string format, params object[] args)
        {
            tracer.Error(format, args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Exception(System.Exception e)
        {
            tracer.Exception(e);
        }

        public interface ITracer
        {
            void Info(string str);
            void Info(string format, params object[] args);
            void Warning(string str);
            void Warning(string format, params object[] args);
            void Error(string str);
            void Error(string format, params object[] args);
            void Exception(System.Exception e);
        }
    }

}
