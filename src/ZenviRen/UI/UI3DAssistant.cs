/*
 * Hand-card drag assistant for 3D objects; it requires a Collider so pointer events can reach it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenviRen.UI
{
    [AddComponentMenu("MV/UI/UI3DAssistant")]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Collider))]
    public class UI3DAssistant : HandCardAssistant
    {
        #region Unity event functions

        #endregion // Unity event functions
    }
}
