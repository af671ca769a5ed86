/*
 * Binds each child of the scene's slot layer to the director helper's timeline, hides the layer,
 * and on completion dispatches a SlotEffectEnd message. Initialize runs once per instance, and
 * Play shows the layer and starts the timeline only after Initialize has run.
 */
using ZenviRen;
using Melvezo;
using System;
using ZenviRen.Presentation;

namespace ZenviRen.PVPEntranceScene
{
    [Obsolete]
    public partial class SlotEffect : Module
    {
        bool isInitialized;

        public SlotEffect() : base() { }

        public void Initialize()
        {
            if (isInitialized == true) return;

            slotLayer = GameObjectEx.Find("SlotLayer/Slots");
            
            int childCount = slotLayer.transform.childCount;

            // Child i goes to binding i + 1, leaving binding 0 unset here.
            for (int i = 0; i < childCount; i++)
            {
                var slot = slotLayer.transform.GetChild(i);
                directorHelper.SetGenericBinding(i + 1, slot.gameObject);
            }

            slotLayer.SetActive(false);
            directorHelper.SetOnComplete(() => { new EntranceMessage.SlotEffectEnd().Dispatch(); });

            isInitialized = true;
        }
        
        public void Play()
        {
            // Calling Play before Initialize only logs and returns; a later Initialize still
            // sets the bindings.
            if (!isInitialized)
            {
                UnityEngine.Debug.LogError("SlotEffect 초기화 이전에 Play를 호출합니다");
                return;
            }

            slotLayer.SetActive(true);
            directorHelper.Play();
        }

    }
}
