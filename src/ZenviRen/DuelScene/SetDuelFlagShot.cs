using System;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using Melvezo;

namespace ZenviRen.DuelScene
{
    class SetDuelFlagShot : PresentationShotBase
    {
        public SetDuelFlagShot(DuelFlag flag, bool value) : base()
        {
            // The flag and value go through the message constructor, not through field setters.
            this.messages.Add(this.duration, new SetDuelFlagMessage(flag, value));
        }
    }

    class SetDuelFlagQueueShot : PresentationShotBase
    {
        private Func<float> buildFunc;

        /// <summary>
        /// The flag is set when the shot is built, in queue order; duel is not read.
        /// </summary>
        public SetDuelFlagQueueShot(Duel duel, DuelFlag flag, bool value)
        {
            buildFunc = () =>
            {
                messages.Add(duration, new SetDuelFlagMessage(flag, value));
                return duration;
            };
        }

        /// <summary>
        /// Build delegates entirely to buildFunc, so buildFunc must be set before Build runs.
        /// </summary>
        public override float Build()
        {
            return this.buildFunc();
        }
    }
}
