/*
 * Times a span of work and tracks how much the Mono heap grew or shrank. BeginMeasure reads heap
 * usage and restarts the shared Stopwatch, and EndMeasure must come after it to fill Elapsed,
 * ElapsedInMs and MemDiff.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Profiling;

public class Experiment
{
    protected long MemBefore;
    protected long MemAfter;
    protected long MemDiff;

    protected Stopwatch Stopwatch = new Stopwatch();
    protected long ElapsedInMs;
    protected TimeSpan Elapsed;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Experiment()
    { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void BeginMeasure()
    {
        MemBefore = Profiler.GetMonoUsedSizeLong();
        // Reset clears the previous run, so repeated measurements do not add up.
        Stopwatch.Reset();
        Stopwatch.Start();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void EndMeasure()
    {
        Stopwatch.Stop();
        Elapsed = Stopwatch.Elapsed;
        ElapsedInMs = Stopwatch.ElapsedMilliseconds;
        MemAfter = Profiler.GetMonoUsedSizeLong();
        // MemDiff is negative when the used heap shrank between the two reads.
        MemDiff = MemAfter - MemBefore;
    }
}
