/*
 * Builds a modal canvas that survives scene loads and opens popups in response to dispatched
 * messages. The canvas holds two popup layers (common and topmost), a dimming background image and
 * a full-screen input blocker. Most Open* handlers use Contains<T> to allow one instance of a
 * popup type. They then call Instantiate<T>, which loads the prefab, pushes paired entries on the
 * instances (fade flag) and modalInstances (weak reference) stacks, dims the background and moves
 * it just under the newest popup. DestroyModalInstanceMessage reverses this for one popup.
 * CloseAllPopup closes everything except kept system popups and rebuilds both stacks from them.
 * Mail rewards are queued, and a coroutine started in OnRegistered opens them once no reward
 * presentation is playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Assets.Scripts.UI.Deck;
using ZenviRen.Cutscene;
using ZenviRen.DeckEditor;
using ZenviRen.Presentation;
using ZenviRen.Protocol;
using ZenviRen.ReddotIndicator;
using ZenviRen.UI.DeckEditor;
using ZenviRen.UI.Friend;
using ZenviRen.UI.Rank;
using ZenviRen.UI.SpecialMission;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using MVTCG.Network;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ZenviRen.Data;

namespace ZenviRen.UI.Modal
{
    using static ZenviRen.Data.DB;
    using CardData = EvtaRel.Data.CardData;
    using CardRarity = EvtaRel.Data.CardRarity;
    using LeaderData = ZenviRen.Data.LeaderData;
    using ScreenEx = IxmeZa.ScreenEx;
    public partial class ModalModule : Module
    {
		/// <summary>
		/// Children of commonLayer hidden by ChangeCanvasMode when the canvas switches to
		/// ScreenSpaceOverlay. They are reactivated and the list is cleared when it switches back
		/// to ScreenSpaceCamera.
		/// </summary>
		[SerializeField] private List<GameObject> cachedPopups = new List<GameObject>();
		/// <summary>
		/// Default parent for popups, created in OnRegistered, so every handler relies on
		/// OnRegistered having already run.
		/// </summary>
		private GameObject commonLayer;
		/// <summary>
		/// Weak references to each popup GameObject made by Instantiate&lt;T&gt;, newest on top,
		/// kept at the same depth as instances so the two are popped together. Entries can outlive
		/// their destroyed objects, which is why several methods discard entries whose IsAlive is
		/// false.
		/// </summary>
		[SerializeField] private Stack<IxmeZa.WeakReference<GameObject>> modalInstances = new Stack<IxmeZa.WeakReference<GameObject>>();
		/// <summary>
		/// Clone of commonLayer used as a second popup layer. Contains and GetPopup search it
		/// before commonLayer, and SetBackgroundOrder prefers it whenever it has children. In this
		/// module only OpenLevelUpPopupCall with UseTopmostLayer parents a popup here.
		/// </summary>
		private GameObject topmostLayer;
		/// <summary>
		/// Turns on the full-screen raycast target. It stays on until DisableInputBlock,
		/// CloseAllPopup or FadeInBackground turns it off.
		/// </summary>
		public class EnableInputBlock : MessageBase {}

        public class DisableInputBlock : MessageBase {}

        /// <summary>
        /// Lets a popup register itself on the logical popups stack that GetCurrentPopup and
        /// CloseAllPopup read.
        /// </summary>
        public class PushPopup : MessageBase
        {
            public IPopup Popup;
        }

        /// <summary>
        /// The handler removes the top entry only when it is this popup or a null left behind, so
        /// an out-of-order close leaves the stack unchanged.
        /// </summary>
        public class PopPopup : MessageBase
        {
            public IPopup Popup;
        }

        /// <summary>
        /// Asks the module to detach and destroy a popup that sits directly under one of its
        /// layers. The module also drops that popup's stack entries when it is the newest one.
        /// </summary>
        public class DestroyModalInstanceMessage : MessageBase { public GameObject Target; }

        /// <summary>
        /// When false, popups whose IsSytemPopup is true are kept open and re-registered. When
        /// true, every popup on the stack is closed.
        /// </summary>
        public class CloseAllPopup : MessageBase
        {
            public bool IncludeSystemPopup;
        }
        
        /// <summary>
        /// The handler picks a ConfirmCancelPopup.Initialize overload from which of Title,
        /// ConfirmText and CancelText are empty. Only the two-button forms receive OnCancelAction
        /// and UseBackgroundClose.
        /// </summary>
        public class OpenDialogueMessage : MessageBase
        {
            public string Title;
            public string Description;
            public string ConfirmText;
            public string CancelText;
            public Action OnConfirmAction;
            public Action OnCancelAction;
            public FrameColor Color;
            public bool UseBackgroundClose;
            /// <summary>
            /// Copied onto the popup one frame after creation and before Open. CloseAllPopup
            /// without IncludeSystemPopup then leaves this dialog open.
            /// </summary>
            public bool IsSystemPopup;
        }

        /// <summary>
        /// Stored by the handler and passed to OptionPopup.Initialize each time the option menu
        /// opens.
        /// </summary>
        public class SetBlockQualityOptionControl : MessageBase
        {
            public bool Value;
        }
        
        /// <summary>
        /// LocalizePath and FailReason are joined into one translation key. If the translation is
        /// empty, the raw FailReason text is shown instead.
        /// </summary>
        public class ShowErrorPopupMessage : MessageBase
        {
            public string LocalizePath;
            public string FailReason;
        }

        /// <summary>
        /// The four stage-start messages share one StageStartPopup prefab and differ only in which
        /// Init method runs. An open StageStartPopup blocks all four of them.
        /// </summary>
        public class OpenCampaignStartMessage : MessageBase
        {
            public int StageID;
        }

        public class OpenMissionStartMessage : MessageBase
        {
            public string TitleKey; 
            public string DescKey; 
            public int PageNum; 
            public int StageID; 
            public int StageNum; 
            public string Leader;
            public Action OnClose;
            public Action OnConfirm;
        }

        /// <summary>
        /// With IsPresentationOn false the popup is still created and initialised, but Open is not
        /// called on it.
        /// </summary>
        public class OpenOperationStartMessage : MessageBase
        {
            public int StageID;
            public bool IsPresentationOn = true;
            public Action OnClose;
            public Action OnConfirm;
        }

        public class OpenEventModeStartMessage : MessageBase
        {
            public int StageID;
            public Action OnClose;
            public Action OnConfirm;
        }

        public class OpenOptionMenu : MessageBase
        {
            public bool IsDuel;
        }

        public class OpenTestMenu : MessageBase {}

        public class OpenStageDeckDetailPopup: MessageBase
        {
            public DuelParameter.DuelType DuelType;
            public List<DeckData> DeckDataList;
            public int CurrentIndex;
        }

        /// <summary>
        /// IsRelativeCardPopup allows another AboutCharacter to be created while one is already
        /// shown.
        /// </summary>
        public class OpenAboutCharacter : MessageBase
        {
            public string CardName;
            public bool HideSpeechBubble;
            public UnityAction OnCloseAction;
            public bool IsRelativeCardPopup = false;
        }
        
        public class CloseAboutCharacter : MessageBase { }

        public class OpenRatingMessage : MessageBase { }

        /// <summary>
        /// IsRelativeCardPopup allows a DetailCardPopup on top of an existing one. Level is used
        /// only when CardModule has no row for the card.
        /// </summary>
        public class OpenDetailCardPopup : MessageBase
        {
            public CardData CardData;
            public int Level;
            public bool SetupUpgrade;
            public bool IsRelativeCardPopup = false;
        }

        public class OpenCardLevelUpPopup : MessageBase
        {
            public CardElement CardElement;
        }

        public class OpenArenaRewardPopup : MessageBase
        {
            public ArenaRewardsPopup.PopupData PopupData;
        }

        public class OpenRankingArenaRewardPopup : MessageBase
        {
            public RankingArenaRewardsPopup.PopupData PopupData;
        }

        public class OpenDeckEditorDetailCardPopup : MessageBase
        {
            public CardElement CardElement;
            public Vector3 StartPosition;
        }

        /// <summary>
        /// Its popup is loaded from Resources rather than the bundle and opens without the
        /// background fade.
        /// </summary>
        public class OpenServerListPopupMessage : MessageBase
        {
            public string SelectedServerName;
            public List<ServerData> ServerList;

            public class ServerData
            {
                public string ServerName;
                public string GameServer;
                public int Id;
            }
        }

        public class OpenLeaderSelectPopup : MessageBase
        {
            public string CurrentLeaderName;
            public List<LeaderScrollItemData> LeadrList;
        }

        public class OpenMailBoxPopup : MessageBase { }

        /// <summary>
        /// With IsSkipPresentation true, the call is queued for AwaitMailReward without playing the
        /// reward presentation first.
        /// </summary>
        public class OpenMailRewardCall : MessageBase
        {
            public string RewardKey { get; set; }

            public List<MailRewardData> RewardDataList { get; set; }
            
            public bool IsSkipPresentation { get; set; }
        }

        /// <summary>
        /// UseTopmostLayer parents the level-up popup under topmostLayer instead of commonLayer.
        /// </summary>
        public class OpenLevelUpPopupCall : MessageBase
        {
            public int Level;
            public LevelUnlockContentData UnlockContents;
            public Action OnClickClose;
            public bool UseTopmostLayer;
        }
        
        public class OpenAcquirableStagePopupCall : MessageBase
        {
            public readonly string CardName;

            public OpenAcquirableStagePopupCall(string cardName)
            {
                CardName = cardName;
            }
        }

        public class OpenDecomposeNoticePopupCall : MessageBase
        {
            public Timestamp EndTime;
            public List<CardInfo> ChangedCardInfoList;
        }

        public class OpenCardChangeLogPopupCall : MessageBase
        {
            public CardData BeforeCardData;
            public CardData AfterCardData;
            public int Level;
            public int Count;
        }

        public class OpenDecomposePopupCall : MessageBase
        {
            public CardName CardName;
            public int Level;
            public string PowderType;
            public int PowderCount;
            public int Gold;
            public int GrindCount;
        }

        public class OpenCardFilterPopup : MessageBase
        {
            public FilterData FilterData;
        }

        public class OpenAttendanceCheckPopup : MessageBase
        {
            public bool IsMonthRewardReceive;
            public bool IsWeekRewardReceive;
            public bool IsWeekPeriod;
        }

        public class OpenAttendanceRewardPopup : MessageBase
        {
            public int Index { get; set; }

            public List<MailRewardData> Rewards { get; set; }
        }

        public class OpenFriendPopup : MessageBase {}

        public class OpenFriendSearchPopup : MessageBase { }

        public class OpenFriendRequestPopup : MessageBase { }

        public class OpenPointsinHoldingPopup : MessageBase {}

        public class OpenSelectLanguagePopup : MessageBase {}

        public class OpenInputCouponPopup : MessageBase { }

        public class OpenDeckSelectPopup : MessageBase
        {
            public Action OnClickSelect;
        }

        public class OpenRewardInfoPopup : MessageBase
        {
            public string RewardName;
            public Vector3 Position;
        }

        public class OpenLeaderInfoPopup : MessageBase
        {
            public LeaderData LeaderData;
            public Vector3 Position;
        }

        public class OpenAlertGoalPopup : MessageBase
        {
            public ClearGoalData ClearGoalData;
        }

        public class OpenCongraturationsPopup : MessageBase
        {
            public CongratulationsPopup.CongraturationType Type;
            public string Tier;
            public Action OnClickReward;
        }

        public class OpenWaitingLinePopup : MessageBase
        {
            public int Clients;
            public int RemainSecs;
        }

        public class OpenDuelRequestPopup : MessageBase
        {
            public long UserID;
        }

        public class OpenLiveNoticePopup : MessageBase
        {
            public string NoticeMessage;
        }

        public class OpenArenaTierUpRewardPopup : MessageBase
        {
            public string MyTier;
        }

        /// <summary>
        /// If the result popup is already open, it is re-initialised with this StageID and
        /// RewardList instead of a new one being created.
        /// </summary>
        public class OpenInstantCompleteResultPopup : MessageBase
        {
            public int StageID;
            public List<IEnumerable<MailRewardData>> RewardList;
        }

        public class OpenOpponentDeckDetailViewPopup : MessageBase
        {
            public string UserName;
            public DeckInfo DeckInfo;
        }

        /// <summary>
        /// CardName selects the card whose rarity decides the shop sell code and bundle sizes.
        /// </summary>
        public class OpenCardPurchasePopup : MessageBase
        {
            public string CardName;
        }

        /// <summary>
        /// Unlike most open messages, its handler has no Contains check, so every dispatch creates
        /// another player popup.
        /// </summary>
        public class OpenYoutubePlayerPopup : MessageBase
        {
            public string Name;
            public bool UseFadeIn;
            public bool UseFadeOut;
            public Action OnPreComplete;
            public Action OnComplete;
        }

        public class CloseYoutubePlayerPopup : MessageBase {}
        
        /// <summary>
        /// Assigned in the static constructor: full alpha as the dim target, 0.3 seconds per fade,
        /// and a canvas sorting order of 998.
        /// </summary>
        private static readonly float  DIM_ALPHA;
        private static readonly float  FADE_DURATION;
        private static readonly int    SORTING_ORDER;
        
        /// <summary>
        /// The NotchSupport transform under the canvas. It parents both layers and the input block,
        /// and holds the background whenever no popup is open.
        /// </summary>
        private Transform   root;
        private Canvas      canvas;
        /// <summary>
        /// Moved between root and whichever layer holds the newest popup, so it always sits
        /// directly beneath that popup.
        /// </summary>
        private Image       backgroundImage;
        /// <summary>
        /// Added to root after the layers, so it is a later sibling than them and covers the whole
        /// root area when enabled.
        /// </summary>
        private RaycastTarget      inputBlockRaycast;
        private bool        blockQualityOptionControl;
        
        /// <summary>
        /// One fade flag per modalInstances entry, true when that popup was created with
        /// hasFadeAnimation. The top flag decides whether FadeInBackground and FadeOutBackground
        /// leave the background as it is.
        /// </summary>
        private Stack<bool>  instances = new Stack<bool>();
        /// <summary>
        /// Logical popup stack fed by PushPopup. It can hold nulls or destroyed Unity objects,
        /// which every reader here skips.
        /// </summary>
        private Stack<IPopup> popups = new Stack<IPopup>();
        /// <summary>
        /// Mail reward calls waiting for AwaitMailReward, shown in arrival order.
        /// </summary>
        private Queue<OpenMailRewardCall> rewardQueue = new Queue<OpenMailRewardCall>();

        /// <summary>
        /// Set while a RewardPresentationHelper presentation plays, and cleared in that
        /// presentation's completion callback. AwaitMailReward does not dequeue while it is true.
        /// </summary>
        private bool isPlayingPresentation;
        
        [Handler]
        void OnHandler(EnableInputBlock msg)
        {
            inputBlockRaycast.enabled = true;
        }
		
        [Handler]
        void OnHandler(DisableInputBlock msg)
        {
            inputBlockRaycast.enabled = false;
        }
        
        [Handler]
        void OnHandler(PushPopup msg)
        {
            popups.Push(msg.Popup);
        }
        
        [Handler]
        void OnHandler(PopPopup msg)
        {
            // Nothing to pop on an empty stack.
            if(popups.Count == 0)
            {
                return;
            }
            var popup = popups.Peek();
            // Only the top is compared. A stale null on top is removed even when it is not the
            // popup being closed.
            if(popup == null || popup == msg.Popup)
            {
                popups.Pop();
            }
        }
        
        [Handler]
        void OnHandle(DestroyModalInstanceMessage msg)
        {
            // 씬이 종료되면서 Target이 Null이 되는 경우
            if ( msg.Target == null ) { return; }
            
            // Only direct children of the two layers are handled. Anything else is ignored,
            // including a repeat message for a target already detached by an earlier one.
            if ( msg.Target.transform.parent != commonLayer.transform && msg.Target.transform.parent != topmostLayer.transform ) { return; }

            // Detaching now, rather than relying on Destroy, which takes effect later in the
            // frame, drops the target from the layers' child counts. SetBackgroundOrder then moves
            // the background under the next-newest popup.
            msg.Target.transform.SetParent( null );   
            SetBackgroundOrder();

            // 실제 스택과 로직 스택은 1:1 동일하므로 로직 스택은 실제 스택만 확인.
            if ( modalInstances.Count > 0 && modalInstances.Peek().Target == msg.Target )
            {
                // Entries are popped only when the target is the newest modal. Destroying an older
                // popup leaves its entries in place until they reach the top dead and
                // Instantiate<T> or CloseAllPopup discards them.
                if ( instances.Count > 0 )
                {
                    instances.Pop();
                }
                
                modalInstances.Pop();
            }

            // 두 스택의 수가 일치해야함.
            if ( commonLayer.transform.childCount == 0 && topmostLayer.transform.childCount == 0 )
            {
                // With both layers empty, any leftover entries cannot belong to a visible popup.
                // Both stacks are reset so they match the layers again.
                if ( modalInstances.Count > 0 || instances.Count > 0 )
                {
                    Debug.LogWarning("실제 모달과 로직 모달 수가 일치 하지 않습니다. 강제로 스택을 초기화합니다.");
                    modalInstances.Clear();
                    instances.Clear();
                }
            }

            // Runs after the pops, so it reads the fade flag of the popup now on top. If that
            // popup is a fade popup, the background stays dimmed. If the stack is empty, the
            // background fades out.
            FadeOutBackground();
            UnityEngine.Object.Destroy( msg.Target );
        }

        [Handler]
        void OnHandler(CloseAllPopup msg)
        {
            // The background is moved back to root first so it is not among the layers' children
            // when they are cleared below.
            backgroundImage.transform.SetParent( root );

            // Three lists filled at the same index, in top-to-bottom order: each kept system
            // popup, its fade flag and its GameObject.
            List<IPopup> eachInstanceList = new List<IPopup>();
            List<bool> eachFadeOutList = new List<bool>();
            List<GameObject> objectAllDisabledList = new List<GameObject>();

            while ( popups.Count > 0 )
            {
                // Null entries and destroyed Unity objects are dropped without further work.
                IPopup popup = popups.Pop();
                if ( popup == null ) { continue; }
                // 팝업이 해당 계층에서 해제될 때 제거됨. 확인 차 Null 체크
                if ( popup is UnityEngine.Object unityObject && unityObject == null ) { continue; }

                // A popup that is not being kept is closed immediately with QuickClose. Its stack
                // entries are discarded later while searching for a kept popup, or by the Clear
                // calls below.
                if ( msg.IncludeSystemPopup || popup.IsSytemPopup == false )
                {
                    popup.QuickClose();
                    continue;
                }

                // 실제 스택과 로직 스택은 1:1 동일하므로 로직 스택은 실제 스택만 확인.
                while ( modalInstances.Count > 0 && ( popup.GameObject != modalInstances.Peek().Target || modalInstances.Peek().IsAlive == false ) )
                {
                    // Entries above the kept popup's GameObject, and dead entries, belong to
                    // popups being closed. They are discarded with their fade flags until the kept
                    // popup's own entry is on top.
                    if ( instances.Count > 0 )
                    {
                        instances.Pop();
                    }

                    modalInstances.Pop();
                }

                // If no matching entry was found, the kept popup is neither closed nor added to
                // the rebuilt stacks.
                if ( modalInstances.Count == 0 ) { continue; }

                var target = modalInstances.Pop();
                if ( target.IsAlive )
                {
                    // The fade flag is popped together with its weak reference. An empty instances
                    // stack counts as no fade.
                    bool isFade = instances.Count > 0 && instances.Pop();
                    eachInstanceList.Add(popup);
                    eachFadeOutList.Add(isFade);

                    // Detaching with worldPositionStays keeps the kept popup's placement while
                    // taking it out of the layer that is cleared below.
                    target.Target.transform.SetParent(null, true);
                    objectAllDisabledList.Add(target.Target);
                }
            }

            // All three stacks are emptied and then rebuilt only from the kept popups.
            popups.Clear();
            instances.Clear();
            modalInstances.Clear();
        
            // Both layers are emptied of the remaining popups, so only the detached survivors come
            // back.
            commonLayer.transform.ClearChildren();
            commonLayer.transform.DetachChildren();
        
            topmostLayer.transform.ClearChildren();
            topmostLayer.transform.DetachChildren();
            
            // 모달 스택은 마지막에 열린 팝업이 위. 그래서 stack 갯수부터 0까지 역순으로 for문 순회.
            for ( int i = eachInstanceList.Count - 1; i >= 0; i-- )
            {
                if( eachInstanceList[i] == null) 
                {
                    continue;
                }
                // Walking from the last collected entry back to index 0 restores the original
                // order. For example, kept popups collected as A (top) then B are pushed B then A,
                // leaving A on top again.
                popups.Push(eachInstanceList[i]);
            }
            
            for ( int i = objectAllDisabledList.Count - 1; i >= 0; i-- )
            {
                // GameObject가 파괴되었으면 건너 뜀.
                if ( objectAllDisabledList[i] == null ) { continue; }
                // Flags are pushed in the same reversed order, so instances and modalInstances
                // stay paired. A destroyed object skips both pushes.
                instances.Push( eachFadeOutList[i] );

                // Every kept popup is reparented to commonLayer, even one that was under
                // topmostLayer, and tracked again by a new weak reference.
                objectAllDisabledList[i].transform.SetParent( commonLayer.transform, true );
                modalInstances.Push( new IxmeZa.WeakReference<GameObject>(objectAllDisabledList[i]) );
                objectAllDisabledList[i].SetActive( true );
            }

            // Puts the background under the newest kept popup, or leaves it on root when there is
            // none.
            SetBackgroundOrder();

            // Input Block 제어시켜 주었을 경우 모두 닫히면 Input Block 꺼지도록 조치          
            inputBlockRaycast.enabled = false;

            // With nothing kept, the background is hidden at once without a fade.
            if ( popups.Count == 0 )
            {
                backgroundImage.SetActive( false );
            }
        }

        [Handler]
        IEnumerator OnHandle(OpenDialogueMessage msg)
        {
            // Loaded from Resources instead of the bundle, with the background fade.
            var popup = Instantiate<ConfirmCancelPopup>("Prefabs/UI/ConfirmCancelPopup", commonLayer.transform, true, false);
            // Overloads by empty texts: no confirm and no cancel text gives a description-only
            // dialog. No cancel and no title gives description plus confirm text. No cancel text
            // gives title, description and confirm. A cancel text without a title gives a
            // two-button dialog without a title. Otherwise every field is passed.
            if ( msg.ConfirmText.IsNullOrEmpty() && msg.CancelText.IsNullOrEmpty() ) { popup.Initialize( msg.Description, msg.OnConfirmAction, msg.Color ); }
            else if ( msg.CancelText.IsNullOrEmpty() && msg.Title.IsNullOrEmpty() ) { popup.Initialize( msg.Description, msg.ConfirmText, msg.OnConfirmAction, msg.Color ); }
            else if ( msg.CancelText.IsNullOrEmpty() ) { popup.Initialize( msg.Title, msg.Description, msg.ConfirmText, msg.OnConfirmAction, msg.Color ); }
            else if ( msg.Title.IsNullOrEmpty() ) { popup.Initialize( msg.Description, msg.ConfirmText, msg.CancelText, msg.OnConfirmAction, msg.OnCancelAction, msg.Color, msg.UseBackgroundClose ); }
            else { popup.Initialize( msg.Title, msg.Description, msg.ConfirmText, msg.CancelText, msg.OnConfirmAction, msg.OnCancelAction, msg.Color, msg.UseBackgroundClose ); }
            
            // Waits one update before Open. The popup can be destroyed in that frame, for example
            // by CloseAllPopup, hence the null check.
            yield return WaitFor.Update();

            if ( popup != null )
            {
                // Set before Open, so a CloseAllPopup arriving afterwards already sees the system
                // flag.
                popup.IsSytemPopup = msg.IsSystemPopup;
                popup.Open();
            }
        }
        
        [Handler]
        void OnHandle(SetBlockQualityOptionControl msg)
        {
            blockQualityOptionControl = msg.Value;
        }

        [Handler]
        void OnHandle(ShowErrorPopupMessage msg)
        {
            string description;

            // For example, LocalizePath "Text/Error/" and FailReason "Timeout" look up the single
            // key "Text/Error/Timeout".
            description = LocalizationDataRepository.TranslateText( msg.LocalizePath + msg.FailReason );
            
            if ( description.IsNullOrEmpty() ) { description = msg.FailReason; }

            // Title and CancelText are left empty, which selects the description plus confirm-text
            // overload: a single-button dialog.
            new OpenDialogueMessage()
            {
                Description    = description,
                ConfirmText    = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                Color          = FrameColor.GrayBlue,
            }.Dispatch();
        }

        [Handler]
        void OnHandle(OpenCampaignStartMessage msg)
        {
            StageStartPopup popup;
            // Bundle prefab without background fade. If any StageStartPopup is already under a
            // layer, this message is ignored.
            if ( Contains<StageStartPopup>() == false )
            {
                popup = Instantiate<StageStartPopup>("Prefabs/UI/StageStartPopup", commonLayer.transform, false, true);
            }
            else { return; }
            
            popup.InitForCampaign(msg.StageID);
            popup.Open();
        }

        [Handler]
        void OnHandle(OpenMissionStartMessage msg)
        {
            StageStartPopup popup;
            
            if ( Contains<StageStartPopup>() ) { return; }
            
            // Same single-instance rule as the campaign handler, with mission texts, leader and
            // callbacks passed through.
            popup = Instantiate<StageStartPopup>("Prefabs/UI/StageStartPopup", commonLayer.transform, false, true);
            popup.InitForMission(msg.TitleKey, msg.DescKey, msg.PageNum, msg.StageID, msg.StageNum, msg.Leader, msg.OnClose, msg.OnConfirm);
            popup.Open();
        }

        [Handler]
        void OnHandle(OpenOperationStartMessage msg)
        {
            StageStartPopup popup;
            if ( Contains<StageStartPopup>() == false )
            {
                popup = Instantiate<StageStartPopup>("Prefabs/UI/StageStartPopup", commonLayer.transform, false, true);
            }
            else { return; }
            
            popup.InitForOperation(msg.StageID, msg.OnClose, msg.OnConfirm);
            // The popup is created and initialised either way, and its modal entry is pushed even
            // when it is not opened.
            if ( msg.IsPresentationOn ) { popup.Open(); }
        }

        [Handler]
        void OnHandle(OpenEventModeStartMessage msg)
        {
            StageStartPopup popup;
            if ( Contains<StageStartPopup>() == false )
            {
                popup = Instantiate<StageStartPopup>("Prefabs/UI/StageStartPopup", commonLayer.transform, false, true);
            }
            else { return; }
            
            popup.InitForEventMode(msg.StageID, msg.OnClose, msg.OnConfirm);
            popup.Open();
        }

        [Handler]
        void OnHandle(OpenOptionMenu msg)
        {
            OptionPopup popup;
            if ( Contains<OptionPopup>() == false )
            {
                // Created with the background fade, then initialised with the stored
                // quality-option flag.
                popup = Instantiate<OptionPopup>("Prefabs/UI/OptionPopup", commonLayer.transform, true, true);
                popup.name = "OptionPopup";
            }
            else { return; }
            
            popup.Initialize( msg.IsDuel, blockQualityOptionControl );
        }

        [Handler]
        void OnHandle(OpenTestMenu msg)
        {
            TestMenuPopup popup;
            if ( Contains<TestMenuPopup>() == false )
            {
                popup = Instantiate<TestMenuPopup>("Prefabs/UI/TestMenuPopup", commonLayer.transform, true, true);
            }
            else { return; }

            popup.name = "TestMenuPopup";
            popup.Initialize();
        }

        [Handler]
        void OnHandle(OpenStageDeckDetailPopup msg)
        {
            StageDeckDetailPopup popup;
            if ( Contains<StageDeckDetailPopup>() == false )
            {
                // The prefab path differs from the type name; the instance is renamed after
                // creation.
                popup = Instantiate<StageDeckDetailPopup>("Prefabs/UI/StageDeckDetailViewPopup", commonLayer.transform, true, true);
            }
            else { return; }
            
            popup.name = "StageDeckDetailPopup";
            popup.Initialize(msg.DuelType, msg.DeckDataList, msg.CurrentIndex);
        }

        [Handler]
        void OnHandle(OpenAboutCharacter msg)
        {
            AboutCharacter popup;
            // A relative card popup is created even if an AboutCharacter already exists, so
            // several can be stacked.
            if ( Contains<AboutCharacter>() == false || msg.IsRelativeCardPopup )
            {
                popup = Instantiate<AboutCharacter>("Prefabs/Cutscene/AboutCharacter", commonLayer.transform, true, true);
            }
            else
            {
                return;
            }

            popup.Initialize( msg.CardName, msg.HideSpeechBubble, msg.IsRelativeCardPopup, msg.OnCloseAction );
        }
        
        [Handler]
        void OnHandle(CloseAboutCharacter msg)
        {
            if ( Contains<AboutCharacter>() == false ) { return; }
            // GetPopup returns the first match, topmost layer first and lowest sibling first, so
            // with several open the earliest one is closed.
            var popup = GetPopup<AboutCharacter>();
            popup.Close();
        }

        [Handler]
        void OnHandle(OpenRatingMessage msg)
        {
        }

        [Handler]
        void OnHandle(OpenDetailCardPopup msg)
        {
            // An existing DetailCardPopup blocks a new one unless this is a relative card popup.
            if ( Contains<DetailCardPopup>() && msg.IsRelativeCardPopup == false )  { return; }
            // Also blocked when the deck editor's detail popup already shows card data equal to
            // this message's.
            if ( Contains<DeckEditorDetailCardPopup>() )
            {
                var deckEditorPopup = GetPopup<DeckEditorDetailCardPopup>();
                if ( deckEditorPopup.CardData == msg.CardData ) { return; }
            }

            DetailCardPopup popup;
            popup = Instantiate<DetailCardPopup>("Prefabs/UI/DetailCardPopup", commonLayer.transform, true, true);

            CardModule cardModule = GameSystem.FindModule<CardModule>();
            // A row from CardModule takes priority. Its overload receives no Level, so msg.Level
            // only matters when no row exists.
            CardRow card = cardModule.GetCard(msg.CardData.name);

            if (card != null)
            {
                popup.Initialize(card, msg.SetupUpgrade, msg.IsRelativeCardPopup);
            }
            else
            {
                popup.Initialize(msg.CardData, msg.Level, msg.SetupUpgrade, msg.IsRelativeCardPopup);
            }
        }

        [Handler]
        void OnHandle(OpenCardLevelUpPopup msg)
        {
            CardLevelUpPopup popup;

            if (Contains<CardLevelUpPopup>())
            {
                return;
            }

            popup = Instantiate<CardLevelUpPopup>("Prefabs/UI/CardLevelUpPopup", commonLayer.transform, true, true);
            popup.Initialize(msg.CardElement);
        }

        [Handler]
        void OnHandle(OpenArenaRewardPopup msg)
        {
            if ( Contains<ArenaRewardsPopup>() ) { return; }
            
            // Setting the flag holds queued mail reward popups back until this presentation has
            // finished.
            isPlayingPresentation = true;
            // The season rewards are taken out of MailModule before the presentation. The popup is
            // created only in the completion callback, so Contains cannot see it while the
            // presentation plays.
            var rewards = GameSystem.FindModule<MailModule>().PopRewards( "CHALLENGE_SEASON_REWARD" );
            
            RewardPresentationHelper.Play( rewards, () =>
            {
                 ArenaRewardsPopup popup;
                 popup = Instantiate<ArenaRewardsPopup>("Prefabs/UI/ArenaRewardsPopup", commonLayer.transform, true, true);
                popup.Init( msg.PopupData, rewards );
                // Cleared only after the popup exists, letting AwaitMailReward open queued mail
                // popups above it.
                isPlayingPresentation = false;
            });
        }

        [Handler]
        void OnHandle(OpenRankingArenaRewardPopup msg)
        {
            if ( Contains<RankingArenaRewardsPopup>() ) { return; }
            
            isPlayingPresentation = true;
            
            // Same flow as the arena reward handler, with the ranking season reward key and popup.
            var rewards = GameSystem.FindModule<MailModule>().PopRewards( "RANKING_PVP_SEASON_REWARD" );

            RewardPresentationHelper.Play( rewards, () =>
            {
                var popup = Instantiate<RankingArenaRewardsPopup>("Prefabs/UI/RankingArenaRewardsPopup", commonLayer.transform, true, true);
                popup.Init(msg.PopupData, rewards);
                isPlayingPresentation = false;
            });
        }

        [Handler]
        void OnHandle(OpenDeckEditorDetailCardPopup msg)
        {
            if ( Contains<DeckEditorDetailCardPopup>() ) { return; }
            // A missing card element or card data opens nothing.
            if ( msg.CardElement == null || msg.CardElement.CardData == null ) { return; }

            var reddotIndicatorModule = GameSystem.FindModule<ReddotIndicatorModule>();
            // Both red-dot states are read before the popup is created and passed into Initialize.
            bool isLevelUpIndicator = reddotIndicatorModule.GetCardEnhanceIndicatorStatus( msg.CardElement.CardData.name, msg.CardElement.NextLevelUpGold );
            bool isCardIndicator = reddotIndicatorModule.GetCardIndicatorStatus( msg.CardElement.CardData.name );

            var popup = Instantiate<DeckEditorDetailCardPopup>( "Prefabs/UI/Modal/DeckEditorDetailCardPopup", commonLayer.transform, true, true );
            popup.Initialize( msg.CardElement, isLevelUpIndicator, isCardIndicator, msg.StartPosition );
        }

        [Handler]
        void OnHandle(OpenServerListPopupMessage msg)
        {
            ServerListSelectPopup popup;

            if ( Contains<ServerListSelectPopup>() ) { return; }

            // Loaded from Resources with no background fade.
            popup = Instantiate<ServerListSelectPopup>("Prefabs/UI/ServerSelectPopup", commonLayer.transform, false, false);

            popup.Init( msg.ServerList, msg.SelectedServerName );
        }

        [Handler]
        void OnHandle(OpenLeaderSelectPopup msg)
        {
            LeaderSelectPopup popup;
            if ( Contains<LeaderSelectPopup>() ) { return; }

            popup = Instantiate<LeaderSelectPopup>( "Prefabs/UI/Modal/LeaderSelectPopup", commonLayer.transform, true, true );
            popup.Initialize( msg.CurrentLeaderName, msg.LeadrList );
        }

        [Handler]
        void OnHandle(OpenMailBoxPopup msg)
        {
            MailBoxPopup popup;
            if ( Contains<MailBoxPopup>() )
            {
                return;
            }
            else
            {
                popup = Instantiate<MailBoxPopup>( "Prefabs/UI/Modal/MailBoxPopup", commonLayer.transform, true, true );    
            }
            
            popup.Initialize();
        }

        [Handler]
        void OnHandle(OpenMailRewardCall msg)
        {
            // An empty reward list opens nothing and is not queued.
            if ( msg.RewardDataList.Any() == false ) { return; }
            
            if ( msg.IsSkipPresentation == false )
            {
                isPlayingPresentation = true;
                // OnShowComplete_MailReward clears the flag when the presentation ends, which
                // releases the queue.
                RewardPresentationHelper.Play( msg.RewardDataList, OnShowComplete_MailReward );
            }

            // Queued in both branches. A skipped presentation is shown on the next check unless
            // another presentation is playing.
            rewardQueue.Enqueue( msg );
        }

        /// <summary>
        /// Endless coroutine started once in OnRegistered. Each update it opens at most one queued
        /// reward popup, and only while no presentation is playing. Two calls queued together
        /// therefore appear on consecutive frames.
        /// </summary>
        private IEnumerator AwaitMailReward()
        {
            while ( true )
            {
                if ( rewardQueue.Count > 0 && isPlayingPresentation == false )
                {
                    OpenMailRewardCall msg = rewardQueue.Dequeue();
                    Action onClose = null;
                    // A reward list containing an Exp item gets a close callback that dispatches
                    // LevelUpPopupMessage.
                    if ( msg.RewardDataList.Exists(x => x.ProductType == "Exp") )
                    {
                        onClose = () => new LevelUpPopupMessage().Dispatch();
                    }
                    
                    MailRewardPopup popup;
                    popup = Instantiate<MailRewardPopup>("Prefabs/UI/MailRewardPopup", commonLayer.transform, true, true);
                    popup.Initialize( msg.RewardKey, msg.RewardDataList, onClose );
                    // The tutorial module is notified after every reward popup opened here.
                    new TutorialModule.MailRewardOpenCall().Dispatch();
                }
                
                yield return WaitFor.Update();
            }
        }

        [Handler]
        void OnHandle(OpenLevelUpPopupCall msg)
        {
            UserLevelUpPopup popup;
            if ( Contains<UserLevelUpPopup>() )
            {
                return;
            }
            else
            {
                // The layer depends on UseTopmostLayer. The popup loads from the bundle with the
                // fade, through the optional parameters.
                popup = Instantiate<UserLevelUpPopup>("Prefabs/UI/Modal/UserLevelUpInfo", !msg.UseTopmostLayer ? commonLayer.transform : topmostLayer.transform, true);   
            }
            
            popup.Initialize(msg.Level, msg.UnlockContents, msg.OnClickClose);
        }
        
        [Handler]
        void OnHandle(OpenAcquirableStagePopupCall msg)
        {
            AcquirableStagePopup popup;
            if ( Contains<AcquirableStagePopup>() )
            {
                return;
            }
            else
            {
                popup = Instantiate<AcquirableStagePopup>("Prefabs/UI/Modal/AcquirableStagePopup", commonLayer.transform, true, true);   
            }
            
            // This popup is driven by Show rather than an Initialize call.
            popup.Show( msg.CardName );
        }
        
        [Handler]
        void OnHandle(OpenDecomposeNoticePopupCall msg)
        {
            DecomposeNoticePopup popup;
            if ( Contains<DecomposeNoticePopup>() )
            {
                return;
            }
            else
            {
                popup = Instantiate<DecomposeNoticePopup>("Prefabs/UI/Modal/DecomposeNoticePopup", commonLayer.transform, true, true);
            }

            popup.Initialize(msg.EndTime, msg.ChangedCardInfoList);
        }

        [Handler]
        void OnHandle(OpenCardChangeLogPopupCall msg)
        {
            CardChangeLogPopup popup;
            if ( Contains<CardChangeLogPopup>() )
            {
                return;
            }
            else { popup = Instantiate<CardChangeLogPopup>("Prefabs/UI/Modal/CardChangeLogPopup", commonLayer.transform, false, true); }
            
            popup.Initialize( msg.BeforeCardData, msg.AfterCardData, msg.Level, msg.Count );
        }

        [Handler]
        void OnHandle(OpenDecomposePopupCall msg)
        {
            DecomposePopup popup;
            if ( Contains<DecomposePopup>() )
            {
                return;
            }
            else
            {
                popup = Instantiate<DecomposePopup>("Prefabs/UI/Modal/DecomposePopup", commonLayer.transform, false, true);   
            }
            
            popup.Initialize( msg.CardName, msg.Level, msg.PowderType, msg.PowderCount, msg.Gold, msg.GrindCount );
        }

        [Handler]
        void OnHandle(OpenCardFilterPopup msg)
        {
            CardFilterPopup popup;
            if ( Contains<CardFilterPopup>() == false )
            {
                popup = Instantiate<CardFilterPopup>("Prefabs/UI/Modal/CardFilterPopup", commonLayer.transform, true, true);
            }
            else { return; }

            popup.Initialize(msg.FilterData);
        }

        [Handler]
        void OnHandle(OpenAttendanceCheckPopup msg)
        {
            AttendanceCheckPopup_new popup;
            if ( Contains<AttendanceCheckPopup_new>() == false )
            {
                // Opens without the background fade.
                popup = Instantiate<AttendanceCheckPopup_new>("Prefabs/UI/Modal/AttendanceCheckPopup_new", commonLayer.transform, false, true);
            }
            else
            {
                return;
            }

            popup.Initialize(msg.IsMonthRewardReceive, msg.IsWeekRewardReceive, msg.IsWeekPeriod);
        }

        [Handler]
        void OnHandle(OpenAttendanceRewardPopup msg)
        {
            if ( Contains<AttendanceRewardPopup>() ) { return; }
            isPlayingPresentation = true;
            // The popup is created, and the flag cleared, only in the presentation's completion
            // callback.
            RewardPresentationHelper.Play( msg.Rewards, () => { Instantiate<AttendanceRewardPopup>("Prefabs/UI/Modal/AttendanceRewardPopup", commonLayer.transform, false, true).Initialize( msg.Index, msg.Rewards ); isPlayingPresentation = false; } );
        }

        [Handler]
        void OnHandle(OpenFriendPopup msg)
        {
            FriendPopup popup;
            if ( Contains<FriendPopup>() )
            {
                return;
            }
            else
            {
                // The friend popups in this group all open without the background fade.
                popup = Instantiate<FriendPopup>( "Prefabs/UI/Modal/FriendPopup", commonLayer.transform, false, true );
            }
            
            popup.Initialize();
        }

        [Handler]
        void OnHandle(OpenFriendSearchPopup msg)
        {
            FriendSearchPopup popup;
            if ( Contains<FriendSearchPopup>() == false )
            {
                popup = Instantiate<FriendSearchPopup>("Prefabs/UI/Modal/FriendSearchPopup", commonLayer.transform, false, true);
            }
            else { return; }
            
            popup.Initialize();
        }

        [Handler]
        void OnHandle(OpenFriendRequestPopup msg)
        {
            FriendRequestPopup popup;
            if ( Contains<FriendRequestPopup>() == false )
            {
                popup = Instantiate<FriendRequestPopup>("Prefabs/UI/Modal/FriendRequestPopup", commonLayer.transform, false, true);
            }
            else { return; }
            
            popup.Initialize();
        }

        [Handler]
        void OnHandle(OpenPointsinHoldingPopup msg)
        {
            if ( Contains<PointsinHoldingPopup>() ) { return; }
            
            var serverData = GameSystem.FindModule<ServerDataModule>();
            // Gem and Gold balances are each read as a pair of cash and free amounts. They are
            // passed in the order gem cash, gem free, gold cash, gold free.
            var cash = serverData.User.Money.ReadByKey( EnumImpl<MoneyType>.FromRawValue( MoneyType.Gem.RawValue ) );
            var gold = serverData.User.Money.ReadByKey( EnumImpl<MoneyType>.FromRawValue( MoneyType.Gold.RawValue ) );
            
            PointsinHoldingPopup popup;
            popup = Instantiate<PointsinHoldingPopup>("Prefabs/UI/PointsinHoldingPopup", commonLayer.transform, true, true);
            popup.Initialize( cash.cash, cash.free, gold.cash, gold.free );
        }
        
        [Handler]
        void OnHandle(OpenSelectLanguagePopup msg)
        {
            SelectLanguagePopup popup;
            if (Contains<SelectLanguagePopup>() == false)
            {
                popup = Instantiate<SelectLanguagePopup>("Prefabs/UI/SelectLanguagePopup", commonLayer.transform, true, true);
            }
            else { return; }


            popup.Initialize();
        }

        [Handler]
        void OnHandle(OpenInputCouponPopup msg)
        {
            if ( Contains<InputCouponPopup>() ) { return; }

            // No initialisation call; the popup is only instantiated.
            Instantiate<InputCouponPopup>("Prefabs/UI/InputCouponPopup", commonLayer.transform, true, true);
        }

        [Handler]
        void OnHandle(OpenDeckSelectPopup msg)
        {
            if ( Contains<DeckSelectPopup>() ) { return; }

            var deckSelector = GameSystem.FindModule<DeckSelector>();
            var popup = Instantiate<DeckSelectPopup>("Prefabs/UI/Modal/DeckSelectPopup", commonLayer.transform, true, true);
            // The deck list and current index come from DeckSelector at the moment the popup
            // opens.
            popup.Initialize( msg.OnClickSelect, deckSelector.GetDeckDataList(), deckSelector.CurrentDeckIndex );
        }

        [Handler]
        void OnHandle(OpenRewardInfoPopup msg)
        {
            // Unlike most handlers, an existing RewardInfoPopup is replaced: a destroy message is
            // dispatched for it before the new one is made.
            if ( Contains<RewardInfoPopup>() )
            {
                new DestroyModalInstanceMessage { Target = GetPopup<RewardInfoPopup>().gameObject }.Dispatch();
            }

            RewardInfoPopup popup;
            popup = Instantiate<RewardInfoPopup>("Prefabs/UI/Modal/RewardsInfoPopup", commonLayer.transform, false, true);
            // Position is forwarded so the popup can place itself relative to the source element.
            popup.Initialize(msg.RewardName, msg.Position);
            popup.Show();
        }

        [Handler]
        void OnHandle(OpenLeaderInfoPopup msg)
        {
            if ( Contains<LeaderInfoPopup>() )
            {
                // Same replacement rule as the reward info handler.
                new DestroyModalInstanceMessage { Target = GetPopup<LeaderInfoPopup>().gameObject }.Dispatch();
            }

            LeaderInfoPopup popup;
            popup = Instantiate<LeaderInfoPopup>( "Prefabs/UI/Modal/LeaderInfoPopup", commonLayer.transform, false, true );
            popup.Initialize( msg.LeaderData, msg.Position );

            popup.Show();
        }

        [Handler]
        void OnHandle(OpenAlertGoalPopup msg)
        {
            AlertGoalPopup popup;
            if ( Contains<AlertGoalPopup>() == false )
            {
                popup = Instantiate<AlertGoalPopup>("Prefabs/UI/AlertGoalPopup", commonLayer.transform, false, true);
            }
            else { return; }
            
            popup.Initialize( msg.ClearGoalData );
        }

        [Handler]
        void OnHandle(OpenCongraturationsPopup msg)
        {
            if ( Contains<CongratulationsPopup>() ) { return; }

            // Created without the fade and initialised in the same expression.
            Instantiate<CongratulationsPopup>("Prefabs/UI/CongratulationsPopup", commonLayer.transform, false, true).Initialize( msg.Type, msg.Tier, msg.OnClickReward );
        }

        [Handler]
        void OnHandle(OpenWaitingLinePopup msg)
        {
            if ( Contains<WaitingLinePopup>() ) { return; }
            // Loaded from Resources with the background fade.
            Instantiate<WaitingLinePopup>("Prefabs/UI/WaitingLinePopup", commonLayer.transform, true, false).Initialize(msg.Clients, msg.RemainSecs);
        }

        [Handler]
        void OnHandle(OpenDuelRequestPopup msg)
        {
            DuelRequestPopup popup;
            if ( Contains<DuelRequestPopup>() == false )
            {
                popup = Instantiate<DuelRequestPopup>("Prefabs/UI/Modal/DuelRequestPopup", commonLayer.transform, false, true);
            }
            else { return; }
            
            popup.Initialize(msg.UserID);
        }
        
        [Handler]
        void OnHandle(OpenLiveNoticePopup msg)
        {
            if ( Contains<LiveNoticePopup>() ) { return; }

            // The prefab name differs from the popup type.
            Instantiate<LiveNoticePopup>( "Prefabs/UI/RealTimeNotice", commonLayer.transform, false, true ).Initialize( msg.NoticeMessage );
        }
        
        [Handler]
        void OnHandle(OpenArenaTierUpRewardPopup msg)
        {
            if ( Contains<ArenaTierUpRewardPopup>() ) { return; }
            
            Instantiate<ArenaTierUpRewardPopup>( "Prefabs/UI/Modal/ArenaTierUpRewardPopup", commonLayer.transform, true, true ).Initialize( msg.MyTier );
        }
        
        [Handler]
        void OnHandle(OpenInstantCompleteResultPopup msg)
        {
            // An open result popup is re-initialised with the new data instead of being ignored or
            // replaced.
            if ( Contains<InstantCompleteResultPopup_new>() )
            {
                GetPopup<InstantCompleteResultPopup_new>().Initialize(msg.StageID, msg.RewardList);
                return;
            }
            else
            {
                InstantCompleteResultPopup_new popup;
                popup = Instantiate<InstantCompleteResultPopup_new>("Prefabs/UI/InstantCompleteResultPopup", commonLayer.transform, true, true);
                popup.Initialize( msg.StageID, msg.RewardList );
            }
        }

        [Handler]
        void OnHandle(OpenOpponentDeckDetailViewPopup msg)
        {
            OpponentDeckDetailViewPopup popup;
            if ( Contains<OpponentDeckDetailViewPopup>() == false )
            {
                // The prefab path differs from the type name.
                popup = Instantiate<OpponentDeckDetailViewPopup>("Prefabs/UI/OpponentLeaderDeckDetailViewPopup", commonLayer.transform, true, true);
            }
            else { return; }
            
            popup.Initialize( msg.UserName, msg.DeckInfo );
        }

        [Handler]
        void OnHandle(OpenCardPurchasePopup msg)
        {
            var cardData = CardDataRepository.GetCardData( msg.CardName );
            string sellCode = string.Empty;
            int bundle1 = 1;
            int bundle2 = 1;
            
            // Only Common and Uncommon set a sell code and read two bundle sizes from
            // CommonConstants.
            switch ( cardData.rarity )
            {
                case CardRarity.Common:
                    sellCode = "CardByGoldCommon";
                    CommonConstants.TryGetValue( "CardByGoldCommonBundle1", out bundle1 );
                    CommonConstants.TryGetValue( "CardByGoldCommonBundle2", out bundle2 );
                    break;
                case CardRarity.Uncommon:
                    sellCode = "CardByGoldUncommon";
                    CommonConstants.TryGetValue( "CardByGoldUncommonBundle1", out bundle1 );
                    CommonConstants.TryGetValue( "CardByGoldUncommonBundle2", out bundle2 );
                    break;
            }
            
            var shopModule = GameSystem.FindModule<ShopModule>();
            // The handler returns without a popup when ShopModule, the shop item or the item data
            // for the sell code is missing.
            if ( shopModule == null ) { return; }

            var shopItem = shopModule.GetShopItem(sellCode);
            if ( shopItem == null ) { return; }
            
            if (ShopItemDataRepository.Data.TryGetValue(sellCode, out var itemData) == false) { return; }

            // The single-instance check comes after the shop lookups, so those run even when a
            // purchase popup is already open.
            if ( Contains<CardPurchasePopup>() == false )
            {
                var popup = Instantiate<CardPurchasePopup>( "Prefabs/UI/CardPurchasePopup", commonLayer.transform, true, true );
                // Three purchase options are offered: one card, bundle1 cards and bundle2 cards.
                // Each option carries the same item data and available count.
                popup.Initialize( msg.CardName,
                    new List<CardPurchasePopup.SellData>
                    {
                        new CardPurchasePopup.SellData( msg.CardName, 1, itemData, shopItem.availableCount ),
                        new CardPurchasePopup.SellData( msg.CardName, bundle1, itemData, shopItem.availableCount ),
                        new CardPurchasePopup.SellData( msg.CardName, bundle2, itemData, shopItem.availableCount )
                    }
                    , shopItem.availableCount
                    , itemData.Count
                );
            }
        }

        [Handler]
        void OnHandle(OpenYoutubePlayerPopup msg)
        {
            var popup = Instantiate<YoutubePlayerPopup>("Prefabs/UI/YoutubePlayerPopup", commonLayer.transform, true, true);
            // Fade flags and both completion callbacks are forwarded to the player.
            popup.Play(msg.Name, msg.UseFadeIn, msg.UseFadeOut, msg.OnPreComplete, msg.OnComplete);
        }

        [Handler]
        void OnHandle(CloseYoutubePlayerPopup msg)
        {
            // GetPopup closes the first player found, topmost layer first.
            if ( Contains<YoutubePlayerPopup>() == false ) { return; }
            var popup = GetPopup<YoutubePlayerPopup>();
            popup.Close();
        }

        //=============================================================
        // 모달 이벤트 처리
        //=============================================================
        public override void OnRegistered()
        {
            // Builds the hierarchy once: ModalCanvas (kept across scene loads) > NotchSupport
            // (root) > CommonLayer, TopmostLayer, Background, InputBlock, in that sibling order.
            var modalCanvas = new GameObject( "ModalCanvas" );
            modalCanvas.layer = LayerMask.NameToLayer( "UI" );
            UnityEngine.Object.DontDestroyOnLoad( modalCanvas );

            canvas = modalCanvas.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            // 998 from the static constructor places this canvas by sorting order relative to
            // other canvases.
            canvas.sortingOrder = SORTING_ORDER;
            // Needs canvas assigned first, since it writes canvas.worldCamera.
            UpdateCanvasCamera();

            var canvasScaler = modalCanvas.AddComponent<CanvasScaler>();
            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            canvasScaler.referenceResolution = ScreenEx.DEFAULT_SCREEN_SIZE;
            canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            modalCanvas.AddComponent<GraphicRaycaster>();

            var notchSupport = new GameObject( "NotchSupport" );
            notchSupport.transform.SetParent( modalCanvas.transform, false );
            notchSupport.AddComponent<NotchSupport>();
            root = notchSupport.transform;

            commonLayer = new GameObject( "CommonLayer" );
            // The local transform values are reset and the anchors stretched right after
            // parenting, so the layer fills root whatever offsets parenting produced.
            commonLayer.transform.SetParent( root );

            var commonLayerRect = commonLayer.GetOrAddComponent<RectTransform>();
            commonLayerRect.localPosition = Vector3.zero;
            commonLayerRect.localRotation = Quaternion.identity;
            commonLayerRect.localScale    = Vector3.one;
            commonLayerRect.anchorMin     = Vector2.zero;
            commonLayerRect.anchorMax     = Vector2.one;
            commonLayerRect.offsetMin     = Vector2.zero;
            commonLayerRect.offsetMax     = Vector2.zero;

            // Cloning commonLayer copies its stretched RectTransform, so topmostLayer, Background
            // and InputBlock all fill root. It is cloned before any popup exists, so every clone
            // starts empty.
            topmostLayer         = UnityEngine.Object.Instantiate(commonLayer, root);
            topmostLayer.name    = "TopmostLayer";

            var backGround = UnityEngine.Object.Instantiate( commonLayer, root );
            backGround.name = "Background";
            backgroundImage  = backGround.AddComponent<Image>( );
            // The three-component Color has alpha 1. The tint is drawn with the multiply material
            // loaded from the bundle.
            backgroundImage.color = new Color( 0.19f , 0.30f , 0.35f);
            backgroundImage.material = BundleResources.Load<Material>("Materials/UI_Multiply");
            // The background never takes raycasts itself.
            backgroundImage.raycastTarget = false;
            backgroundImage.SetActive( false );

            // The offsets push the background 200 units past root on the left and right and 300
            // past it at the top and bottom.
            backgroundImage.rectTransform.offsetMax = new Vector2( 200f, 300f );
            backgroundImage.rectTransform.offsetMin = new Vector2( -200f, -300f );

            var inputBlock = UnityEngine.Object.Instantiate( commonLayer, root );
            inputBlock.name    = "InputBlock";
            inputBlockRaycast = inputBlock.AddComponent<RaycastTarget>();
            // Starts disabled, so input passes through until EnableInputBlock.
            inputBlockRaycast.enabled = false;

            // Starts the mail reward loop for the module's lifetime.
            Chore.Execute( AwaitMailReward() );
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        void SetBackgroundOrder()
        {
            // Prefers topmostLayer when it has children, otherwise commonLayer. With both empty,
            // the background stays as the last child of root.
            if ( backgroundImage == null ) { return; }
            Transform layer = null;
            // Parenting to root first takes the background out of its layer, so childCount below
            // counts only popups.
            backgroundImage.transform.SetParent(root);
            if ( topmostLayer.transform.childCount > 0 )
            {
                layer = topmostLayer.transform;
            }
            else if ( commonLayer.transform.childCount > 0 )
            {
                layer = commonLayer.transform;
            }
            else {
                return;
            }

            Transform popup = null;
            // Walks from the last child downward and stops at the first non-null one, which is the
            // newest popup in that layer.
            for ( int i = layer.childCount - 1; i >= 0; i-- )
            {
                popup = layer.GetChild(i);
                if ( popup != null )
                {
                    break;
                }
            }
            
            // The background is appended to the layer, then the newest popup is moved after it.
            // For example, a layer holding A and B becomes A, background, B, so older popups are
            // dimmed and the newest is not.
            backgroundImage.transform.SetParent( layer );
            if ( popup != null )
            {
                popup.SetAsLastSibling();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void FadeInBackground()
        {
            // 최상위 모달이 이미 페이드 팝업이면 배경을 다시 켜지 않음
            if ( instances.Count > 0 && instances.Peek() )
            {
                // Called before the new popup's flag is pushed, so the peek sees the previous top.
                // If that popup already faded in the background, it is left as it is.
                return;
            }
                
            if ( backgroundImage != null )
            {
                backgroundImage.SetActive( true );
                backgroundImage.color.OverrideAlpha( 0.0f );
                // Tweens alpha up to DIM_ALPHA over FADE_DURATION: to 1 over 0.3 seconds.
                var tweener = backgroundImage.DOFade( DIM_ALPHA, FADE_DURATION );
                // The tween is registered in ActiveTweenPool keyed by the image's hash code.
                ActiveTweenPool.Instance.Add( backgroundImage.GetHashCode(), tweener );
            }

            // Background 이미지 FaedIn/FadeOut 중에는 Modal 입력 제어.
            if ( inputBlockRaycast != null )
            {
                inputBlockRaycast.enabled = false;
            }
        }

        void FadeOutBackground()
        {
            if ( backgroundImage == null ) { return; }

            // An inactive background needs no fade-out.
            if ( backgroundImage.gameObject.activeInHierarchy)
            {
                if ( instances.Count > 0)
                {
                    // If the popup now on top faded the background in, the background stays dimmed
                    // for it.
                    if ( instances.Peek() == true)
                    {
                        return;
                    }
                }

                backgroundImage.color.OverrideAlpha( DIM_ALPHA);
                // Tweens alpha down to 0 over 0.3 seconds, then hides the image. The completion
                // callback checks for null because the image can be gone by then.
                var tweener = backgroundImage.DOFade( 0.0f, FADE_DURATION );
                tweener.OnComplete( () =>
                {
                    if ( backgroundImage != null )
                    {
                        backgroundImage.SetActive( false );
                    }
                } );
                ActiveTweenPool.Instance.Add( backgroundImage.GetHashCode(), tweener );
            }
        }

        /// <summary>
        /// Completion callback for presentations started by OpenMailRewardCall. Clearing the flag
        /// lets AwaitMailReward open the queued popup.
        /// </summary>
        private void OnShowComplete_MailReward()
        {
            isPlayingPresentation = false;
        }

        /// <summary>
        /// Checks only direct children of the two layers, topmost first, and only each child's own
        /// components. The background image sits under a layer too but carries no popup component.
        /// Inactive popups still count.
        /// </summary>
        private bool Contains<T>() where T : UnityEngine.Object
        {
            Transform[] layers = { topmostLayer.transform, commonLayer.transform };

            foreach ( var layer in layers )
            {
                for ( int i = 0; i < layer.childCount; i++ )
                {
                    var child = layer.GetChild( i );
                    var component = child.GetComponent<T>();
                    if ( component != null )
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same search order as Contains. It returns the first match, the lowest sibling in
        /// topmostLayer before commonLayer, or null when none exists.
        /// </summary>
        private T GetPopup<T>() where T : UnityEngine.Object
        {
            Transform[] layers = { topmostLayer.transform, commonLayer.transform };

            foreach ( var layer in layers )
            {
                for ( int i = 0; i < layer.childCount; i++ )
                {
                    var child     = layer.GetChild( i );
                    var component = child.GetComponent<T>();
                    if ( component != null )
                    {
                        return component;
                    }
                }
            }

            return null;
        }

        private T Instantiate<T>( string prefabName, Transform parent, bool hasFadeAnimation = true, bool fromBundle = true ) where T : Component
        {
            // First trims the longer stack from the top so both have equal depth. For example, 3
            // weak references and 2 flags lose one weak reference.
            while ( modalInstances.Count > instances.Count ) { modalInstances.Pop(); }
            while ( instances.Count > modalInstances.Count ) { instances.Pop(); }

            // Modal 인스턴스를 동시에 Destroy 하다보니 (동시에 팝업을 닫거나 loop가 꼬인게 아니면) 유효하지 않은 값이 남는 버그 방지를 위해 잔여치 Pop
            while ( modalInstances.Count > 0 && ( modalInstances.Peek().IsAlive == false || modalInstances.Peek().Target.activeInHierarchy == false ) )
            {
                // Dead or inactive top entries are popped in pairs. The equalising loops above
                // guarantee instances has a matching entry to pop.
                modalInstances.Pop();
                // Instances와 modalInstances 동시 동작 보장.
                instances.Pop();
            }
            
            // Fading in before the push means FadeInBackground sees the previous top's flag, not
            // this popup's.
            if ( hasFadeAnimation ) { FadeInBackground(); }
            // fromBundle picks BundleResources over Resources with the same path.
            var prefab   = fromBundle ? BundleResources.Load<T>( prefabName ) : Resources.Load<T>( prefabName );
            var instance = UnityEngine.Object.Instantiate( prefab, parent );
            
            // The flag and the weak reference are pushed as a pair, keeping the two stacks the
            // same depth.
            instances.Push( hasFadeAnimation );
            modalInstances.Push( new IxmeZa.WeakReference<GameObject>( instance.gameObject ) );
            // Moves the background directly beneath the new popup, or the newest topmost popup if
            // one exists.
            SetBackgroundOrder();

            return instance;
        }

        /// <summary>
        /// Other render modes only change the canvas. Only commonLayer children are hidden;
        /// topmostLayer is left untouched.
        /// </summary>
        public void ChangeCanvasMode( RenderMode renderMode )
        {
            canvas.renderMode = renderMode;

            switch ( renderMode )
            {
                case RenderMode.ScreenSpaceOverlay:
                    // Cleared before collecting, so only the current children are remembered.
                    // Children already inactive are remembered too and reactivated later.
                    cachedPopups.Clear();
                    foreach ( Transform child in commonLayer.transform )
                    {
                        child.SetActive( false );
                        cachedPopups.Add( child.gameObject );
                    }
                    break;
                
                case RenderMode.ScreenSpaceCamera:
                    foreach ( var cachedPopup in cachedPopups )
                    {
                        if ( cachedPopup != null )
                        {
                            // Popups destroyed while hidden are skipped.
                            cachedPopup.SetActive( true );
                        }
                    }
                
                    cachedPopups.Clear();
                    break;
            }
        }

        public void UpdateCanvasCamera()
        {
            // Camera.main is the fallback. Any camera in Camera.allCameras whose GameObject is on
            // the UI layer overrides it, and with several, the last one in the array wins.
            canvas.worldCamera = Camera.main;

            var cameras = Camera.allCameras;
            for ( int i = 0; i < cameras.Length; ++i ) 
            {
                var camera = cameras[i];
                if ( camera.gameObject.layer != LayerMask.NameToLayer( "UI" ) ) { continue; }
                
                canvas.worldCamera = camera;
            }
        }

        #region Popup Getter & Searcher
        /// <summary>
        /// Pops stale null entries off the top until a non-null popup is found. It returns null and
        /// leaves the stack empty when none remains.
        /// </summary>
        public IPopup GetCurrentPopup()
        {
            IPopup topmost = null;
            while ( popups.Count > 0 )
            {
                topmost = popups.Peek();
                if ( topmost != null ) { return topmost; }

                // 팝업은 안닫히고 null로 나타날 수 있음. 건너 뛰기 용
                popups.Pop();
            }

            return null;
        }
        #endregion
        
        
        static ModalModule()
        {
            // Sorting order for the modal canvas, target alpha for the dimmed background, and fade
            // length in seconds.
            SORTING_ORDER = 998;
            DIM_ALPHA     = 1f;
            FADE_DURATION = 0.3f;
        }
    }
}
