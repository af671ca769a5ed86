/*
 * Keeps the latest items in a fixed-size ring buffer in which, once Capacity is reached, each
 * Append overwrites the oldest. cursorPos marks the oldest slot, and every logical index is
 * counted from it modulo Capacity, so index 0 is the oldest and Count - 1 the newest.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Melvezo
{
    public class Lines<T>
    {
        public const int DEFAULT_CAPACITY = 1000;

        public int Capacity { get; private set; }
        public int Count { get; private set; }
        public bool IsFull => (Count == Capacity);

        public IEnumerable<T> EveryLines
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                for (int i = 0; i < Count; ++i)
                    yield return lines[(cursorPos + i) % Capacity];
            }
        }

        List<T> lines;
        int cursorPos = 0;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Lines(int capacity = DEFAULT_CAPACITY)
        {
            Capacity = capacity;
            lines = new List<T>(capacity);
            lines.Fill(capacity);
        }

        /// <summary>
        /// With capacity 3, appending a, b and c fills slots 0 to 2 with cursorPos at 0; appending
        /// d writes slot 0 and moves cursorPos to 1, so GetLine(0) is b and GetLatestLine(0) is d.
        /// Writing by index needs the list to hold Capacity entries, which the constructor and
        /// Clear set up through Fill.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Append(T line)
        {
            if (Count < Capacity)
            {
                lines[Count] = line;
                ++Count;
            }
            else
            {
                lines[cursorPos] = line;
                cursorPos = (cursorPos + 1) % Capacity;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            lines.Clear();
            lines.Fill(Capacity);
            Count = 0;
            cursorPos = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T GetLine(int index) => lines[(cursorPos + index) % Capacity];

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T GetLatestLine(int index) => GetLine(Count - 1 - index);

        // thread unsafe - 주의해서 호출하시기 바람
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Resize(int newSize)
        {
            // The new list stores items in logical order from slot 0, so cursorPos restarts at 0;
            // when shrinking, the oldest copyCount items are kept and the newest are dropped.
            if (newSize == Capacity)
                return;

            var newLines = new List<T>(newSize);
            newLines.Fill(newSize);
            int copyCount = Math.Min(Count, newSize);
            for (int i = 0; i < copyCount; ++i)
                newLines[i] = GetLine(i);

            Capacity = newSize;
            Count = copyCount;
            cursorPos = 0;
            lines = newLines;
        }

        /// <summary>
        /// Returns the item the next Append will overwrite, or default while the buffer is not yet
        /// full.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T FindNextLineToRemove()
        {
            if (Count < Capacity)
                return default(T);
            else
                return lines[cursorPos];
        }

        public T this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return lines[(cursorPos + index) % Capacity]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { lines[(cursorPos + index) % Capacity] = value; }
        }
    }
}
