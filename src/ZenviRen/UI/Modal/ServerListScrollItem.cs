/*
 * Shows one server row in a scrolling list and passes clicks up to its owner. SetData puts the
 * name and address into the two labels, stores the click callback and applies the selected state.
 * A click calls the callback with the row's name only while the row is unselected, so the owner
 * decides which row becomes selected.
 */
using System;
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Modal
{
    public class ServerListScrollItemData : IScrollItemData
    {
        public string Name;
        public string Address;
        public bool Selected;
        public int Id;
        public Action<string> OnClick;
    }

    public class ServerListScrollItem : ScrollItem
    {
        [SceneObject("./")] Button button;
        [SceneObject("./ServerName")] Text serverName;
        [SceneObject("./DescriptionText")] Text description;
        [SceneObject("./Select")] StatusSelector statusSelector;

        public bool Selected { get; private set;  }

        private ServerListScrollItemData itemData;
        private Action<string> onClickButton;

        protected override void Awake()
        {
            base.Awake();
            button.onClick.AddListener(OnSelect);
            
            button.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, button.gameObject);
            });
        }

        public override void SetData(IScrollItemData data)
        {
            // Callers must pass a ServerListScrollItemData; any other type leaves itemData null,
            // and the lines below read from it.
            itemData = data as ServerListScrollItemData;
            serverName.CheckDefaultFont().text = itemData.Name;
            description.CheckDefaultFont().text = itemData.Address;
            onClickButton = itemData.OnClick;
            SetSelect(itemData.Selected);
        }

        public ServerListScrollItemData GetItemData()
        {
            return itemData;
        }

        public void SetSelect(bool selected)
        {
            Selected = selected;
            // StatusSelector receives the state name "Select" or "UnSelect", which switches the
            // row's look.
            statusSelector.Set(Selected ? "Select" : "UnSelect");
        }

        private void OnSelect()
        {
            // Clicking the row that is already selected does nothing, so the owner is never told
            // about a re-click.
            if (Selected == false && onClickButton != null)
            {
                onClickButton.Invoke(itemData.Name);
            }
        }
    }
}
