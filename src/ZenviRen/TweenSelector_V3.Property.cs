using Sirenix.OdinInspector;
using UnityEngine;

namespace ZenviRen.UI
{
    internal partial class Property
    {
        /// <summary>
        /// The object this property sets: active state, color, interactivity and sub-state.
        /// </summary>
        [SerializeField, HorizontalGroup, HideLabel]
        GameObject target;

        [SerializeField, ShowIf("HasGraphic"), HorizontalGroup(60), HideLabel]
        UnityEngine.Color Color = UnityEngine.Color.white;
    }
}
