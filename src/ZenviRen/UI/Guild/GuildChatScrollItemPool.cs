namespace ZenviRen.UI.Guild
{
    using System.Collections.Generic;
    using Melvezo;
    using Newtonsoft.Json.Linq;
    using SilvervineServerEngine;
    using UnityEngine;

    /// <summary>
    /// Keeps one queue of inactive rows per ChatType so rows are recycled instead of instantiated
    /// for every message.
    /// </summary>
    public class GuildChatScrollItemPool : MVUIPartBehaviour
    {
        // Generate 해둔 sample 로부터 복사된 객체
        [SceneObject("./Sample/ChatScrollItem")]
        private ScrollItem chatItemSample;

        // Generate 해둔 sample 로부터 복사된 객체 (자신이 채팅 보낸 객체)
        [SceneObject("./Sample/ChatScrollItem_Me")]
        private ScrollItem chatItemSample_Me;

        // Generate 해둔 sample 로부터 복사된 객체 (우디메세지 등등 공통 채팅 객체)
        [SceneObject("./Sample/ChatScrollItem_Notice")]
        private ScrollItem chatItemSample_Notice;

        // Generate 해둔 sample 로부터 복사된 객체 (카드 요청 채팅 객체)
        [SceneObject("./Sample/ChatScrollItem_RequestCard")]
        private ScrollItem chatItemSample_RequestCard;

        // 값을 바탕으로 풀링을 활용한 스크롤용객체를 제작하기 위한 샘플을 복사해주는 psudo객체
        // 보유한 chatItemCopy의 객체를 사용하여 새로 슬롯을 만들 준비함
        [SceneObject("./Copy/ChatScrollItem")]
        private ScrollItem chatItemCopy;

        // 값을 바탕으로 풀링을 활용한 스크롤용객체를 제작하기 위한 샘플을 복사해주는 psudo객체
        // 보유한 chatItemCopy의 객체를 사용하여 새로 슬롯을 만들 준비함
        [SceneObject("./Copy/ChatScrollItem_Me")]
        private ScrollItem chatItemCopy_Me;

        // 값을 바탕으로 풀링을 활용한 스크롤용객체를 제작하기 위한 샘플을 복사해주는 psudo객체
        // 보유한 chatItemCopy의 객체를 사용하여 새로 슬롯을 만들 준비함
        [SceneObject("./Copy/ChatScrollItem_Notice")]
        private ScrollItem chatItemCopy_Notice;

        // 값을 바탕으로 풀링을 활용한 스크롤용객체를 제작하기 위한 샘플을 복사해주는 psudo객체
        // 보유한 chatItemCopy의 객체를 사용하여 새로 슬롯을 만들 준비함
        [SceneObject("./Copy/ChatScrollItem_RequestCard")]
        private ScrollItem chatItemCopy_RequestCard;

        /// <summary>
        /// Queues are created lazily on first use of a ChatType by either Enqueue or Dequeue.
        /// </summary>
        private Dictionary<ChatType, Queue<ScrollItem>> poolDic = new Dictionary<ChatType, Queue<ScrollItem>>();
        
        #region Public
        // Return to pool
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Enqueue(ChatType chatType, ScrollItem scrollItem)
        {
            if (this.poolDic.ContainsKey(chatType) == false)
            {
                this.poolDic.Add(chatType, new Queue<ScrollItem>());
            }

            // Hidden and reparented under the pool so a parked row leaves the scroll content and
            // is not drawn.
            scrollItem.SetActive(false);

            scrollItem.transform.SetParent(this.transform);
            // Index -1 marks the row as bound to no list position.
            scrollItem.Index = -1;

            this.poolDic[chatType].Enqueue(scrollItem);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ScrollItem Dequeue(ChatType chatType)
        {
            if (this.poolDic.ContainsKey(chatType) == false)
            {
                this.poolDic.Add(chatType, new Queue<ScrollItem>());
            }

            // Pooled rows come back inactive with stale data; the caller must activate and SetData
            // them.
            if (this.poolDic[chatType].Count > 0)
            {
                return this.poolDic[chatType].Dequeue();
            }

            // A new row is only built when the queue for that type is empty.
            return this.CreateChatScrollItem(chatType);
        }
        #endregion

        #region Private
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ScrollItem GetScrollItemSample(ChatType type)
        {
            switch (type)
            {
                case ChatType.Chat:
                    return this.chatItemSample;

                case ChatType.Chat_Me:
                    return this.chatItemSample_Me;

                case ChatType.Notice:
                    return this.chatItemSample_Notice;

                case ChatType.Request_Card:
                    return this.chatItemSample_RequestCard;
            }

            // Any ChatType not listed has no sample and yields null.
            return null;
        }

        // 새 슬롯 생성
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ScrollItem CreateChatScrollItem(ChatType chatType)
        {
            // Rows are cloned from the Copy objects, not the Sample ones; unlisted types return
            // null, which callers must handle.
            switch (chatType)
            {
                case ChatType.Chat:
                    {
                        return Object.Instantiate(this.chatItemCopy).GetComponent<ScrollItem>();
                    }

                case ChatType.Chat_Me:
                    {
                        return Object.Instantiate(this.chatItemCopy_Me).GetComponent<ScrollItem>();
                    }

                case ChatType.Notice:
                    {
                        return Object.Instantiate(this.chatItemCopy_Notice).GetComponent<ScrollItem>();
                    }

                case ChatType.Request_Card:
                    {
                        return Object.Instantiate(this.chatItemCopy_RequestCard).GetComponent<ScrollItem>();
                    }
            }

            return null;
        }
        #endregion
    }
}
