/*
 * Releases Unity objects, entities and chores held in fields or lists, then nulls the caller's
 * reference or empties the list. A GameObject whose PrefabTag has UsePool set goes back through
 * PrefabPool.Despawn, and any other GameObject is destroyed. Entities get Cleanup, chores Cancel,
 * materials SafeDespawn and textures Object.Destroy. Each overload takes its argument by ref so
 * the release and the reset happen in one call.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Melvezo
{
    public static class Smart
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Cleanup(ref GameObject obj)
        {
            // Unity's overloaded equality also treats a destroyed GameObject as null, so nothing
            // is released in that case.
            if (obj == null) return;
            var tag = obj.GetComponent<PrefabTag>();
            if (tag != null && tag.UsePool) PrefabPool.Despawn(tag);
            else obj.Destroy();
            // Writing through the ref clears the caller's own variable, not a copy.
            obj = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Cleanup(ref List<GameObject> objs)
        {
            // Each element is released in order, and the list is then emptied but kept, not set to
            // null.
            for (var i = 0; i < objs.Count; i++)
            {
                var tag = objs[i].GetComponent<PrefabTag>();
                if (tag != null && tag.UsePool) PrefabPool.Despawn(tag);
                else objs[i].Destroy();
            }
            objs.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Cleanup(ref Transform tr)
        {
            if (tr == null) return;
            var tag = tr.GetComponent<PrefabTag>();
            if (tag != null && tag.UsePool) PrefabPool.Despawn(tag);
            else tr.gameObject.Destroy();
            // The Transform's whole GameObject was released, not just the component.
            tr = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Cleanup(ref List<Transform> trs)
        {
            for (var i = 0; i < trs.Count; i++)
            {
                var tag = trs[i].GetComponent<PrefabTag>();
                if (tag != null && tag.UsePool) PrefabPool.Despawn(tag);
                else trs[i].gameObject.Destroy();
            }
            trs.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Cleanup(ref EntityBase entity)
        {
            // The loop body runs at most once because it nulls the reference, so it acts as a null
            // check.
            while (entity != null)
            {
                entity.Cleanup();
                entity = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Cleanup(ref Chore chore)
        {
            // Runs at most once; Cancel is called and the reference is dropped.
            while (chore != null)
            {
                chore.Cancel();
                chore = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Cleanup(ref Material mat)
        {
            while (mat != null)
            {
                mat.SafeDespawn();
                mat = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Cleanup(ref Texture2D tex)
        {
            while (tex != null)
            {
                Object.Destroy(tex);
                tex = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Cleanup(ref RenderTexture tex)
        {
            while (tex != null)
            {
                Object.Destroy(tex);
                tex = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Cleanup<T>(ref T comp) where T : Component
        {
            // Despawns or destroys the whole GameObject the component is on, not only the
            // component.
            if (comp == null) return;
            var tag = comp.GetComponent<PrefabTag>();
            if (tag != null && tag.UsePool) PrefabPool.Despawn(tag);
            else comp.gameObject.Destroy();
            comp = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Cleanup<T>(ref List<T> list)
        {
            // The type test is made once on T, not per element. For example, List<Transform> takes
            // the component branch, but a List<object> holding components matches no branch.
            var t = typeof(T);
            if (t == typeof(UnityEngine.Component) || t.IsSubclassOf(typeof(UnityEngine.Component)))
            {
                for (var i = 0; i < list.Count; i++)
                {
                    var comp = list[i] as UnityEngine.Component;
                    // Skips null elements, and Unity's equality on Component also skips destroyed
                    // ones.
                    if (comp == null) continue;
                    var tag = comp.GetComponent<PrefabTag>();
                    if (tag != null && tag.UsePool) PrefabPool.Despawn(tag);
                    else comp.gameObject.Destroy();
                }
            }
            else if (t == typeof(EntityBase) || t.IsSubclassOf(typeof(EntityBase)))
            {
                for (var i = 0; i < list.Count; i++)
                {
                    var entity = list[i] as EntityBase;
                    if (entity == null) continue;
                    entity.Cleanup();
                }
            }
            else if (t == typeof(Chore) || t.IsSubclassOf(typeof(Chore)))
            {
                for (var i = 0; i < list.Count; i++)
                {
                    var chore = list[i] as Chore;
                    if (chore == null) continue;
                    chore.Cancel();
                }
            }
            // The list is cleared for every T, so elements of a type no branch handles are dropped
            // without any release call.
            list.Clear();
        }
    }
}
