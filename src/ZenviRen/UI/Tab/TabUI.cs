/*
 * A toggle group that builds or reuses tab toggles and reports the selected tab index through
 * onValueChange. Awake reuses the serialized toggles when their count matches toggleNames and
 * forced rebuilding is off. Otherwise it recreates them from a prefab. In both cases it attaches
 * listeners and clears the selection. A listener fires only when a toggle turns on at a new index;
 * it then updates currentIndex, raises onValueChange and plays a sound unless MuteCount is
 * positive.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Sound;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ZenviRen.UI.Tab
{
    public class TabUI : ToggleGroup
    {
        public class TabUIEvent : UnityEvent<int> { }
        
        public enum Type
        {
            Number,
            String
        }

        [NonSerialized]
        public TabUIEvent onValueChange = new TabUIEvent();
        
        [FoldoutGroup("버튼 생성기"), SerializeField]
        private Type type = default;
        [FoldoutGroup("버튼 생성기"), SerializeField]
        private List<string> toggleNames = default;
        [HideInInspector, SerializeField]
        private List<Toggle> toggles = default;
        [LabelText("초기화시 강제로 새로 생성"), SerializeField]
        private bool isForcedInit = default;
            
        public int Count => toggles.Count;
        
        private int currentIndex = default;
        public int MuteCount { get; private set; } = default;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Awake()
        {
            base.Awake();
            
            // This is the reuse path: the toggles kept in the scene are kept, and only listeners
            // are attached.
            if (isForcedInit == false && toggleNames.Count == toggles.Count)
            {
                InitEvent();
                ResetIndex();
                return;
            }

            InitToggles();
            
            InitEvent();
            ResetIndex();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetIndex()
        {
            // Setting -1 makes the first tab that turns on count as a change.
            currentIndex = -1;
            SetAllTogglesOff();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetIndex(int index, bool useEvent = false)
        {
            // With useEvent false, currentIndex is set before the toggle turns on. The listener
            // then sees the same index and returns, so onValueChange is not raised. With true, the
            // listener sees a new index and raises it.
            if (useEvent == false)
            {
                currentIndex = index;
            }

            // The counter is positive during the assignment, so the listener skips the toggle
            // sound. Because it is a counter and not a flag, nested calls still work.
            MuteCount += 1;
            toggles[index].GetComponent<Toggle>().isOn = true;
            MuteCount -= 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Toggle GetToggleByIndex(int index)
        {
            return toggles[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetInteractable(int index, bool interactable)
        {
            toggles[index].GetComponent<Toggle>().interactable = interactable;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitToggles()
        {
            transform.ClearChildren();
            toggles.Clear();

            for (int i = 0; i < toggleNames.Count; i++)
            {
                var toggleName = toggleNames[i];

                // Type.String picks the text tab prefab; Number picks the numbered variant.
                var prefabName = type == Type.String
                    ? "TabMenu_Skyblue40"
                    : "TabMenu_Skyblue40_Number";

                var path = $"Prefabs/UI/{prefabName}";
                var toggle = Instantiate(BundleResources.Load<Toggle>(path), transform);
                toggle.group = this;
                toggle.name = $"{prefabName}_#{i}";

                var tabToggle = toggle.GetOrAddComponent<TabToggle>();
                // An empty name falls back to a 1-based number, so index 2 is labelled "3". The
                // second argument is true only for the last toggle.
                tabToggle.Set(toggleName.Length > 0 ? toggleName : $"{i + 1}", i == toggleNames.Count - 1);
                toggles.Add(toggle);
            }

            SetAllTogglesOff();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitEvent()
        {
            for (var i = 0; i < toggles.Count; i++)
            {
                // Copying the loop variable gives each closure its own index instead of a shared
                // one.
                var index = i;
                var toggle = toggles[i];
                toggle.onValueChanged.AddListener(value =>
                {
                    // Only turning on matters. When the group switches tabs, the previous toggle
                    // turning off is ignored here.
                    if (value == false)
                    {
                        return;
                    }

                    if (index == currentIndex)
                    {
                        return;
                    }

                    currentIndex = index;
                    onValueChange.Invoke(index);

                    if (MuteCount < 1)
                    {
                        SoundModule.PlayToggleSound(true);
                    }
                });
            }
        }
    }
}
