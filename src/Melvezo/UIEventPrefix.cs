/*
 * Supplies an event prefix: EventName when set, otherwise the object's name.
 */
using UnityEngine;

namespace Melvezo
{
    [AddComponentMenu("SUF/UI/UIEventPrefix")]
    public partial class UIEventPrefix : MonoBehaviour
    {
        public string Prefix { get { return EventName.IsNullOrEmpty() ? name : EventName; } }
    }
}
