// Stands in for RSG's C# promises (RSG.IPromise, RSG.Promise): a promise that really resolves, rejects and chains.
using System;
using System.Collections.Generic;

namespace RSG
{
    public enum PromiseState { Pending, Rejected, Resolved }

    /// <summary>
    /// Only part of RSG's IPromise: progress reporting, WithName and chaining helpers such as
    /// ThenAll and ThenRace are absent here.
    /// </summary>
    public interface IPromise
    {
        PromiseState CurState { get; }
        IPromise Then(Action onResolved);
        IPromise Then(Action onResolved, Action<Exception> onRejected);
        IPromise Then(Func<IPromise> onResolved);
        IPromise Then(Func<IPromise> onResolved, Action<Exception> onRejected);
        IPromise Catch(Action<Exception> onRejected);
        void Done();
        void Done(Action onResolved);
        void Done(Action onResolved, Action<Exception> onRejected);
        IPromise Finally(Action onComplete);
    }

    public interface IPendingPromise
    {
        void Resolve();
        void Reject(Exception ex);
    }

    public class Promise : IPromise, IPendingPromise
    {
        /// <summary>Where rejections that nobody handles go (Done with no handler).</summary>
        public static event EventHandler<ExceptionEventArgs> UnhandledException;

        public PromiseState CurState { get; private set; } = PromiseState.Pending;
        Exception rejection;
        List<Action> onResolve = new List<Action>();
        List<Action<Exception>> onReject = new List<Action<Exception>>();

        public Promise() { }
        public Promise(Action<Action, Action<Exception>> resolver)
        {
            try { resolver(Resolve, Reject); }
            catch (Exception e) { Reject(e); }
        }

        public static IPromise Resolved() { var p = new Promise(); p.Resolve(); return p; }
        public static IPromise Rejected(Exception ex) { var p = new Promise(); p.Reject(ex); return p; }

        public void Resolve()
        {
            if (CurState != PromiseState.Pending) throw new InvalidOperationException("A promise can be resolved only while it is pending; it is " + CurState + ".");
            CurState = PromiseState.Resolved;
            var handlers = onResolve; onResolve = null; onReject = null;
            foreach (var h in handlers) h();
        }

        public void Reject(Exception ex)
        {
            if (CurState != PromiseState.Pending) throw new InvalidOperationException("A promise can be rejected only while it is pending; it is " + CurState + ".");
            rejection = ex ?? new Exception("rejected");
            CurState = PromiseState.Rejected;
            var handlers = onReject; onResolve = null; onReject = null;
            foreach (var h in handlers) h(rejection);
        }

        void Subscribe(Action resolved, Action<Exception> rejected)
        {
            switch (CurState)
            {
                case PromiseState.Resolved: resolved(); break;
                case PromiseState.Rejected: rejected(rejection); break;
                default: onResolve.Add(resolved); onReject.Add(rejected); break;
            }
        }

        public IPromise Then(Action onResolved) => Then(onResolved, null);
        public IPromise Then(Action onResolved, Action<Exception> onRejected)
        {
            var next = new Promise();
            Subscribe(() =>
            {
                try { onResolved?.Invoke(); }
                catch (Exception e) { next.Reject(e); return; }
                next.Resolve();
            }, e =>
            {
                if (onRejected == null) { next.Reject(e); return; }
                try { onRejected(e); next.Resolve(); }
                catch (Exception e2) { next.Reject(e2); }
            });
            return next;
        }
        public IPromise Then(Func<IPromise> onResolved) => Then(onResolved, null);

        public IPromise Then(Func<IPromise> onResolved, Action<Exception> onRejected)
        {
            var next = new Promise();
            Subscribe(() =>
            {
                IPromise inner;
                try { inner = onResolved != null ? onResolved() : Resolved(); }
                catch (Exception e) { next.Reject(e); return; }
                if (inner == null) { next.Resolve(); return; }
                inner.Then(next.Resolve, next.Reject);
            }, e =>
            {
                if (onRejected == null) { next.Reject(e); return; }
                try { onRejected(e); next.Resolve(); }
                catch (Exception e2) { next.Reject(e2); }
            });
            return next;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var next = new Promise();
            Subscribe(next.Resolve, e =>
            {
                try { onRejected(e); next.Resolve(); }
                catch (Exception e2) { next.Reject(e2); }
            });
            return next;
        }

        public IPromise Finally(Action onComplete)
        {
            var next = new Promise();
            Subscribe(() => { onComplete(); next.Resolve(); }, e => { onComplete(); next.Reject(e); });
            return next;
        }

        public void Done() => Done(null, null);
        public void Done(Action onResolved) => Done(onResolved, null);
        /// <summary>
        /// Exceptions thrown by onResolved or onRejected are not caught here. They reach whoever
        /// settled the promise, or this call if the promise is already settled, whereas RSG routes
        /// them to UnhandledException.
        /// </summary>
        public void Done(Action onResolved, Action<Exception> onRejected)
        {
            Subscribe(() => onResolved?.Invoke(), e =>
            {
                if (onRejected != null) onRejected(e);
                else UnhandledException?.Invoke(this, new ExceptionEventArgs(e));
            });
        }

        /// <summary>Resolves when all resolve; rejects with the first rejection.</summary>
        public static IPromise All(IEnumerable<IPromise> promises)
        {
            var list = new List<IPromise>(promises);
            var all = new Promise();
            if (list.Count == 0) { all.Resolve(); return all; }
            int left = list.Count;
            foreach (var p in list)
                p.Then(() => { if (--left == 0 && all.CurState == PromiseState.Pending) all.Resolve(); },
                       e => { if (all.CurState == PromiseState.Pending) all.Reject(e); });
            return all;
        }
        public static IPromise All(params IPromise[] promises) => All((IEnumerable<IPromise>)promises);
    }

    public class ExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; }
        public ExceptionEventArgs(Exception exception) { Exception = exception; }
    }
}
