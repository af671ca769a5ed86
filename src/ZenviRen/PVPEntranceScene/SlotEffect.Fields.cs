/*
 * Slot effect parts: its director helper, tagged with a scene path, and an untagged layer object.
 */
using Melvezo;
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.PVPEntranceScene
{
    public partial class SlotEffect
    {
        [Melvezo.SceneObject("EntranceRoot/SlotEffect")]
        private PlayableDirectorHelper directorHelper;
        private GameObject slotLayer;
    }
}
