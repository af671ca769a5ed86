/*
 * Makes the console tracer usable from several threads by forwarding every call to one private
 * ConsoleTracer while holding a per-instance lock. This keeps the prefix, text and color change of
 * one message from interleaving with another message.
 */
using System;

namespace Melvezo
{
    public class ConsoleTracerMT : Trace.ITracer
    {
        /// <summary>
        /// lockObj must be set before the first call; a null lockObj makes lock throw.
        /// </summary>
        private object lockObj = new object();
        /// <summary>
        /// Only this wrapper's calls are serialized; other ConsoleTracer instances or direct
        /// Console writes are not covered by the lock.
        /// </summary>
        private ConsoleTracer tracer = new ConsoleTracer();

        public void Info(string str)
        {
            lock (lockObj)
            {
                tracer.Info(str);
            }
        }

        public void Info(string format, params object[] args)
        {
            lock (this.lockObj)
            {
                tracer.Info(format, args);
            }
        }

        public void Warning(string str)
        {
            lock (this.lockObj)
            {
                tracer.Warning(str);
            }
        }

        public void Warning(string format, params object[] args)
        {
            lock (this.lockObj)
            {
                tracer.Warning(format, args);
            }
        }

        public void Error(string str)
        {
            lock (this.lockObj)
            {
                tracer.Error(str);
            }
        }

        public void Error(string format, params object[] args)
        {
            lock (this.lockObj)
            {
                tracer.Error(format, args);
            }
        }

        public void Exception(Exception e)
        {
            lock (this.lockObj)
            {
                tracer.Exception(e);
            }
        }
    }
}
