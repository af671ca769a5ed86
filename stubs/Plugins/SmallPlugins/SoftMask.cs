// Stands in for Soft Mask (SoftMasking.SoftMask): a UI mask with soft edges; plain, it keeps its settings and masks nothing.
using UnityEngine;
using UnityEngine.EventSystems;

namespace SoftMasking
{
    public class SoftMask : UIBehaviour
    {
        public float defaultSoftness = 1f;
        public bool invertMask;
        public bool invertOutsides;
    }
}
