/*
 * Runs the guild screen: it keeps the player's own guild data, the list of pending join requests
 * and the card donation history, and turns guild UI messages and server guild events into calls on
 * the injected guild module and into popups. On registration it syncs the account, and if the
 * player is in a guild it rebuilds all cached data through SyncGuildData. Most handlers call a
 * guild module operation, rebuild MyGuildData from the returned user caches, merge in online
 * status from a second async call, and then refresh the panel for the current tab. The tab field
 * holds the last requested tab, and UpdateUI reads it, so tab changes decide which panel a later
 * refresh shows. Request handlers must reply on every path, so their error branches set IsSuccess
 * and call Reply before returning.
 */
using ZenviRen.Data;
using ZenviRen.Localization;

namespace ZenviRen.UI.Guild
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using EvtaRel;
    using Melvezo;
    using MVTCG.Network;
    using static ZenviRen.Data.DB;
    using ZenviRen.UI.Modal;
    using Silvervine;
    using Newtonsoft.Json;
    using SilvervineServerEngine;
    using System.Text.RegularExpressions;
    using UnityEngine;
    using ZenviRen.Protocol;

    /// <summary>
    /// An entry point module of Guild scene
    /// </summary>
    public class GuildSceneModule : Module
    {
        /// <summary>
        /// Injected dependency that holds the current user's id, name, level and server-side rows;
        /// handlers check it for null before they use it inside async callbacks.
        /// </summary>
        [Injection] 
        private ServerDataModule serverData;
        /// <summary>
        /// Injected guild service; every server round trip in this module goes through it, and its
        /// Info, LevelExp, Users and JoinRequests properties are the source data for
        /// CreateMyGuildData.
        /// </summary>
        [Injection] 
        private GuildModule guildModule;

        /// <summary>
        /// Inclusive bounds on the guild name length checked in the CreateGuild handler: a name of
        /// 1 character fails, while names of 2 and 12 characters pass and 13 fails.
        /// </summary>
        public const int MIN_NAME_LENGTH = 2;
        public const int MAX_NAME_LENGTH = 12;

        /// <summary>
        /// The player's own guild snapshot, rebuilt on each sync and set to null on leaving,
        /// disbanding, being kicked or being found outside a guild; handlers pass copies of it to
        /// the UI through the GuildDetailData copy constructor.
        /// </summary>
        public GuildDetailData MyGuildData { get; private set; }
        /// <summary>
        /// Built from guildModule.JoinRequests by InitializeJoinRequestList, and passed as-is to
        /// the join request popup.
        /// </summary>
        public List<GuildJoinRequestScrollData> JoinRequestDataList { get; private set; }
        /// <summary>
        /// Deserialized from the user's donation history JSON; it keeps its previous value when the
        /// row is missing or its JSON is empty, and it is cleared when the account turns out to
        /// have no guild.
        /// </summary>
        public Dictionary<string, CardDonationHistoryItem> CardDonateDic { get; private set; }

        /// <summary>
        /// The last tab requested through ChangeTab; it is assigned before the async sync starts,
        /// so callbacks compare against it to drop results for a tab the user has since left.
        /// </summary>
        private GuildTabUI.Tab tab;

        /// <summary>
        /// The order matters: the enter flag goes out first, then the account sync starts, and its
        /// result decides whether guild data is built (OnSuccessQueryingAccount) or cleared.
        /// </summary>
        public override void OnRegistered()
        {
            base.OnRegistered();

            new EnteredGuildScene { Entered = true }.Dispatch();
            guildModule.SyncAccount(
                OnSuccessQueryingAccount,
                OnFailed);

            this.RemoveGuildMenuReddotOnEnter();
            new Melvezo.ToyModule.CreateTapjoyPlacement { placementID = "EnterGuild" }.Dispatch();
        }

        /// <summary>
        /// Clears guild menu indicators on entering the scene, based on flags in
        /// GuildModule.Guild_State; each empty if-branch means "leave that indicator as it is".
        /// </summary>
        private void RemoveGuildMenuReddotOnEnter()
        {
            #region 가입
            // The join indicator is cleared only when flags 1 and 2 are both false; if either one
            // is set it stays lit.
            if(GuildModule.Guild_State[1] || GuildModule.Guild_State[2]) { }

            else new ReddotMessage.UpdateIndicatorMessage
            {
                Type = IndicatorData.GuildJoin,
                IsIndicate = false
            }.Dispatch();
            #endregion

            #region Chat
            // The chat indicator is cleared only when flag 3 is set, and the card request
            // indicator below only when flag 4 is set.
            if (!GuildModule.Guild_State[3]) { }

            else new ReddotMessage.UpdateIndicatorMessage
            {
                Type = IndicatorData.GuildChat,
                IsIndicate = false
            }.Dispatch();
            #endregion

            #region Recieve
            if (!GuildModule.Guild_State[4]) { }

            else new ReddotMessage.UpdateIndicatorMessage
            {
                Type = IndicatorData.GuildCardRequestable,
                IsIndicate = false
            }.Dispatch();
            #endregion
        }

        /// <summary>
        /// Sends the matching exit flag so listeners that saw Entered = true at registration are
        /// told the scene is gone.
        /// </summary>
        public override void OnUnregistering()
        {
            base.OnUnregistering();

            new EnteredGuildScene { Entered = false }.Dispatch();
        }

        #region DB Receiver
        /// <summary>
        /// 탭 변경 메시지 수신
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private void Handler(GuildMessage.ChangeTab msg)
        {
            // The tab is stored before the sync, so with a quick Level then Chat switch the Level
            // callback finds tab == Chat, shows nothing, and only the Chat panel appears.
            switch (tab = msg.Tab)
            {
                case GuildTabUI.Tab.Level:
                    SyncGuildData(() =>
                    {
                        // Each branch shows its own panel and hides the other two, so only one of
                        // the three tab panels stays visible.
                        if(tab == msg.Tab)
                        {
                            new GuildLevelUI.Show
                            {
                                DetailData = new GuildDetailData(MyGuildData),
                            }.Dispatch();
                            new GuildChatUI.Hide().Dispatch();
                            new GuildInfoUI.Hide().Dispatch();
                        }
                    });
                    break;
                case GuildTabUI.Tab.Chat:
                    SyncGuildData(() =>
                    {
                        // The chat panel also needs the user's card request row, so it bails out
                        // when the server data dependency is gone by the time the sync returns.
                        if (this.serverData == null)
                            return;

                        if(tab == msg.Tab)
                        {
                            new GuildChatUI.Show
                            {
                                DetailData = new GuildDetailData(MyGuildData),
                                CardRequestRow = serverData.User.CardRequest.TryRead()
                            }.Dispatch();
                            new GuildInfoUI.Hide().Dispatch();
                            new GuildLevelUI.Hide().Dispatch();
                        }
                    });
                    break;
                case GuildTabUI.Tab.Info:
                    SyncGuildData(() =>
                    {
                        if(tab == msg.Tab)
                        {
                            new GuildInfoUI.Show
                            {
                                DetailData = new GuildDetailData(MyGuildData),
                            }.Dispatch();
                            new GuildChatUI.Hide().Dispatch();
                            new GuildLevelUI.Hide().Dispatch();
                        }
                    });
                    break;
            }
        }

        /// <summary>
        /// 기타 메뉴 호출
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private void OnHandler(GuildMessage.Call_GuildEtcPopup msg)
        {
            // Syncs first so the popup gets fresh data; the player's own member entry is found by
            // user id, and it is null if the player is not in the member list.
            SyncGuildData(() =>
            {
                if (serverData == null) return;

                var detailData = new GuildDetailData(MyGuildData);

                new GuildEtcPopup.Show
                {
                    DetailData = detailData,
                    MyMemberData = detailData.MemberList.Find(data => data.UserID == serverData.UserId)
                }.Dispatch();
            });
        }

        /// <summary>
        /// 등급 관리 호출
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private void OnHander(GuildMessage.Call_GuildGradePopup msg)
        {
            // Unlike the etc popup, this one uses the cached MyGuildData without a sync and
            // matches the player by character name against the server user name, so it relies on
            // names being unique within the guild.
            var detailData = new GuildDetailData(MyGuildData);

            new GuildGradePopup.Show
            {
                DetailData = detailData,
                MyMemberData = detailData.MemberList.Find(data => serverData == null ? false : data.CharacterName == serverData.UserName)
            }.Dispatch();
        }

        /// <summary>
        /// 가입 요청 확인 호출
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private void OnHander(GuildMessage.Call_GuildJoinRequestPopup msg)
        {
            // Passes the current list reference, so the popup sees whatever the last
            // InitializeJoinRequestList built, which may be null after leaving a guild.
            new GuildJoinRequestPopup.Show
            {
                JoinRequestDataList = JoinRequestDataList,
            }.Dispatch();
        }

        /// <summary>
        /// 기타 옵션 호출
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private void OnHander(GuildMessage.Call_GuildOptionPopup msg)
        {
            new GuildOptionPopup.Show
            {
                DetailData = new GuildDetailData(MyGuildData),
            }.Dispatch();
        }

        /// <summary>
        /// 가입 팝업 호출
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private void OnHander(GuildMessage.Call_GuildJoinPopup msg)
        {
            new GuildJoinPopup.Show
            {
                GuildBasicData = msg.GuildBasicData,
            }.Dispatch();
        }

        /// <summary>
        /// 길드 생성 팝업 호출
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private void OnHandler(GuildMessage.Call_CreateGuildPopup msg)
        {
            // The level requirement defaults to 15 and is replaced by the server constant
            // "GuildCreationLevel" when it exists, with ToInt falling back to 15 for an unparsable
            // value; at the default, a level 14 player is denied.
            int condition = 15;
            ServerConstatntData serverData = ServerContantsRepository.Find("GuildCreationLevel");
            if (serverData != null)
                condition = serverData.Value.ToInt(15);

            // The local serverData declared above shadows the field, so this.serverData is needed
            // here; when the field is null the level check is skipped entirely.
            if (this.serverData != null)
            {
                if (this.serverData.User.LevelAndExp.TryRead().level < condition)
                {
                    ShowErrorPopup("PERMISSION_DENIED");
                    return;
                }
            }


            int money;

            // The gold balance is only shown in the popup; if the query fails the popup gets 0 and
            // the real check happens later in the CreateGuild handler.
            var moneyQuery = new MoneyModule.GetMoneyQuery(EvtaRel.MoneyType.Gold.RawValue);

            if (moneyQuery.Query())
                money = moneyQuery.Money;

            else money = 0;

            new GuildCreatePopup.Show
            {
                Gold = money,
            }.Dispatch();
        }
        #endregion

        #region Server Reciever
        /// <summary>
        /// 길드 생성 요청
        /// </summary>
        /// <param name="msg"></param>
        [RequestHandler]
        private void OnHandler(GuildMessage.CreateGuild msg)
        {
            #region 예외 처리
            // Creation cost defaults to 5000 gold and is replaced by the "GuildCreationCost"
            // constant when it is present; with 4999 gold and the default cost the request is
            // rejected here.
            int needGold = 5000;
            ServerConstatntData constnatData = ServerContantsRepository.Find("GuildCreationCost");
            if (constnatData != null)
                needGold = constnatData.Value.ToInt(5000);

            var moneyQuery = new MoneyModule.GetMoneyQuery(EvtaRel.MoneyType.Gold.RawValue);

            // Each validation below shows a localized error, replies with IsSuccess = false and
            // returns, so the requester is never left waiting for a reply; the checks run in
            // order: gold, length, allowed characters, then banned words.
            if (moneyQuery.Query() && moneyQuery.Money < needGold)
            {
                ShowErrorPopup("NOT_ENOUGH_MONEY");
                msg.IsSuccess = false;
                msg.Reply();
                return;
            }

            // Length counts UTF-16 code units in the string, so the 2..12 range is in chars rather
            // than letters a user would see.
            bool lengthCorrect = (MIN_NAME_LENGTH <= msg.GuildName.Length) && (msg.GuildName.Length <= MAX_NAME_LENGTH);

            if (!lengthCorrect)
            {
                ShowErrorPopup("ShortLengthError");
                msg.IsSuccess = false;
                msg.Reply();
                return;
            }

            // The allowed-name pattern is picked by the current target language's locale code, so
            // the same name can pass in one language setting and fail in another.
            var nameFormRegex = NameRegexDataRepository.GetData(LocalizationDataRepository.TargetLanguage.ToLocaleCode());
            Regex regex = new Regex(nameFormRegex.NameRegex);
            bool isGuildNameFormCorrect = regex.IsMatch(msg.GuildName);

            if (!isGuildNameFormCorrect)
            {
                ShowErrorPopup("ProhibitedNameError");
                msg.IsSuccess = false;
                msg.Reply();
                return;
            }

            // Banned-word check on the name; it runs after the regex, so a name with disallowed
            // characters reports ProhibitedNameError even if it also holds a banned word.
            bool isFoul = CensoredWordDataRepository.IsCensoredName(msg.GuildName);

            if (isFoul)
            {
                ShowErrorPopup("CensoredNameError");
                msg.IsSuccess = false;
                msg.Reply();
                return;
            }
            #endregion

            // Creation is wrapped in an action so it can run at once or only after a pending join
            // request has been cancelled; on success it rebuilds guild and request data, merges
            // online status, then announces the join and replies.
            Action createGuild = () =>
            {
                if (serverData == null)
                    return;

                guildModule.Create(serverData.UserId.ToString(), msg.GuildName, msg.CreateData,
                    success: userCaches =>
                    {
                        CreateMyGuildData(userCaches);
                        InitializeJoinRequestList(userCaches);
                        // Member online flags and last logout times come from a separate call and
                        // are copied onto MyGuildData's members by user id; members without a
                        // status entry are logged and keep their defaults.
                        guildModule.GetMemberStatusListAsync(
                            success: memberStatusList =>
                            {
                                foreach (var memberData in MyGuildData.MemberList)
                                {
                                    var memberStatus = memberStatusList.Find(member => member.userId == memberData.UserID);
                                    if (memberStatus == null)
                                    {
                                        Debug.LogWarning("memberStatus 정보와 UserCache 정보가 일치하지 않습니다.");
                                        continue;
                                    }
                                    memberData.isOnline = memberStatus.isOnline;
                                    memberData.LastLogoutTime = memberStatus.lastLogoutTime;
                                }

                                new GuildMessage.JoiningGuild { IsJoin = true }.Dispatch();

                                new ToyModule.ZENMETIXTrackingEvent
                                {
                                    eventName = "Join guild"
                                }.Dispatch();

                                msg.IsSuccess = true;
                                msg.Reply();
                            },
                            fail: failReason =>
                            {
                                ShowErrorPopup(failReason);
                                msg.IsSuccess = true;
                                msg.Reply();
                            });
                    },
                    fail: failReason =>
                    {
                        ShowErrorPopup(failReason);
                        msg.IsSuccess = false;
                        msg.Reply();
                    }
                );
            };

            //가입신청중일 때 신청 철회 안내 창
            if(guildModule.HasPendingJoinRequest)
            {
                // A pending join request has to be cancelled before creating: Confirm cancels it
                // and then creates, a cancel failure replies false, and the Pass button replies
                // false without creating.
                new ModalModule.OpenDialogueMessage
                {
                    Description = LocalizationDataRepository.TranslateText("Text/Guild/Popup/JoinCancelAndCreate"),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/CreateGuild"),
                    CancelText = LocalizationDataRepository.TranslateText("Text/Button/Pass"),

                    OnConfirmAction = () => { guildModule.CancelRequestJoin(
                    success: () => createGuild(),
                    fail: failReason => { ShowErrorPopup(failReason); msg.IsSuccess = false; msg.Reply(); }); },
                    OnCancelAction = () => { msg.IsSuccess = false; msg.Reply(); }
                }.Dispatch();

                // Returns without replying; the dialog callbacks above give the reply once the
                // user chooses.
                return;
            }

            createGuild();
        }

        /// <summary>
        /// 가입 요청(신청)
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private void OnHandler(GuildMessage.ApplyGuild msg)
        {
            //길드에 가입됨
            if (guildModule.IsInGuild && guildModule.HasPendingJoinRequest == false)
            {
                // Reached when the account already belongs to a guild with no pending request; a
                // pending request counts as not yet joined, so it falls through to the checks
                // below.
                ShowErrorPopup("PERMISSION_DENIED");
                return;
            }


            // The introduction text is screened with the chat word filter for the current target
            // language before any server call.
            if (CensoredWordDataRepository.IsCensoredChat(LocalizationDataRepository.TargetLanguage, msg.IntroduceText))
            {
                ShowErrorPopup("CensoredGuildMessageError");
                return;
            }

            //가입신청중
            if (guildModule.HasPendingJoinRequest)
            {
                // With a request already pending, one dialog is built and only its contents depend
                // on whether the target is the same guild.
                ModalModule.OpenDialogueMessage newRequestModal = new ModalModule.OpenDialogueMessage();

                // Same guild: the dialog only informs, gets the Confirm label below, and sends no
                // new request.
                if (guildModule.CurrentGuildAccount == msg.GuildBasicData.ID) // 가입 시도중인 길드에 다시 가입 신청
                    newRequestModal.Description = LocalizationDataRepository.TranslateText("Text/Guild/Popup/AlreadyRequestJoinGuild");

                else // 다른 길드에 가입 신청, 기존 길드의 가입 신청 철회
                {
                    newRequestModal.Description = LocalizationDataRepository.TranslateText("Text/Guild/Popup/JoinCancelAndNewRequest");
                    newRequestModal.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Request");
                    newRequestModal.CancelText = LocalizationDataRepository.TranslateText("Text/Button/Pass");

                    // Different guild: Confirm first cancels the old request and only on success
                    // sends the new one; cancel failures show an error and no request is sent.
                    newRequestModal.OnConfirmAction = () => guildModule.CancelRequestJoin(
                        success: () => RequestJoin(msg.GuildBasicData.ID, msg.IntroduceText),
                        fail: failReason => ShowErrorPopup(failReason));

                    newRequestModal.Dispatch();
                    return;
                }

                // Only the same-guild branch reaches here, since the other branch returns after
                // dispatching.
                newRequestModal.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                newRequestModal.Dispatch();
                return;
            }

            // No request is pending, so the join request is sent directly.
            RequestJoin(msg.GuildBasicData.ID, msg.IntroduceText);
        }

        /// <summary>
        /// 길드 탈퇴
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private IEnumerator OnHandler(GuildMessage.LeaveGuild msg)
        {
            #region Leave 요청 모달
            // The coroutine waits for a modal to be destroyed before doing anything, so leaving
            // starts only after the confirmation modal closes.
            yield return WaitFor.Message<ModalModule.DestroyModalInstanceMessage>();

            //할 때
            if (guildModule.IsInGuild)
            {
                // Membership is checked after the wait, and on success a notice dialog opens; the
                // local guild data is dropped only when that dialog is confirmed.
                guildModule.Quit(
                    success: () =>
                    {

                        new ModalModule.OpenDialogueMessage()
                        {
                            Color = FrameColor.GrayBlue,
                            Description = LocalizationDataRepository.TranslateText("Text/Guild/Popup/Notice/Leave"),
                            ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                            OnConfirmAction = () =>
                            {
                                // Clearing MyGuildData before JoiningGuild false goes out means
                                // listeners reacting to the flag already see no guild data.
                                MyGuildData = null;

                                new GuildMessage.JoiningGuild { IsJoin = false }.Dispatch();
                            }
                        }.Dispatch();
                    },
                    fail: failReason => ShowErrorPopup(failReason));
            }
            //안한 때
            else
            {
                // Shows the localized NOT_IN_GUILD error and logs, with no server call.
                ShowErrorPopup("NOT_IN_GUILD");
                UnityEngine.Debug.Log("길드에 가입되어 있지 않습니다.");
            }
            #endregion
        }

        /// <summary>
        /// 길드 해체
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private IEnumerator OnHandler(GuildMessage.DisbandGuild msg)
        {
            #region Leave 요청 모달
            // Same pattern as leaving: wait for the modal to close, check membership, call the
            // server, and clear local data only when the notice dialog is confirmed.
            yield return WaitFor.Message<ModalModule.DestroyModalInstanceMessage>();

            if (guildModule.IsInGuild)
            {
                // On failure the reason is both shown and logged; on success the disband notice
                // dialog carries the cleanup.
                guildModule.Disband(
                    success: () => {
                        new ModalModule.OpenDialogueMessage()
                        {
                            Color = FrameColor.GrayBlue,
                            Description = LocalizationDataRepository.TranslateText("Text/Guild/Popup/Notice/Dismantle"),
                            ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                            OnConfirmAction = () =>
                            {
                                MyGuildData = null;
                                new GuildMessage.JoiningGuild { IsJoin = false }.Dispatch();
                            }
                        }.Dispatch();
                    },
                    fail: failReason =>
                    {
                        ShowErrorPopup(failReason);
                        UnityEngine.Debug.Log($"Disband 실패, reason : {failReason}");
                    });
            }
            else
            {
                ShowErrorPopup("NOT_IN_GUILD");
                UnityEngine.Debug.Log("길드에 가입되어 있지 않습니다.");
            }
            #endregion
        }

        /// <summary>
        /// 길드 가입 수락
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private void OnHander(GuildMessage.AcceptJoin msg)
        {
            // On success the returned caches rebuild the guild and request lists, and then the
            // status call refreshes the tab panel and the open join request popup.
            guildModule.AcceptJoin(msg.UserName
            , userCaches =>
            {
                this.CreateMyGuildData(userCaches);
                this.InitializeJoinRequestList(userCaches);
                this.guildModule.GetMemberStatusListAsync(
                    success: memberStatusList =>
                    {
                        foreach (var memberData in MyGuildData.MemberList)
                        {
                            var memberStatus = memberStatusList.Find(member => member.userId == memberData.UserID);
                            if (memberStatus == null)
                            {
                                Debug.LogWarning("memberStatus 정보와 UserCache 정보가 일치하지 않습니다.");
                                continue;
                            }
                            memberData.isOnline = memberStatus.isOnline;
                            memberData.LastLogoutTime = memberStatus.lastLogoutTime;
                        }
                        UpdateUI();
                        new GuildJoinRequestPopup.Update
                        {
                            JoinRequestDataList = JoinRequestDataList,
                        }.Dispatch();
                    },
                    fail: failReason => ShowErrorPopup(failReason));

                // The acceptance dialog and the indicator refresh are dispatched right away,
                // before the status call below returns, so they can appear before the panel is
                // refreshed.
                string description = LocalizationDataRepository.TranslateText("Text/Guild/Popup/Comment/AcceptJoin");
                new ModalModule.OpenDialogueMessage
                {
                    Description = string.Format(description, msg.UserName),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                }.Dispatch();

                // The join request indicator is refreshed as soon as the accept succeeds, without
                // waiting for the member status call.
                new GuildMessage.UpdateJoinRequestReddotUI().Dispatch();
            }, failReason =>
            {
                // A stale request (already handled elsewhere) triggers a full resync so the popup
                // and indicator drop it; the error popup is shown in both this and the other
                // failure cases.
                if (failReason == "NO_SUCH_JOIN_REQUEST") // 존재하지 않는 가입 요청
                {
                    SyncGuildData(() =>
                    {
                        UpdateUI();

                        new GuildJoinRequestPopup.Update
                        {
                            JoinRequestDataList = JoinRequestDataList,
                        }.Dispatch();


                        new GuildMessage.UpdateJoinRequestReddotUI().Dispatch();
                    });
                }

                // Runs for every failure reason, including NO_SUCH_JOIN_REQUEST after its resync
                // was started.
                ShowErrorPopup(failReason);
            }
            );
        }

        /// <summary>
        /// 길드 가입 거부
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private void OnHander(GuildMessage.RejectJoin msg)
        {
            // Reject returns no caches, so success shows a dialog with the user name formatted in,
            // then a full sync refreshes the panel, popup and indicator.
            guildModule.RejectJoin(msg.UserName,
                success: () =>
                {
                    string description = LocalizationDataRepository.TranslateText("Text/Guild/Popup/Comment/RejectJoin");
                    new ModalModule.OpenDialogueMessage
                    {
                        Description = string.Format(description, msg.UserName),
                        ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                    }.Dispatch();

                    // Only after the sync completes are the panel, the join request popup and the
                    // indicator refreshed, so they reflect the server list without the rejected
                    // user.
                    SyncGuildData(() =>
                    {
                        UpdateUI();
                        new GuildJoinRequestPopup.Update
                        {
                            JoinRequestDataList = JoinRequestDataList,
                        }.Dispatch();
                        new GuildMessage.UpdateJoinRequestReddotUI().Dispatch();

                    });
                },
                fail: failReason =>
                {
                    // Handles a request that no longer exists the same way as AcceptJoin: resync
                    // to refresh the lists, then show the error.
                    if (failReason == "NO_SUCH_JOIN_REQUEST") // 존재하지 않는 가입 요청
                    {
                        SyncGuildData(() =>
                                {
                                    UpdateUI();

                                    new GuildJoinRequestPopup.Update
                                    {
                                        JoinRequestDataList = JoinRequestDataList,
                                    }.Dispatch();

                                    new GuildMessage.UpdateJoinRequestReddotUI().Dispatch();
                                });
                    }

                    ShowErrorPopup(failReason);
                }
            );
        }

        /// <summary>
        /// 길드 옵션 변경
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private void OnHandler(GuildMessage.ChangeGuildOptionData msg)
        {
            // Sends the whole option object from the popup; on success the panel is refreshed only
            // after a full sync.
            guildModule.SetGuildOption(msg.OptionData,
                success: () => SyncGuildData(() => UpdateUI()),
                fail: failReason => ShowErrorPopup(failReason));
        }

        /// <summary>
        /// 길드 공지 변경
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private void OnHandler(GuildMessage.ChangeGuildNotice msg)
        {
            // Copies the current options and replaces only the notice, so the other settings go
            // back unchanged; this requires MyGuildData to have been built.
            GuildOptionData setData = new GuildOptionData(MyGuildData.OptionData);
            setData.Notice = msg.Notice;

            var optionData = setData;

            guildModule.SetGuildOption(optionData,
                success: () => SyncGuildData(() => UpdateUI()),
                fail: failReason => ShowErrorPopup(failReason));
        }

        /// <summary>
        /// 길드원 등급 변경
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private void OnHandler(GuildMessage.ChangeMemberGrade msg)
        {
            //내 데이터
            var myData = MyGuildData.MemberList.Find(item => serverData == null ? false : item.CharacterName == serverData.UserName);

            // The caller is found by character name; if they are not in the cached member list
            // nothing is sent.
            if (myData == null)
            {
                Debug.Log("데이터 없음");
                return;
            }

            // Permission checks compare Grade values by their enum order: the caller must be at
            // least Elder.
            if (myData.Grade < Grade.Elder)
            {
                Debug.Log("등급 변경 권한 없음");
                return;
            }

            // A non-leader can only assign grades strictly below their own; for example an Elder
            // cannot set anyone to Elder, while a Leader has no such limit.
            if (myData.Grade != Grade.Leader && (int)myData.Grade <= (int)msg.MemberData.Grade)
            {
                Debug.Log("대상의 등급 보다 낮거나 같습니다.");
                return;
            }

            // Setting someone to Leader is a leadership transfer and uses a different server call
            // than an ordinary rank change.
            if (msg.MemberData.Grade == Grade.Leader)
            {
                guildModule.SetNewLearder(
                    msg.MemberData.CharacterName,
                    success: () =>
                    {
                        // After a transfer the old leader is marked CoLeader and the target Leader
                        // in the cached list right away, before the sync replaces the list with
                        // server data.
                        myData.Grade = Grade.CoLeader;

                        GuildMemberScrollData memberData = MyGuildData.MemberList.Find(item => item.CharacterName == msg.MemberData.CharacterName);
                        if (memberData != null)
                        {
                            memberData.Grade = msg.MemberData.Grade;
                        }

                        SyncGuildData(() =>
                        {
                            if (serverData == null)
                                return;

                            GuildDetailData detailData = new GuildDetailData(MyGuildData);

                            new GuildGradePopup.Update
                            {
                                DetailData = detailData,
                                MyMemberData = detailData.MemberList.Find(data => data.CharacterName == serverData.UserName)
                            }.Dispatch();

                            UpdateUI();
                        });
                    },
                    fail: failReason => ShowErrorPopup(failReason));

            }
            else
            {
                // Ordinary rank change: the UI grade is mapped to the server rank, the cached
                // entry is updated on success, and then a sync refreshes the grade popup and
                // panel.
                guildModule.SetRank(msg.MemberData.CharacterName, ConvertGradeToRank(msg.MemberData.Grade),
                    success: () =>
                    {
                        GuildMemberScrollData memberData = MyGuildData.MemberList.Find(item => item.CharacterName == msg.MemberData.CharacterName);
                        if (memberData != null)
                        {
                            memberData.Grade = msg.MemberData.Grade;
                        }

                        SyncGuildData(() =>
                        {
                            if (serverData == null)
                                return;

                            GuildDetailData detailData = new GuildDetailData(MyGuildData);
                            new GuildGradePopup.Update
                            {
                                DetailData = detailData,
                                MyMemberData = detailData.MemberList.Find(data => data.CharacterName == serverData.UserName)
                            }.Dispatch();
                            UpdateUI();
                        });
                    },
                    fail: failReason => ShowErrorPopup(failReason));
            }
        }

        /// <summary>
        /// 길드원 방출
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        private void OnHandler(GuildMessage.KickMember msg)
        {
            // Kick returns fresh caches, so data is rebuilt straight from them instead of through
            // SyncGuildData, and then the grade popup and panel are refreshed.
            guildModule.Kick(msg.MemberName,
                success: userCaches =>
                {
                    CreateMyGuildData(userCaches);
                    InitializeJoinRequestList(userCaches);
                    guildModule.GetMemberStatusListAsync(
                        success: memberStatusList =>
                        {
                            // The grade popup needs the player's name to find their own entry, so
                            // nothing is refreshed when the server data dependency is gone.
                            if (serverData == null)
                                return;

                            foreach (var memberData in MyGuildData.MemberList)
                            {
                                var memberStatus = memberStatusList.Find(member => member.userId == memberData.UserID);
                                if (memberStatus == null)
                                {
                                    Debug.LogWarning("memberStatus 정보와 UserCache 정보가 일치하지 않습니다.");
                                    continue;
                                }
                                memberData.isOnline = memberStatus.isOnline;
                                memberData.LastLogoutTime = memberStatus.lastLogoutTime;
                            }

                            GuildDetailData detailData = new GuildDetailData(MyGuildData);
                            new GuildGradePopup.Update
                            {
                                DetailData = detailData,
                                MyMemberData = detailData.MemberList.Find(data => data.CharacterName == serverData.UserName)
                            }.Dispatch();

                            UpdateUI();
                        },
                        fail: failReason => ShowErrorPopup(failReason));
                },
                fail: failReason => ShowErrorPopup(failReason));
        }

        /// <summary>
        /// 길드 찾기
        /// </summary>
        /// <param name="msg"></param>
        [RequestHandler]
        private void OnHandler(GuildMessage.RequestSearchedGuildList msg)
        {
            // The list is created before the call so a failed search still replies with an empty
            // list instead of null.
            msg.SearchedDataList = new List<GuildDetailData>();

            guildModule.Search(msg.GuildName,
                (guildInfoList, userCaches) =>
                {
                    foreach (var guildInfo in guildInfoList)
                    {
                        GuildDetailData detailData = this.CreateGuildData(
                            guildInfo.info,
                            guildInfo.levelAndExp,
                            guildInfo.users,
                            guildInfo.userCount,
                            userCaches);

                        msg.SearchedDataList.Add(detailData);
                    }

                    // Both branches reply; the failure branch also shows the error.
                    msg.Reply();
                },
                fail: failReason =>
                {
                    ShowErrorPopup(failReason);
                    msg.Reply();
                });
        }

        /// <summary>
        /// 길드 FindPage에서 보여질 추천 리스트 받아오기.
        /// </summary>
        /// <param name="msg"></param>
        [RequestHandler]
        private void OnHandler(GuildMessage.RequestRecommendGuild msg)
        {
            // As with search, the empty list is set up front so the failure reply carries an empty
            // result.
            msg.RecommendDataList = new List<GuildDetailData>();

            guildModule.SearchRecommendedGuilds(
                guildInfoList =>
                {
                    foreach(var guildInfo in guildInfoList)
                    {
                        // No user caches are passed, so recommended guilds come back with no
                        // master name and an empty member list.
                        GuildDetailData detailData = this.CreateGuildData(
                            guildInfo.info,
                            guildInfo.levelAndExp,
                            guildInfo.users,
                            guildInfo.userCount);

                        msg.RecommendDataList.Add(detailData);
                    }

                    msg.Reply();
                },
                fail: failReason => 
                { 
                    ShowErrorPopup(failReason);
                    msg.Reply();
                });
        }

        /// <summary>
        /// 길드 지역 리스트 불러오기
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        [Handler]
        private bool OnHandler(GuildMessage.GetLocationList msg)
        {
            // A fixed list of five regions with localized names, "ALL" first; it returns true
            // after filling the message.
            List<GuildLocationData> localList = null;
            {
                localList = new List<GuildLocationData>();
                localList.Add(new GuildLocationData() { code = "ALL", name = LocalizationDataRepository.TranslateText("Text/Guild/Location/Worldwide") });
                localList.Add(new GuildLocationData() { code = "KOR", name = LocalizationDataRepository.TranslateText("Text/Guild/Location/Korea") });
                localList.Add(new GuildLocationData() { code = "JPN", name = LocalizationDataRepository.TranslateText("Text/Guild/Location/Japan") });
                localList.Add(new GuildLocationData() { code = "CHN", name = LocalizationDataRepository.TranslateText("Text/Guild/Location/China") });
                localList.Add(new GuildLocationData() { code = "USA", name = LocalizationDataRepository.TranslateText("Text/Guild/Location/USA") });
            }

            msg.LocationDataList = localList;
            return true;
        }
        #endregion

        #region Social Feed
        /// <summary>
        /// 길드 가입 승인 메시지 최초 수신
        /// </summary>
        /// <param name="message"></param>
        [Handler]
        private void OnHandler(GuildAcceptedMessage message)
        {
            // On acceptance the account is synced first; guild data is then synced, and
            // JoiningGuild true goes out only after it is rebuilt.
            guildModule.SyncAccount(
                () =>
                {
                    SyncGuildData(() => new GuildMessage.JoiningGuild { IsJoin = true }.Dispatch());

                    // The acceptance dialog is dispatched right after the account sync, without
                    // waiting for the guild data sync started above.
                    new ModalModule.OpenDialogueMessage
                    {
                        Description = LocalizationDataRepository.TranslateText("Text/Guild/Popup/AcceptInGuild"),
                        ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                    }.Dispatch();
                },
                OnFailed);
        }

        [Handler]
        private void OnHandler(GuildKickedMessage message)
        {
            // On being kicked the account is resynced, and the local guild data is cleared only
            // when the notice dialog is confirmed.
            guildModule.SyncAccount(
                () =>
                {
                    new ModalModule.OpenDialogueMessage
                    {
                        Description = LocalizationDataRepository.TranslateText("Text/Guild/Popup/KickedInGuild"),
                        ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                        OnConfirmAction = () =>
                        {
                            MyGuildData = null;
                            new GuildMessage.JoiningGuild { IsJoin = false }.Dispatch();
                        }
                    }.Dispatch();
                },
                OnFailed);
        }

        [Handler]
        private void OnHandler(GuildJoinRejectMessage msg)
        {
            // Only the account state is refreshed on rejection; success shows nothing, and only
            // failures show an error.
            if (guildModule == null)
                return;

            guildModule.SyncAccount(
                () => { },
                failReason => ShowErrorPopup(failReason));
        }

        [Handler]
        private void OnHandler(GuildLevelExpUpMessage msg)
        {
            bool isLevelUp = false;

            // A level of 0 is ignored, so neither the module's values nor the panel change.
            if(msg.Level == 0)
                return;

            // GuildModule 갱신
            if(guildModule.LevelExp != null)
            {
                // The module's level row is updated in place; required exp is refreshed only when
                // the experience table has an entry for the new level, otherwise the old value
                // stays.
                guildModule.LevelExp.level = msg.Level;
                guildModule.LevelExp.exp = msg.Exp;
                if (GuildDataRepository.GuildExpDataDic.ContainsKey(guildModule.LevelExp.level))
                {
                    GuildExpData expData = GuildDataRepository.GuildExpDataDic[guildModule.LevelExp.level];
                    guildModule.LevelExp.requiredExp = expData.RequiredExp;
                }

            }

            if(MyGuildData == null)
                return;

            // Compared before MyGuildData is overwritten; for example a cached level 3 and an
            // incoming level 4 gives true and triggers the card request chat update below.
            isLevelUp = MyGuildData.GuildLevel != guildModule.LevelExp.level;

            MyGuildData.GuildLevel = guildModule.LevelExp.level;
            MyGuildData.GuildExp = guildModule.LevelExp.exp;

            UpdateUI();

            if(isLevelUp)
            {
                new GuildMessage.UpdateCardRequestChat().Dispatch();
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// 데이터 갱신
        /// </summary>
        /// <param name="callback"></param>
        private void SyncGuildData(Action callback)
        {
            // Runs the callback only after three steps succeed: guild sync, rebuild of guild,
            // request and donation data, then the member status merge. Any failure shows an error
            // and the callback is never called.
            if (guildModule == null)
                return;

            guildModule.Sync(
                success: userCaches =>
                {
                    CreateMyGuildData(userCaches);
                    InitializeJoinRequestList(userCaches);
                    InitializeDonateList();
                    // Checked again inside the callback, because the module can be gone by the
                    // time the async sync returns.
                    if (guildModule == null)
                        return;

                    guildModule.GetMemberStatusListAsync(
                        success: memberStatusList =>
                        {
                            foreach (var memberData in MyGuildData.MemberList)
                            {
                                var memberStatus = memberStatusList.Find(member => member.userId == memberData.UserID);
                                if (memberStatus == null)
                                {
                                    Debug.LogWarning("memberStatus 정보와 UserCache 정보가 일치하지 않습니다.");
                                    continue;
                                }
                                memberData.isOnline = memberStatus.isOnline;
                                memberData.LastLogoutTime = memberStatus.lastLogoutTime;
                            }
                            // Invoked only after MyGuildData holds the merged online status, so
                            // the callback's UI always sees the merged data.
                            callback.Invoke();
                        },
                        fail: failReason => ShowErrorPopup(failReason));
                },
                fail: failReason => ShowErrorPopup(failReason)
            );
        }
        /// <summary>
        /// 길드 정보 팝업 내부 데이터 갱신
        /// </summary>
        private void UpdateUI()
        {
            // Refreshes the panel for the stored tab from cached data without any server call;
            // callers sync first when they need fresh data.
            switch (tab)
            {
                case GuildTabUI.Tab.Level:
                    new GuildLevelUI.Show
                    {
                        DetailData = new GuildDetailData(MyGuildData),
                    }.Dispatch();
                    new GuildChatUI.Hide().Dispatch();
                    new GuildInfoUI.Hide().Dispatch();
                    
                    break;
                case GuildTabUI.Tab.Chat:
                {
                    // The chat panel needs the user's card request row, so the refresh is skipped
                    // when the server data dependency is null.
                    if (serverData == null)
                        return;

                    new GuildChatUI.Show
                    {
                        DetailData = new GuildDetailData(MyGuildData),
                        CardRequestRow = serverData.User.CardRequest.TryRead()
                    }.Dispatch();
                    new GuildInfoUI.Hide().Dispatch();
                    new GuildLevelUI.Hide().Dispatch();
                    break;
                }
                
                case GuildTabUI.Tab.Info:
                    new GuildInfoUI.Show
                    {
                        DetailData = new GuildDetailData(MyGuildData),
                    }.Dispatch();
                    new GuildChatUI.Hide().Dispatch();
                    new GuildLevelUI.Hide().Dispatch();
                    break;
            }
        }

        /// <summary>
        /// 내 길드 정보 데이터 생성
        /// </summary>
        /// <param name="userCaches"></param>
        private void CreateMyGuildData(Dictionary<long, UserCacheItem> userCaches)
        {
            // Builds the snapshot from the module's current account, level, member and count data,
            // then decides whether to keep the previous member list.
            if (guildModule == null)
                return;

            GuildDetailData guildData = CreateGuildData(
                   guildModule.Info,
            guildModule.LevelExp,
            guildModule.Users,
            guildModule.UserCount,
            userCaches);

            // Caches belonging to join requesters are removed so only member caches are counted.
            List<UserCacheItem> users = new List<UserCacheItem>(userCaches.Values);

            if(guildModule.JoinRequests != null)
                users.RemoveAll(caches => guildModule.JoinRequests.Find(row => row.userId == caches.userId) != null);

            // If no member caches are left and older data exists, the previous master name and a
            // copy of the member list are kept; for example caches holding only two requesters
            // leave users empty and the old members are carried over.
            if (MyGuildData != null && users.Count == 0)
            {
                guildData.GuildMasterName = MyGuildData.GuildMasterName;
                guildData.MemberList = MyGuildData.GetCopiedMemberList();
            }

            MyGuildData = guildData;
        }

        /// <summary>
        /// Maps server rows to UI data: levels default to 0..50 when unset, open maps to Public, a
        /// missing level row means level 1 with the table's level 1 required exp, max members comes
        /// from the level table, and the weekly support value is kept only while nextWeeklyReset is
        /// still in the future (for example an hour ahead keeps it, a passed reset gives 0).
        /// </summary>
        private GuildDetailData CreateGuildData(
            GuildAccountRow account,
            GuildLevelAndExpRow levelExp,
            List<GuildMemberRow> userList,
            int userCount,
            Dictionary<long, UserCacheItem> userCaches = null)
        {
            GuildDetailData guildData = new GuildDetailData();

            guildData.BasicData.ID = account.account;
            guildData.BasicData.GuildName = account.name;
            guildData.OptionData.EmblemName = account.emblem;
            guildData.OptionData.Notice = account.notice;
            guildData.OptionData.Location = account.region;
            guildData.OptionData.LimitType = LimitType.None;
            guildData.OptionData.OpenType = account.open ? OpenType.Public : OpenType.Private;
            // Unset level bounds become 0 and 50.
            guildData.OptionData.MinLimitLevel = account.minLevel ?? 0;
            guildData.OptionData.MaxLimitLevel = account.maxLevel ?? 50;

            // The level row can be absent, so level data is taken from it only when present, with
            // a null required exp becoming 0.
            if (levelExp != null)
            {
                guildData.GuildLevel = levelExp.level;
                guildData.GuildExp = levelExp.exp;
                guildData.MaxExp = levelExp.requiredExp ?? 0;
            }
            else // 길드 레벨&경험치 테이블 row가 없을 때 - DB초기화 등으로 발생할 수 있음.
            {
                {
                    guildData.GuildLevel = 1;
                    guildData.GuildExp = 0;
                    // This needs an entry for level 1 in the experience table; the indexer throws
                    // if none exists.
                    guildData.MaxExp = GuildDataRepository.GuildExpDataDic[1].RequiredExp;
                }
            }
            
            guildData.MemberCount = userCount;
            // The level table must have an entry for every guild level it is given; the indexer
            // throws for a missing level.
            guildData.MaxMember = GuildDataRepository.GuildLevelDataDic[guildData.GuildLevel].MemberCount;

            // 갱신 되지 않았을 경우, 주간 서폿 초기화
            TimeSpan t = DateTime.UtcNow - account.nextWeeklyReset.ToDateTime(Timezone.UTC);

            // 데이터 갱신이 안된 경우 주간 서폿을 DB 내 보유한 값으로 세팅
            // 갱신을 한발 늦게나마 해줄 수 있음.
            guildData.WeeklySurpport = (t.Ticks <= 0) ? account.weeklyDonation : 0;

            // Members are filled only when both the member rows and a non-empty cache are given;
            // otherwise the member list stays empty and the master name unset.
            if (userList != null && userCaches != null && userCaches.Count > 0)
            {
                // The master name is set only when the master's cache is present.
                if(userCaches.ContainsKey(account.masterUserId))
                    guildData.GuildMasterName = userCaches[account.masterUserId].userName;

                // Members without a cache entry are skipped, so MemberCount can be larger than the
                // number of entries in MemberList.
                foreach (GuildMemberRow userData in userList)
                {
                    // DB에서 /Silvervine/DB/UserCache에 있는 인원만 가져오기
                    if (userCaches.ContainsKey(userData.userId))
                    {
                        GuildMemberScrollData memberScrollData = new GuildMemberScrollData()
                        {
                            UserID = userData.userId,
                            CharacterName = userCaches[userData.userId].userName,
                            Level = userCaches[userData.userId].level,
                            SupportPoint = userData.donationCount,
                            Grade = ConvertRankToGrade(userData.rank),
                            CharacterImg = userCaches[userData.userId].profileImage,
                        };
                        guildData.MemberList.Add(memberScrollData);
                    }
                }
            }

            return guildData;
        }

        /// <summary>
        /// Rebuilds the request list from the module's join requests; when there are no request
        /// rows at all, the result is an empty list rather than null.
        /// </summary>
        private void InitializeJoinRequestList(Dictionary<long, UserCacheItem> userCaches)
        {
            if (guildModule == null)
                return;

            List<GuildJoinRequestScrollData> result = new List<GuildJoinRequestScrollData>();

            if (guildModule.JoinRequests != null)
            {
                foreach (GuildJoinRequestRow row in guildModule.JoinRequests)
                {
                    // Every requester's id must be in userCaches; the dictionary indexer throws
                    // KeyNotFoundException for a missing one.
                    var cache = userCaches[row.userId];
                    result.Add(new GuildJoinRequestScrollData
                    {
                        UserID = row.userId,
                        Level = cache.level,
                        CharacterName = cache.userName,
                        CharacterImg = cache.profileImage,
                        Introduce = row.comment
                    });
                }

                // An empty request list also sends a message to clean the guild request
                // indicators.
                if (guildModule.JoinRequests.Count == 0)
                    new ReddotMessage.CleanGuildRequestsCall().Dispatch();
            }

            JoinRequestDataList = result;
        }

        /// <summary>
        /// Coroutine that asks for unread received donations, shows them in one popup, and then
        /// marks them read by their row ids.
        /// </summary>
        private IEnumerator ShowDonateUserList()
        {
            GuildModule.RequestUnreadRecievedDonationList resp = new GuildModule.RequestUnreadRecievedDonationList();
            
            // Suspends until the request is answered, so the rest runs with the reply's data.
            yield return WaitFor.Reply(resp);

            // Nothing is shown and nothing is marked read when there are no unread donations.
            if (resp.DonationUsers == null || resp.DonationUsers.IsEmpty())
                yield break;
            
            List<SupportedUserScrollData> dataList = new List<SupportedUserScrollData>();

            foreach (var item in resp.DonationUsers)
            {
                GuildMemberScrollData data = MyGuildData.MemberList.Find(member => member.UserID == item.UserId);

                // A donor without a profile image is shown with the "PlayerMale01" image.
                dataList.Add(new SupportedUserScrollData
                {
                    UserName = item.UserName,
                    UserLevel = item.UserLevel,
                    LeaderCardName = item.ProfileImage ?? "PlayerMale01",
                    SupportedCardCount = item.DonationCount
                });
            }
            
            new SupportedCardListPopup.Show
            {
                // The popup title card is taken from the first donation only, so all entries are
                // shown under that one card name.
                CardName = resp.DonationUsers[0].CardName,
                SupportedUserDataList = dataList,
            }.Dispatch();

            // Row ids are sent back only when the reply has some, which marks the shown donations
            // as read.
            if (!resp.ReceptsRowIds.IsEmpty())
            {
                 guildModule.RemoveReadDonationList(resp.ReceptsRowIds);
            }
        }

        /// <summary>
        /// Called from SyncGuildData after the guild and request data are rebuilt; it reads
        /// serverData without a null check, so it needs that dependency to be set.
        /// </summary>
        public void InitializeDonateList()
        {
            // CardDonationHistoryRow는 자신이 후원해준 목록이고
            // CardDonationHistoryItem 자신이 후원받은 목록의 CardDonation에 대한 정보임.
            CardDonationHistoryRow row = serverData.User.CardDonationHistory.TryRead();

            // A missing row or empty JSON returns early and leaves CardDonateDic as it was.
            if (row == null)
                return;

            if (row.historyJson.IsNullOrEmpty())
                return;

            // The history JSON is a map from string keys to donation items and replaces the whole
            // dictionary.
            CardDonateDic = JsonConvert.DeserializeObject<Dictionary<string, CardDonationHistoryItem>>(row.historyJson);
        }

        /// <summary>
        /// 가입 요청 처리
        /// </summary>
        /// <param name="id"></param>
        /// <param name="introduce"></param>
        private void RequestJoin(string id, string introduce)
        {
            // Sends the request with the introduction text; success shows a confirmation dialog
            // and a tracking event, and failure shows the localized error.
            if (guildModule == null)
                return;

            guildModule.RequestJoin(
                id,
                introduce,
                success: () =>
                {
                    new ModalModule.OpenDialogueMessage
                    {
                        Description = LocalizationDataRepository.TranslateText("Text/Guild/Popup/Comment/JoinRequestComplete"),
                        ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                    }.Dispatch();

                    new ToyModule.ZENMETIXTrackingEvent
                    {
                        eventName = "Join guild"
                    }.Dispatch();
                },
                fail: failReason => ShowErrorPopup(failReason));
        }

        /// <summary>
        /// Matches the server rank by its raw string value; any value other than the three listed,
        /// including Member, becomes Member.
        /// </summary>
        private Grade ConvertRankToGrade(GuildRank rank)
        {
            switch (rank.RawValue)
            {
                case "Leader":
                    return Grade.Leader;
                case "CoLeader":
                    return Grade.CoLeader;
                case "Elder":
                    return Grade.Elder;
                default:
                    return Grade.Member;
            }
        }

        /// <summary>
        /// Inverse mapping for rank changes; any grade not listed maps to Member.
        /// </summary>
        private GuildRank ConvertGradeToRank(Grade grade)
        {
            switch (grade)
            {
                case Grade.Leader:
                    return GuildRank.Leader;
                case Grade.CoLeader:
                    return GuildRank.CoLeader;
                case Grade.Elder:
                    return GuildRank.Elder;
                default:
                    return GuildRank.Member;
            }
        }

        /// <summary>
        /// Error text is looked up under the guild error path, so a reason like "NOT_IN_GUILD"
        /// resolves relative to that prefix.
        /// </summary>
        private void ShowErrorPopup(string failReason)
        {
            new ModalModule.ShowErrorPopupMessage
            {
                FailReason = failReason,
                LocalizePath = "Text/Guild/Popup/Error/",
            }.Dispatch();
        }
        #endregion


        #region Callbacks
        /// <summary>
        /// Result of the account sync on entering the scene: in a guild, all data is synced before
        /// the join flag and the donation popup; otherwise the cached data is cleared and the flag
        /// set to false.
        /// </summary>
        private void OnSuccessQueryingAccount()
        {
            if (guildModule.IsInGuild)
            {
                this.SyncGuildData(
                    () =>
                    {
                        // 길드 조회후 가입이 맞다면 GuildJoin State를 True로 변경, 가입이 아니라면 False로 변경 아이콘 반영
                        new GuildMessage.JoiningGuild { IsJoin = true }.Dispatch();
                        // The donation popup coroutine is started only after sync, since it looks
                        // up members in MyGuildData.
                        Melvezo.Chore.Execute(ShowDonateUserList());
                    });
            }
            else
            {
                // All three caches are cleared so that data from a previous guild membership is
                // not shown.
                MyGuildData = null;
                JoinRequestDataList = null;
                this.CardDonateDic = null; //길드 소속이 변경된 경우, 기부자 목록 Dic 초기화 해준다.
                new GuildMessage.JoiningGuild { IsJoin = false }.Dispatch();
            }
        }

        /// <summary>
        /// Shared failure handler for the account syncs; it only shows the localized error.
        /// </summary>
        private void OnFailed(string failReason)
        {
            ShowErrorPopup(failReason);
        }

        #endregion
    }
}
