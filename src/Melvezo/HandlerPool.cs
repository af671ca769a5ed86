/*
 * Turns a delegate and its HandlerDesc into a pooled HandlerBase subclass and recycles handlers,
 * handler lists and other plain objects through a single shared Pool. Spawn chooses the handler
 * class from the desc's scheme and the delegate's shape, then runs its Setup. Despawn runs Cleanup
 * before the handler returns to the pool. HandlerGroup takes its per-filter lists from SpawnList
 * and its receiver sets from SpawnGeneric, and returns them through the matching release calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;


namespace Melvezo
{
    /// <summary>
    /// <see cref="HandlerBase"/>를 상속받은 각종 숨겨진 Analyzer의 재사용 풀
    /// </summary>
    public class HandlerPool
    {
        private Pool pool = new Pool();


        [MethodImpl(MethodImplOptions.NoInlining)]
        public HandlerPool()
        {

        }

        /// <summary>
        /// Thread scheme maps Action&lt;T&gt; or Action&lt;MessageCore&gt; to a threaded handler.
        /// Other Action&lt;&gt; delegates get a regular handler. Func&lt;,&gt; delegates get a
        /// chain handler when returning bool and a chore handler when returning IEnumerator. Any
        /// other shape, or a failed Setup, returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HandlerBase Spawn<T>(Delegate dg, HandlerDesc desc) where T : MessageCore
        {
            Type dgType = dg.GetType();
            HandlerBase res = null;

            //이벤트를 받기 위해 dg가 delegate/func인지 확인
            //<para>타입은 Action<> or Func<></para>
            //<para>제네릭 파라메터는 핸들러가 있는 Analyzer에서 사용하는
            //파라메터의 인터페이스 혹은 그 상위 인터페이스여야 함</para>
            if (desc.Scheme == ChoreScheme.Thread)
            {
                //ChoreScheme.Thread
                //Action<T>인지 확인
                if (dg is Action<T>)
                {
                    res = pool.Spawn<ThreadedHandler<T>>();
                }
                //Action<MessageCore>인지 확인
                else if (dg is Action<MessageCore>)
                {
                    res = pool.Spawn<ThreadedHandler<MessageCore>>();
                }
            }
            else if (dgType.IsGenericOf(typeof(Action<>)))
            {
                if (dg is Action<T>)
                {
                    //ChoreScheme.Regular
                    //Action<T>인지 확인
                    res = pool.Spawn<RegularHandler<T>>();
                }
                else if (dg is Action<MessageCore>)
                {
                    //Action<MessageCore>인지 확인
                    res = pool.Spawn<RegularHandler<MessageCore>>();
                }
            }
            else if (dgType.IsGenericOf(typeof(Func<,>)))
            {
                //ChoreScheme.ChainBreakable
                //Func<T, bool>인지 확인
                if (dg is Func<T, bool>)
                {
                    res = pool.Spawn<ChainHandler<T>>();
                }
                //Func<MessageCore, bool>인지 확인
                else if (dg is Func<MessageCore, bool>)
                {
                    res = pool.Spawn<ChainHandler<MessageCore>>();
                }
                //Func<T, IEnumerator>인지 확인
                else if (dg is Func<T, IEnumerator>)
                {
                    res = pool.Spawn<ChoreHandler<T>>();
                }
                //Func<MessageCore, IEnumerator>인지 확인
                else if (dg is Func<MessageCore, IEnumerator>)
                {
                    res = pool.Spawn<ChoreHandler<MessageCore>>();
                }
            }

            // No branch matched, so the delegate's signature is unsupported and nothing was taken
            // from the pool.
            if (res == null) return null;

            if (!res.Setup(dg, desc))
                return null;

            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Despawn(HandlerBase h)
        {
            // Cleanup runs first so the pooled object is reset before another Spawn can hand it
            // out.
            h.Cleanup();

            pool.Despawn(h);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<HandlerBase> SpawnList()
        {
            // Lists come through the same pool as handlers. A list must be given back through
            // Despawn(List) only after it has been emptied and unmapped.
            return pool.Spawn<List<HandlerBase>>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Despawn(List<HandlerBase> list)
        {
            pool.Despawn(list);
        }

        /// <summary>
        /// Spawns any class with a parameterless constructor. HandlerGroup uses it for receiver
        /// sets, which come back through DespawnGeneric.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T SpawnGeneric<T>() where T : class, new()
        {
            return pool.Spawn<T>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DespawnGeneric(object obj)
        {
            pool.Despawn(obj);
        }
    }
}
