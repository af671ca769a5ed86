/*
 * After a scene load completes, pushes this module's drag thresholds onto the object named
 * "EventSystem". The single DragThreshold goes to Unity's EventSystem, and the separate horizontal
 * and vertical values go to an MVStandaloneInputModule on that same object. Either component may
 * be absent, and each is updated only if it is found.
 */
using System.Runtime.CompilerServices;
using Melvezo;
using UnityEngine.EventSystems;

namespace ZenviRen
{
    public class MVInputModule : InputModule
    {
        public int DragThreshold;
        public int DragThresholdHorizontal;
        public int DragThresholdVertical;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        void OnHandle(MVSceneLoadModule.LoadCompleted msg)
        {
            var evSystem = Melvezo.GameObjectEx.Find("EventSystem");
            var evSystemFromMsg = evSystem.GetComponent<UnityEngine.EventSystems.EventSystem>();
            if (evSystemFromMsg != null)
            {
                evSystemFromMsg.pixelDragThreshold = DragThreshold;
            }

            var standaloneInputModule = evSystem.GetComponent<MVStandaloneInputModule>();
            if (standaloneInputModule != null)
            {
                standaloneInputModule.PixelDragThresholdHorizontal = DragThresholdHorizontal;
                standaloneInputModule.PixelDragThresholdVertical = DragThresholdVertical;
            }
        }
    }
}
