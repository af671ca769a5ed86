/*
 * Builds a presentation shot that adds cards to the local player's hand, with one
 * AddMyHandCardMessage per card keyed by the shot's running duration. The single-card constructor
 * wraps its card in a list.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel;
using UnityEngine;
using EvtaRel.Duel;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public class AddMyHandCardShot : PresentationShotBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddMyHandCardShot(CardDesc card, bool showAnimation = true)
            : this(new System.Collections.Generic.List<CardDesc> { card }, showAnimation)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AddMyHandCardShot(System.Collections.Generic.List<CardDesc> cards, bool showAnimation = true)
        {
            foreach (var c in cards)
            {
                this.messages.Add(this.duration, new AddMyHandCardMessage {
                    CardToAdd = c,
                    Level = c.Level,
                    ShowAnimation = showAnimation,
                });

                if (showAnimation)
                {
                    // With animation on, each card waits for the one before it: three cards with
                    // step d land at start, start+d and start+2d. With animation off, duration
                    // never grows, so all cards share the start offset.
                    this.duration += PresentationDataRepository.Data.PlayerHand.AddMyHandCardDuration;
                }
            }
        }
    }
}
