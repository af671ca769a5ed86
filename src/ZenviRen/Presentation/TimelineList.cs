/*
 * Keeps values stamped with a time in seconds in a linked list sorted by ascending time. Add scans
 * from the head to place each entry, and callers can walk nodes through First and Last and remove
 * one directly.
 */
using System.Collections;
using System.Collections.Generic;

namespace ZenviRen.Presentation
{
    public class TimelineList<T> : IEnumerable<KeyValuePair<float, T>>
    {
        private readonly LinkedList<KeyValuePair<float, T>> values = new LinkedList<KeyValuePair<float, T>>();

        public void Clear()
        {
            this.values.Clear();
        }

        public void Add(float seconds, T value)
        {
            LinkedListNode<KeyValuePair<float, T>> node = this.values.First;
            while (node != null)
            {
                // The strict comparison puts a new entry after any with an equal time. For
                // example, adding 2.0 to [1.0, 2.0, 3.0] inserts it just before 3.0.
                if (node.Value.Key > seconds)
                {
                    this.values.AddBefore(node, new KeyValuePair<float, T>(seconds, value));
                    return;
                }
                node = node.Next;
            }
            // Reached when the list is empty or no stored time is later.
            this.values.AddLast(new KeyValuePair<float, T>(seconds, value));
        }

        /// <summary>
        /// LinkedList.Remove throws if the node belongs to another list.
        /// </summary>
        public void Remove(LinkedListNode<KeyValuePair<float, T>> node)
        {
            values.Remove(node);
        }

        public LinkedListNode<KeyValuePair<float, T>> First
        {
            get { return this.values.First; }
        }

        public LinkedListNode<KeyValuePair<float, T>> Last
        {
            get { return this.values.Last; }
        }

        /// <summary>
        /// Yields pairs from earliest to latest time.
        /// </summary>
        public IEnumerator<KeyValuePair<float, T>> GetEnumerator()
        {
            LinkedListNode<KeyValuePair<float, T>> node = this.values.First;
            while (node != null)
            {
                yield return node.Value;
                node = node.Next;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public int Count
        {
            get { return this.values.Count; }
        }
    }
}
