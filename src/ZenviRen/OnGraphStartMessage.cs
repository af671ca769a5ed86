/*
 * Carries a timeline clip's duration and key-value data to event handlers.
 */
using Melvezo;
using UnityEngine;

namespace ZenviRen
{
    public class OnGraphStartMessage : MessageBase
    {
        public float Duration;

        [SerializeField]
        public SerializableDictionary Dictionary;
    }

}
