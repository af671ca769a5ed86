/*
 * A guild search panel that switches between a list of recommended guilds and the results of a
 * name search. Show resets the input and picks one of two layouts from isJoin, which an earlier
 * JoiningGuild message sets. The joined layout starts with an empty list; the other layout asks
 * for recommendations. The reply handlers wrap each guild in a GuildSearchScrollData, fill the
 * scroll rect, and set isRecommend, which controls pull-to-refresh in OnEndDrag. The search and
 * cancel buttons swap visibility: cancel appears after a search, and tapping the input or cancel
 * brings search back.
 */
using ZenviRen.Sound;
using ZenviRen.UI.Guild;
using Melvezo;
using ZenviRen.Localization;
using static Melvezo.ToyModule;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;


namespace ZenviRen.UI.Guild
{
    public class GuildSearchUI : MVUIPartBehaviour
    {
        [SerializeField] private GameObject commentGruop;
        [SerializeField] private GameObject emptySearch;
        [SceneObject("./SearchGroup")]
        RectTransform searchGroup;
        [SceneObject("./GuildSearchInputField")]
        InputField searchInputField;
        [SceneObject("./GuildSearchInputField")]
        EventTrigger inputFieldTrigger;
        [SceneObject("./SearchButton")]
        Button searchButton;
        [SceneObject("./SearchCancelButton")]
        Button searchCancelButton;
        [SceneObject("./ScrollRect")]
        MVScrollRect scrollRect;
        [SceneObject("./ScrollRect/Content")]
        VerticalLayoutGroup scrollLayout;
        [SceneObject("./RecommandGuildTitle")]
        Text titleText;
        [SceneObject("./CommentGroup/CommentText")]
        Text commentText;
        [SceneObject("./EmtpySearch/InputText")]
        Text emptySearchText;

        [TitleGroup("Join")]
        [SerializeField]
        int joinScrollBottomPadding;
        [SerializeField]
        [TitleGroup("Join")]
        int joinSearchGroupHeight;

        [TitleGroup("UnJoin")]
        [SerializeField]
        int unJoinScrollBottomPadding;
        [TitleGroup("UnJoin")]
        [SerializeField]
        int unJoinSearchGroupHeight;

        /// <summary>
        /// This is updated only by the JoiningGuild handler and read when Show arrives. The layout
        /// only changes on the next Show after that message.
        /// </summary>
        private bool isJoin = false;
        /// <summary>
        /// This is true while the list holds recommendations. OnEndDrag refreshes only in that
        /// state.
        /// </summary>
        private bool isRecommend = false;

        protected override void Awake()
        {
            base.Awake();

            // Tapping the input field restores the search button and hides cancel, so a new search
            // can start while results are still shown.
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener((data) => {
                searchButton.SetActive(true);
                searchCancelButton.SetActive(false);
            });
            inputFieldTrigger.triggers.Add(entry);

            searchButton.onClick.AddListener(OnClickSearchButton);
            // Cancel goes back to the recommendation list. It asks for fresh recommendations,
            // resets both buttons and clears the typed name.
            searchCancelButton.onClick.AddListener(() =>
            {
                new GuildMessage.RequestRecommendGuild().Request(this);

                searchButton.SetActive(true);
                searchCancelButton.SetActive(false);
                searchInputField.text = string.Empty;

                SoundModule.PlayUISound(UISound.Click, searchCancelButton.gameObject);
            });

            // The scroll rect is set up once here; the reply handlers later fill it through
            // SetData.
            scrollRect.Init();
            scrollRect.onEndDrag = OnEndDrag;

            commentText.SetTextTranslator("Text/Guild/Title/GuildGuide");
            emptySearchText.CheckDefaultFont().text = string.Empty;
            emptySearch.SetActive(false);

            // The panel starts hidden and is only activated by a Show message.
            gameObject.SetActive(false);
        }


        [Melvezo.Handler]
        private void OnHandler(Show msg)
        {
            gameObject.SetActive(true);

            searchButton.SetActive(true);
            searchCancelButton.SetActive(false);

            emptySearch.SetActive(false);
            searchInputField.text = string.Empty;

            // The joined layout sends no request, so the list stays empty until the player
            // searches.
            if (isJoin)
            {
                titleText.SetTextTranslator("Text/Guild/Title/SearchResult");

                scrollLayout.padding.bottom = joinScrollBottomPadding;
                searchGroup.sizeDelta = searchGroup.sizeDelta.OverrideY(joinSearchGroupHeight);
                commentGruop.SetActive(false);

                scrollRect.SetData(new List<IScrollItemData>());
            }
            else
            {
                // The not-joined layout shows the guide comment group and fills the list from a
                // recommendation request.
                titleText.SetTextTranslator("Text/Guild/Title/RecommandResult");

                scrollLayout.padding.bottom = unJoinScrollBottomPadding;
                searchGroup.sizeDelta = searchGroup.sizeDelta.OverrideY(unJoinSearchGroupHeight);
                commentGruop.SetActive(true);

                new GuildMessage.RequestRecommendGuild().Request(this);
            }

            // Every opening of the panel, in either layout, also dispatches a placement message
            // for this screen.
            new CreateTapjoyPlacement()
            {
                placementID = "EnterGuildSearch"
            }.Dispatch();
        }

        [Melvezo.Handler]
        private void OnHandler(Hide msg)
        {
            gameObject.SetActive(false);
        }

        [Melvezo.ReplyHandler]
        private void OnHandler(GuildMessage.RequestSearchedGuildList msg)
        {
            // Search results turn off pull-to-refresh, which only reloads recommendations.
            isRecommend = false;

            titleText.SetTextTranslator("Text/Guild/Title/SearchResult");

            if (msg.SearchedDataList.Count > 0)
            {
                emptySearch.SetActive(false);

                var datas = new List<IScrollItemData>();

                foreach (var detailData in msg.SearchedDataList)
                {
                    datas.Add(new GuildSearchScrollData()
                    {
                        DetailData = detailData
                    });
                }

                scrollRect.SetData(datas);
            }
            else
            {
                emptySearch.SetActive(true);
                // The notice repeats the input field's text as it is when the reply arrives, not
                // necessarily the text that was sent.
                emptySearchText.CheckDefaultFont().text = searchInputField.text;

                scrollRect.SetData(new List<IScrollItemData>());
            }

            // Only the not-joined layout offers cancel, because cancel leads back to
            // recommendations, which only that layout shows on opening.
            if (!isJoin)
            {
                searchButton.SetActive(false);
                searchCancelButton.SetActive(true);
            }
        }

        [Melvezo.ReplyHandler]
        private void OnHandler(GuildMessage.RequestRecommendGuild msg)
        {
            // Recommendations turn on pull-to-refresh in OnEndDrag.
            isRecommend = true;

            titleText.SetTextTranslator("Text/Guild/Title/RecommandResult");

            if (msg.RecommendDataList.Count > 0)
            {
                emptySearch.SetActive(false);

                var datas = new List<IScrollItemData>();

                foreach (var detailData in msg.RecommendDataList)
                {
                    datas.Add(new GuildSearchScrollData()
                    {
                        DetailData = detailData
                    });
                }

                scrollRect.SetData(datas);
            }
            else
            {
                var datas = new List<IScrollItemData>();

                for (int i = 0; i < 5; i++)
                {
                    datas.Add(new GuildSearchScrollData() { });
                }

                scrollRect.SetData(new List<IScrollItemData>());
            }
        }

        [Melvezo.Handler]
        private void OnHandler(GuildMessage.JoiningGuild msg)
        {
            // This only records the state; the panel's layout changes on the next Show.
            isJoin = msg.IsJoin;
        }

        private void OnEndDrag()
        {
            if (isRecommend == false) return;

            var pos = scrollRect.content.anchoredPosition;

            // Only a drag that ends with the content's y below -100 asks again. For example, -120
            // sends a request and -80 does nothing.
            if (pos.y < -100)
            {
                new GuildMessage.RequestRecommendGuild().Request(this);
            }
        }

        private void OnSearch(BaseEventData data)
        {
            searchButton.SetActive(true);
            searchCancelButton.SetActive(false);
        }

        private void OnClickSearchButton()
        {
            // An empty name sends no request, but the click sound still plays.
            if (!searchInputField.text.IsNullOrEmpty())
            {
                var request = new GuildMessage.RequestSearchedGuildList();
                request.GuildName = searchInputField.text;

                request.Request(this);
            }

            SoundModule.PlayUISound(UISound.Click, searchButton.gameObject);
        }

        private void OnClickSearchCancelButton()
        {
            new GuildMessage.RequestRecommendGuild().Request(this);

            searchButton.SetActive(true);
            searchCancelButton.SetActive(false);
            searchInputField.text = string.Empty;

            SoundModule.PlayUISound(UISound.Click, searchCancelButton.gameObject);
        }

        /// <summary>
        /// Show and Hide are the message types that the handlers above use to open and close the
        /// panel.
        /// </summary>
        public class Show : MessageBase { }
        public class Hide : MessageBase { }
    }
}
