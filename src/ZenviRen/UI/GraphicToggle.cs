/*
 * Switches the Graphic on the same object on or off from a bool, either directly or inverted. The
 * Graphic is looked up once in Awake, so both setters do nothing on an object without one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

namespace ZenviRen.UI
{
    [ExecuteInEditMode]
    public class GraphicToggle : UIBehaviour
    {
        private Graphic graphic;

        //
        // 메시지
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Awake()
        {
            base.Awake();

            // Only a Graphic present at Awake is used, and one added later is not picked up.
            graphic = GetComponent<Graphic>();
        }
        //
        // 함수
        //

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetEnable(bool enabled)
        {
            if (graphic == null)
                return;

            graphic.enabled = enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetEnableReverse(bool enabled)
        {
            if (graphic == null)
                return;

            // Inverted, so SetEnableReverse(true) hides the graphic and SetEnableReverse(false)
            // shows it.
            graphic.enabled = !enabled;
        }
    }
}
