/*
 * Shows a horizontally scrolling, paginated list of event-mode items and keeps the page indicators
 * in step with the current scroll index. Awake collects the indicator selectors and subscribes to
 * index changes. Start initialises the scroll view and pads the content so that a single slot sits
 * centred. The Initialize message sets the title text and the data. After that, each index change
 * pushes a "Scroll" history entry that, when run, dispatches MoveToItemByIndex to return to that
 * index.
 */
using System.Collections.Generic;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public class EventModeUI : MVUIPartBehaviour
    {
        /// <summary>タイトルコメントTMP</summary>
        [SceneObject("./ChapterCommentText")] private Text commentText;
        /// <summary>情報スクロールビュー</summary>
        [SceneObject("./ScrollRect")] private MVScrollRect scrollRect;
        /// <summary>スクロールリストセンタリング用</summary>
        [SceneObject("./ScrollRect/Content")] private HorizontalLayoutGroup layoutGroup;
        /// <summary>スクロールリスト枚数チェック用サンプル</summary>
        [SceneObject("./ScrollRect/SlotSample")] private RectTransform slotSample;

        /// <summary>ページネーショングループ</summary>
        [SceneObject("./PagenationGroup")] private Transform pagenation;
        /// <summary>ページネーションリスト</summary>
        private List<StateSelector.StateSelector_V3> pagenationList;
        /// <summary>スクロールビュー初期化済みか</summary>
        private bool isInitedScrollRect;

        protected override void Awake()
        {
            base.Awake();

            // The position of each selector in this list is used as an item index by
            // OnChangeIndex, so indicators must be ordered like the items.
            pagenationList = new List<StateSelector.StateSelector_V3>(pagenation.GetComponentsInChildren<StateSelector.StateSelector_V3>());

            // Subscribed before Start and Initialize, so index changes raised while the view is
            // being set up also arrive here; isInitedScrollRect keeps those out of the history.
            scrollRect.onIndexChanged.AddListener(OnChangeIndex);
        }

        protected override void Start()
        {
            scrollRect.Init();

            // Spare viewport width beyond one slot is split evenly between the two sides. For
            // example, a 1000 viewport and a 600 slot give 400, so 200 goes to each side; an odd
            // 401 still gives 200 per side because of integer division.
            var padding = (int)scrollRect.viewport.rect.width - (int)slotSample.rect.width;
            layoutGroup.padding.left = padding / 2;
            layoutGroup.padding.right = padding / 2;

            base.Start();
        }

        [Handler]
        private void Handler(Initialize msg)
        {
            // Daily events get their own translation key for the comment text; every other event
            // uses the fixed key below.
            if (msg.IsDailyEvent)
            {
                TextTranslatorEx.SetTextTranslator(commentText, "Text/EventModeScene/DailyStageinfo");
            }
            else
            {
                TextTranslatorEx.SetTextTranslator(commentText, "Text/EventModeScene/Root/EventModeCanvas/NotchSupport/EventModeUI/ModeTitleGroup/ChapterCommentText/0106B7D7");
            }

            scrollRect.SetData(msg.EventModeScrollDataList);
            // Set only after SetData, so index changes triggered by loading the data add no
            // history entry.
            isInitedScrollRect = true;
        }

        [Handler]
        private void Handler(MoveToItem msg)
        {
            var list = scrollRect.GetData();
            // Takes the first EventModeScrollData whose stage group Id matches; items of other
            // types fail the as-cast and are skipped.
            var pos = list.FindIndex((item) =>
            {
                var eventStageScrollData = item as EventModeScrollData;
                return eventStageScrollData != null && eventStageScrollData.StageGroupData.Id == msg.StageGroupId;
            });

            scrollRect.MoveToItem(pos, 0.5f);
        }

        [Handler]
        private void Handler(MoveToItemByIndex msg)
        {
            scrollRect.MoveToItem(msg.Index, 0.5f);
        }

        private void OnChangeIndex(int index)
        {
            var itemCount = scrollRect.GetData().Count;
            // For example, with 5 indicators, 3 items and index 1, indicators 0 to 2 are shown
            // with only 1 set to "On", and 3 and 4 are hidden.
            for (var i = 0; i < pagenationList.Count; i++)
            {
                if (i < itemCount)
                {
                    pagenationList[i].SetActive(true);
                    pagenationList[i].Set(i == index ? "On" : "Off");
                }
                else
                {
                    pagenationList[i].SetActive(false);
                }
            }

            if (isInitedScrollRect)
            {
                //スクロールビュー初期化前の値の変更時はヒストリーを積まないようにする
                new MVStateModule.AddHistory()
                {
                    Name = "Scroll",
                    Action = () =>
                    {
                        //ヒストリーを戻す処理
                        new MoveToItemByIndex
                        {
                            // The lambda captures the index just reached, so running this history
                            // entry scrolls back to that position.
                            Index = index
                        }.Dispatch();
                    }
                }.Dispatch();
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public class Initialize : MessageBase
        {
            /// <summary>
            /// Chooses between the daily and the regular translation key in the Initialize handler.
            /// </summary>
            public bool IsDailyEvent;
            /// <summary>
            /// データリスト
            /// </summary>
            public List<IScrollItemData> EventModeScrollDataList;
        }

        /// <summary>
        /// スクロールのデータ参照で対象の場所に移動
        /// </summary>
        public class MoveToItem : MessageBase
        {
            /// <summary>ステージグループID</summary>
            public string StageGroupId;
        }

        /// <summary>
        /// 対象のインデックスに移動
        /// </summary>
        public class MoveToItemByIndex : MessageBase
        {
            /// <summary>移動先インデックス</summary>
            public int Index;
        }
    }
}
