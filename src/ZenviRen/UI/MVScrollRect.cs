/*
 * Extends Unity's ScrollRect into a snapping, pooled list: each data entry gets an empty slot
 * object laid out by the content's layout group, and ScrollItem objects are attached only to slots
 * that overlap the viewport, then queued for reuse when they leave it. Init must run first to
 * create the pool and slot list and cache slot size, spacing and padding; SetData or UpdateData
 * then copies the data, resizes the slot list and computes the content's position bounds.
 * MoveToItem turns an index into a content position, set at once or tweened with DOTween, and
 * SnapToItem picks that index from drag distance and speed when a drag ends. Position changes from
 * drags, tweens or assignment lead to UpdateItem, which recycles items and passes one shared
 * ScrollUpdateData to each live item.
 */
using DG.Tweening;
using Melvezo;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class MVScrollRect : ScrollRect, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Prefab instantiated for a new ScrollItem whenever ItemPool is empty.
        /// </summary>
        [SerializeField] private GameObject itemSample;
        /// <summary>
        /// One slot per data entry, in data order; a slot's list position is the data index of the
        /// item attached to it.
        /// </summary>
        private List<GameObject> slotList;
        /// <summary>
        /// Rect of slotSample cached by Init; SnapToItem uses its width or height as the length of
        /// one item step.
        /// </summary>
        private Rect slotRect;
        [SerializeField] private GameObject slotSample;
        /// <summary>
        /// Chooses where the target slot lands in the viewport in MoveToItem and which visible item
        /// UpdateSnapedIndex reports.
        /// </summary>
        public enum SnapPosition
        {
            Front, Center, Back
        }

        [SerializeField]
        private HorizontalOrVerticalLayoutGroup contentLayoutGroup;
        /// <summary>
        /// When set, DrawAllItem fills every slot once and UpdateItem returns at once, so items are
        /// never recycled.
        /// </summary>
        [SerializeField]
        private bool isDrawAll;
        /// <summary>
        /// When set, a touch or drag start halts inertia and any running tween, and a release that
        /// ended no drag re-snaps.
        /// </summary>
        [SerializeField]
        private bool touchIsStop;
        [SerializeField]
        private bool snapToItem;
        [SerializeField]
        private SnapPosition snapPosition;
        /// <summary>
        /// Scales the measured drag speed before it is compared with one slot length in SnapToItem.
        /// </summary>
        [SerializeField]
        private float speedRate;
        [SerializeField]
        private int minItemCount;
        public int MinItemCount { get { return minItemCount; } }

        /// <summary>
        /// Last valid data index, Count - 1, so -1 for empty data.
        /// </summary>
        private int maxIndex;
        /// <summary>
        /// Lowest and highest data index among live items, read from the sorted itemList; they keep
        /// their old values when no item is live.
        /// </summary>
        private int minUsedIndex;
        private int maxUsedIndex;
        /// <summary>
        /// Visible item index chosen by UpdateSnapedIndex; SnapToItem adds speed steps to it for
        /// long drags.
        /// </summary>
        private int snapedIndex;
        /// <summary>
        /// Index last passed to MoveToItem after clamping; next, previous and short drags step from
        /// it.
        /// </summary>
        private int targetIndex;

        /// <summary>
        /// Layout spacing on both axes with y negated, so adding it steps downward: spacing 10
        /// becomes (10,-10).
        /// </summary>
        private Vector2 spacing;
        private Vector2 padding;
        /// <summary>
        /// Offset from the viewport's pivot to its center in the sign convention used by
        /// MoveToItem; zero for a centered pivot.
        /// </summary>
        private Vector2 viewPos;
        /// <summary>
        /// Content position derived from content size and pivot; MoveToItem subtracts slot steps
        /// from it.
        /// </summary>
        private Vector2 contentPos;
        /// <summary>
        /// Bounds for content.localPosition used to clamp MoveToItem targets; they swap when the
        /// content fits inside the view.
        /// </summary>
        private Vector2 contentMinPos;
        private Vector2 contentMaxPos;
        /// <summary>
        /// Slot width and negated height, e.g. a 100x80 slot gives (100,-80).
        /// </summary>
        private Vector2 slotSize;
        /// <summary>
        /// Sentinel in dragStartPos, set when a drag ends, meaning no drag is being measured.
        /// </summary>
        private readonly Vector2 MAX_VALUE = new Vector2(float.MaxValue, float.MaxValue);

        private Vector2 dragStartPos;
        private float dragStartTime;
        /// <summary>
        /// Content position seen by the last LateUpdate, to detect any movement.
        /// </summary>
        private Vector3 beforeContentPos;
        /// <summary>
        /// DOTween move started by MoveToItem; killed before a new one starts and by StopMovement.
        /// </summary>
        private Tweener contentTween;
        /// <summary>
        /// Single instance refilled on every refresh and handed to each item, so items see only the
        /// latest values.
        /// </summary>
        private ScrollUpdateData scrollUpdateData = new ScrollUpdateData();

        public ScrollRectIntEvent onIndexChanged { get { return _onIndexChanged; } set { _onIndexChanged = value; } }
        private ScrollRectIntEvent _onIndexChanged;

        public Action onEndDrag { get; set; }

        /// <summary>
        /// Inactive ScrollItems parented to content, waiting for reuse; created by Init.
        /// </summary>
        private Queue<ScrollItem> ItemPool;
        /// <summary>
        /// Live items, each a child of a slot; sorted by Index after each refresh.
        /// </summary>
        private List<ScrollItem> itemList = new List<ScrollItem>();
        /// <summary>
        /// Own copy of the caller's entries; SetData and UpdateData refill it rather than keep the
        /// caller's list.
        /// </summary>
        private List<IScrollItemData> dataList = new List<IScrollItemData>();

        protected override void Awake()
        {
            base.Awake();

            if (GameSystem.IsInitialized)
                GameSystem.RegisterObject(this);

            // Every scroll value change refreshes the visible items.
            onValueChanged.AddListener(vec2 => UpdateItem());
        }

        protected override void OnDestroy()
        {
            if(GameSystem.IsInitialized)
                GameSystem.UnregisterObject(this);
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            // Stopping first discards inertia and any snap tween, so the drag starts from where
            // the content is now.
            if (touchIsStop)
            {
                StopMovement();
            }

            base.OnBeginDrag(eventData);

            // Start position and time feed SnapToItem when the drag ends.
            dragStartPos = content.localPosition;
            dragStartTime = Time.time;
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);

            // Snapping runs before dragStartPos is reset, since SnapToItem measures the drag from
            // it.
            SnapToItem();
            dragStartPos = MAX_VALUE;
            onEndDrag?.Invoke();
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (touchIsStop)
            {
                StopMovement();
            }

            UpdateItem();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            // With dragStartPos at MAX_VALUE, SnapToItem sees a huge diff, skips its speed branch
            // and re-snaps to the current snapedIndex.
            if (touchIsStop && dragStartPos == MAX_VALUE)
                SnapToItem();
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // Refreshes on any change of content position, including tween steps and direct
            // assignment in MoveToItem.
            if (content != null && beforeContentPos != content.localPosition)
            {
                beforeContentPos = content.localPosition;
                UpdateItem();
            }            
        }

        public override void StopMovement()
        {
            base.StopMovement();
            // Also kills the DOTween move, so touches and MoveToItem halt both kinds of motion.
            StopTweener();
        }

        /// <summary>
        /// Must run before SetData or UpdateData: it creates slotList and ItemPool and caches the
        /// sizes they use. Calling it again pools all live items and clears the data but keeps
        /// existing slots.
        /// </summary>
        public void Init()
        {
            // With viewport pivot (0,1) and size 500x300 this gives (250,150): 500*(0.5-0) and
            // -300*(0.5-1).
            viewPos = new Vector2(viewRect.rect.width * (0.5f - viewRect.pivot.x), -viewRect.rect.height * (0.5f - viewRect.pivot.y));

            if (slotList == null)
                slotList = new List<GameObject>();

            if (ItemPool == null)
                ItemPool = new Queue<ScrollItem>();

            itemList.ForEach(item => {
                item.transform.SetParent(content);
                item.SetActive(false);
                ItemPool.Enqueue(item);
            });
            itemList.Clear();
            dataList.Clear();

            slotRect = ((slotSample.transform) as RectTransform).rect;
            slotSize = new Vector2(slotRect.width, -slotRect.height);
            spacing = new Vector2(1, -1) * contentLayoutGroup.spacing;
            padding = new Vector2(contentLayoutGroup.padding.left, contentLayoutGroup.padding.top);
        }

        /// <summary>
        /// Returns the internal list itself, so changes made by the caller alter the scroller's
        /// state.
        /// </summary>
        public List<ScrollItem> GetItemList()
        {
            return itemList;
        }

        public List<IScrollItemData> GetData()
        {
            return dataList;
        }

        /// <summary>
        /// Replaces all data, rebuilds the slot list, jumps or tweens to startIndex and schedules a
        /// refresh; live items are pooled first, so every visible item is rebuilt with the new
        /// data.
        /// </summary>
        public void SetData<T>(List<T> dataList, float durtation = 0, int startIndex = 0) where T : IScrollItemData
        {
            this.dataList.Clear();
            dataList.ForEach(data => this.dataList.Add(data));
            this.maxIndex = this.dataList.Count - 1;
            
            // Example: 10 entries, slot width 100, spacing 10, padding 20 left and right gives
            // 1000 + 90 + 40 = 1130. Both sizes are computed whatever the layout direction.
            float contentWidth = slotSize.x * dataList.Count + spacing.x * maxIndex + contentLayoutGroup.padding.left + contentLayoutGroup.padding.right;
            float contentHeight = -slotSize.y * dataList.Count - spacing.y * maxIndex + contentLayoutGroup.padding.bottom + contentLayoutGroup.padding.top;
            contentPos = new Vector2(contentWidth * content.pivot.x, -contentHeight * (1 - content.pivot.y));
            // Content longer than the view on an enabled axis gets bounds keeping its edges at the
            // view's half size: width 1130, pivot 0.5, view 500 gives x from -315 to 315.
            if ((horizontal && contentWidth > viewRect.rect.width) || (vertical && contentHeight > viewRect.rect.height))
            {
                contentMinPos = new Vector2(contentWidth * (content.pivot.x - 1) + viewRect.rect.width * 0.5f, contentHeight * (content.pivot.y - 1) + viewRect.rect.height * 0.5f);
                contentMaxPos = new Vector2(contentWidth * content.pivot.x - viewRect.rect.width * 0.5f, contentHeight * content.pivot.y - viewRect.rect.height * 0.5f);
            }
            else
            {
                // Content that fits gets the same terms with min and max swapped.
                contentMinPos = new Vector2(contentWidth * content.pivot.x - viewRect.rect.width * 0.5f, contentHeight * content.pivot.y - viewRect.rect.height * 0.5f);
                contentMaxPos = new Vector2(contentWidth * (content.pivot.x - 1) + viewRect.rect.width * 0.5f, contentHeight * (content.pivot.y - 1) + viewRect.rect.height * 0.5f);
            }

            // 残っているアイテムをデスポーン
            while (itemList.Count != 0)
            {
                var item = itemList[0];
                item.transform.SetParent(content);
                item.SetActive(false);
                itemList.Remove(item);
                ItemPool.Enqueue(item);
            }

            // 不要なスロットを削除して、足りない分を追加
            int slotCount = slotList.Count;
            // Removes from the front one slot more than the surplus; the add loop then tops up to
            // maxIndex + 1. With 5 slots and 3 entries, 3 are removed and 1 added, leaving 3.
            // Empty data removes every slot.
            for (int i = 0; i < slotCount - maxIndex && slotList.Count > 0; ++i)
            {
                var slot = slotList[0];
                slotList.Remove(slot);
                DestroyObject(slot);
            }
            slotCount = slotList.Count;
            // Adds maxIndex + 1 - slotCount slots, e.g. 0 existing and 3 entries adds 3.
            for (int i = 0; i <= maxIndex - slotCount; ++i)
            {
                var slot = Instantiate(slotSample, content);
                slot.SetActive(true);
                slotList.Add(slot);
            }
            // Renames slots by list position after removals from the front.
            for (int i = 0; i < slotList.Count; ++i)
            {
                slotList[i].name = i.ToString();
            }

            // No move or refresh for empty data; maxIndex is then -1.
            if (dataList.Count == 0) return;
            // Uses the non-forced overload, so if startIndex equals a nonzero targetIndex only
            // onIndexChanged fires and the content stays put.
            MoveToItem(startIndex, durtation);

            Chore.Execute(IUpdateItem());
        }

        /// <summary>
        /// Same data, bounds and slot update as SetData, but without MoveToItem, so the scroll
        /// position holds. Items in surviving slots keep the data set earlier; UpdateItemList
        /// re-applies data by Index.
        /// </summary>
        public void UpdateData<T>(List<T> dataList) where T : IScrollItemData
        {
            this.dataList.Clear();
            dataList.ForEach(data => this.dataList.Add(data));
            this.maxIndex = this.dataList.Count - 1;

            float contentWidth = slotSize.x * dataList.Count + spacing.x * maxIndex + contentLayoutGroup.padding.left + contentLayoutGroup.padding.right;
            float contentHeight = -slotSize.y * dataList.Count - spacing.y * maxIndex + contentLayoutGroup.padding.bottom + contentLayoutGroup.padding.top;
            contentPos = new Vector2(contentWidth * content.pivot.x, -contentHeight * (1 - content.pivot.y));
            if ((horizontal && contentWidth > viewRect.rect.width) || (vertical && contentHeight > viewRect.rect.height))
            {
                contentMinPos = new Vector2(contentWidth * (content.pivot.x - 1) + viewRect.rect.width * 0.5f, contentHeight * (content.pivot.y - 1) + viewRect.rect.height * 0.5f);
                contentMaxPos = new Vector2(contentWidth * content.pivot.x - viewRect.rect.width * 0.5f, contentHeight * content.pivot.y - viewRect.rect.height * 0.5f);
            }
            else
            {
                contentMinPos = new Vector2(contentWidth * content.pivot.x - viewRect.rect.width * 0.5f, contentHeight * content.pivot.y - viewRect.rect.height * 0.5f);
                contentMaxPos = new Vector2(contentWidth * (content.pivot.x - 1) + viewRect.rect.width * 0.5f, contentHeight * (content.pivot.y - 1) + viewRect.rect.height * 0.5f);
            }

            // 不要なスロットを削除して、足りない分を追加
            int slotCount = slotList.Count;
            // Slots removed here may still hold an item, so it is reset to Index -1 and pooled
            // before the slot is destroyed.
            for (int i = 0; i < slotCount - maxIndex && slotList.Count > 0; ++i)
            {
                var slot = slotList[0];
                ScrollItem slotItem = slot.GetComponentInChildren<ScrollItem>();
                if (slotItem != null)
                {
                    slotItem.SetActive(false);
                    slotItem.transform.SetParent(content);
                    slotItem.Index = -1;
                    itemList.Remove(slotItem);
                    ItemPool.Enqueue(slotItem);
                }
                slotList.Remove(slot);
                DestroyObject(slot);
            }
            slotCount = slotList.Count;
            for (int i = 0; i <= maxIndex - slotCount; ++i)
            {
                var slot = Instantiate(slotSample, content);
                slot.SetActive(true);
                slotList.Add(slot);
            }
            for (int i = 0; i < slotList.Count; ++i)
            {
                slotList[i].name = i.ToString();
            }

            if (dataList.Count == 0) return;

            Chore.Execute(IUpdateItem());
        }

        /// <summary>
        /// Sets the HorizontalLayoutGroup's left padding to half the free viewport width, at least
        /// 40: viewport 800 with 3 slots of 200 and spacing 10 gives (800-630)/2 = 85, and 5 slots
        /// give -125, so 40. The padding field cached by Init is not updated.
        /// </summary>
        public void SetAlignCenter()
        {
            float contentWidth = 0;
            RectTransform slotRT = slotSample.GetComponent<RectTransform>();
            Rect slotRect = slotRT.rect;
            contentWidth = (slotRect.width + spacing.x) * slotList.Count;
            Rect viewRect = base.viewport.rect;
            float offset = (viewRect.width - contentWidth) / 2f;
            content.GetComponent<HorizontalLayoutGroup>().padding.left = (int)Mathf.Max(offset, 40);


        }
        /// <summary>
        /// Uses the inspector snapPosition without forcing.
        /// </summary>
        public void MoveToItem(int index, float duration = 0.5f)
        {
            MoveToItem(index, snapPosition, duration);
        }

        /// <summary>
        /// Computes the content position that puts the clamped index's slot at snapPos, clamps it
        /// to the content bounds, moves there, then fires onIndexChanged with the target.
        /// </summary>
        public void MoveToItem(int index, SnapPosition snapPos, float duration = 0.5f, bool isForcedMove = false)
        {
            int newIndex = Mathf.Clamp(index, 0, maxIndex);
            // A repeated request for the current nonzero target only fires the event; index 0
            // always runs the full move.
            if (newIndex == targetIndex && targetIndex != 0 && !isForcedMove)
            {
                _onIndexChanged.Invoke(targetIndex);
                return;
            }

            StopMovement();
            targetIndex = newIndex;
            // Where the slot's leading corner must sit relative to the view: the view edge for
            // Front, the center less half a slot for Center, the far edge less one slot for Back.
            Vector2 dragOffset = viewPos;
            switch (snapPos)
            {
                case SnapPosition.Front:
                    dragOffset += new Vector2(viewRect.rect.width, -viewRect.rect.height) * -0.5f;
                    break;
                case SnapPosition.Center:
                    dragOffset -= slotSize * 0.5f;
                    break;
                case SnapPosition.Back:
                    dragOffset += new Vector2(viewRect.rect.width, -viewRect.rect.height) * 0.5f;
                    dragOffset -= slotSize * 1;
                    break;
            }
            // Example, horizontal with centered pivots: contentPos.x 565, Center with slot 100
            // gives dragOffset.x -50; with padding 20, spacing 10 and index 3, 565 - 50 - 20 - 330
            // = 165, which puts slot 3's center at the view center.
            Vector2 pos = contentPos + dragOffset - padding - (slotSize + spacing) * targetIndex;
            // The view's leading edge stepped back by index slots; it can only raise the lower x
            // bound or lower the lower y bound.
            Vector2 itemPos = new Vector2(viewRect.rect.width, -viewRect.rect.height) * -0.5f;
            itemPos -= (slotSize + spacing) * targetIndex;

            float clampMinX = Mathf.Max(contentMinPos.x, itemPos.x);
            float clampMinY = Mathf.Min(contentMinPos.y, itemPos.y);

            // With both axes enabled the vertical branch overwrites x with the current position,
            // so only y moves.
            if (horizontal)
            {
                pos.y = content.localPosition.y;
                pos.x = Mathf.Clamp(pos.x, clampMinX, contentMaxPos.x);
            }
            if (vertical)
            {
                pos.x = content.localPosition.x;
                pos.y = Mathf.Clamp(pos.y, clampMinY, contentMaxPos.y);

                // Targets beyond the content height less half this rect's height are set at once
                // instead of tweened.
                float sizeY = content.GetComponent<RectTransform>().rect.height - transform.GetComponent<RectTransform>().rect.height * 0.5f;

                if (pos.y > sizeY)
                    duration = 0;
            }

            if (duration > 0)
            {
                // Kill(false) leaves the content where the old tween stopped, without running its
                // completion.
                contentTween.Kill(false);
                contentTween = content.DOLocalMove(pos, duration).SetEase(Ease.OutExpo).
                    OnComplete(() => {
                    UpdateItem(false);
                });
                contentTween.Play();
            }
            else
            {
                content.localPosition = pos;
                // A forced move keeps items that are now outside the view.
                UpdateItem(isForcedMove);
            }
            _onIndexChanged.Invoke(targetIndex);
        }


        /// <summary>
        /// Steps from targetIndex; MoveToItem clamps past either end.
        /// </summary>
        public void MoveToNextItem()
        {
            MoveToItem(targetIndex + 1, 0.5f);
        }

        public void MoveToPrevItem()
        {
            MoveToItem(targetIndex - 1, 0.5f);
        }

        /// <summary>
        /// Passed to Chore.Execute by SetData and UpdateData; yields once before drawing.
        /// </summary>
        IEnumerator IUpdateItem()
        {
            yield return null;
            if (isDrawAll)
                DrawAllItem();
            else
                UpdateItem();
        }

        /// <summary>
        /// Re-applies data to each live item by its Index; every Index must fall inside dataList.
        /// </summary>
        public void UpdateItemList()
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                int index = itemList[i].Index;
                itemList[i].SetData(dataList[index]);
            }
        }

        /// <summary>
        /// Attaches pooled items to slots overlapping the viewport and pools those that don't, then
        /// recomputes the used range and snapped index and pushes them to every live item.
        /// </summary>
        private void UpdateItem(bool isForcedMove = false)
        {
            if (isDrawAll)
                return;

            if (slotList != null)
            {
                for (int i = 0; i < slotList.Count; i++)
                {
                    GameObject obj = slotList[i];
                    if (obj == null)
                        continue;

                    RectTransform rt = obj.transform as RectTransform;
                    if (rt == null)
                        continue;

                    Rect rect = rt.rect;
                    // Sums local positions only, so the result matches viewport space when the
                    // content sits directly in the viewport without scale or rotation.
                    rect.position += (Vector2)rt.localPosition + (Vector2)content.localPosition;
                    // A slot holds at most one item child; finding one means the slot is already
                    // drawn.
                    ScrollItem item = obj.GetComponentInChildren<ScrollItem>();
                    if (rect.Overlaps(viewRect.rect))
                    {
                        if (item == null)
                        {
                            if (ItemPool.Count > 0)
                                item = ItemPool.Dequeue();
                            else
                                item = Instantiate(itemSample, content).GetComponent<ScrollItem>();
                            item.Index = i;
                            item.transform.SetParent(obj.transform);
                            item.SetActive(true);
                            item.transform.localPosition = Vector3.zero;
                            item.SetData(dataList[item.Index]);
                            itemList.Add(item);
                        }
                    }
                    else
                    {
                        // isForcedMove keeps off-view items attached.
                        if (item != null)
                            if (!isForcedMove)
                            {
                                item.SetActive(false);
                                item.transform.SetParent(content);
                                // Index -1 marks a pooled item.
                                item.Index = -1;
                                itemList.Remove(item);
                                ItemPool.Enqueue(item);
                            }
                    }
                }

                if (itemList.Count > 0)
                {
                    // Sorting puts the lowest and highest visible index at the ends.
                    itemList.Sort((a, b) => { return a.Index.CompareTo(b.Index); });
                    minUsedIndex = itemList[0].Index;
                    maxUsedIndex = itemList[itemList.Count - 1].Index;
                }
                UpdateSnapedIndex();

                var rectTrasform = slotSample.transform as RectTransform;
                scrollUpdateData.SetData(this, minUsedIndex, maxUsedIndex, snapedIndex, contentLayoutGroup.spacing, rectTrasform != null ? rectTrasform.rect.size : Vector2.zero);
                itemList.ForEach(item => {
                    item.UpdateItem(scrollUpdateData);
                });
            }

        }


        /// <summary>
        /// Front and Back take the first and last visible index. Center with an odd count or no
        /// items takes the midpoint, e.g. 3..7 gives 5; with an even count it compares the two
        /// middle slots' centers with the view center, e.g. items 4..7 compare 5 and 6, ties going
        /// to 6.
        /// </summary>
        private void UpdateSnapedIndex()
        {
            SnapPosition snapPos = snapPosition;

            switch (snapPos)
            {
                case SnapPosition.Front:
                    snapedIndex = minUsedIndex;
                    break;
                case SnapPosition.Center:
                    if (itemList.Count > 0 && itemList.Count % 2 == 0)
                    {
                        int indexA = Mathf.Clamp(itemList.Count / 2 - 1, 0, itemList.Count - 1);
                        int indexB = Mathf.Clamp(itemList.Count / 2, 0, itemList.Count - 1);
                        // This local viewPos is the view center, not the field.
                        Vector2 viewPos = viewRect.rect.position + viewRect.rect.size * 0.5f;
                        int slotIndexA = itemList[indexA].Index;
                        RectTransform slotRT = slotList[slotIndexA].transform as RectTransform;
                        Vector2 slotPos = slotRT.rect.position + slotRT.rect.size * 0.5f + (Vector2)slotRT.localPosition + (Vector2)content.localPosition;
                        float dist = Vector2.Distance(viewPos, slotPos);
                        int slotIndexB = itemList[indexB].Index;
                        slotRT = slotList[slotIndexB].transform as RectTransform;
                        slotPos = slotRT.rect.position + slotRT.rect.size * 0.5f + (Vector2)slotRT.localPosition + (Vector2)content.localPosition;
                        float dist2 = Vector2.Distance(viewPos, slotPos);
                        if (dist < dist2)
                            snapedIndex = slotIndexA;
                        else
                            snapedIndex = slotIndexB;
                    }
                    else
                    {
                        int centerSlotIndex = (minUsedIndex + maxUsedIndex) / 2;
                        snapedIndex = centerSlotIndex;
                    }
                    break;
                case SnapPosition.Back:
                    snapedIndex = maxUsedIndex;
                    break;
            }
        }
        
        /// <summary>
        /// Attaches an item to every slot lacking one, with data from the slot's position; nothing
        /// is pooled back, so all entries stay built.
        /// </summary>
        private void DrawAllItem(bool isForcedMove = false)
        {
            if (slotList != null)
            {
                for (int i = 0; i < slotList.Count; i++)
                {
                    GameObject slot = slotList[i];
                    RectTransform rt = slot.transform as RectTransform;
                    Rect rect = rt.rect;
                    rect.position += (Vector2)rt.localPosition + (Vector2)content.localPosition;
                    ScrollItem item = slot.GetComponentInChildren<ScrollItem>();
                    if (item == null)
                    {
                        if (ItemPool.Count > 0)
                            item = ItemPool.Dequeue();
                        else
                            item = Instantiate(itemSample, content).GetComponent<ScrollItem>();
                        item.Index = i;
                        item.transform.SetParent(slotList[i].transform);
                        item.SetActive(true);
                        item.transform.localPosition = Vector3.zero;
                        item.SetData(dataList[i]);
                        itemList.Add(item);
                    }

                }                
                if (itemList.Count > 0)
                {
                    itemList.Sort((a, b) => { return a.Index.CompareTo(b.Index); });
                    minUsedIndex = itemList[0].Index;
                    maxUsedIndex = itemList[itemList.Count - 1].Index;
                }
                UpdateSnapedIndex();
                scrollUpdateData.SetData(this, minUsedIndex, maxUsedIndex, snapedIndex, contentLayoutGroup.spacing, (slotSample.transform as RectTransform).rect.size);
                itemList.ForEach(item => {
                    item.UpdateItem(scrollUpdateData);
                });
            }
        }

        /// <summary>
        /// Picks the index to settle on after a drag and moves there. A move under one slot length
        /// steps targetIndex by one in the drag direction; a longer move keeps snapedIndex and adds
        /// (int)(speed / slot length) only if the scaled speed exceeds one slot length.
        /// </summary>
        private void SnapToItem()
        {
            if (!snapToItem)
                return;

            float diff;
            if (horizontal)
                diff = dragStartPos.x - content.localPosition.x;
            else
            {
                Vector3 pos = content.localPosition;
                // Sign flipped from the horizontal case because the content moves up to reveal
                // later items.
                diff = pos.y - dragStartPos.y;
            }

            float slotDistance = horizontal ? slotRect.width : slotRect.height;
            float befIndex = snapedIndex;
            // Elapsed seconds rounded up, so any drag shorter than one second divides by 1.
            float moveSpeed = diff / Mathf.CeilToInt(Time.time - dragStartTime);

            if (Mathf.Abs(diff) < slotDistance)
            {
                if (diff > 0)
                    snapedIndex = targetIndex + 1;
                else if (diff < 0)
                    snapedIndex = targetIndex - 1;
            }
            else
            {
                // Example: slot 100, diff 350 in 0.4 s, speedRate 0.5: speed 350, scaled 175 >
                // 100, so snapedIndex grows by 3.
                if (dragStartPos != MAX_VALUE && Mathf.Abs(moveSpeed * speedRate) > slotDistance)
                    snapedIndex += (int)(moveSpeed / slotDistance);
            }

            snapedIndex = Mathf.Clamp(snapedIndex, 0, maxIndex);
            // Duration grows by 0.125 s per index moved: 3 steps give 1.125 s.
            MoveToItem(snapedIndex, snapPosition, 0.75f + Mathf.Abs(befIndex - snapedIndex) * 0.125f);
        }

        private void StopTweener()
        {
            if (contentTween != null)
                contentTween.Kill(false);
        }

        /// <summary>
        /// Carries the clamped target index from MoveToItem.
        /// </summary>
        [Serializable]
        public class ScrollRectIntEvent : UnityEvent<int> { }
        #region staticClass

        /// <summary>
        /// Values handed to ScrollItem.UpdateItem: the live index range, the snapped index, layout
        /// spacing and slot size.
        /// </summary>
        public class ScrollUpdateData
        {
            public ScrollRect ScrollRect { get; private set; }
            public int MinUsedIndex { get; private set; }
            public int MaxUsedIndex { get; private set; }
            public int SnapedIndex { get; private set; }
            public float Spacing { get; private set; }
            public Vector2 SlotSize { get; private set; }

            public void SetData(ScrollRect scrollRect, int minUsedIndex, int maxUsedIndex, int snapedIndex, float spacing, Vector2 slotSize)
            {
                ScrollRect = scrollRect;
                MinUsedIndex = minUsedIndex;
                MaxUsedIndex = maxUsedIndex;
                SnapedIndex = snapedIndex;
                Spacing = spacing;
                SlotSize = slotSize;
            }
        }

        #endregion
    }
}
