/*
 * A scroll-list row for the friend UI. SetData fills the portrait card, name, level, guild text
 * and online marker from a FriendScrollData. Awake wires six buttons, and each one sends one
 * protocol message for the row. SetData stores friendType and userCache, and the click handlers
 * read both when clicked, so the buttons always act on the data set most recently. Every handler
 * plays its sound first, and all handlers except play do nothing unless the row is a User row.
 */
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using static ZenviRen.UI.Friend.FriendUIModule;
using EvtaRel.Data;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 649

namespace ZenviRen.UI.Friend
{
    using static ZenviRen.Data.DB;
    using CardData = EvtaRel.Data.CardData;
    public class FriendScrollItem : ScrollItem
    {
        [SceneObject("./")]
        private StatusSelector selector;
        [SceneObject("./CARD_Leader")]
        private CardView      cardView;
        [SceneObject("./Text_Time")]
        private Text          timeText;
        [SceneObject("./Button_X")]
        private Button        deleteButton;
        [SceneObject("./CharacterName")]
        private Text          characterNameText;
        [SceneObject("./Text_LV")]
        private Text          levelText;
        [SceneObject("./Text_GuildName")]
        private Text          guildNameText;
        [SceneObject("./GuildEmblem")]
        private Image         guildEmblem;
        [SceneObject("./OnOffLine")]
        private StatusSelector connectSelector;
        [SceneObject("./PlayButton")]
        private Button        playButton;
        [SceneObject("./FriendRequestButton")]
        private Button        sendButton;
        [SceneObject("./CancleButton")]
        private Button        cancelButton;
        [SceneObject("./AcceptButton")]
        private Button        acceptButton;
        [SceneObject("./DeclineButton")]
        private Button        declineButton;

        /// <summary>
        /// Written by SetData and read by the click handlers. For Ai rows only friendType changes,
        /// and userCache keeps whatever an earlier User row stored.
        /// </summary>
        private FriendType       friendType;
        private UserCacheItem    userCache;

        protected override void Awake()
        {
            base.Awake();

            // The click sound plays before the type check, so Ai rows still give feedback but send
            // no request.
            sendButton.onClick.AddListener(() => {
                                               SoundModule.PlayUISound(UISound.Click, sendButton.gameObject);
                                               if(this.friendType != FriendType.User)
                                                   return;
                                               // Friend requests, cancel, accept, reject and delete
                                               // all name the target by userName, while the duel
                                               // request uses userId.
                                               var protocol = new SendFriendRequest();
                                               protocol.FriendName = this.userCache.userName;
                                               protocol.Dispatch();
                                           });
            cancelButton.onClick.AddListener(() => {
                                                 SoundModule.PlayUISound(UISound.Cancel, cancelButton.gameObject);
                                                 if(this.friendType != FriendType.User)
                                                     return;
                                                 var protocol = new CancelFriendRequest();
                                                 protocol.FriendName = this.userCache.userName;
                                                 protocol.Dispatch();
                                             });
            acceptButton.onClick.AddListener(() => {
                                                 SoundModule.PlayUISound(UISound.Confirm, acceptButton.gameObject);
                                                 if(this.friendType != FriendType.User)
                                                     return;
                                                 var protocol = new AcceptFriendRequest();
                                                 protocol.FriendName = this.userCache.userName;
                                                 protocol.Dispatch();
                                             });
            declineButton.onClick.AddListener(() => {
                                                  SoundModule.PlayUISound(UISound.Cancel, declineButton.gameObject);
                                                  if(this.friendType != FriendType.User)
                                                      return;
                                                  var protocol = new RejectFriendRequest();
                                                  protocol.FriendName = this.userCache.userName;
                                                  protocol.Dispatch();
                                              });
            // This is the one button that acts for both row types: User rows challenge that user,
            // and Ai rows start an AI duel.
            playButton.onClick.AddListener(() => {
                                               SoundModule.PlayUISound(UISound.Click, playButton.gameObject);
                                               if(this.friendType == FriendType.User)
                                               {
                                                   var protocol = new FriendDuelRequest();
                                                   protocol.UserID = this.userCache.userId;
                                                   protocol.Dispatch();
                                               }
                                               else if(friendType == FriendType.Ai)
                                               {
                                                   // AiDuelRequest gets no fields, so nothing from this
                                                   // row's data goes with it.
                                                   var protocol = new AiDuelRequest();
                                                   protocol.Dispatch();
                                               }
                                           });
            deleteButton.onClick.AddListener(() => {
                                                 SoundModule.PlayUISound(UISound.Click, deleteButton.gameObject);
                                                 if(this.friendType != FriendType.User)
                                                     return;
                                                 var protocol = new DeleteFriendRequest();
                                                 protocol.FriendName = this.userCache.userName;
                                                 protocol.Dispatch();
                                             });
        }

        public override void SetData(IScrollItemData scrollData)
        {
            // Precondition: scrollData must be a FriendScrollData. The as-cast gives null for any
            // other type, and the next line then throws a NullReferenceException.
            var friendScrollData = scrollData as FriendScrollData;
            // friendType is stored before the switch, so it is also set for types the switch does
            // not handle.
            this.friendType = friendScrollData.FriendType;

            switch(friendScrollData.FriendType)
            {
                case FriendType.User:
                    userCache = friendScrollData.UserCache;
                    
                    // The selector state is the tab's enum name, for example FriendListType.Friend
                    // becomes "Friend".
                    selector.Set(friendScrollData.FriendTab.ToString());
                    // The portrait changes only when profileImage names a card that
                    // CardDataRepository finds. Otherwise cardView keeps what it showed before.
                    if(!userCache.profileImage.IsNullOrEmpty())
                    {
                        CardData profileCardData = CardDataRepository.GetCardData(userCache.profileImage);
                        if(profileCardData != null)
                            cardView.Set(profileCardData);
                    }
                    // Time text is cleared for both handled row types.
                    FontManager.CheckDefaultFont(timeText).text = string.Empty;

                    FontManager.CheckDefaultFont(characterNameText).text = userCache.userName;
                    // The level is formatted as text, for example level 12 becomes "LV.12".
                    FontManager.CheckDefaultFont(levelText).text         = string.Format("LV.{0}", userCache.level);

                    if(friendScrollData.FriendTab == FriendListType.Friend)
                    {
                        // A user counts as online when an OnlineFriend entry exists, and the
                        // second flag is true when that entry has a non-null status. Play is
                        // enabled only when the user is online and that status is null, so an
                        // online friend with a status gets a disabled play button.
                        bool isOnline = friendScrollData.OnlineFriend != null;
                        bool isInMatching =  friendScrollData.OnlineFriend?.status != null;
                        connectSelector.Set(isOnline ? "Online" : "Offline");
                        playButton.interactable = isOnline && isInMatching == false;
                    }
                    else
                    {
                        // Tabs other than Friend always show "Online" and do not touch
                        // playButton.interactable, so it keeps its last value.
                        connectSelector.Set("Online");
                    }

                    // The guild name is shown only for users in a guild. Otherwise the text is
                    // cleared, so an earlier row's guild name does not remain.
                    if(userCache.isInGuild)
                    {
                        FontManager.CheckDefaultFont(guildNameText).text = userCache.guildName;
                        guildEmblem.SetActive(false);
                    }
                    else
                    {
                        FontManager.CheckDefaultFont(guildNameText).text = string.Empty;
                        guildEmblem.SetActive(false);
                    }
                    break;
                // An Ai row uses a fixed card id for its portrait and that card's alias for its
                // name, but takes its level from friendScrollData.UserCache without storing it in
                // the userCache field.
                case FriendType.Ai:
                    selector.Set(friendScrollData.FriendTab.ToString());
                    var defaultAiCharacter = CardDataRepository.GetCardData("SHIELDTrainingHumanoid");
                    if(defaultAiCharacter != null)
                        cardView.Set(defaultAiCharacter);
                    FontManager.CheckDefaultFont(timeText).text = string.Empty;
                    // The displayed name is the localized text of the card's currentAliasKey.
                    FontManager.CheckDefaultFont(characterNameText).text = LocalizationDataRepository.TranslateText(defaultAiCharacter.currentAliasKey);
                    FontManager.CheckDefaultFont(levelText).text = string.Format("LV.{0}", friendScrollData.UserCache.level);
                    // Ai rows always allow play, with no online check.
                    playButton.interactable = true;
                    connectSelector.Set("Online");
                    FontManager.CheckDefaultFont(guildNameText).text = string.Empty;
                    guildEmblem.SetActive(false);
                    break;
                default:
                    // For an unhandled type, a warning with the type value is logged and the views
                    // are left as they were. Since friendType was already stored, every button on
                    // the row then sends nothing.
                    Debug.LogWarning("정의되지 않은 FriendType 입니다. : " + friendScrollData.FriendType);
                    break;
            }
        }
    }
}
