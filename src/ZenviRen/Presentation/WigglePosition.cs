/*
 * Jitters this object's local position around the position it had when enabled, using Gaussian
 * random offsets scaled per axis. Update builds a path from the current point through new random
 * targets and moves along it over a fixed duration. It rebuilds the path near the end, starting
 * the new one where the old one currently is, so the motion stays continuous. With interpolation
 * on, the path is a monotone cubic through ten targets; otherwise it is a straight lerp to one
 * target.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Melvezo;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.Presentation
{
    [AddComponentMenu("Presentation/Wiggle Position")]
    public partial class WigglePosition : MonoBehaviour
    {
        [SerializeField] private float frequency = 1f;
        [SerializeField] private float strenthX = 1f;
        [SerializeField] private float strenthY = 1f;
        [SerializeField] private float strenthZ;
        [SerializeField] private bool useInterpolation = true;
        private readonly System.Collections.Generic.List<Vector3> nextDests = new System.Collections.Generic.List<Vector3>();
        private Func<float, Vector3> interpolation;
        private float remainSeconds;
        private System.Random random;
        private Vector3 org;
        private Transform cachedTransform;

        /// <summary>
        /// Snaps back to org and empties the path, so the next Update starts a fresh path from org.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Refresh()
        {
            transform.localPosition = org;
            nextDests.Clear();
            remainSeconds = 0f;
            interpolation = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [UnityHandler]
        void OnEnable()
        {
            random = new System.Random(
                (int)(
                    Time.unscaledTime*1000 - 
                    Mathf.Floor(Time.unscaledTime*1000)));
            org = transform.localPosition;
            cachedTransform = transform;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Vector3 GetNextRandomPosition()
        {
            Vector3 next = default;

            // Each axis takes a Gaussian draw with arguments 0 and sqrt(0.2), times that axis's
            // strength. strenthZ defaults to 0, so Z stays at org unless it is set.
            next.x = (float) GaussianDistributesRandom
                .NextGaussian(random, 0, Math.Sqrt(0.2)) * strenthX;

            next.y = (float) GaussianDistributesRandom
                .NextGaussian(random, 0, Math.Sqrt(0.2)) * strenthY;

            next.z = (float) GaussianDistributesRandom
                .NextGaussian(random, 0, Math.Sqrt(0.2)) * strenthZ;

            return next;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [UnityHandler]
        void Update()
        {
            // With frequency 1 and interpolation on, newDuration is 1 / 1 * 10 = 10 seconds, and a
            // new path is built once 1 second or less remains. Without interpolation the duration
            // is 1 second and the rebuild happens at 0.
            int numOfElements = useInterpolation ? 10 : 1;
            float newDuration = 1f / frequency * numOfElements;
            float lerpThreshold = useInterpolation ? 0.1f : 0f;

            remainSeconds -= Time.deltaTime;
            float ratio = Mathf.Clamp((newDuration - remainSeconds)/newDuration, 0f, 1f);
            if (remainSeconds <= newDuration * lerpThreshold)
            {
                // On the first frame the list is empty and interpolation is still null, so the
                // path starts at org instead of calling it.
                Vector3 firstElem = !nextDests.Any() ? org : interpolation(ratio);
                nextDests.Clear();
                nextDests.Add(firstElem);

                for (int i = 0; i < numOfElements; i++)
                    nextDests.Add(org + GetNextRandomPosition());

                interpolation = useInterpolation
                    ? CubicInterpolation.Monotone(nextDests)
                    : x => Vector3.Lerp(nextDests[0], nextDests[1], x);

                cachedTransform.localPosition = nextDests.First();
                remainSeconds = newDuration;
            }

            else
                cachedTransform.localPosition = interpolation(ratio);
        }
    }
}
