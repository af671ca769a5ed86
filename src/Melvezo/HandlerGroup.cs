/*
 * Keeps every handler registered for one message type T and dispatches messages to them in
 * priority order. Handlers sit in a general list (registered without a filter) and in per-filter
 * lists, each kept sorted by priority, and non-once handlers are also indexed by their delegate
 * target so that a message aimed at one receiver reaches only that receiver's handlers. Handle
 * tracks how deeply dispatches are nested. While any dispatch runs, register and unregister
 * requests are queued in pendingArgs and removed handlers are only flagged, and the queue is
 * applied when the outermost Handle returns, so no list changes under a running loop. Setup must
 * be called first, because handlers, filter lists and receiver sets all come from and return to
 * its HandlerPool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using Debug = UnityEngine.Debug;


namespace Melvezo
{
    /// <summary>
    /// MessageCore를 파라메터로 가지는 Message Handler의 그룹 관리자
    /// </summary>
    public class HandlerGroup<T> : HandlerGroupBase, IHandlerGroup
        where T : MessageCore
    {
        /// <summary>
        /// Source of handlers, filter lists and receiver sets. It is null until Setup runs, so
        /// Register before Setup has no pool to spawn from.
        /// </summary>
        HandlerPool pool;
        /// <summary>
        /// Number of Handle calls currently on the stack, counting re-entrant sends made from
        /// inside a handler. Any value above zero means the handler lists must not be changed
        /// directly.
        /// </summary>
        int handlingCount;

        /// <summary>
        /// Filter 없이 Send/Post된 메시지 처리 핸들러 목록
        /// </summary>
        List<HandlerBase> generalHandlers = new List<HandlerBase>();

        /// <summary>
        /// Filter - Handler 목록 1:N 맵
        /// </summary>
        Dictionary<object, List<HandlerBase>> filterToHandlers = new Dictionary<object, List<HandlerBase>>();

        /// <summary>
        /// 인스턴스(Receiver) - Handler 집합 1:1 맵
        /// </summary>
        Dictionary<object, ReceiverHandlerSet> receiverToHandlerSet = new Dictionary<object, ReceiverHandlerSet>();

        /// <summary>
        /// on-going 처리 중일 때 register/unregister 요청 warehousing
        /// </summary>
        List<PendingArg> pendingArgs = new List<PendingArg>();

        /// <summary>
        /// The message type this group serves, taken from the generic argument.
        /// </summary>
        public Type Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return typeof(T);
            }
        }

        /// <summary>
        /// Returns a new list copied from the dictionary keys, so callers may hold or change it
        /// without affecting the map.
        /// </summary>
        public List<object> Filters
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return filterToHandlers.Keys.ToList();
            }
        }

        /// <summary>
        /// Binds the pool and empties every lookup structure and the pending queue. It does not
        /// despawn handlers that were held before.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Setup(HandlerPool pool_)
        {
            pool = pool_;

            generalHandlers.Clear();

            filterToHandlers.Clear();

            receiverToHandlerSet.Clear();

            pendingArgs.Clear();
        }

        /// <summary>
        /// Entry point for dispatch. A non-null receiver limits delivery to handlers whose delegate
        /// target is that object. A null receiver runs the merged filter and general lists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HandleResult Handle(object receiver, MessageCore msg)
        {
            HandleResult ret;

            ++handlingCount;

            ret = (receiver != null) ? DoHandle(receiver, msg) : DoHandle(msg);

            // Pending requests are applied only when the outermost call unwinds. With a send
            // nested two deep, the inner return brings the count from 2 to 1 and applies nothing,
            // and the outer return brings it to 0 and flushes the queue.
            if (--handlingCount == 0)
                ProcessPendingRequest();

            return ret;
        }

        /// <summary>
        /// Spawns the handler at once, even during dispatch, so a delegate signature the pool
        /// cannot match is reported here and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Register(Delegate dg, object filter, HandlerDesc desc)
        {
            //메시지 파라미터: 핸들러의 제네릭 파라메터로 사용된 타입
            HandlerBase handler = pool.Spawn<T>(dg, desc);
            if (handler == null)
            {
                Debug.LogError("HandlerGroup.Register(): " +
                    "Handler Signature Invalid: " + dg);
                return false;
            }

            //Register into searching space
            if (0 < handlingCount)
            {
                // Queued rather than inserted, so a handler added during a dispatch cannot be
                // invoked by that same dispatch and IsRegistered will not see it until the queue
                // is flushed.
                PendRegistering(handler, filter);
            }
            else
            {
                DoRegister(handler, filter);
            }

            return true;
        }

        /// <summary>
        /// Handlers flagged WillBeUnregistered are skipped, so a handler whose removal is pending
        /// already reads as not registered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsRegistered(Delegate dg, object filter, HandlerDesc desc)
        {
            //for comparing
            DelegateInfo dgInfo = new DelegateInfo(dg);           

            HandlerBase handler = SearchEnabledHandler(dgInfo, filter, desc);

            return (handler != null);
        }

        /// <summary>
        /// During dispatch it returns true without checking that a matching handler exists, and the
        /// later real removal result is discarded. Otherwise the result reports whether a handler
        /// was removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Unregister(DelegateInfo dgInfo, object filter,
            HandlerDesc desc)
        {
            if (0 < handlingCount)
            {
                // Flagging makes dispatch loops skip the handler immediately, and the queued
                // request removes it when dispatch ends.
                MarkWillBeUnregistered(dgInfo, filter, desc);

                PendUnregistering(dgInfo, filter, desc);
              
                return true;
            }

            return DoUnregister(dgInfo, filter, desc);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UnregisterAllByFilter(object filter)
        {
            List<HandlerBase> handlers = GetHandlerList(filter);
            if (handlers == null)
                return false;

            int count = handlers.Count;
            if (0 < handlingCount)
            {
                // Each handler goes through Unregister, which takes the flag-and-queue path while
                // handlingCount is positive, so this list is not modified here.
                for (int i = count - 1; 0 <= i; --i)
                {
                    HandlerBase handler = handlers[i];
                    Unregister(handler.DelegateInfo, filter, handler.Desc);
                }
            }
            else
            {
                // Immediate path: every handler leaves its receiver set and goes back to the pool
                // before the list itself is emptied.
                foreach (HandlerBase handler in handlers)
                {
                    //receiverToHandlerSet에서 삭제
                    RemoveFromReceiverHandlerSet(handler, filter);

                    pool.Despawn(handler);
                }

                handlers.Clear();

                // The general list is a field that is reused, so it is only cleared. Filter lists
                // came from the pool and are unmapped and returned.
                if (filter != null)
                {
                    //filterToHandlers에서 삭제
                    filterToHandlers.Remove(filter);
                    pool.Despawn(handlers);
                }
            }

            // True only if the filter had at least one handler. An unknown filter returns false
            // earlier.
            return (0 < count);
        }

        /// <summary>
        /// filter에 대한 HandlerBase 목록 찾기
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<HandlerBase> GetHandlerList(object filter)
        {
            // A null filter selects the general list, which always exists. An unmapped filter
            // yields null, so callers must check for it.
            return (filter != null) ?
                filterToHandlers.GetOrDefault(filter) : generalHandlers;
        }

        /// <summary>
        /// 리스트에서 <see cref="HandlerDesc"/>와 신호(unregistered/just-marked)
        /// 조건과 일치하는 HandlerBase를 못찾으면 -1
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FindEnabledHandlerIndex(List<HandlerBase> handlers,
            DelegateInfo dgInfo, HandlerDesc desc)
        {
            for (int i = 0; i < handlers.Count; ++i)
            {
                HandlerBase handler = handlers[i];

                // Skipping flagged entries lets a handler registered again after a pending removal
                // be found instead of the dying one.
                if (handler.WillBeUnregistered)
                    continue;

                if (handler.Equals(dgInfo, desc))
                    return i;
            }

            return -1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private HandlerBase SearchEnabledHandler(DelegateInfo dgInfo,
            object filter, HandlerDesc desc)
        {
            List<HandlerBase> handlers = GetHandlerList(filter);
            if (handlers == null)
                return null;

            int index = FindEnabledHandlerIndex(handlers, dgInfo, desc);
            if (index < 0)
                return null;

            return handlers[index];
        }

        /// <summary>
        /// 리스트에서 <see cref="HandlerDesc"/> 기반으로 HandlerBase 검색
        /// 못 찾으면 -1
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int FindHandlerIndex(List<HandlerBase> handlers,
            DelegateInfo dgInfo, HandlerDesc desc)
        {
            // Unlike FindEnabledHandlerIndex, flagged handlers also match, because the pending
            // removal must still find the handler it flagged.
            for (int i = 0; i < handlers.Count; ++i)
            {
                if (handlers[i].Equals(dgInfo, desc))
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// 처리 중일 때 Register 대기 중
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PendRegistering(HandlerBase handler, object filter)
        {
            // A request with Handler set is a register request. PendUnregistering fills DgInfo and
            // Desc instead, and IsRegisteringArg tells the two apart.
            PendingArg arg = new PendingArg();
            {
                arg.Handler = handler;
                arg.Filter = filter;
            }

            pendingArgs.Add(arg);
        }

        /// <summary>
        /// 처리 중일 때 Unregister 대기 중
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PendUnregistering(DelegateInfo dgInfo,
            object filter, HandlerDesc desc)
        {
            PendingArg arg = new PendingArg();
            {
                arg.DgInfo = dgInfo;
                arg.Filter = filter;
                arg.Desc = desc;
            }

            pendingArgs.Add(arg);
        }

        /// <summary>
        /// 모두 처리 되면 on-going 동안 처리 (un)register 요청 처리
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessPendingRequest()
        {
            // Requests are applied in the order they arrived, so a register followed by an
            // unregister of the same handler ends with it removed.
            foreach (PendingArg arg in pendingArgs)
            {
                if (arg.IsRegisteringArg)
                    DoRegister(arg.Handler, arg.Filter);
                else
                    DoUnregister(arg.DgInfo, arg.Filter, arg.Desc);
            }

            pendingArgs.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private HandleResult DoHandle(MessageCore msg)
        {
            // Only handlers whose Desc.Kind equals this flag kind run; others are skipped without
            // counting as handled.
            DispatchKind msgKind = msg.FlagKind;

            // A message with no filter, or a filter nobody registered, goes straight to the
            // general-only pass below.
            List<HandlerBase> filteredHandlers =
                (msg.Filter != null) ?
                    filterToHandlers.GetOrDefault(msg.Filter) : null;

            List<HandlerBase> generalHandlers = this.generalHandlers;

            HandleResult ret = default(HandleResult);


            //핸들러의 우선순위 설정을 조사해가며,
            //특정 필터의 핸들러 리스트(f)와 전역 핸들러 리스트(g)에서
            //메시지(m)를 처리
            try
            {
                int idxOfF, idxOfG;

                idxOfF = idxOfG = 0;

                if (filteredHandlers != null)
                {
                    // Two-way merge of the two priority-sorted lists, so handlers run in one
                    // global ascending-priority order.
                    while (idxOfF < filteredHandlers.Count && idxOfG < generalHandlers.Count)
                    {
                        // On equal priority the filtered handler runs first. Skipped handlers
                        // still advance their index, because the increment happens in this
                        // selection.
                        HandlerBase handler = (filteredHandlers[idxOfF].Desc.Priority <=
                                 generalHandlers[idxOfG].Desc.Priority) ?
                                 filteredHandlers[idxOfF++] : generalHandlers[idxOfG++];

                        if (handler.WillBeUnregistered) continue;
                        if (handler.Desc.Kind != msgKind) continue;

                        ret.IsHandled = true;

                        // The source list decides the filter used for removal: a handler just
                        // taken from generalHandlers is unregistered with a null filter, otherwise
                        // with the message's filter.
                        if (handler.Desc.Once)
                            MarkUnregistered(handler, (0 < idxOfG && handler == generalHandlers[idxOfG - 1]) ? null : msg.Filter);

                        bool isChainBreak = false;

                        // A throwing handler is logged and treated as not breaking the chain, so
                        // later handlers still run.
                        try { isChainBreak = handler.Handle(msg); }
                        catch (Exception e) { Debug.LogException(e); }

                        //처리가 CHAIN_BREAK 반환하면 더 이상 처리 없음
                        if (isChainBreak)
                            return HandleResult.ChainBreaked;
                    }
                }

                //파라메터에 의한 검색에서 모든 항목 처리했거나,
                //해당 파라메터가 없는 경우
                List<HandlerBase> remainedHandlers = (filteredHandlers == null ||
                    filteredHandlers.Count <= idxOfF) ? generalHandlers : filteredHandlers;

                // Continues with whichever list the merge did not exhaust. With filtered
                // priorities [1,5] and general [3], the merge runs 1 then 3, stops with idxOfF at
                // 1, and this pass runs the filtered 5.
                int idx = (remainedHandlers != filteredHandlers) ? idxOfG : idxOfF;
                for (; idx < remainedHandlers.Count; idx++)
                {
                    HandlerBase handler = remainedHandlers[idx];

                    if (handler.WillBeUnregistered) continue;
                    if (handler.Desc.Kind != msgKind) continue;

                    ret.IsHandled = true;

                    // Once handlers are flagged before they run, so a re-entrant send from inside
                    // the handler will not invoke it again.
                    if (handler.Desc.Once)
                        MarkUnregistered(handler, (remainedHandlers == generalHandlers) ? null : msg.Filter);

                    bool isChainBreak = false;

                    try { isChainBreak = handler.Handle(msg); }
                    catch (Exception e) { Debug.LogException(e); }

                    if (isChainBreak)
                        return HandleResult.ChainBreaked;
                }
            }
            catch (Exception e)
            {
                // Reached only for exceptions outside a handler call, such as a list being changed
                // during iteration. The dispatch is then reported as handled.
                Debug.LogException(e);
                return HandleResult.Handled;
            }

            return ret;
        }

        /// <summary>
        /// Looks only at the receiver's set: at most one filtered handler and one general handler,
        /// with the filtered one run first. Once handlers are never placed in a set, so they cannot
        /// be reached this way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private HandleResult DoHandle(object receiver, MessageCore msg)
        {
            //리시버로 등록된 핸들러 셋트가 있는지 확인
            ReceiverHandlerSet set =
                receiverToHandlerSet.GetOrDefault(receiver);

            if (set == null)
                return HandleResult.NotHandled;

            bool isHandled = false;
            DispatchKind msgKind = msg.FlagKind;

            //Filter가 일치하는 핸들러가 있는지 확인
            HandlerBase filteredHandler = (msg.Filter != null) ?
                set.FilterToHandler.GetOrDefault(msg.Filter) :
                null;

            //general 핸들러가 있는지 확인
            HandlerBase generalHandler = set.GeneralHandler;

            //Filtered --> General 순으로 처리
            try
            {
                // A returned true from the filtered handler stops before the general handler is
                // tried.
                if (filteredHandler != null &&
                    !filteredHandler.WillBeUnregistered)
                {
                    if (filteredHandler.Desc.Kind == msgKind)
                    {
                        isHandled = true;
                        if (filteredHandler.Handle(msg))
                            return HandleResult.ChainBreaked;
                    }
                }

                if (generalHandler != null &&
                    !generalHandler.WillBeUnregistered)
                {
                    if (generalHandler.Desc.Kind == msgKind)
                    {
                        isHandled = true;

                        if (generalHandler.Handle(msg))
                            return HandleResult.ChainBreaked;
                    }
                }
            }
            catch (Exception e)
            {
                // Here a single try covers both handlers, so an exception in the filtered handler
                // also skips the general one. The result still reflects whether a matching handler
                // was reached.
                Debug.LogException(e);
            }

            return isHandled ? HandleResult.Handled : HandleResult.NotHandled;
        }

        /// <summary>
        /// Direct insertion with no dispatch running. It creates the filter's list on first use,
        /// keeps it sorted by priority, then indexes the handler by receiver.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoRegister(HandlerBase handler, object filter)
        {
            List<HandlerBase> handlers;

            #region HandlerBase 객체 MainMem-->filter맵
            if (filter != null)
            {
                handlers = filterToHandlers.GetOrDefault(filter);
                if (handlers == null)
                {
                    // Filter lists are pooled and unmapped again in DoUnregister when their last
                    // handler leaves.
                    handlers = pool.SpawnList();
                    filterToHandlers.Add(filter, handlers);
                }
            }
            else
            {
                handlers = generalHandlers;
            }
            #endregion

            //리스트 내부의 handler를 우선순위순으로 삽입
            #region 입력되는 handler가 가질 위치 찾기
            bool res = false;

            // Scans from the end and inserts after the last handler whose priority is not higher,
            // so equal priorities keep registration order. With [1,3,3,7], a new 3 goes to index
            // 3, between the second 3 and 7.
            for (int i = handlers.Count - 1; 0 <= i; i--)
            {
                HandlerBase hi = handlers[i];

                if (hi.Desc.Priority <= handler.Desc.Priority)
                {
                    handlers.Insert(i + 1, handler);
                    res = true;
                    break;
                }
            }

            // No existing priority was at or below the new one, for example inserting 0 into
            // [1,3], or the list was empty.
            if (!res)
            {
                //찾지 못했다면 0에 삽입
                handlers.Insert(0, handler);
            }
            #endregion

            AddToReceiverHandlerSet(handler, filter);
        }

        /// <summary>
        /// <see cref="ReceiverHandlerSet"/>을 만들어서
        /// receiver - set 상관테이블에 추가하거나, 이미 있으면 set에 추가
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddToReceiverHandlerSet(HandlerBase handler, object filter)
        {
            //1회 핸들러는 receiver와 무관하므로, 집합에 짓어볼 필요 없음
            if (handler.Desc.Once)
                return;

            // Handlers with no delegate target cannot be looked up by receiver and are indexed
            // only in the lists.
            object receiver = handler.DelegateInfo.Target;
            if (receiver == null)
                return;

            ReceiverHandlerSet set = receiverToHandlerSet.GetOrDefault(receiver);

            //set이 없으면 만들어서 receiver - set 상관테이블에 등록
            if (set == null)
            {
                set = pool.SpawnGeneric<ReceiverHandlerSet>();
                receiverToHandlerSet.Add(receiver, set);
            }

            if (filter == null)
            {
                //filter가 없는 경우
                if (set.GeneralHandler != null)
                {
                    // A receiver holds one general handler per group; a second one is logged and
                    // then replaces the first in the set, while both stay in generalHandlers.
                    Debug.LogError(
                        "HandlerGroup.AddToReceiverHandlerSet(): " +
                        "Handler duplicated: " +
                        handler.DelegateInfo.Method.DumpString() +
                        " / (null)");
                }

                set.GeneralHandler = handler;
            }
            else
            {
                //filter가 있는 경우
                if (!set.FilterToHandler.TryAdd(filter, handler))
                {
                    // On a duplicate filter the existing handler stays in the set; the new one is
                    // kept only in the filter list.
                    Debug.LogError(
                        "HandlerGroup.AddToReceiverHandlerSet(): " +
                        "Handler duplicated: " +
                        handler.DelegateInfo.Method.DumpString() +
                        " / " + filter);

                    return;
                }
            }
        }

        /// <summary>
        /// Conditional on SUF_DEBUG, so calls to it are removed from builds without that symbol. It
        /// logs if an unflagged equal handler is already in the list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Conditional("SUF_DEBUG")]
        private void DebugCheckSameHandler(List<HandlerBase> list,
            HandlerBase handler, object filter)
        {
            int origIndex = FindEnabledHandlerIndex(list,
                handler.DelegateInfo, handler.Desc);

            if (0 <= origIndex)
            {
                Debug.LogError("!!Same handler registered!! " +
                    "Filter: " + filter + " / Handler: " + handler.Dump());
            }
        }

        /// <summary>
        /// Debug-only as well; logs when the two handlers are not equal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Conditional("SUF_DEBUG")]
        private void DebugCheckSameHandler(
            HandlerBase lhs, HandlerBase rhs, object filter)
        {
            if (!lhs.Equals(rhs))
            {
                Debug.LogError("Handler should be same: " +
                    "Filter: " + filter +
                    " / Lhs: " + lhs.Dump() +
                    " / Rhs: " + rhs.Dump());
            }
        }

        /// <summary>
        /// 해당 핸들러 제거를 표시만 한 상태
        /// 실재 핸들러는 루프가 끝나야 unregister
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MarkWillBeUnregistered(DelegateInfo dgInfo,
            object filter, HandlerDesc desc)
        {
            // Only the first unflagged match is flagged, so two identical registrations need two
            // unregister calls.
            HandlerBase handler = SearchEnabledHandler(dgInfo, filter, desc);
            if (handler == null)
                return;

            handler.WillBeUnregistered = true;
        }

        /// <summary>
        /// 핸들러 해제
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DoUnregister(DelegateInfo dgInfo,
            object filter, HandlerDesc desc)
        {
            #region HandlerBase <-->filter 맵에서 삭제
            // A null filter addresses the general list, and an unmapped filter returns false.
            List<HandlerBase> handlers = GetHandlerList(filter);
            if (handlers == null)
                return false;

            int index = FindHandlerIndex(handlers, dgInfo, desc);
            if (index < 0)
                return false;
            #endregion

            // The receiver set is cleared before the handler is despawned, because the lookup uses
            // the handler's target and Desc, which Cleanup may reset.
            HandlerBase handler = handlers[index];

            //핸들러 셋트 정리
            RemoveFromReceiverHandlerSet(handler, filter);

            //handlers에서 analyzer 삭제
            handlers.RemoveAt(index);

            //HandlerBase 풀에 반환
            pool.Despawn(handler);

            // An emptied filter list is unmapped and returned to the pool. The general list is
            // never released.
            if (handlers.Count == 0 && filter != null)
            {
                //filterToHandlers 삭제
                filterToHandlers.Remove(filter);
                pool.Despawn(handlers);
            }

            return true;
        }

        /// <summary>
        /// remove <see cref="HandlerBase"/> from <see cref="ReceiverHandlerSet"/>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveFromReceiverHandlerSet(
            HandlerBase handler, object filter)
        {
            // Mirrors AddToReceiverHandlerSet, which never indexed once handlers or target-less
            // handlers, so there is nothing to remove for them.
            object receiver = handler.DelegateInfo.Target;
            if (receiver == null || handler.Desc.Once)
                return;

            ReceiverHandlerSet set =
                receiverToHandlerSet.GetOrDefault(receiver);

            //셋트가 없다면 오류 기록 후 종료
            if (set == null)
            {
                Debug.LogError("HandlerGroup.RemoveFromReceiverHandlerSet(): " +
                    "Unreachable: " + handler.Dump() + " / " + filter);
                return;
            }

            // The slot is cleared by filter alone without checking which handler occupies it, so
            // with duplicates the surviving handler's slot is emptied too.
            if (filter == null)
            {
                //filter가 없는 경우
                set.GeneralHandler = null;
            }
            else
            {
                //filter가 있는 경우
                set.FilterToHandler.Remove(filter);
            }

            //general handler, filtered handler둘다 없다면
            //set를 반환
            if (set.GeneralHandler == null)
            {
                // The set goes back to the pool only once both the general slot and every filter
                // slot are empty.
                if (set.FilterToHandler.Count == 0)
                {
                    receiverToHandlerSet.Remove(receiver);
                    pool.DespawnGeneric(set);
                }
            }
        }

        /// <summary>
        /// Used by once handlers during dispatch. The flag stops further runs at once, and the
        /// queued request removes the handler from the list when the outermost Handle finishes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MarkUnregistered(HandlerBase h, object filter)
        {
            h.WillBeUnregistered = true;
            PendUnregistering(h.DelegateInfo, filter, h.Desc);
        }

        /// <summary>
        /// 리시버 하나에 등록된 general 핸들러와 filter별 핸들러 집합
        /// </summary>
        private class ReceiverHandlerSet
        {
            /// <summary>
            /// Null when the receiver has no general handler for this message type.
            /// </summary>
            public HandlerBase GeneralHandler;

            /// <summary>
            /// At most one handler per filter for this receiver; a second one for the same filter
            /// is refused in AddToReceiverHandlerSet.
            /// </summary>
            public Dictionary<object, HandlerBase> FilterToHandler = new Dictionary<object, HandlerBase>();

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ReceiverHandlerSet()
            {

            }
        }
    }
}
