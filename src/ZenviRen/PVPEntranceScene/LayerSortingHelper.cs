/*
 * Shifts the sorting order of every Canvas and every particle renderer under this object by
 * AdditiveSortingOrder, once automatically in Awake and again on each explicit Apply call.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ZenviRen.PVPEntranceScene
{
    public partial class LayerSortingHelper : MonoBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Awake()
        {
            Apply();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Apply()
        {
            Canvas[] allCanvas = GetComponentsInChildren<Canvas>();
            ParticleSystem[] allParticle = GetComponentsInChildren<ParticleSystem>(true);
            {
                foreach (Canvas c in allCanvas)
                {
                    // The shift is additive, so repeated calls stack: a canvas at order 5 with an
                    // offset of 10 becomes 15, then 25.
                    c.sortingOrder += AdditiveSortingOrder;
                }
            }
            
            {
                foreach(ParticleSystem elem in allParticle)
                {
                    elem.GetComponent<Renderer>().sortingOrder += AdditiveSortingOrder;
                }
            }
        }
    }
}
