/*
 * Extension helpers for cleaning up entities held in variables or lists, and for attaching an
 * entity to a Unity object through a TagComponent and reading it back.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    public static class EntityExtMethod
    {
        /// <summary>
        /// Lets callers clean up a possibly null reference without checking it first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SafeCleanup(this EntityBase entity)
        {
            if (entity != null)
                entity.Cleanup();
        }

        /// <summary>
        /// Calls Cleanup on each element in index order, then empties the list. A null element
        /// throws before Clear is reached, leaving the list intact.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void EntityCleanupAll<T>(this List<T> list) where T : EntityBase
        {
            for (int i = 0; i < list.Count; ++i)
            {
                T entity = list[i];
                entity.Cleanup();
            }

            list.Clear();
        }

        /// <summary>
        /// Cleanup runs even when the entity is absent from the list; the return value is Remove's
        /// result, which is false in that case.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool EntityCleanup<T>(this List<T> list, T entity) where T : EntityBase
        {
            entity.Cleanup();
            return list.Remove(entity);
        }

        /// <summary>
        /// Reuses an existing TagComponent or adds one; any earlier tag is overwritten.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetEntityTag(this GameObject obj, EntityBase entity)
        {
            TagComponent tag = obj.GetComponent<TagComponent>();
            if (tag == null)
                tag = obj.AddComponent<TagComponent>();

            tag.Tag = entity;
        }

        /// <summary>
        /// For a Component, the TagComponent is added to its gameObject, so it shares the tag with
        /// the GameObject overload.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetEntityTag(this Component comp, EntityBase entity)
        {
            TagComponent tag = comp.GetComponent<TagComponent>();
            if (tag == null)
                tag = comp.gameObject.AddComponent<TagComponent>();

            tag.Tag = entity;
        }

        /// <summary>
        /// Returns null when no TagComponent is present; callers must cast the returned object
        /// themselves.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object GetEntityTag(this GameObject obj)
        {
            var tag = obj.GetComponent<TagComponent>();
            if (tag == null)
                return null;

            return tag.Tag;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object GetEntityTag(this Component comp)
        {
            var tag = comp.GetComponent<TagComponent>();
            if (tag == null)
                return null;

            return tag.Tag;
        }
    }
}
