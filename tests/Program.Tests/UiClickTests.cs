using Melvezo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Program.Tests
{
    /// <summary>A press and release of the pointer on a screen's button, through the EventSystem, reaches its module's [Handler];
    /// screens' items show the data they are given.</summary>
    public class UiClickTests
    {
        /// <summary>A child object of a view, by the name that the view's [SceneObject] paths look for.</summary>
        static GameObject Child(string name, Transform parent, params System.Type[] components)
        {
            var child = new GameObject(name, components);
            child.transform.SetParent(parent, false);
            return child;
        }

        /// <summary>The pointer device the input module reads: the left button, over the middle of the screen.</summary>
        class Pointer : BaseInput
        {
            public bool Down;
            public override bool GetMouseButton(int button) => Down;
            public override Vector2 mousePosition => new Vector2(Screen.width, Screen.height) / 2;
        }

        [Fact]
        public void BottomMenuBattleClickAsksTheStateMachineForTheBattleScreen()
        {
            Engine.Reset();
            try
            {
                StartScene.Build();
                Engine.RunFrames(90);
                // As StartSceneModule registers it once the MainUI sub-scene is in (not loaded here: its canvases are logged as missing).
                GameSystem.RegisterModule(new ZenviRen.MainUIModule(), ModulePriority.Default);
                MVStateModule.State? asked = null;
                GameSystem.Dispatcher.RegisterHandler<MVStateModule.SwitchToState>(msg => asked = msg.State);

                // A scene's EventSystem with the project's input module, and the menu's Battle button on a canvas.
                var eventSystem = new GameObject("EventSystem", typeof(EventSystem), typeof(ZenviRen.MVStandaloneInputModule));
                var pointer = eventSystem.AddComponent<Pointer>();
                eventSystem.GetComponent<ZenviRen.MVStandaloneInputModule>().inputOverride = pointer;
                var button = new GameObject("Battle", typeof(Image), typeof(Button));
                button.transform.SetParent(new GameObject("Canvas", typeof(Canvas), typeof(GraphicRaycaster)).transform, false);
                button.AddComponent<ZenviRen.UI.UGUIAssistant>().SetEventName("MainMenu/Battle");

                Engine.Frame();
                pointer.Down = true;
                Engine.Frame();
                Assert.Null(asked);
                pointer.Down = false;
                Engine.Frame();
                // UGUIAssistant -> MVUIInputModule.MVUIClick("MainMenu/Battle") -> MainUIModule.OnBattleButton -> SwitchToState(Battle).
                Assert.Equal(MVStateModule.State.Battle, asked);
            }
            finally { Engine.Quit(); }
        }

        /// <summary>A guild chat row's view: keeps the chat it is given.</summary>
        class ChatView : ZenviRen.UI.ScrollItem
        {
            public ZenviRen.UI.Guild.IChatData Shown;
            public override void SetData(ZenviRen.UI.IScrollItemData scrollData) => Shown = (ZenviRen.UI.Guild.IChatData)scrollData;
        }

        /// <summary>The guild screen's chat list: a 100x100 viewport, its content, and the slot sample that rows are made from.</summary>
        static RectTransform ChatContent()
        {
            var root = new GameObject("ChatScrollRect", typeof(RectTransform));
            root.SetActive(false);
            var viewport = (RectTransform)Child("Viewport", root.transform, typeof(RectTransform)).transform;
            viewport.sizeDelta = new Vector2(100, 100);
            var content = (RectTransform)Child("Content", viewport, typeof(RectTransform)).transform;
            var sample = Child("SlotSample", root.transform, typeof(RectTransform), typeof(ChatView));
            ((RectTransform)sample.transform).sizeDelta = new Vector2(100, 20);
            sample.SetActive(false);
            var scroll = root.AddComponent<ZenviRen.UI.Guild.GuildChatScrollRect>();
            scroll.viewport = viewport;
            scroll.content = content;
            scroll.movementType = ScrollRect.MovementType.Unrestricted;
            root.SetActive(true);
            return content;
        }

        [Fact]
        public void ChatSlotWhoseChatIsNotListedIsRemovedOnScroll()
        {
            Engine.Reset();
            GameSystem.Initialize();
            try
            {
                var content = ChatContent();
                var slot = Child("7", content, typeof(RectTransform));
                ((RectTransform)slot.transform).sizeDelta = new Vector2(100, 20);
                content.anchoredPosition = new Vector2(0, 5); // the player scrolls
                Engine.Frame();
                Engine.Frame();
                Assert.True(slot == null);
            }
            finally { GameSystem.Cleanup(); }
        }

        [Fact]
        public void ChatListShowsEachChatInTheSlotMadeForIt()
        {
            Engine.Reset();
            try
            {
                StartScene.Build();
                Engine.RunFrames(90);
                var content = ChatContent();
                // The chat module's answer: the recent chats, oldest first.
                GameSystem.Dispatcher.RegisterHandler<ZenviRen.UI.Guild.GuildMessage.RequestChatDataList>(msg =>
                {
                    msg.ChatDataList = new System.Collections.Generic.List<ZenviRen.UI.Guild.IChatData>
                    {
                        new ZenviRen.UI.Guild.ChatData_Chat { ChatIndex = 1 },
                        new ZenviRen.UI.Guild.ChatData_Chat { ChatIndex = 2 },
                    };
                    msg.Reply();
                }, kind: DispatchKind.Request);
                new ZenviRen.UI.Guild.GuildMessage.JoiningGuild { IsJoin = true }.Dispatch();
                Engine.RunFrames(3);

                Assert.Equal(2, content.childCount);
                for (int i = 0; i < content.childCount; i++)
                    Assert.Equal(content.GetChild(i).name, content.GetChild(i).GetComponent<ChatView>().Shown.ChatIndex.ToString());
            }
            finally { Engine.Quit(); }
        }

        [Fact]
        public void RecycledMailItemShowsTheRewardOfARewardedMail()
        {
            Engine.Reset();
            GameSystem.Initialize();
            ZenviRen.Data.DB.PreAssetBundleInit();
            try
            {
                // A mail row of the box, as MailBoxPopup lists it, with or without a parcel.
                ZenviRen.UI.MailBoxScrollData Mail(params string[][] parcels)
                {
                    var row = new ZenviRen.Protocol.MailRow { customMsg = "Hello", creationTime = SilvervineServerEngine.Timestamp.Now };
                    ((SilvervineServerEngine.IRow)row).RegisterToDocument_INTERNAL(1, parcels.Length + 1);
                    return new ZenviRen.UI.MailBoxScrollData { MailUIData = new ZenviRen.UI.MailUIData(row, new System.Collections.Generic.List<string[]>(parcels)) };
                }
                var item = new GameObject("MailItem");
                item.SetActive(false);
                foreach (var text in new[] { "TitleText", "DescriptionText", "RemainTimeText", "ValueText" })
                    Child(text, item.transform, typeof(Text));
                var button = Child("RewardButton", item.transform, typeof(Image), typeof(Button));
                Child("RewardText", button.transform, typeof(Text));
                Child("RewardTextDisable", button.transform, typeof(Text));
                var icon = Child("RewardIcon", item.transform, typeof(ZenviRen.UI.StateSelector.StateSelector_V3), typeof(ZenviRen.UI.RewardIcon));
                // The icon's states come from the prefab: none here.
                var states = typeof(ZenviRen.UI.StateSelector.StateSelector_V3).GetField("stateList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                states.SetValue(icon.GetComponent<ZenviRen.UI.StateSelector.StateSelector_V3>(), System.Activator.CreateInstance(states.FieldType));
                var scrollItem = item.AddComponent<ZenviRen.UI.MailBoxScrollItem>();
                item.SetActive(true);

                scrollItem.SetData(Mail());
                Assert.False(icon.activeSelf);
                scrollItem.SetData(Mail(new[] { "cashGem", "10" }));
                Assert.True(icon.activeSelf);
                Assert.True(item.transform.Find("ValueText").gameObject.activeSelf);
                Assert.Equal("10", item.transform.Find("ValueText").GetComponent<Text>().text);
            }
            finally { GameSystem.Cleanup(); }
        }
    }
}
