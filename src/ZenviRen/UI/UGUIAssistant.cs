/*
 * Pointer assistant for canvas UI that adds nothing to the base; it requires a CanvasRenderer and
 * allows only one per object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenviRen.UI
{
    [AddComponentMenu("MV/UI/UGUIAssistant")]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(CanvasRenderer))]
    public class UGUIAssistant : MVUIAssistant
    {
        #region Unity event functions

        #endregion // Unity event functions

        #region Public methods

        #endregion // Public methods
    }
}
