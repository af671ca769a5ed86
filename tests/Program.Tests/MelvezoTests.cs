/*
 * Tests framework pieces one at a time: a lingering update re-armed from its own action, a delayed
 * queue whose handler cancels the message being sent, a Cord dispatching its own delayed message,
 * handler registration by method, part injection with a self-typed part, and a catalog that fills
 * a by-name member when that type is registered later. Each test builds its own dispatcher, queue
 * or catalog where it uses one, so no state passes between tests.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Melvezo;
using Xunit;

namespace Program.Tests
{
    /// <summary>The framework's timers and delayed messages, on their own.</summary>
    public class MelvezoTests
    {
        public class Ping : MessageBase
        {
        }

        private class PingReceiver
        {
            public int Count;

            public void OnPing(Ping msg) => ++Count;
        }

        /// <summary>
        /// Registers a handler and then schedules a Ping 0.1f ahead, and the handler sets Pinged so
        /// the test thread can wait on it.
        /// </summary>
        private class SelfPingingCord : Cord
        {
            public readonly ManualResetEventSlim Pinged = new ManualResetEventSlim();

            protected override void OnInitialize()
            {
                Dispatcher.RegisterHandler<Ping>(_ => Pinged.Set());
                DelayedDispatch(0.1f, new Ping());
            }
        }

        private class Chain : EntityBase
        {
            /// <summary>
            /// The part is of the entity's own type, which is the case the injection test checks.
            /// </summary>
            [Part] public Chain Next;

            protected override void OnCleanup()
            {
            }
        }

        private class Target
        {
        }

        private class Waiter
        {
            /// <summary>
            /// The '+' is the CLR form for a nested type name, matching Target nested in
            /// MelvezoTests.
            /// </summary>
            [Injection(PostInject = true, TypeName = "Program.Tests.MelvezoTests+Target")] public object Found;
        }

        [Fact]
        public void ALingeredUpdateThatRearmsItselfFromItsActionFiresAgain()
        {
            int fired = 0;
            LingeredUpdate update = null;
            // update is declared null first so the lambda can refer to it, and it re-arms only on
            // its first firing.
            update = new LingeredUpdate(() => { if (++fired == 1) update.Reset(1f); }, 1f);

            // Each 1f update reaches the 1f interval, so with the re-arm there are two firings in
            // total.
            update.Update(1f);
            update.Update(1f);

            Assert.Equal(2, fired);
        }

        [Fact]
        public void ADelayedMessageWhoseHandlerCancelsItDoesNotTakeTheNextDueMessageWithIt()
        {
            var dispatcher = new Dispatcher();
            dispatcher.Initialize();
            var queue = new DelayedMessageQueue();
            var seen = new List<Ping>();
            // The handler cancels the very message it receives, and the second message must still
            // be dispatched.
            dispatcher.RegisterHandler<Ping>(msg => { seen.Add(msg); queue.Cancel(msg); });
            var (first, second) = (new Ping(), new Ping());
            // Both due times are a second in the past, so one DispatchAll sends both messages.
            queue.EnqueueDispatch(DateTime.Now.AddSeconds(-1), null, first);
            queue.EnqueueDispatch(DateTime.Now.AddSeconds(-1), null, second);

            queue.DispatchAll(dispatcher);

            Assert.Equal(new[] { first, second }, seen);
        }

        [Fact]
        public void ACordThatWaitsForMessagesDispatchesItsOwnDelayedMessageWhenItIsDue()
        {
            var cord = new SelfPingingCord();
            cord.Run();

            // Waits at most five seconds so a missing dispatch fails the test instead of hanging
            // it.
            Assert.True(cord.Pinged.Wait(TimeSpan.FromSeconds(5)));
            cord.Stop();
        }

        [Fact]
        public void AHandlerRegisteredByItsMethodReceivesItsMessageUntilUnregistered()
        {
            var dispatcher = new Dispatcher();
            dispatcher.Initialize();
            var receiver = new PingReceiver();
            var method = typeof(PingReceiver).GetMethod(nameof(PingReceiver.OnPing));

            dispatcher.Register(receiver, method, null);
            dispatcher.Dispatch(null, new Ping());
            // Unregister must report success, and the second Ping must then not reach the
            // receiver, leaving Count at 1.
            Assert.True(dispatcher.Unregister(receiver, method, null));
            dispatcher.Dispatch(null, new Ping());

            Assert.Equal(1, receiver.Count);
        }

        [Fact]
        public void AnEntityWithAPartOfItsOwnTypeGetsThatPartConstructed()
        {
            var chain = new Chain();

            new PartCatalog().Inject(chain);

            Assert.NotNull(chain.Next);
        }

        [Fact]
        public void AMemberWaitingForATypeByNameIsFilledWhenThatTypeIsFirstRegistered()
        {
            var dispatcher = new Dispatcher();
            dispatcher.Initialize();
            var catalog = new TypeCatalog();
            catalog.Initialize(dispatcher);
            var (waiter, target) = (new Waiter(), new Target());
            // The waiter is injected before Target is registered, so Found can only be filled by
            // the later Register call.
            catalog.Inject(waiter);

            // Register runs on a task with a five-second limit so a blocked registration fails
            // rather than stalls.
            Assert.True(Task.Run(() => catalog.Register(target)).Wait(TimeSpan.FromSeconds(5)));
            Assert.Same(target, waiter.Found);
        }
    }
}
