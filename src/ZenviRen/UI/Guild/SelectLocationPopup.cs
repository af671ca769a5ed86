/*
 * Popup that lists guild locations and reports the one the user picks. A Show message opens it,
 * builds the buttons on first use, moves the content to the given root and marks the current
 * location. Clicking a button dispatches a SelectLocation message only when the choice differs,
 * then closes the popup. Clicking the background closes it with a cancel sound.
 */
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using Melvezo;
using ZenviRen.Localization;
using ZenviRen.Sound;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ZenviRen.UI.Guild
{
    public class SelectLocationPopup : BasePopup
    {
        /// <summary>
        /// The scene's own template button, which also becomes the first entry, so it is never
        /// duplicated for index 0.
        /// </summary>
        [SerializeField] private GameObject buttonSample;
        public class Show : MessageBase
        {
            public string SelectedLocation;
            public Transform PopupRoot;
        }

        [SceneObject("./Background")] private BackgroundTrigger bgTrigger;
        [SceneObject("./Content")] private Transform content;

        private List<StatusSelector> selectorList;
        private List<GuildLocationData> locationDataList;
        private bool init;
        private string location;

        /// <summary>
        /// Background clicks close the popup, then the object starts inactive until a Show message
        /// opens it.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            
            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
            });
            
            gameObject.SetActive(false);
        }

        [Handler]
        private void OnHandler(Show msg)
        {
            // Open runs before Initialize, so the buttons are built while the popup is already
            // open.
            Open();

            if (!init)
            {
                Initialize();
            }

            // Uses the world position, so the list lines up with PopupRoot whatever its parent
            // hierarchy.
            content.position = msg.PopupRoot.position;
            location = msg.SelectedLocation;
            
            // Button i pairs with entry i. For example, with names "A","B" and location "B",
            // button 0 gets "UnSelected" and button 1 gets "Selected".
            for (var i = 0; i < selectorList.Count; i++)
            {
                selectorList[i].Set(location == locationDataList[i].name ? "Selected" : "UnSelected");
            }
        }

        private void Initialize()
        {
            // The guard makes repeated calls harmless, because the buttons and listeners are built
            // only once.
            if (init)
            {
                return;
            }

            // Location data comes from a synchronous query, and the list is assigned only when
            // Query returns true.
            var locationDataListQuery = new GuildMessage.GetLocationList();

            if (locationDataListQuery.Query())
            {
                locationDataList = locationDataListQuery.LocationDataList;
            }
            
            selectorList = new List<StatusSelector>();

            for (var index = 0; index < locationDataList.Count; index++)
            {
                // Clones are parented under content in order, so each sibling index follows
                // creation order.
                var button = index == 0 ? buttonSample : Instantiate(buttonSample, content);
                button.GetComponentInChildren<Text>().CheckDefaultFont().text = locationDataList[index].name;
                button.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // The name is looked up by sibling index when clicked, not captured at build
                    // time. This needs the template to sit first under content, with no other
                    // children before it.
                    var tmp = locationDataList[button.transform.GetSiblingIndex()].name;
                    if (tmp != location)
                    {
                        var selectLocationMsg = new GuildMessage.SelectLocation();
                        selectLocationMsg.SelectedLocation = tmp;
                        selectLocationMsg.Dispatch();
                    }
                    // The popup closes and the click sound plays even when the same location is
                    // picked again.
                    Close();
                    SoundModule.PlayUISound(UISound.Click, button.gameObject);
                });
                selectorList.Add(button.GetComponent<StatusSelector>());
            }
                
            // Marks the last built button, which needs at least one location to exist.
            selectorList[selectorList.Count - 1].Set("Last");
            init = true;
        }
    }
}
