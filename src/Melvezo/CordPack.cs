/*
 * Keeps a lock-guarded registry of cords by id and, when named, by unique name, and stops them all
 * on shutdown. Cleanup does nothing unless Initialize ran first. Register and Unregister keep both
 * maps in step. Cleanup queues a stop call to every cord and waits; with forceAbort it also aborts
 * them and empties the registry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Assertions;

namespace Melvezo
{
    public class CordPack
    {
        public bool IsInitialized { get; private set; } = false;

        object lockObj = new object();
        Dictionary<int, Cord> idToCord = new Dictionary<int, Cord>();
        Dictionary<string, Cord> nameToCord = new Dictionary<string, Cord>();

        public bool Initialize()
        {
            if (!IsInitialized)
            {
                // Flow suppression happens only on the first call; later calls return true without
                // repeating it.
                ExecutionContextEx.SuppressFlow();
                IsInitialized = true;
            }
            return true;
        }

        public void Cleanup(int stopWaitTime = 100, bool forceAbort = false)
        {
            if (!IsInitialized)
            {
                return;
            }

            int remainCount;
            // Stop calls are only queued here, not awaited; the count taken under the same lock
            // decides whether any waiting is needed.
            lock (lockObj)
            {
                remainCount = idToCord.Count;
                foreach (var item in idToCord)
                {
                    Cord exeCord = item.Value;
                    exeCord.Queue.EnqueueDispatch(null, null, new Cord.StopCall(), null);
                }
            }
            // With no cords registered it returns at once, skipping the sleep and leaving
            // IsInitialized set.
            if (remainCount == 0)
            {
                return;
            }

            // 'Stop()'을 보낸 후 실제 STOP 처리가 완료될 때까지 잠시 대기.
            System.Threading.Thread.Sleep(stopWaitTime);

            // Without forceAbort the cords stay in both maps after the wait; only this branch
            // aborts them and clears the registry.
            if (forceAbort)
            {
                lock (lockObj)
                {
                    foreach (var item in idToCord)
                    {
                        Cord exeCord = item.Value;
                        exeCord.Abort();
                    }

                    idToCord.Clear();
                    nameToCord.Clear();
                }
            }

            IsInitialized = false;
        }

        public bool Register(Cord cord)
        {
            lock (lockObj)
            {
                string cordName = cord.Name;
                if (!StringExtMethod.IsNullOrEmpty(cordName))
                {
                    // Name uniqueness is checked before anything is added, so a rejected cord
                    // leaves both maps untouched; a cord with a null or empty name skips the check
                    // and goes only into the id map.
                    if (nameToCord.GetOrDefault(cordName) != null)
                    {
                        UnityEngine.Debug.LogError("CordPack.Register(): Name already exist. " + cordName);
                        return false;
                    }
                }

                // Dictionary.Add throws on a duplicate id instead of returning false.
                idToCord.Add(cord.Id, cord);

                if (!StringExtMethod.IsNullOrEmpty(cordName))
                {
                    nameToCord.Add(cordName, cord);
                }
            }

            return true;
        }

        public bool Unregister(Cord cord)
        {
            lock (lockObj)
            {
                lock (lockObj)
                {
                    // A cord unknown by id logs an error and returns false; the name entry is
                    // removed only after the id removal succeeds.
                    if (!idToCord.Remove(cord.Id))
                    {
                        UnityEngine.Debug.LogError("CordPack.Unregister(): No such Cord: " + cord.Id + " / " + cord.Name);
                        return false;
                    }

                    if (!StringExtMethod.IsNullOrEmpty(cord.Name))
                    {
                        nameToCord.Remove(cord.Name);
                    }
                }
            }

            return true;
        }

        public bool TryGet(int id, out Cord cord)
        {
            lock (lockObj)
            {
                return idToCord.TryGetValue(id, out cord);
            }
        }

        public bool TryGet(string name, out Cord cord)
        {
            lock (lockObj)
            {
                return nameToCord.TryGetValue(name, out cord);
            }
        }

        #region Debug

        public string Dump()
        {
            var sb = new StringBuilder();
            lock (lockObj)
            {
                sb.AppendFormat("Count: {0}\n", idToCord.Count);
                foreach (var item in idToCord)
                {
                    Cord cord = item.Value;
                    sb.AppendFormat("  Id: {0}, Name: {1}, Running: {2}\n", cord.Id, cord.Name, cord.IsRunning);
                }
            }
            return sb.ToString();
        }

        #endregion Debug
    }
}
