/*
 * Adds Animator helpers that turn state or parameter hashes into readable names and find
 * controller clips by name. The static constructor looks up two Animator members by name through
 * DynMethod, and both name helpers call them. The results land in one shared dictionary keyed by
 * hash, so names found by GetCurrentStateName and GetHashName serve each other's lookups.
 * SearchRuntimeClip is a plain linear scan.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public static class AnimatorExtMethod
    {
        static private DynMethod getCurrentStateNameMethod;
        static private DynMethod resolveHashMethod;
        static private Dictionary<int, string> hashToString;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public string GetCurrentStateName(this Animator animator, int layerIndex)
        {
            AnimatorStateInfo stateInf = animator.GetCurrentAnimatorStateInfo(layerIndex);
            // The full-path hash is the cache key, so a state seen before skips the reflective
            // call.
            string stateName = hashToString.GetOrDefault(stateInf.fullPathHash);
            if (stateName == null)
            {
                // The reflected member is called with the layer index, and its result is cast to
                // string before caching.
                stateName = (string)getCurrentStateNameMethod.Invoke<int>(animator, layerIndex);
                hashToString.Add(stateInf.fullPathHash, stateName);
            }

            return stateName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public string GetHashName(this Animator animator, int hash)
        {
            string name = hashToString.GetOrDefault(hash);
            if (name == null)
            {
                name = (string)resolveHashMethod.Invoke<int>(animator, hash);
                hashToString.Add(hash, name);
            }

            return name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static public AnimationClip SearchRuntimeClip(this Animator animator, string name)
        {
            // Scans the runtime controller's clips in order and returns the first one whose name
            // matches, or null when none do. A controller must be assigned.
            AnimationClip[] clips = animator.runtimeAnimatorController.animationClips;
            for (int i = 0; i < clips.Length; ++i)
            {
                if (clips[i].name == name)
                    return clips[i];
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static AnimatorExtMethod()
        {
            // Every binding flag is combined, so the member is found whether it is instance or
            // static, public or non-public.
            getCurrentStateNameMethod = DynMethod.Create<Animator>("GetCurrentStateName",
                BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            resolveHashMethod = DynMethod.Create<Animator>("ResolveHash",
                BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            hashToString = new Dictionary<int, string>();
        }
    }
}
