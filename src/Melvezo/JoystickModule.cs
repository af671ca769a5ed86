/*
 * Maps joystick axes and buttons to messages sent through GameSystem.Dispatch and tracks whether
 * any controller is attached. OnRegistered must run before Update, because Update reads the
 * interval tracker it creates. Each Update first refreshes IsConnected once per interval when
 * AutoCheckController is set, and reads no input while disconnected. While connected, it reads
 * each registered axis, applies its dead zone, sends AxisInputted and records a redirect button
 * for the direction pushed. It then runs a press pass and a release pass over the button mappings,
 * where a held KeyCode and a redirected axis both count as holding the mapping's button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public class JoystickModule : Module
    {
        public class Connected : MessageBase { }
        public class Disconnected : MessageBase { }
        public class ButtonDowned : MessageBase { }
        public class ButtonUpped : MessageBase { }

        public class AxisInputted : MessageBase
        {
            public float Value;
        }

        /// <summary>
        /// Returned by FindAxis, so callers can read Value; Value is 0 inside the dead zone and
        /// keeps its last reading while the controller is disconnected.
        /// </summary>
        public class AxisInfo
        {
            /// <summary>
            /// The enum name is passed to Input.GetAxis, so each name used must match an axis in
            /// Unity's input settings; None skips the read and gives 0.
            /// </summary>
            public JoystickAxisRaw AxisRaw;
            public JoystickAxis Axis;
            public object Filter;
            public JoystickButton PositiveButton;
            public JoystickButton NegativeButton;
            public float DeadZone;
            public float Value;
        }

        /// <summary>
        /// One KeyCode-to-button mapping; several mappings may share a Button, and IsDown is kept
        /// for each mapping separately.
        /// </summary>
        private class ButtonInfo
        {
            public KeyCode Code;
            public JoystickButton Button;
            public object Filter;
            public bool IsDown;
        }

        public bool IsConnected { get; private set; } = false;
        public const float DEAD_ZONE_DEFAULT = 0.19f;
        public bool AutoCheckController = true;

        private List<ButtonInfo> buttonInfos = new List<ButtonInfo>();
        /// <summary>
        /// Buttons held by axis deflection this frame; cleared at the start of each connected
        /// Update and refilled by the axis loop.
        /// </summary>
        private List<JoystickButton> redirectButtons = new List<JoystickButton>();
        /// <summary>
        /// Buttons that already sent a down or up message this frame; both passes share it, so one
        /// JoystickButton sends at most one button message per frame.
        /// </summary>
        private List<JoystickButton> processedButtons = new List<JoystickButton>();
        private List<AxisInfo> axisInfos = new List<AxisInfo>();

        private ButtonDowned buttonDownedMsg = new ButtonDowned();
        private ButtonUpped buttonUppedMsg = new ButtonUpped();
        private AxisInputted axisInputtedMsg = new AxisInputted();
        private TimeTracker connectedCheckTracker;

        // Public : Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnRegistered()
        {
            // Tracker made with an interval of 1 and ClockType.DateTime; Update calls
            // CheckControllerConnected when IsIntervalOver is true and then calls Reset.
            connectedCheckTracker = TimeTracker.Create(1f, ClockType.DateTime);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Update()
        {
            if (AutoCheckController && connectedCheckTracker.IsIntervalOver)
            {
                CheckControllerConnected();
                connectedCheckTracker.Reset();
            }

            // While disconnected, no axis or button is read, so IsDown flags and axis Values keep
            // what they held when the controller was lost, and no release messages are sent.
            if (!IsConnected)
            {
                return;
            }

            redirectButtons.Clear();

            for (int i = 0; i < axisInfos.Count; ++i)
            {
                AxisInfo axis = axisInfos[i];

                float rawValue = axis.AxisRaw != JoystickAxisRaw.None ? Input.GetAxis(axis.AxisRaw.ToString()) : 0;
                bool justPositive = rawValue >= 0;
                float absValue = Mathf.Abs(rawValue);

                // Example with DeadZone 0.19: a reading of -0.1 has magnitude 0.1, so Value
                // becomes 0, nothing is sent and no redirect button is added; for a non-negative
                // dead zone a reading of exactly 0 always ends here.
                if (absValue <= axis.DeadZone)
                {
                    axis.Value = 0;
                    continue;
                }

                // 데드존을 0값으로 간주
                rawValue = Number.Proportion(axis.DeadZone, absValue, 1, 0, 1);
                // The result of Number.Proportion, given the dead zone, the magnitude and the
                // range 0 to 1, takes back the sign of the raw reading; a reading of -0.5 is
                // processed as 0.5 and then negated.
                rawValue *= justPositive == false ? -1 : 1;
                axis.Value = rawValue;
                axisInputtedMsg.Value = rawValue;
                // Sent on every connected frame the axis is outside its dead zone, not only on
                // change; no message marks the return into the dead zone.
                GameSystem.Dispatch(axisInputtedMsg, axis.Filter);

                // The sign of the reading picks one direction per axis per frame; a direction
                // whose button is None redirects nothing.
                if (justPositive == true && axis.PositiveButton != JoystickButton.None)
                {
                    redirectButtons.AddIfNotExist(axis.PositiveButton);
                }
                else
                if (justPositive == false && axis.NegativeButton != JoystickButton.None)
                {
                    redirectButtons.AddIfNotExist(axis.NegativeButton);
                }
            }

            processedButtons.Clear();

            for (int i = 0; i < buttonInfos.Count; ++i)
            {
                ButtonInfo info = buttonInfos[i];

                if (info.IsDown == false)
                {
                    // A mapping goes down when its own KeyCode is held or when any axis redirected
                    // its button, so one axis can press every mapping of that button at once.
                    if (Input.GetKey(info.Code) || redirectButtons.Contains(info.Button))
                    {
                        // 키입력으로 인한 버튼 처리
                        info.IsDown = true;

                        // Several mappings of the same button produce one ButtonDowned this frame;
                        // the others only set IsDown.
                        if (!processedButtons.Contains(info.Button))
                        {
                            GameSystem.Dispatch(buttonDownedMsg, info.Filter);
                            processedButtons.Add(info.Button);
                        }
                    }
                }
            }

            for (int i = 0; i < buttonInfos.Count; ++i)
            {
                ButtonInfo info = buttonInfos[i];

                // A mapping is released only when neither its KeyCode nor an axis is holding its
                // button.
                if (info.IsDown == true && !Input.GetKey(info.Code) && !redirectButtons.Contains(info.Button))
                {
                    // axis(좌측스틱)에 의한 캐릭터 이동을 막기 위해서 redir버튼은 빼줌
                    info.IsDown = false;

                    // processedButtons still holds the buttons pressed in the first pass, so a
                    // button that just sent ButtonDowned sends no ButtonUpped this frame, even if
                    // another of its mappings is released.
                    if (!processedButtons.Contains(info.Button))
                    {
                        GameSystem.Dispatch(buttonUppedMsg, info.Filter);
                        processedButtons.Add(info.Button);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RegisterButton(KeyCode code, JoystickButton button) // Buttons
        {
            // Duplicates are judged by the exact code and button pair; one button may be mapped
            // from several KeyCodes, and one KeyCode to several buttons.
            ButtonInfo info = FindButtonMapping(code, button);

            if (info != null)
            {
                return false;
            }

            info = new ButtonInfo();
            info.Code = code;
            info.Button = button;
            info.Filter = button;
            buttonInfos.Add(info);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UnregisterButton(KeyCode code, JoystickButton button)
        {
            // Removing a mapping that is down sends no ButtonUpped for it.
            for (int i = 0; i < buttonInfos.Count; ++i)
            {
                ButtonInfo info = buttonInfos[i];

                if (info.Code == code && info.Button == button)
                {
                    buttonInfos.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RegisterAxis(JoystickAxisRaw axisRaw, JoystickAxis axis, JoystickButton positive = JoystickButton.None, JoystickButton negative = JoystickButton.None, float deadZone = DEAD_ZONE_DEFAULT) // Axes
        {
            AxisInfo info = FindAxis(axis);

            // Each JoystickAxis other than Custom may be registered once, with a warning on a
            // repeat; Custom may be registered many times if the raw axis differs, so two Custom
            // entries on different raw axes both succeed, while repeating a raw axis returns false
            // without a warning.
            if (info != null && axis != JoystickAxis.Custom)
            {
                Debug.LogWarningFormat("Already registered button. {0} {1}", axisRaw, axis);
                return false;
            }

            info = FindAxisMapping(axisRaw, axis);

            if (info != null)
            {
                return false;
            }

            info = new AxisInfo();
            info.AxisRaw = axisRaw;
            info.Axis = axis;
            info.Filter = axis;
            info.PositiveButton = positive;
            info.NegativeButton = negative;
            info.DeadZone = deadZone;
            axisInfos.Add(info);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UnregisterAxis(JoystickAxis axis)
        {
            // Removes only the first entry with this axis, so with several Custom entries one call
            // drops the earliest registered.
            for (int i = 0; i < axisInfos.Count; ++i)
            {
                AxisInfo info = axisInfos[i];

                if (info.Axis == axis)
                {
                    axisInfos.RemoveAt(i);
                    return true;
                }
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsDowned(JoystickButton button)
        {
            // True if any mapping of the button is down, in the state left by the last connected
            // Update.
            for (int i = 0; i < buttonInfos.Count; ++i)
            {
                var info = buttonInfos[i];

                if (info.Button != button)
                {
                    continue;
                }

                if (info.IsDown)
                {
                    return true;
                }
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AxisInfo FindAxis(JoystickAxis axis)
        {
            // Returns the first match, which for Custom is the earliest registered entry.
            for (int i = 0; i < axisInfos.Count; ++i)
            {
                var info = axisInfos[i];

                if (info.Axis != axis)
                {
                    continue;
                }

                return info;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckControllerConnected()
        {
            string[] names = Input.GetJoystickNames();
            // Joystick names that are null or empty are not counted.
            int count = names.Count(name => !name.IsNullOrEmpty());

            // Messages are sent only on a transition, each time with a new message instance, so
            // repeated calls while the count stays above zero, or stays at zero, do nothing; the
            // method is public, so it can be called directly when AutoCheckController is false.
            if (IsConnected == false && count > 0)
            {
                IsConnected = true;
                Debug.Log("Joystick Connected");
                new Connected().Dispatch();
            }
            else
            if (IsConnected == true && count == 0)
            {
                IsConnected = false;
                Debug.Log("Joystick Disconnected");
                new Disconnected().Dispatch();
            }
        }

        // Private : Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ButtonInfo FindButtonMapping(KeyCode code, JoystickButton button)
        {
            for (int i = 0; i < buttonInfos.Count; ++i)
            {
                var info = buttonInfos[i];

                if (info.Code != code || info.Button != button)
                {
                    continue;
                }

                return info;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private AxisInfo FindAxisMapping(JoystickAxisRaw axisRaw, JoystickAxis axis)
        {
            // Matches on both the axis and the raw axis, which lets several Custom entries exist
            // side by side.
            for (int i = 0; i < axisInfos.Count; ++i)
            {
                var info = axisInfos[i];

                if (info.Axis != axis)
                {
                    continue;
                }

                if (info.AxisRaw != axisRaw)
                {
                    continue;
                }

                return info;
            }

            return null;
        }
    }
}
