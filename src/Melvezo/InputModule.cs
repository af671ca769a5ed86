/*
 * Turns polled keyboard state and network reachability into messages sent through
 * GameSystem.Dispatch, and applies sleep-timeout requests to Screen.sleepTimeout. RegisterKey must
 * add a key before Update watches it. Each frame, Update runs the key pass when EnableKeyInput is
 * set, then the network pass. Each message kind reuses one object, so a handler that keeps a
 * reference later sees its fields overwritten. Key messages carry no data; the KeyCode travels as
 * the dispatch filter instead.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public class InputModule : Module
    {
        public class KeyDowned : MessageBase { }
        public class KeyUpped : MessageBase { }

        /// <summary>
        /// Prev is the state last reported (NotReachable before any change), Now is the state just
        /// read, and Online is true for any state other than NotReachable.
        /// </summary>
        public class NetworkReachabilityChanged : MessageBase
        {
            public NetworkReachability Prev;
            public NetworkReachability Now;
            public bool Online;
        }

        public class RequestSetSleepTimeout : MessageBase
        {
            public int Timeout;
        }

        private class KeyInfo
        {
            public KeyCode Code;
            /// <summary>
            /// Boxed copy of Code, passed as the filter argument of GameSystem.Dispatch for this
            /// key's down and up messages.
            /// </summary>
            public object Filter;
            /// <summary>
            /// Set by the key-down pass and cleared by the key-up pass; IsDowned reads it, so it
            /// only changes while EnableKeyInput is true.
            /// </summary>
            public bool IsDown;
        }

        // Public : Fields
        public float NetworkPollTime = 2f;

        /// <summary>
        /// true일 경우, 등록된 키 입력을 매 프레임 확인하여 메시지를 전송함.
        /// </summary>
        public bool EnableKeyInput = true;

        // Private : Fields
        private List<KeyInfo> keys = new List<KeyInfo>();
        private KeyDowned keyDownMsg = new KeyDowned();
        private KeyUpped keyUpMsg = new KeyUpped();
        private NetworkReachabilityChanged networkMsg = new NetworkReachabilityChanged();
        /// <summary>
        /// Seconds summed since the last reachability check; it is set back to 0 after each check,
        /// so any overshoot past NetworkPollTime is dropped.
        /// </summary>
        private float networkCheckTime = 0;
        /// <summary>
        /// Starts at NotReachable, so a device already online gets a NetworkReachabilityChanged
        /// with Online true at the first check, while a device that starts offline gets nothing.
        /// </summary>
        private NetworkReachability prevReachability = NetworkReachability.NotReachable;

        // Public : Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update()
        {
            if (EnableKeyInput != false)
            {
                CheckKeyInput();
            }

            CheckNetworkReachability();
        }

        // Private : Subscribe
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void Handler_RequestSleepTime(RequestSetSleepTimeout msg)
        {
            // The requested value is written to Unity's Screen.sleepTimeout as given, with no
            // range check.
            Screen.sleepTimeout = msg.Timeout;
        }

        // Public : Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetKey(KeyCode code)
        {
            return WindowsInput.WinInput.GetKey(code);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RegisterKey(KeyCode code)
        {
            // Keys are unique by KeyCode: a second RegisterKey for the same code returns false and
            // leaves the first entry and its IsDown state unchanged.
            KeyInfo info = FindKey(code);

            if (info != null)
            {
                return false;
            }

            info = new KeyInfo();
            info.Code = code;
            info.Filter = code;

            keys.Add(info);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UnregisterKey(KeyCode code)
        {
            // RegisterKey rejects duplicates, so at most one entry matches; removing a key that is
            // down sends no KeyUpped for it.
            for (int i = 0; i < keys.Count; ++i)
            {
                KeyInfo info = keys[i];

                if (info.Code == code)
                {
                    keys.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsDowned(KeyCode code)
        {
            KeyInfo info = FindKey(code);

            // A key that was never registered reads as not down rather than failing.
            if (info == null)
            {
                return false;
            }

            return info.IsDown;
        }

        // Private : Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckKeyInput()
        {
            // 누른 키 확인
            for (int i = 0; i < keys.Count; ++i)
            {
                KeyInfo info = keys[i];

                // Only keys not yet marked down are polled here, so a held key sends KeyDowned
                // once, on the frame the press is first seen.
                if (info.IsDown == false)
                {
                    if (WindowsInput.WinInput.GetKey(info.Code))
                    {
                        info.IsDown = true;
                        GameSystem.Dispatch(keyDownMsg, info.Filter);
                    }
                }
            }

            // 뗀 키 확인
            for (int i = 0; i < keys.Count; ++i)
            {
                KeyInfo info = keys[i];

                // Runs over every registered key whatever its IsDown, using Unity's
                // Input.GetKeyUp, which is true only on the frame of release; the press itself was
                // read through WindowsInput.WinInput.GetKey.
                if (Input.GetKeyUp(info.Code))
                {
                    info.IsDown = false;
                    GameSystem.Dispatch(keyUpMsg, info.Filter);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckNetworkReachability()
        {
            networkCheckTime += Time.deltaTime;

            // With the default NetworkPollTime of 2 and frames of 0.5 s, the sum reaches 2.0 on
            // the fourth frame, the check runs, and the sum restarts at 0.
            if (networkCheckTime < NetworkPollTime)
            {
                return;
            }

            // A message is sent only when the state differs from the last one reported, and
            // prevReachability is updated after dispatch, so handlers see the old state only
            // through Prev.
            if (Application.internetReachability != prevReachability)
            {
                networkMsg.Prev = prevReachability;
                networkMsg.Now = Application.internetReachability;
                networkMsg.Online = Application.internetReachability != NetworkReachability.NotReachable;
                GameSystem.Dispatch(networkMsg, null);
                prevReachability = Application.internetReachability;
            }

            networkCheckTime = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private KeyInfo FindKey(KeyCode code)
        {
            for (int i = 0; i < keys.Count; ++i)
            {
                KeyInfo info = keys[i];

                if (info.Code == code)
                {
                    return info;
                }
            }

            return null;
        }
    }
}
