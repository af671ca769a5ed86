/*
 * Keeps a registry of named channels, updates the ones that ask for it, and announces each
 * addition or removal with a Registered or Unregistered message. Register and Unregister only
 * queue a channel in pending lists guarded by lockObj. The registry changes only when Update or
 * Cleanup drains those lists through ProcessChannelsToWait, which applies all pending additions
 * before all pending removals. Initialize must be called first, or registration calls are rejected
 * with an error. Token spawning uses a separate pool guarded by its own lock.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Melvezo
{
    public class ChannelMaster
    {
        //--------------------------------
        // Public fields
        //--------------------------------
        public List<IChannel> AllChannels = new List<IChannel>();   // Readable

        //--------------------------------
        // Private fields
        //--------------------------------

        // State
        bool isInitialized;

        // Change Identifier
        Dictionary<string, IChannel> nameToChannel = new Dictionary<string, IChannel>();
        /// <summary>
        /// Holds the registered channels whose UpdateRequired was true when they were added; each
        /// Update call updates only these.
        /// </summary>
        List<IChannel> updatingChannels = new List<IChannel>();

        // For threading
        object lockObj = new object();

        // For buffering
        bool isModified;
        /// <summary>
        /// Register and Unregister fill these pending lists under lockObj. ProcessChannelsToWait
        /// swaps each one with its buffer list, so new requests go into an empty list while the
        /// swapped-out entries are processed without holding the lock.
        /// </summary>
        List<IChannel> channelsToAdd = new List<IChannel>();
        List<IChannel> channelsToRemove = new List<IChannel>();
        List<IChannel> channelsToAddBuffer = new List<IChannel>();
        List<IChannel> channelsToRemoveBuffer = new List<IChannel>();

        // For Token
        object tokenLockObj = new object();
        /// <summary>
        /// The token pool is accessed only under tokenLockObj, so spawning and despawning tokens
        /// never waits on the channel scheduling lock.
        /// </summary>
        TokenFilterBag bag = new TokenFilterBag();

        // Message
        public class Registered : MessageBase
        {
            public IChannel Channel;
        }
        public class Unregistered : MessageBase
        {
            public IChannel Channel;
        }
        /// <summary>
        /// These are single message instances reused for every dispatch. Channel is set just before
        /// each dispatch and reset to null after the batch, so no channel reference stays in them
        /// between batches.
        /// </summary>
        Registered registeredMsg = new Registered();
        Unregistered unregisteredMsg = new Unregistered();


        //-----------------------------------------------------
        //
        // Methods
        //
        //-----------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {
            isInitialized = true;
        }

        /// <summary>
        /// Clearing the flag first makes any further Register or Unregister call fail. Requests
        /// already queued are still applied, and then every remaining channel is announced as
        /// unregistered and dropped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cleanup()
        {
            isInitialized = false;

            ProcessChannelsToWait();

            UnregisterAll();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update()
        {
            // Pending registrations are applied before the update loop, so a channel that needs
            // updates is updated in the same call that adds it.
            ProcessChannelsToWait();

            for (int i = 0; i < updatingChannels.Count; ++i)
            {
                updatingChannels[i].Update();
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Register(IChannel channel)
        {
            if (isInitialized == false)
            {
                Debug.LogError("ChannelMaster.Register(): ChannelMaster not initialized.");
                return;
            }

            // Null/Empty check
            if (channel.Name.IsNullOrEmpty())
            {
                Debug.LogError("ChannelMaster.Register(): Id is null or empty: ");
                return;
            }

            // Schedule
            lock (lockObj)
            {
                // The channel is only queued here. It becomes visible to Find and is announced on
                // the next Update or Cleanup, and a duplicate name is rejected only at that point.
                channelsToAdd.Add(channel);

                isModified = true;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Unregister(IChannel channel)
        {
            if (isInitialized == false)
            {
                Debug.LogError("ChannelMaster.Unregister(): ChannelMaster not initialized.");
                return;
            }

            // Id null/empty check
            if (channel.Name.IsNullOrEmpty())
            {
                // An empty name is ignored silently, unlike in Register; a channel with such a
                // name can never have been added.
                return;
            }

            // Schedule
            lock (lockObj)
            {
                channelsToRemove.Add(channel);

                isModified = true;
            }
        }


        /// <summary>
        /// Sends Unregistered for every registered channel, then empties the name map and both
        /// channel lists together. The pending add and remove lists are left as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnregisterAll()
        {
            // Call OnUnregistered for all objects
            for (int i = 0; i < AllChannels.Count; ++i)
            {
                var channel = AllChannels[i];
                unregisteredMsg.Channel = channel;
                unregisteredMsg.Dispatch(channel.Name);
            }

            // Reset state
            unregisteredMsg.Channel = null;
            nameToChannel.Clear();
            AllChannels.Clear();
            updatingChannels.Clear();
        }


        /// <summary>
        /// Sees only channels already moved in by AddRegistered, not ones still waiting in the
        /// pending lists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IChannel Find(string name)
        {
            return nameToChannel.GetOrDefault(name);
        }


        //-----------------------------------------------------
        //
        // Methods about Token
        //
        //-----------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TokenFilter SpawnToken(int value)
        {
            lock (tokenLockObj)
            {
                return bag.SpawnExplicit(value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DespawnToken(TokenFilter t)
        {
            lock (tokenLockObj)
            {
                bag.Despawn(t);
            }
        }


        //-----------------------------------------------------
        //
        // Private methods
        //
        //-----------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ProcessChannelsToWait()
        {
            // 1. Swap pending channels with buffer channels
            if (isModified == true)
            {
                // isModified is checked before taking the lock, so a pass with nothing queued
                // skips locking. For example, after Register(A) and Register(B), the swap makes
                // channelsToAddBuffer hold [A, B] and channelsToAdd become the list that was
                // cleared after the previous pass.
                lock (lockObj)
                {
                    Util.Swap(ref channelsToAdd, ref channelsToAddBuffer);
                    Util.Swap(ref channelsToRemove, ref channelsToRemoveBuffer);
                    isModified = false;
                }
            }

            // 2. Add channels
            AddRegistered();
            // 3. Remove channels
            RemoveUnregistered();
        }


        /// <summary>
        /// Because additions run before removals, a channel registered and unregistered within one
        /// pass is added and announced, then removed and announced again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddRegistered()
        {
            // Check each channel
            for (int i = 0; i < channelsToAddBuffer.Count; ++i)
            {
                var channel = channelsToAddBuffer[i];

                // Check duplicated
                if (nameToChannel.TryAdd(channel.Name, channel) == false)
                {
                    // TryAdd fails when the name is already taken. The later channel is then
                    // skipped entirely: it stays out of AllChannels and no Registered message is
                    // sent for it.
                    Debug.LogError("ChannelMaster.AddRegistered(): Id Duplicated: " + channel.Name);

                    continue;
                }

                AllChannels.Add(channel);
                // RemoveUnregistered reads UpdateRequired again to decide whether to take the
                // channel out of updatingChannels.
                if (channel.UpdateRequired)
                {
                    updatingChannels.Add(channel);
                }

                registeredMsg.Channel = channel;
                registeredMsg.Dispatch(channel.Name);
            }

            // Clearing this list leaves it empty, so the next swap gives Register an empty list to
            // fill.
            channelsToAddBuffer.Clear();
            registeredMsg.Channel = null;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        void RemoveUnregistered()
        {
            // A channel that was never added, such as one rejected as a duplicate, fails the
            // lookup and only logs an error.
            foreach (var channel in channelsToRemoveBuffer)
            {
                // Removal goes by name only when the name maps to this same instance; a different
                // channel sharing the registered name is rejected.
                if (nameToChannel.TryGetValue(channel.Name, out var registered) == false || registered != channel || nameToChannel.Remove(channel.Name) == false)
                {
                    Debug.LogError("ChannelMaster.RemoveUnregistered(): No such id: " + channel.Name);
                    
                    continue;
                }

                AllChannels.Remove(channel);
                if (channel.UpdateRequired)
                {
                    updatingChannels.Remove(channel);
                }

                unregisteredMsg.Channel = channel;
                unregisteredMsg.Dispatch(channel.Name);
            }

            channelsToRemoveBuffer.Clear();
            unregisteredMsg.Channel = null;
        }
    }
}
