/*
 * Builds a presentation shot as a timeline of messages keyed by time, with a running duration.
 * Append places a child shot's messages after the current duration and then extends it. Merge
 * places them at a given start time, leaves duration unchanged, and returns the child's end time.
 * Build reports duration plus AdditionalDelay.
 */
using UnityEngine;
using EvtaRel.Duel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public abstract class PresentationShotBase : IPresentationShot
    {
        #region AdditionalDelay
        public float AdditionalDelay { get; set; }
        #endregion

        #region GroupNameOfShot
        public string ShotGroupName { get; set; }
        public ShotGroupType ShotGroupType { get; set; }
        #endregion

        protected float duration;
        public float Duration { get { return duration; } }
        protected readonly TimelineList<PresentationMessageBase> messages =
            new TimelineList<PresentationMessageBase>();

        public virtual float Build() { return duration + AdditionalDelay; }
        public TimelineList<PresentationMessageBase> GetMessages() { return messages; }

        protected void Append<T>(T shot)
            where T : IPresentationShot
        {
            // This is captured before the add so that child messages are offset by where the child
            // starts. For example, with duration 2 and a child building to 3, a child message at 1
            // lands at 3 and duration becomes 5.
            float durationBefore = duration;
            duration += shot.Build();
            var messages = shot.GetMessages();
            foreach (var pair in messages)
            {
                this.messages.Add(pair.Key + durationBefore, pair.Value);
            }
        }

        protected float Merge(PresentationShotBase shot, float startTime)
        {
            float duration = shot.Build();
            foreach (var pair in shot.GetMessages())
            {
                messages.Add(startTime + pair.Key, pair.Value);
            }
            return startTime + duration;
        }

        public void RemoveDuration()
        {
            duration = 0;
        }
    }
}
