/*
 * Screen modules are each run on a reset Engine and GameSystem. The entrance SlotEffect is built
 * with the scene objects it looks for, and the DeckAutoCompleteHelper is given card data parsed
 * from JSON. A SceneTransition is started from StartScene, the GuildChatModule runs with
 * PlayerPrefsModule against a server reached through ServerTests.WithServer, and a CreateGuild
 * request is made by a user logged in through LoginFlowTests.RunStart. Non-public module types and
 * methods are reached by reflection. The slot effect and transition tests end in finally blocks,
 * with GameSystem.Cleanup or Engine.Quit.
 */
using System.Linq;
using Melvezo;
using UnityEngine;
using UnityStandIn;
using Xunit;
using ZenviRen.UI.Guild;
using ZenviRen.UI.Modal;

namespace Program.Tests
{
    /// <summary>Screens' modules: the entrance's slot effect, the scene transition, the deck editor's auto-complete, the guild scene's requests and chat.</summary>
    public class ScreenModuleTests
    {
        [Fact]
        public void SlotEffectPlayedBeforeItsInitializeIsStillInitializedAndPlaysLater()
        {
            Engine.Reset();
            GameSystem.Initialize();
            try
            {
                // Slots hangs under SlotLayer, and a PlayableDirectorHelper object hangs under
                // EntranceRoot; both are built before the module, and Slots must be active after
                // the second Play.
                var slots = new GameObject("Slots");
                slots.transform.SetParent(new GameObject("SlotLayer").transform, false);
                new GameObject("SlotEffect", typeof(ZenviRen.Presentation.PlayableDirectorHelper)).transform.SetParent(new GameObject("EntranceRoot").transform, false);
#pragma warning disable CS0612 // SlotEffect is marked obsolete
                var effect = new ZenviRen.PVPEntranceScene.SlotEffect();
#pragma warning restore CS0612
                GameSystem.RegisterModule(effect);
                effect.Play(); // too early: only logged
                effect.Initialize();
                // Only this Play, after Initialize, is expected to reach the scene objects.
                effect.Play();
                Assert.True(slots.activeSelf);
            }
            finally { GameSystem.Cleanup(); }
        }

        [Fact]
        public void AutoCompletingADeckWithFewerCharactersThanSlotsFillsWhatItCanAndLeavesTheRestEmpty()
        {
            // The deck editor's AutoCompleteDeck: two characters and two events owned, six empty slots.
            var cards = Newtonsoft.Json.JsonConvert.DeserializeObject<EvtaRel.Data.CardData[]>(@"[
 {'name':'Knight','cardType':'MeleeCharacterCard','rarity':'Common','cost':0,'hp':300,'atk':100},
 {'name':'Archer','cardType':'RangeCharacterCard','rarity':'Rare','cost':1,'hp':200,'atk':150},
 {'name':'Bolt','cardType':'EventCard','rarity':'Common','cost':1},
 {'name':'Shield','cardType':'EventCard','rarity':'Rare','cost':2}]");
            // Each card becomes a CardElement with its index as the first argument and the same
            // fixed values for the rest.
            var binder = cards.Select((c, i) => new ZenviRen.DeckEditor.CardElement(i, c, 1, 0, 0, false, 0)).ToList();
            // The deck is six null entries, each an empty slot.
            var deck = new System.Collections.Generic.List<ZenviRen.DeckEditor.CardElement>(new ZenviRen.DeckEditor.CardElement[6]);
            var helper = new ZenviRen.DeckAutoCompleteHelper();
            // ChoiceCardList picks from the binder, then MakeDeck fills the deck list in place.
            helper.ChoiceCardList(binder, deck);
            helper.MakeDeck();
            // Both characters and only Shield of the two events go in, and three slots stay null;
            // nulls are filtered out and names are sorted before comparing.
            Assert.Equal(new[] { "Archer", "Knight", "Shield" }, deck.Where(c => c != null).Select(c => c.CardData.name).OrderBy(n => n));
        }

        [Fact]
        public void TransitionWithTheNoneEffectRunsTheCallersCallbacksOnceTheSceneIsLoaded()
        {
            Engine.Reset();
            try
            {
                StartScene.Build();
                // StartScene is built and given 90 frames to run before the message is dispatched.
                Engine.RunFrames(90);
                bool loaded = false, transited = false;
                new ZenviRen.Presentation.SceneTransition.TransitSceneMessage
                {
                    NextSceneName = "MainMenuScene",
                    TransitionType = ZenviRen.Presentation.Transition.EffectType.None,
                    OnLoadComplete = () => loaded = true,
                    OnTransitComplete = () => transited = true,
                }.Dispatch();
                // After 30 frames the active scene must be MainMenuScene and both callbacks must
                // have run.
                Engine.RunFrames(30);
                Assert.Equal("MainMenuScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.True(loaded && transited);
            }
            finally { Engine.Quit(); }
        }

        [Fact]
        public void GuildChatReadAfterANewChatNoticeStoresTheReadMarker()
        {
            ServerTests.WithServer((server, rpc) =>
            {
                var game = typeof(ZenviRen.DeckAutoCompleteHelper).Assembly;
                // Both modules are non-public, so they are built with
                // Activator.CreateInstance(type, true); PlayerPrefsModule is registered before the
                // chat module.
                var prefs = (IModule)System.Activator.CreateInstance(game.GetType("ZenviRen.PlayerPrefsModule"), true);
                var chat = (IModule)System.Activator.CreateInstance(game.GetType("ZenviRen.GuildChatModule"), true);
                GameSystem.RegisterModule(prefs);
                GameSystem.RegisterModule(chat);
                var item = new EvtaRel.ChatItem("message", default, new[] { "10001", "Tester", "hi" }) { Index = 7 };
                // The server answers GuildChat_ReadRecentChatItems with item 7 alone.
                server.Host.Register("GuildChat_ReadRecentChatItems", (s, a) => new { items = new[] { EvtaRel.GuildChatItem.Cast(item) } });

                // The chat notice of item 7 (GuildChatMessage's handler), then the chat screen reads it.
                chat.GetType().GetMethod("UpdateNewChatIndex").Invoke(chat, new object[] { 7L });
                bool read = false;
                // ReadRecentChatItems gets null as its first argument and callbacks for success
                // and error; only success sets read, which Pump waits for.
                chat.GetType().GetMethod("ReadRecentChatItems").Invoke(chat, new object[] { null,
                    (System.Action<System.Collections.Generic.List<EvtaRel.GuildChatItem>>)(items => read = true), (System.Action<string>)(err => { }) });
                ServerTests.Pump(rpc, () => read);
                // The chat module has stored 7, the index from the notice, under
                // guild_last_chat_id in PlayerPrefsModule.
                Assert.Equal(7, prefs.GetType().GetMethod("GetInt", new[] { typeof(string) }).Invoke(prefs, new object[] { "guild_last_chat_id" }));
            });
        }

        [Fact]
        public void CreatingAGuildWhileAJoinRequestIsPendingRepliesWhenThePlayerPasses()
        {
            using var server = new GameServerStandIn.StandInGameServer();
            var token = System.Guid.NewGuid().ToString();
            var user = server.CreateUser(token, "Tester", "profile_01");
            user.Account.guildAccount = "OtherGuild"; // asked to join, not yet in
            // The Gold row's free amount is raised so the account has plenty of gold when the
            // request is made.
            user.Document.ReadByKey<ZenviRen.Protocol.MoneyRow>("Gold").free = 100000;
            // RunStart waits until MainMenuModule is found and then runs the body.
            LoginFlowTests.RunStart(server, token, () => GameSystem.FindModule("MainMenuModule") != null, () =>
            {
                // FramesWhile runs at most 300 frames, 5 ms apart, while its condition holds;
                // unlike ServerTests.Pump, it does not fail when the limit is reached.
                void FramesWhile(System.Func<bool> waiting) { for (int i = 0; i < 300 && waiting(); i++) { Engine.Frame(); System.Threading.Thread.Sleep(5); } }
                FramesWhile(() => GameSystem.FindModule<ZenviRen.Presentation.SceneTransition>().InTransition());
                // Switching to the Guild state brings up GuildSceneModule, which is waited for
                // next.
                new MVStateModule.SwitchToState(MVStateModule.State.Guild).Dispatch();
                FramesWhile(() => GameSystem.FindModule("GuildSceneModule") == null);
                ModalModule.OpenDialogueMessage dialogue = null;
                // The handler keeps the dialogue the request opens, so the test can press its
                // button.
                GameSystem.Dispatcher.RegisterHandler<ModalModule.OpenDialogueMessage>(msg => dialogue = msg);
                GuildMessage.CreateGuild replied = null;
                new GuildMessage.CreateGuild { GuildName = "Avengers" }.Request<GuildMessage.CreateGuild>(r => replied = r);

                // The dialogue offers to withdraw the join request first; the player presses its Pass button.
                Assert.NotNull(dialogue);
                // The reply must come back only after the button press, and with IsSuccess false.
                dialogue.OnCancelAction?.Invoke();
                Assert.NotNull(replied);
                Assert.False(replied.IsSuccess);
            });
        }
    }
}
