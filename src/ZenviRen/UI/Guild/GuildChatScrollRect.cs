/*
 * Keeps a guild chat list inside a Unity ScrollRect. It builds one slot per chat entry, and only
 * slots that overlap the viewport are filled with pooled ScrollItem views. Guild messages drive
 * it: joining starts the slot-creation coroutine and requests the chat list, and leaving clears
 * everything. Replies and new messages enqueue batches, while edits and removals change a slot
 * found by its name, which is the chat index. The coroutine builds one queued batch per frame and
 * records visible entries in dataList, which UpdateItem reads by ChatIndex whenever the content
 * moves.
 */
using System.Collections;
using System.Collections.Generic;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildChatScrollRect : ScrollRect
    {
        [SceneObject("./SlotSample")]
        private Transform slotSample;

        [SceneObject("./ScrollItemPool")]
        private GuildChatScrollItemPool itemPool;
        
        /// <summary>
        /// Threshold for OnEndDrag: when content height plus its vertical local position falls
        /// below it, earlier chat data is requested.
        /// </summary>
        private float overScroll;
        /// <summary>
        /// Content position seen at the last LateUpdate; UpdateItem runs only when it changes.
        /// </summary>
        private Vector3 beforeContentPos;
        
        /// <summary>
        /// Pending batches; SlotCreateChore takes at most one per frame.
        /// </summary>
        private Queue<ScrollItemCreateData> slotCreateQueue = new Queue<ScrollItemCreateData>();
        /// <summary>
        /// Entries whose slot overlapped the view when created, kept in content sibling order where
        /// possible and looked up by ChatIndex.
        /// </summary>
        private List<IChatData> dataList = new List<IChatData>();
        private Chore slotCreateChore;

        protected override void Awake()
        {
            base.Awake();
            if (GameSystem.IsInitialized == false)
                return;

            // Registration is skipped when GameSystem is not initialized; OnDestroy unregisters
            // under the same check.
            GameSystem.RegisterObject(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Stops the coroutine so it no longer works on this object's content after
            // destruction.
            if (slotCreateChore != null)
                slotCreateChore.Cancel();

            if (GameSystem.IsInitialized)
                GameSystem.UnregisterObject(this);
        }
        
        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);

            if (content.sizeDelta.y + content.localPosition.y < overScroll)
            {
                // The reply comes back to the RequestPrevChatDataList reply handler, which
                // enqueues an insert batch.
                new GuildMessage.RequestPrevChatDataList().Request(this);
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (content != null && beforeContentPos != content.localPosition)
            {
                beforeContentPos = content.localPosition;
                
                UpdateItem();
            }
        }

        /// <summary>
        /// Insert true marks earlier entries to prepend, given in reversed order; false appends in
        /// list order.
        /// </summary>
        public class ScrollItemCreateData
        {
            public List<IChatData> DataList;
            public bool Insert;
        }
        
        [Handler]
        private void OnHandler(GuildMessage.JoiningGuild msg)
        {
            // Started only once, even across repeated join and leave messages; it keeps running
            // while GameSystem is initialized.
            if (slotCreateChore == null)
            {
                slotCreateChore = Chore.Execute(SlotCreateChore);
            }
            
            if (msg.IsJoin)
            {
                new GuildMessage.RequestChatDataList().Request(this);
            }
            else if (content != null)
            {
                // Leaving drops pending batches, known entries and all slots, and scrolls back to
                // the origin.
                slotCreateQueue.Clear();
                dataList.Clear();

                content.ClearChildren();
                content.anchoredPosition = Vector2.zero;
            }
        }
        
        [ReplyHandler]
        private void OnHandler(GuildMessage.RequestChatDataList msg)
        {
            slotCreateQueue.Enqueue(new ScrollItemCreateData()
            {
                DataList = msg.ChatDataList,
                Insert = false
            });
        }
        
        [ReplyHandler]
        private void OnHandler(GuildMessage.RequestPrevChatDataList msg)
        {
            int prevCount = dataList is null ? 0 : dataList.Count;

            // Cuts the last prevCount entries, as many as dataList holds: with 30 returned and 20
            // held, the first 10 remain and are reversed so the tenth comes first.
            var list = new List<IChatData>(msg.ChatDataList);
            list.RemoveRange(list.Count - prevCount, prevCount);
            list.Reverse();

            slotCreateQueue.Enqueue(new ScrollItemCreateData()
            {
                DataList = list,
                Insert = true
            });
        }
        
        [Handler]
        private void OnHandler(GuildMessage.ReceiveChatData msg)
        {
            slotCreateQueue.Enqueue(new ScrollItemCreateData()
            {
                DataList = new List<IChatData>()
                {
                    msg.ChatData
                },
                Insert = false
            });
        }
        
        [Handler]
        private void OnHandler(GuildMessage.RemoveChatItem msg)
        {
            RemoveChatScrollItem(msg.ChatIndex);
        }
        
        [Handler]
        private void OnHandler(GuildMessage.UpdateChatItem msg)
        {
            UpdateChatScrollItem(msg.ChatIndex, msg.ChatData);
        }

        
        private void UpdateItem()
        {
            RectTransform rectTrans = null;
            
            for (int i = 0; i < content.childCount; ++i)
            {
                var child = content.GetChild(i);
                
                // Slot names are the chat index set in CreateSlot, so the name is the key back
                // into dataList.
                int index = int.Parse(child.name);
                var data = dataList.Find(chatData => chatData.ChatIndex == index);
                
                var rect = (child as RectTransform).rect;
                // Shifts the slot's rect by the slot and content offsets so Overlaps can compare
                // it with the viewport rect.
                rect.position += (Vector2)child.localPosition + (Vector2)content.localPosition;
                    
                var item = child.GetComponentInChildren<ScrollItem>();
                if (viewRect.rect.Overlaps(rect) == false)
                {
                    // Off-screen slots give their view back to the pool for that chat type; the
                    // slot itself stays with its height.
                    if(item != null)
                        itemPool.Enqueue(data.ChatType, item);
                    
                    continue;
                }
                    
                if (item != null)
                {
                    continue;
                }

                // A visible slot with no dataList entry is destroyed rather than filled.
                if (data == null)
                {
                    Destroy(child.gameObject);
                    continue;
                }
                
                item = itemPool.Dequeue(data.ChatType);
                item.Index = index;
                item.transform.SetParent(child);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;

                item.SetData(data);
                item.SetActive(true);
                
                rectTrans = item.transform as RectTransform;

                if (rectTrans != null)
                {
                    // Matches the pooled view's height to its slot.
                    rectTrans.sizeDelta = rectTrans.sizeDelta.OverrideY(rect.height);
                }
            }
        }

        private void UpdateChatScrollItem(long index, IChatData data)
        {
            // The list entry is matched by data.ChatIndex, while the slot is found by name from
            // the index argument; nothing is added when the entry is missing.
            int findIdx = dataList.FindIndex(chatData => chatData.ChatIndex == data.ChatIndex);
            if (findIdx != -1)
            {
                dataList[findIdx] = data;
            }

            var item = content
                .FindChildByName(index.ToString())
                .GetComponentInChildren<ScrollItem>();
            
            if (item != null)
            {
                item.SetData(data);
            }
        }
        
        private IEnumerator SlotCreateChore()
        {
            while (GameSystem.IsInitialized)
            {
                // Waits a frame before each check, so at most one batch is built per frame.
                yield return null;
                
                if (slotCreateQueue.Count <= 0)
                    continue;
                
                var createData = slotCreateQueue.Dequeue();
                var childList = new List<Transform>();
                if (createData.Insert)
                {
                    foreach (var data in createData.DataList)
                    {
                        var slot = CreateSlot(data.ChatIndex, data.ViewHeight);
                        AddChatScrollItem(slot.GetComponentInChildren<ScrollItem>(), data.ChatIndex, true);
                        childList.Add(slot);
                    }
                    
                    // Each prepend puts the slot first, so processing [c,b,a] leaves siblings
                    // a,b,c; flipping childList to [a,b,c] matches that order.
                    childList.Reverse();
                }
                else
                {
                    foreach (var data in createData.DataList)
                    {
                        var slot = CreateSlot(data.ChatIndex, data.ViewHeight);
                        AddChatScrollItem(slot.GetComponentInChildren<ScrollItem>(), data.ChatIndex, false);
                        childList.Add(slot);
                    }
                }
                
                // An insert batch came newest first (see its reply handler); this reverses it back
                // in place, not a copy. Other batches already match childList's order.
                if (createData.Insert)
                    createData.DataList.Reverse();
                foreach (var data in createData.DataList)
                {
                    //viewpoint 밖에 있으면 무시.
                    var targetSlot = childList[0];
                    var rect = (targetSlot as RectTransform).rect;
                    var localPoint = ((Vector2)targetSlot.localPosition + content.anchoredPosition);
                    rect.position += localPoint;
                    // The slot is removed before the overlap test so the next entry still pairs
                    // with the next slot.
                    childList.RemoveAt(0);

                    if (viewRect.rect.Overlaps(rect) == false)
                        continue;

                    // Inserting at the sibling index keeps dataList in content order; an index
                    // past the end appends.
                    int idx = targetSlot.transform.GetSiblingIndex();
                    if (0 <= idx && idx < dataList.Count)
                        dataList.Insert(targetSlot.transform.GetSiblingIndex(), data);
                    else
                        dataList.Add(data);
                    
                    // Only entries recorded here get OnViewStart; entries off-screen at creation
                    // are never added to dataList.
                    data.OnViewStart(targetSlot.GetComponentInChildren<ScrollItem>());
                }
            }
        }
        
        /// <summary>
        /// Creates an active copy of slotSample, instantiated without a parent, with the given
        /// height; its name, the chat index, is the key the other methods search for.
        /// </summary>
        private Transform CreateSlot(long index, float height)
        {
            var t = Instantiate(slotSample);
            t.SetActive(true);

            var rectTransform = t as RectTransform;
            if (rectTransform != null)
            {
                rectTransform.sizeDelta = rectTransform.sizeDelta.OverrideY(height);
            }
            
            t.name = index.ToString();

            return t;
        }
        
        /// <summary>
        /// Parents the item's transform to content at local origin with unit scale; inserts go to
        /// the first sibling so earlier entries sit above existing ones.
        /// </summary>
        private void AddChatScrollItem(ScrollItem item, long chatIndex, bool insert)
        {
            var slot = item.transform;
            slot.SetParent(content);
            slot.localPosition = Vector3.zero;
            slot.localScale = Vector3.one;

            if (insert)
            {
                slot.SetAsFirstSibling();
            }
        }

        private void RemoveChatScrollItem(long index)
        {
            var slot = content.FindChildByName(index.ToString());
            if (slot != null)
            {
                // Detaching first removes it from content's children at once, so the childCount
                // and sibling indices used by UpdateItem and the coroutine drop immediately.
                slot.transform.parent = null;
                slot.gameObject.DestroySelf();
            }
        }
    }
}
