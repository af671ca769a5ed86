/*
 * Places each child RectTransform along a serialized direction at fixed spacing, once in Awake and
 * again whenever Align is called.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class SimpleLayoutRepeater : MonoBehaviour
    {
        [SerializeField] private Vector2 direction;
        [SerializeField] private float spacing;
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            Align();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Align()
        {
            var normal = direction.normalized;
            
            var pos = 0f;
            foreach (Transform t in transform)
            {
                var rectTransform = t.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    // The position is the normalized direction times spacing times the child's
                    // index among children with a RectTransform. Children without one are skipped
                    // and take no slot: with direction (2,0) and spacing 50, the third counted
                    // child lands at (100,0).
                    rectTransform.anchoredPosition = normal * pos;
                    pos += spacing;
                }
            }
        }
    }
}
