/*
 * Keeps at most one DOTween tween per integer key, holding each through a weak reference so the
 * pool does not keep tweens alive. Add kills and replaces whatever tween the key already holds,
 * and Clean drops entries whose tween is gone or no longer active.
 */
using DG.Tweening;
using IxmeZa;
using System.Collections.Generic;
using System.Linq;

namespace ZenviRen
{
    public class ActiveTweenPool
    {
        static ActiveTweenPool instance = new ActiveTweenPool();

        public static ActiveTweenPool Instance
        {
            get { return instance; }
        }

        readonly int CLEAN_COUNT;
        int addedCount = 0;
        Dictionary<int, WeakReference<Tween>> pool = new Dictionary<int, WeakReference<Tween>>();

        public void Add(int hashCode, Tween tween)
        {
            // Removes any existing entry first, because Dictionary.Add would throw on a repeated
            // key.
            Kill(hashCode);

            pool.Add(hashCode, new WeakReference<Tween>(tween));
            addedCount++;
            if (addedCount > CLEAN_COUNT)
            {
                Clean();
                addedCount = 0;
            }
        }

        public void Kill(int hashCode, bool complete = false)
        {
            WeakReference<Tween> weakRef = null;
            pool.TryGetValue(hashCode, out weakRef);

            if (weakRef != null)
            {
                if (weakRef.IsAlive)
                {
                    // When complete is true, DOTween moves the tween to its end before killing it.
                    weakRef.Target.Pause().Kill(complete);
                }
                // The entry is removed even when its tween was already collected.
                pool.Remove(hashCode);
            }
        }

        public void Clean()
        {
            // ToArray copies the entries first, so removing from the dictionary inside the loop
            // does not break the enumeration.
            foreach(var pair in pool.ToArray())
            {
                if (!pair.Value.IsAlive || !pair.Value.Target.IsActive())
                    pool.Remove(pair.Key);
            }
        }

        /// <summary>
        /// Returns false when the key is absent, its tween is gone, or the tween is not a T.
        /// </summary>
        public bool TryGetValue<T>(int hashCode, out T tween) where T : Tween { tween = FindTween(hashCode) as T; return tween != null; }

        public Tween FindTween(int hashCode)
        {
            WeakReference<Tween> weakRef = null;
            pool.TryGetValue(hashCode, out weakRef);

            if(weakRef != null)
            {
                if(weakRef.IsAlive)
                {
                    return weakRef.Target;
                }
            }

            return null;
        }
    }
}
