/*
 * ObjectIdMap hands out sequential long ids to objects under a single lock, so Register,
 * Unregister, Count and Clear see a consistent map. An object is keyed by the dictionary's default
 * equality, and it keeps its id until it is unregistered or the map is cleared.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public class ObjectIdMap
    {
        private object lockObj = new object();
        private long idSeq = 0;
        private Dictionary<object, long> objectToId = new Dictionary<object, long>();

        public int Count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                lock (lockObj) 
                {
                    return objectToId.Count;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long Register(System.Object obj)
        {
            lock (lockObj)
            {
                // A lookup result of 0 is treated as not registered, because issued ids start at
                // 1.
                long newId = objectToId.GetOrDefault(obj);
                while (true)
                {
                    if (newId == 0)
                    {
                        // The pre-increment makes the first id 1. For example, registering objects
                        // A and B gives A id 1 and B id 2, and registering A again returns 1.
                        newId = ++idSeq;
                        objectToId.Add(obj, newId);
                        break;
                    }
                    else
                        break;
                }

                return newId;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Unregister(System.Object obj)
        {
            lock (lockObj) 
            {
                // The sequence is not rewound, so an object registered again after Unregister gets
                // a new, higher id.
                objectToId.Remove(obj);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long InquireId(System.Object obj)
        {
            // Registers objects it has not seen, so asking for an id always creates one.
            return this.Register(obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string InquireStringId(System.Object obj)
        {
            long objectId = this.InquireId(obj);
            // Formats the id with a leading '#'; for id 5 the result is "#5".
            return string.Format("#{0}", objectId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            lock (lockObj)
            {
                // Resetting the counter means ids issued after Clear start again at 1 and can
                // repeat ids issued before it.
                idSeq = 0;
                objectToId.Clear();
            }
        }

    }
}
