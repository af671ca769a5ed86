/*
 * Supplies a day border as a TimeSpan, plus whether UTC applies.
 */
using System;

namespace EvtaRel
{
    public interface IEpochDateBorder
    {
        bool UseUTC { get; }
        TimeSpan BorderTime { get; }
    }
}
