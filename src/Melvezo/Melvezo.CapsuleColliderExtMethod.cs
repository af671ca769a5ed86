/*
 * Computes points along a capsule collider's axis in local space and, through its transform, in
 * world space. GetDirection turns the direction index into an axis vector. Top and bottom lie at
 * the ends of the full height, while begin and end are pulled in by the radius to the end-cap
 * sphere centers.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public static class CapsuleColliderExtMethod
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3 GetDirection(this CapsuleCollider capsule)
        {
            // Indices 0, 1 and 2 give Vector3.left, up and forward. Any other value yields a zero
            // vector, which collapses every derived point onto the center.
            switch (capsule.direction)
            {
                case 0: return Vector3.left;
                case 1: return Vector3.up;
                case 2: return Vector3.forward;
            }

            return Vector3.zero;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3 GetTopPoint(this CapsuleCollider capsule)
        {
            // With center (0,0,0), height 2 and direction 1, the top is (0,1,0) and the bottom is
            // (0,-1,0).
            return capsule.center + (GetDirection(capsule) * capsule.height * 0.5F);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3 GetBottomPoint(this CapsuleCollider capsule)
        {
            return capsule.center - (GetDirection(capsule) * (capsule.height * 0.5F));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3 GetGlobalTopPoint(this CapsuleCollider capsule)
        {
            // TransformPoint applies the collider's world position, rotation and scale to the
            // local point.
            return capsule.transform.TransformPoint(capsule.GetTopPoint());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3 GetGlobalBottomPoint(this CapsuleCollider capsule)
        {
            return capsule.transform.TransformPoint(capsule.GetBottomPoint());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3 GetBeginPoint(this CapsuleCollider capsule)
        {
            // Subtracting the radius reaches the cap sphere center: height 2 and radius 0.5 on y
            // give (0,0.5,0). If the height is under twice the radius, the offset changes sign.
            return capsule.center + (GetDirection(capsule) * (capsule.height * 0.5F - capsule.radius));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3 GetEndPoint(this CapsuleCollider capsule)
        {
            return capsule.center - (GetDirection(capsule) * (capsule.height * 0.5F - capsule.radius));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3 GetGlobalBeginPoint(this CapsuleCollider capsule)
        {
            return capsule.transform.TransformPoint(capsule.GetBeginPoint());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Vector3 GetGlobalEndPoint(this CapsuleCollider capsule)
        {
            return capsule.transform.TransformPoint(capsule.GetEndPoint());
        }
    }
}
