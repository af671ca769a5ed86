/*
 * Runs presentation shots on a clock of its own. AddShot queues shots, Process builds each due
 * shot into timed messages, and Update advances the clock by the scaled frame delta and dispatches
 * messages whose time has passed. Shots play back to back, and BeginInterrupt/EndInterrupt nest,
 * parking waiting shots in interruptedShots until the outermost interrupt closes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Melvezo;

namespace ZenviRen.Presentation
{
    internal class SchedulerContext : IScheduler
    {
        public float TimeScele { get { return currentTimeScale; } }

        /// <summary>
        /// Shots held back while an interrupt is open; they return to shotQueue in the same order
        /// once the count falls back to zero.
        /// </summary>
        private readonly Queue<IPresentationShot> interruptedShots = new Queue<IPresentationShot>();
        private readonly TimelineList<PresentationMessageBase> messageQueue = new TimelineList<PresentationMessageBase>();
        private readonly Queue<IPresentationShot> shotQueue = new Queue<IPresentationShot>();
        /// <summary>
        /// One shared instance is placed at the end time of every shot.
        /// </summary>
        private readonly EndShotMessage endShotMsg = new EndShotMessage();

        private float currentTimeScale = 1;
        private int interruptMode = 0;
        private float elapsedSeconds = 0;
        /// <summary>
        /// Start time, on the elapsedSeconds clock, of the next shot; Process dequeues a shot only
        /// once the clock reaches it.
        /// </summary>
        private float nextProcessShotSeconds = 0;
        private float BeginInterruptElapsedSeconds = 0;

        private List<PresentationMessageBase> messagesToDispatch = new List<PresentationMessageBase>();
        private bool processing = false;

        public void Clear()
        {
            interruptedShots.Clear();
            shotQueue.Clear();
            messageQueue.Clear();
            currentTimeScale = 1.0f;
            BeginInterruptElapsedSeconds = 0.0f;
            elapsedSeconds = 0.0f;
            nextProcessShotSeconds = 0.0f;
            interruptMode = 0;
        }

        public void BeginInterrupt()
        {
            // Only the outermost BeginInterrupt moves waiting shots aside and saves the clock, so
            // nested calls keep the first saved time.
            bool needToBackup = (interruptMode == 0);
            interruptMode += 1;
            if (needToBackup) {
                while (shotQueue.Count > 0) {
                    interruptedShots.Enqueue(shotQueue.Dequeue());
                }
                BeginInterruptElapsedSeconds = elapsedSeconds;
            }
        }

        public void EndInterrupt()
        {
            interruptMode -= 1;
            if (interruptMode < 0) {
                Debug.LogError("BeginInterrupt/EndInterrupt 페어의 개수가 맞지 않습니다. 버그가 있습니다.");
            }
            // Runs on every EndInterrupt, nested ones included: the clock goes back to the saved
            // time while messages are pending, otherwise to 0.
            if (messageQueue.Count > 0) {
                elapsedSeconds = BeginInterruptElapsedSeconds;
            } else {
                elapsedSeconds = 0;
            }
            // The next shot will start at the key of the last entry in messageQueue, or at 0 when
            // it is empty.
            nextProcessShotSeconds = messageQueue.Count > 0 ? messageQueue.Last.Value.Key : 0;
            if (IsInteruppted() == false) {
                while (interruptedShots.Count > 0) {
                    shotQueue.Enqueue(interruptedShots.Dequeue());
                }
            }
        }

        public void Update(float gameDeltaSeconds)
        {
            // An Update that spent over 0.1 s of real time sets Time.timeScale to 0 below; the
            // next call restores it to 1 here.
            if (Time.timeScale == 0) {
                Time.timeScale = 1;
            }

            var before = Time.realtimeSinceStartup;
            var deltaSeconds = gameDeltaSeconds * currentTimeScale;
            elapsedSeconds += deltaSeconds;
            while (nextProcessShotSeconds <= elapsedSeconds || shotQueue.Count == 0 && messageQueue.Count== 0)
            {
                Process();

                // With both queues empty, the clock and the next start go back to 0, so the next
                // shot begins a fresh time line.
                if (shotQueue.Count == 0 && messageQueue.Count == 0 && elapsedSeconds > nextProcessShotSeconds) {
                    //처리된 것도 없고 남은 것도 없으면 강제탈출
                    elapsedSeconds = 0;
                    nextProcessShotSeconds = 0;
                    break;
                }

                // No shot waits and the pending messages are not yet due, so nothing more to do this frame.
                if (shotQueue.Count == 0 && messageQueue.Count > 0) {
                    break;
                }

                //무한루프 방지
                float gap = Time.realtimeSinceStartup - before;
                if (gap > 0.1f) {
                    Time.timeScale = 0;
                    break;
                }
            }
        }

        public void AddShot(IPresentationShot shot)
        {
            // While interrupted the shot only waits; otherwise Process runs at once, so a shot due
            // now is built and its passed messages dispatched without waiting for Update.
            if (IsInteruppted()) {
                interruptedShots.Enqueue(shot);
            } else {
                shotQueue.Enqueue(shot);
                Process();
            }
        }

        private void ProcessAndRemoveElapsed<T>(TimelineList<T> list, Action<T> action)
        {
            // Same walk as the message loop in Process, but each removed value goes to action at
            // once instead of being collected first.
            var next = list.First;
            for (var it = list.First; it != null; it = next) {
                var msg = it.Value;
                if (msg.Key >= elapsedSeconds) {
                    break;
                }
                next = it.Next;
                list.Remove(it);
                action(it.Value.Value);
            }
        }

        private bool IsInteruppted()
        {
            return interruptMode > 0;
        }

        private void Process()
        {
            //재귀적으로 Process가 들어오지 못하게 막음.
            //연쇄적으로 메세지가 추가될 경우 Process>Dispatch>Process>... 의 순서로
            //함수가 호출될 수 있는데, 이 경우 Graphic.SetVerticesDirty()등에의해
            //Native.Exception (NullReference) 오류가 발생함.
            if (processing)
                return;

            processing = true;

            // Example: with nextProcessShotSeconds 2, length 3 and AdditionalDelay 0.5, a message
            // keyed 1 lands at 3.5 and the end marker at 5.5, while the next shot starts at 5; the
            // delay shifts messages but not the following shot.
            while (nextProcessShotSeconds <= elapsedSeconds && shotQueue.Count > 0) {
                var shot = shotQueue.Dequeue();
                float length = shot.Build();
                foreach (var msg in shot.GetMessages()) {
                    messageQueue.Add(msg.Key + nextProcessShotSeconds + shot.AdditionalDelay, msg.Value);
                }
                messageQueue.Add(length + nextProcessShotSeconds + shot.AdditionalDelay, this.endShotMsg);
                nextProcessShotSeconds += length;
            }

            var next = messageQueue.First;
            for (var it = messageQueue.First; it != null; it = next) {
                var msg = it.Value;
                // A message is due only once elapsedSeconds is strictly past its key; at elapsed
                // 0, a message keyed 0 waits for the next advance.
                if (msg.Key >= elapsedSeconds) {
                    break;
                }
                next = it.Next;
                messageQueue.Remove(it);
                messagesToDispatch.Add(msg.Value);
            }

            // Dispatching after the walk keeps handlers from changing the list mid-walk; with
            // processing still set, any Process they trigger returns at once and their work waits
            // for a later call.
            foreach (var v in messagesToDispatch) {
                v.Dispatch(v.Filter);
            }

            messagesToDispatch.Clear();
            processing = false;
        }

        [Handler]
        void OnTimeJump(PresentationTimeJumpMessage msg)
        {
            elapsedSeconds += msg.JumpSeconds;
        }

        [Handler]
        void OnChangeTimeScale(PresentationChangeTimeScaleMessage msg)
        {
            currentTimeScale = msg.TimeScale;
        }

        private class EndShotMessage : PresentationMessageBase
        {
        }
    }
}
