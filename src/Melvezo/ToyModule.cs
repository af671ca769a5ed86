/*
 * Connects the game's message bus to the NPAccount SDK for login, account linking, logout,
 * withdrawal, store billing, banners, web and help pages, local push notifications and Tapjoy
 * placements. Methods marked [Handler] or [RequestHandler] receive dispatched messages and call
 * npa, and every asynchronous SDK answer comes back through OnResult, which picks a per-request
 * result method by the request tag. Login is a chain of EnterToy, an optional Login and then
 * GetUserInfo, guarded by authStep and ending in a LoginFinished message. A purchase goes from
 * product query to billing policy check, then payment, then a server purchase call through
 * ShopModule. Fields such as logined, isConnectAccount, RequestProducts and ToyProductDic carry
 * state between these calls, and OnRegistered must run first because it creates npa and both
 * product collections.
 */
using ZenviRen;
using ZenviRen.Data;
using Localization = ZenviRen.Localization;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using ZenviRen.Protocol;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.Modal.ModalModule;
using ZenviRen.UI.Shop;
using IxmeZa;
using MVTCG.Network;
using NPA;
using Sirenix.Utilities;
using SimpleJSON;
using System;
using System.Collections.Generic;
using TapjoyUnity;
using UnityEngine;


namespace Melvezo
{
    /// <summary>
    /// Implements the four NPAccount listener interfaces so that `this` can be handed to every npa
    /// call; SDK results, received notifications, banner events and plate callbacks all come back
    /// into this one instance.
    /// </summary>
    public class ToyModule : Module, INPListener, INPRecvNotificationListener, INPBannerListener, INPPlateListener
    {
        /// <summary>
        /// Compared against the raw integer error code in IsMaintenanceError and LoginFailed; a
        /// login failure with this code shows banner group 1 and a red notice dialog instead of the
        /// usual retry prompt.
        /// </summary>
        public const int MAINTENANCE_ERROR_CODE = -9;
        /// <summary>
        /// Compared with the payment result code cast to int in OnBillingPaymentResult, where a
        /// match shows the purchase-limit dialog and releases the shop input block.
        /// </summary>
        public const int PURCHASE_LIMIT = 24705;

        /// <summary>
        /// Base for the result messages this module dispatches; it carries both the SDK error code
        /// and the whole NPResult so receivers can read the result JSON themselves.
        /// </summary>
        public class ToyResultMessageBase : SuccessMessageBase
        {
            public NPErrorCode ErrorCode;
            public NPResult Result;
        }
        /// <summary>
        /// Dispatched only from a successful OnGetUserInfoResult; Step holds authStep as it was
        /// just before being reset to None, so a receiver can tell whether the chain began with
        /// EnterToy, Login or Guest.
        /// </summary>
        public class LoginFinished : ToyResultMessageBase
        {
            public AuthStep Step;
        }
        /// <summary>
        /// With force false, OnStartToy ignores the request when the user is already logged in;
        /// LoginFailed dispatches it this way to retry, and force true allows a new login chain on
        /// top of an existing login.
        /// </summary>
        public class StartToy : MessageBase
        {
            public bool force;
        }

        public class LogoutFinished : ToyResultMessageBase { }

        public class ConnectAccountFinished : ToyResultMessageBase { }

        public class GameServiceClosed : ToyResultMessageBase { }

        public class UnknownResultReceived : ToyResultMessageBase { }

        public class SugestAccountLink : MessageBase { }

        public class LogoutRequest : MessageBase { }

        /// <summary>
        /// Goes through UnregisterService, which skips guests and asks for confirmation first;
        /// UnRegisterToyDev below calls npa.UnregisterService at once with neither check.
        /// </summary>
        public class UnRegisterToy : MessageBase { }
        public class UnRegisterToyDev : MessageBase { }
        public class PreLoadTapjoyPlacement : MessageBase { }
        public class SetToyLocale : MessageBase
        {
            public Localization.Language language;
        }
        public class CreateTapjoyPlacement : MessageBase
        {
            public String placementID;
        }

        public class ZENMETIXTrackingEvent : MessageBase
        {
            public String eventName;
        }

        public class ShowToyBanner : MessageBase
        {
            public int groupCode;
        }

        public class NotificationReceived : MessageBase
        {
            public JSONNode ReceiveNotification;
        }


        /// <summary>
        /// Which fields are read depends on localPushType in OnToyLocalPush: hour and min feed the
        /// request, reward and weekly types, while sendTime is read only by the challenge and
        /// ranking-arena types.
        /// </summary>
        public class ToyLocalPush : MessageBase
        {
            public String pushMsg;
            public LocalPushType localPushType;
            public int hour = 0;
            public int min = 0;
            public DateTime sendTime;
        }

        public class ToyLocalPushCancel : MessageBase
        {
            public LocalPushType localPushType;
        }

        /// <summary>
        /// Each value is also used as a local push key; the seven-day types use keys value to
        /// value+6, so AttendanceReward (2) uses keys 2 to 8, SingleCardPackReward_1 (9) uses 9 to
        /// 15 and Free200GoldWeekly (21) uses 21 to 27.
        /// </summary>
        public enum LocalPushType
        {
            GuildCardRequest = 0,
            SingleCardPackRequest = 1,
            AttendanceReward = 2,

            SingleCardPackReward_1 = 9,

            SingleCardPackReward_2 = 16,
            /// <summary>
            /// Key 17 is cancelled explicitly whenever the Free200GoldWeekly run is scheduled
            /// through its own message type.
            /// </summary>
            Free200Gold_NoUse = 17,
            ChallengeOpen = 18,
            ChallengeClose = 19,
            ChallengeReward = 20,
            Free200GoldWeekly = 21,

            Free200GoldRequest = 28,
            RankingArenaClose = 29,
        }


        public class BannerClicked : MessageBase
        {
            public string LandInfo;
        }
        public class BannerFailed : MessageBase
        {
            public NPResult Result;
        }

        public class BannerDismissed : MessageBase { }

        /// <summary>
        /// BannerTypeNormal has the value 1, the same group code passed to ShowBanner after login
        /// and on maintenance failure.
        /// </summary>
        public enum BannerType
        {
            BannerTypeNormal = 1,
        }

        public class CreateNewAccount : MessageBase { }

        public class ShowAccountMenuRequest : MessageBase { }

        public class ShowBasePlateRequest : MessageBase { }

        public class ShowhelpCenter : MessageBase { }

        public class ShowWebPage : MessageBase
        {
            public string pageTitle = null;
            public string pageUrl = null;
        }

        public class SetUserInfo : MessageBase
        {
            public string userID = null;
            public string userName = null;
        }
        public class BillingRetoreRequest : MessageBase { }
        public class BillingRequestProducts : MessageBase
        {
            public List<ShopItemUIData> RequestProducts;
        }
        public class CheckBillingPolicy : MessageBase
        {
            public string productId;
            public string itemLocalName;
            public string itemLocalPrice;
        }
        /// <summary>
        /// Built from one entry of the store product query result. It is kept in ToyProductDic only
        /// when valid and priceAmountMicros are both positive; TrackPrice holds whole currency
        /// units from integer division of the micros.
        /// </summary>
        public class ProductInfo
        {
            public int valid = 0;
            public string productId;
            public string localizedTitle;
            public string localizedDescription;
            public string localizedPrice;
            public long priceAmountMicros;
            public double TrackPrice;
            public string priceCurrencyCode;
        }

        public enum AuthStep
        {
            None,
            EnterToy,
            Login,
            Guest,
        }

        public class RequestToyLoginType : RequestBase
        {
            [Reply]
            public NPLoginType CurrentLoginType;
        }

        public class RequestLoginState : SuccessRequestBase { }

        public class RequestGetCountryCode : RequestBase
        {
            [Reply]
            public string CountryCode;
        }

        /// <summary>
        /// OnConnectAccountResult switches on the raw integers 1 and 2, which equal the Link and
        /// Change values here, rather than on this enum.
        /// </summary>
        public enum NXPLoginResultType
        {
            NXPLoginResultTypeLogin = 0,
            NXPLoginResultTypeLink = 1,
            NXPLoginResultTypeChange = 2
        }



        /// <summary>
        /// Replies with the login type npa reports right now; nothing is cached in this module.
        /// </summary>
        [RequestHandler]
        void OnRequestToyLoginType(RequestToyLoginType msg)
        {
            StampDebugLog($"CurrentLoginType {CurrentLoginType}");
            msg.CurrentLoginType = CurrentLoginType;
            msg.Reply();
        }

        /// <summary>
        /// Replies with IsLogined as the request result, which combines the local logined flag with
        /// the SDK login type.
        /// </summary>
        [RequestHandler]
        void OnRequestLoginState(RequestLoginState msg)
        {
            StampDebugLog($"RequestLoginState {IsLogined}");
            msg.ReplyResult(IsLogined);
        }

        public AuthStep CurrentAuthStep
        {
            get { return authStep; }
        }

        /// <summary>
        /// Key/value info passed to the plate and the help center. OnRegistered seeds it with
        /// Market and AppVersion and OnSetUserInfo adds UserNo and Nickname; AddOrUpdate replaces
        /// the value of a key that is set again.
        /// </summary>
        NPCSInfo csInfo = new NPCSInfo();

        /// <summary>
        /// Filled from the GetUserInfo result and reset to empty by Reconnect; BillingPayment sends
        /// Npsn in the payment meta.
        /// </summary>
        public string Npsn
        {
            get;
            protected set;
        }
        /// <summary>
        /// Sent as payment meta in BillingPayment and as the first argument of the coupon RPC, so
        /// both need a finished login to carry a real token.
        /// </summary>
        public string NpToken
        {
            get;
            protected set;
        }

        /// <summary>
        /// Passed to the ads SDK as its user id after login; like the other SDK ids it is cleared
        /// by Reconnect.
        /// </summary>
        public string NpaCode
        {
            get;
            protected set;
        }
        public string NpUserName
        {
            get;
            protected set;
        }
        /// <summary>
        /// Filled only on Android, where OnRegistered asks npa for the advertising id and
        /// OnGetAdidResult stores the reply.
        /// </summary>
        public string ADID
        {
            get;
            protected set;
        }

        /// <summary>
        /// Country, CountryCode and Locale are read from npa on each access, so they work only
        /// after OnRegistered has set npa.
        /// </summary>
        public NPCountry Country
        {
            get { return (npa).getCountry(); }
        }

        public string CountryCode
        {
            get { return (npa).GetCountryLetterCode(); }
        }

        /// <summary>
        /// Same method name as the login-type handler above; the overload is chosen by the request
        /// type, here RequestGetCountryCode.
        /// </summary>
        [RequestHandler]
        void OnRequestToyLoginType(RequestGetCountryCode msg)
        {
            StampDebugLog($"RequestGetCountryCode {CountryCode}");
            msg.CountryCode = CountryCode;
            msg.Reply();
        }

        public NPLocale Locale
        {
            get { return (npa).getLocale(); }
        }

        /// <summary>
        /// Passed to npa.pushInit in OnRegistered and again after every successful user info fetch,
        /// so it has to be set before the module is registered for the first init to use it.
        /// </summary>
        public string SenderId
        {
            get;
            set;
        }

        /// <summary>
        /// When true, Login() signs in as guest instead of the game-platform login, and
        /// OnSugestAccountLink offers guests the account-link dialog.
        /// </summary>
        public bool AllowGuest
        {
            get;
            set;
        }
        public bool AllowPushService
        {
            get;
            set;
        }

        public string UserName
        {
            get;
            set;
        }

        /// <summary>
        /// Set from SetUserInfo; BillingPayment uses UserName as the nickname meta and as the
        /// CharacterId of the payment.
        /// </summary>
        public string UserID
        {
            get;
            set;
        }
        /// <summary>
        /// Looked up through GameSystem on each access with no caching, so it reflects whatever
        /// ShopModule is registered at the time of the call.
        /// </summary>
        ShopModule shopModule
        {
            get
            {
                return GameSystem.FindModule<ShopModule>();
            }
        }

        /// <summary>
        /// Needs both the local logined flag and an SDK login type other than -1. For the
        /// game-center type and the type cast from 9998 it also requires the game platform to be
        /// enabled, so logined true with the platform disabled yields false for those two types;
        /// every other type yields true.
        /// </summary>
        public bool IsLogined
        {
            get
            {
                if (!logined)
                    return false;

                if (CurrentLoginType == (NPLoginType) (-1))
                    return false;
                if (CurrentLoginType == (NPLoginType) 9998)
                    return (npa).IsEnableGamePlatform();
                if (CurrentLoginType == NPLoginType.NPLoginTypeGameCenter)
                    return (npa).IsEnableGamePlatform();
                else 
                    return true;
            }
        }

        /// <summary>
        /// Unlike IsLogined, this checks only the local flag and the guest login type, with no
        /// platform check.
        /// </summary>
        public bool IsGuest
        {
            get { return logined && CurrentLoginType == NPLoginType.NPLoginTypeGuest; }
        }

        public NPLoginType CurrentLoginType
        {
            get { return (npa).GetLoginType(); }
        }

        /// <summary>
        /// Set once in OnRegistered and then used by nearly every member without a null check, so
        /// the module must be registered before any handler runs.
        /// </summary>
        NPAccount npa;

        /// <summary>
        /// None means no login chain is running. OnStartToy refuses to start while it holds any
        /// other value, and only a successful OnGetUserInfoResult or LoginFailed puts it back to
        /// None.
        /// </summary>
        AuthStep authStep;
        /// <summary>
        /// Set true only when user info is fetched successfully; cleared by LoginFailed, the logout
        /// and withdrawal confirmations, UnRegisterToyDev and Reconnect.
        /// </summary>
        bool logined = false;
        /// <summary>
        /// True from ShowAccountMenu until OnConnectAccountResult. While set, results carrying any
        /// login request tag go to OnConnectAccountResult instead of OnLoginResult, and
        /// ShowAccountMenu will not open a second menu.
        /// </summary>
        bool isConnectAccount = false;
        /// <summary>
        /// Set once EnterToy has succeeded or failed with an auth crash error; after that
        /// OnStartToy calls npa.Login directly instead of entering again.
        /// </summary>
        bool isToyEntered = false;

        /// <summary>
        /// Holds only the latest placement; each CreateTapjoyPlacement message replaces the
        /// reference.
        /// </summary>
        public TJPlacement tapjoyPlacement;

        /// <summary>
        /// Shop items from the most recent product query request; the query result and
        /// BillingPayment look items up here by ToyProductId.
        /// </summary>
        public List<ShopItemUIData> RequestProducts;

        /// <summary>
        /// Keyed by the full store product id as returned by the query, prefix included; successful
        /// queries add or replace entries, and nothing in this class removes them.
        /// </summary>
        public Dictionary<string, ProductInfo> ToyProductDic;

        /// <summary>
        /// Set together with TapJoyBannerPurchase when a Tapjoy purchase names a product not yet in
        /// ToyProductDic; the next product query result reads both to continue to the policy check
        /// and then clears them on every path.
        /// </summary>
        public bool isTapJoyPurchaseTouch = false;
        public String TapJoyBannerPurchase;

        /// <summary>
        /// The null check makes later calls a no-op, so the SDK setup, CS info, product collections
        /// and launch funnel report happen only once per instance.
        /// </summary>
        public override void OnRegistered()
        {
            if (npa == null)
            {
                npa = NPAccount.Instance;
                npa.pushInit(this, SenderId);

                String os = null;

                switch (UnityEngine.Application.platform)
                {
                    case RuntimePlatform.Android:
                        os = "Android";
                        // Only Android asks for the advertising id; the answer arrives later in
                        // OnGetAdidResult through OnResult.
                        RequestADID();
                        break;
                    case RuntimePlatform.IPhonePlayer:
                        os = "IOS";
                        break;
                    default:
                        os = "Unknown";
                        break;
                }

                string appVersion = Application.version;

                AddCsInfo("Market", os);
                AddCsInfo("AppVersion", appVersion);

                // Both collections are created only here, so product and purchase handlers depend
                // on registration having run.
                RequestProducts = new List<ShopItemUIData>();
                ToyProductDic = new Dictionary<string, ProductInfo>();

                // Handled by OnSendFunnelInfo in this same module, which forwards the step to npa
                // and, once per device, to Tapjoy.
                var report = new ReportFunnelMessage();
                report.FunnelInfo = "01_AppLaunch";
                report.Dispatch();
            }
        }

        public override void OnUnregistering()
        {
        }

        /// <summary>
        /// Returns true when a login step was started. It returns false when already logged in
        /// without force or when a chain is running. After an earlier EnterToy it logs in again,
        /// keeping a guest as guest; otherwise it enters the service first, connecting the game
        /// platform on Android when it is not yet enabled.
        /// </summary>
        [Handler]
        public bool OnStartToy(StartToy msg)
        {
            StampDebugLog($"ToyModule.Login: {authStep}");

            if (IsLogined && msg.force == false)
                return false;

            if (authStep != AuthStep.None)
                return false;

            if (isToyEntered)
            {
                // authStep is set before the SDK call so a second StartToy arriving before the
                // result is rejected by the authStep check.
                authStep = AuthStep.Login;

                if (CurrentLoginType == NPLoginType.NPLoginTypeGuest)
                    npa.Login(NPLoginType.NPLoginTypeGuest, this);
                else
                    npa.Login(this);

                return true;
            }

            if (!npa.IsEnableGamePlatform() && UnityPlatform.IsAndroid)
            {
                npa.ConnectGamePlatform(this);
            }

            NPOptions options = new NPOptions();

            // Options are applied before EnterToy; Login() builds and applies its own options with
            // the same NGSM flag plus its login type list.
            options.setNgsmEnabled(true);

            npa.SetOptions(options);
            authStep = AuthStep.EnterToy;

            npa.EnterToy(this);
            StampDebugLog($"ToyModule.Login: npa.EnterToy(this)");

            return true;
        }

        /// <summary>
        /// Reached when EnterToy or GetUserInfo fails with an auth crash error. With AllowGuest it
        /// logs in as guest; otherwise it offers the game-center type and the type cast from 9998
        /// as defaults, prefers Google sign-in, and logs in with the 9998 type. Both paths leave
        /// authStep non-None until the chain ends.
        /// </summary>
        public void Login()
        {
            if (AllowGuest)
            {
                authStep = AuthStep.Guest;

                npa.Login(NPLoginType.NPLoginTypeGuest, this);

                StampDebugLog($"Login NPLoginTypeGuest");

                return;
            }

            {
                NPOptions options = new NPOptions();

                List<NPLoginType> DefaultLoginTypeList = new List<NPLoginType>();
                DefaultLoginTypeList.Add(NPLoginType.NPLoginTypeGameCenter);
                DefaultLoginTypeList.Add((NPLoginType) 9998);

                options.DefaultLoginTypeList = DefaultLoginTypeList;
                options.setGoogleSignInInsteadOfGcidLogin(true);

                options.setNgsmEnabled(true);

                npa.SetOptions(options);
                authStep = AuthStep.Login;

                npa.Login((NPLoginType) 9998, this);

                StampDebugLog($"Login NPLOginTypeGameCenter");
            }
        }

        /// <summary>
        /// Stores the game-side id and name used by the CS info and by BillingPayment, then
        /// schedules the SingleCardPackReward_1 reminder, which OnToyLocalPush turns into seven
        /// daily pushes at 21:00 starting today.
        /// </summary>
        [Handler]
        public void OnSetUserInfo(SetUserInfo msg)
        {
            UserID = msg.userID;

            UserName = msg.userName;

            AddCsInfo("UserNo", UserID);
            AddCsInfo("Nickname", UserName);

            var msgpush = new ToyLocalPush();
            msgpush.localPushType = LocalPushType.SingleCardPackReward_1;
            msgpush.pushMsg = LocalizationDataRepository.TranslateText("Text/Push/SingleCardPackReward");
            msgpush.hour = 21;
            msgpush.Dispatch();
        }

        /// <summary>
        /// Schedules the weekly free-gold reminder, which OnToyLocalPush turns into seven daily
        /// pushes at 9:00 starting today, after cancelling key 17.
        /// </summary>
        [Handler]
        public void OnCreateNewAccount(CreateNewAccount msg)
        {
            var msgpush = new ToyLocalPush();
            msgpush.localPushType = LocalPushType.Free200GoldWeekly;
            msgpush.pushMsg = LocalizationDataRepository.TranslateText("Text/Push/FreegoldRequest");
            msgpush.hour = 9;
            msgpush.Dispatch();
        }

        [Handler]
        public void OnShowAccountMenuRequest(ShowAccountMenuRequest msg)
        {
            ShowAccountMenu();
        }

        /// <summary>
        /// Returns false without calling the SDK while a previous account menu is still waiting for
        /// its result.
        /// </summary>
        public bool ShowAccountMenu()
        {
            if (isConnectAccount)
                return false;

            isConnectAccount = true;
            npa.ShowAccountMenu(this);

            return true;
        }

        [Handler]
        public void OnShowBasePlateRequest(ShowBasePlateRequest msg)
        {
            // Plate type 0 is used on Android and 1 on every other platform.
            int plateType = UnityPlatform.IsAndroid ? 0 : 1;
            npa.ShowPlate(plateType, csInfo, this);

            // Also requests the EnterCS Tapjoy placement; it is shown when ready only if
            // OnPreLoadTapjoyPlacement has hooked the content-ready callback.
            var message = new CreateTapjoyPlacement();
            message.placementID = "EnterCS";
            message.Dispatch();
        }

        [Handler]
        public void OnShowhelpCenter(ShowhelpCenter msg)
        {
            npa.ShowHelpCenter(csInfo);
        }

        [Handler]
        public void OnShowWebPage(ShowWebPage msg)
        {
            // An empty URL opens nothing; an empty title is replaced by a single space so ShowWeb
            // always gets a non-empty title.
            if (msg.pageUrl.IsNullOrEmpty())
            {
                return;
            }
            npa.ShowWeb(!msg.pageTitle.IsNullOrEmpty() ? msg.pageTitle : " ", msg.pageUrl);
        }
        /// <summary>
        /// Every funnel step goes to npa, but Tapjoy gets each step only once per device, tracked
        /// by a PlayerPrefs flag named TJ_ plus the step; after the first launch, TJ_01_AppLaunch
        /// is 1 and later launches skip the Tapjoy event.
        /// </summary>
        [Handler]
        public void OnSendFunnelInfo(ReportFunnelMessage msg)
        {
            if (!msg.FunnelInfo.IsNullOrEmpty())
            {
                npa.SendFunnel(msg.FunnelInfo);

                if (PlayerPrefs.GetInt("TJ_" + msg.FunnelInfo, 0) == 0)
                {
                    Tapjoy.TrackEvent("Funnel", msg.FunnelInfo, 0);

                    PlayerPrefs.SetInt("TJ_" + msg.FunnelInfo, 1);
                    PlayerPrefs.Save();
                }

                StampDebugLog($"Funnel : {msg.FunnelInfo}");
            }
        }

        [Handler]
        public void OnCreateTapjoyPlacement(CreateTapjoyPlacement msg)
        {
            if (!msg.placementID.IsNullOrEmpty())
            {
                // The placement is created and asked for content here; it is shown later by
                // HandlePlacementContentReady, not by this handler.
                tapjoyPlacement = TJPlacement.CreatePlacement(msg.placementID);
                tapjoyPlacement.RequestContent();
                StampDebugLog($"OnCreateTapjoyPlacement {msg.placementID}");
            }
        }

        /// <summary>
        /// Subscribed in OnPreLoadTapjoyPlacement; it shows any placement as soon as its content is
        /// ready, not only the one held in tapjoyPlacement.
        /// </summary>
        public void HandlePlacementContentReady(TJPlacement placement)
        {
            placement.ShowContent();
            StampDebugLog($"HandlePlacementContentReady {placement.GetName()}");
        }

        /// <summary>
        /// Tapjoy purchase callback. A product already priced in ToyProductDic goes straight to the
        /// billing policy check; an unknown one is queried first and finished in
        /// OnBillingRequestProductsResult through isTapJoyPurchaseTouch and TapJoyBannerPurchase.
        /// productId is compared as given with the dictionary keys, which are full store ids.
        /// </summary>
        public void HandlePurchaseRequest(TJPlacement placement, TJActionRequest request, string productId)
        {
            if (productId.IsNullOrEmpty())
            {
                return;
            }

            if (ToyProductDic.ContainsKey(productId))
            {
                var checkBillingPolicyMsg = new CheckBillingPolicy();
                // The store prefix is removed because BillingPayment matches on ToyProductId and
                // adds the prefix back itself.
                checkBillingPolicyMsg.productId = ToyProductDic[productId].productId.Replace("com.nexon.melvezo.marvelbattlelines_", string.Empty);
                checkBillingPolicyMsg.itemLocalName = ToyProductDic[productId].localizedTitle;
                checkBillingPolicyMsg.itemLocalPrice = ToyProductDic[productId].localizedPrice;

                checkBillingPolicyMsg.Dispatch();
            }
            else
            {
                List<string> productList = new List<string>();
                productList.Add(productId);
                this.isTapJoyPurchaseTouch = true;
                TapJoyBannerPurchase = productId;
                npa.BillingRequestProducts(productList, this);
            }
            StampDebugLog($"HandlePurchaseRequest {productId}");
        }

        /// <summary>
        /// Empty event names are ignored; others go to the ads SDK's event tracking.
        /// </summary>
        [Handler]
        public void OnZENMETIXTrackingEvent(ZENMETIXTrackingEvent msg)
        {
            if (!msg.eventName.IsNullOrEmpty())
            {
                com.nexon.mpub.NXAds.instance.trackingEvent(msg.eventName);
                StampDebugLog($"OnZENMETIXTrackingEvent {msg.eventName}");
            }
        }

        [Handler]
        public void OnLogoutRequest(LogoutRequest msg)
        {
            Logout();
        }

        /// <summary>
        /// Only asks for confirmation; the confirm action clears logined and then calls npa.Logout,
        /// whose result comes back as OnLogoutResult.
        /// </summary>
        public void Logout()
        {
            {
                OpenDialogueMessage message = new OpenDialogueMessage();

                message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/Logout");
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                message.CancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel");

                message.OnConfirmAction = () => { logined = false;
                    npa.Logout(this); };
                message.Dispatch();
            }
        }

        [Handler]
        public void OnUnRegisterToyDev(UnRegisterToyDev msg)
        {
            // No confirmation dialog and no guest check here, unlike UnregisterService; the result
            // still goes through OnUnregisterResult.
            logined = false;
            npa.UnregisterService(this);
        }

        [Handler]
        public void OnUnRegisterToy(UnRegisterToy msg)
        {
            UnregisterService();
        }

        public void UnregisterService()
        {
            // Guests return at once, so no dialog appears and nothing is unregistered for the
            // guest login type.
            if (CurrentLoginType == NPLoginType.NPLoginTypeGuest)
                return;

            {
                OpenDialogueMessage message = new OpenDialogueMessage();

                message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/UnRegister");
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                message.CancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel");

                message.OnConfirmAction = () => { logined = false;
                    npa.UnregisterService(this); };
                message.Dispatch();
            }
        }

        public void ShowAchievement()
        {
            npa.showAchievement(this);
        }

        public void ShowLeaderBoard()
        {
            npa.showAllLeaderBoard(this);
        }

        /// <summary>
        /// Runs only when the RPC and server data modules exist and a server user with a non-empty
        /// name is loaded. It starts the SDK restore, answered in OnBillingRestoreResult, and the
        /// ShopModule restore, whose callbacks only log.
        /// </summary>
        public void BillingRetore()
        {
            RPCModule rpcModule = GameSystem.FindModule<RPCModule>();
            ServerDataModule serverDataModule = GameSystem.FindModule<ServerDataModule>();

            if (rpcModule == null)
                return;

            if (serverDataModule == null)
                return;

            if (serverDataModule.User == null)
                return;

            if (serverDataModule.UserName.IsNullOrEmpty())
                return;

            npa.BillingRestore(this);

            shopModule.BillingRestore(() => 
            { StampDebugLog($"BillingRestore Ok"); }, 
            (string failReason) => {
                StampDebugLog($"BillingRestore Fail: {failReason}"); });
        }
        [Handler]
        public void OnSetToyLocale(SetToyLocale msg)
        {
            SetLocale(msg.language);
        }

        /// <summary>
        /// Maps ten game languages to SDK locales; any other language falls back to English.
        /// </summary>
        public void SetLocale(Localization.Language language)
        {

            switch (language)
            {
                case Localization.Language.English:
                    npa.setLocale(NPLocale.NPLocaleEn);
                    break;
                case Localization.Language.Korean:
                    npa.setLocale(NPLocale.NPLocaleKo);
                    break;
                case Localization.Language.Japanese:
                    npa.setLocale(NPLocale.NPLocaleJa);
                    break;
                case Localization.Language.Spanish:
                    npa.setLocale(NPLocale.NPLocaleEs);
                    break;
                case Localization.Language.Traditional_Chinese:
                    npa.setLocale(NPLocale.NPLocaleZhtw);
                    break;
                case Localization.Language.Simplified_Chinese:
                    npa.setLocale(NPLocale.NPLocaleZhcn);
                    break;
                case Localization.Language.German:
                    npa.setLocale(NPLocale.NPLocaleDe);
                    break;
                case Localization.Language.French:
                    npa.setLocale(NPLocale.NPLocaleFr);
                    break;
                case Localization.Language.Thai:
                    npa.setLocale(NPLocale.NPLocaleTh);
                    break;
                case Localization.Language.Portuguese:
                    npa.setLocale(NPLocale.NPLocalePt);
                    break;
                default:
                    npa.setLocale(NPLocale.NPLocaleEn);
                    break;
            }

        }

        /// <summary>
        /// Called only from OnRegistered and only on Android.
        /// </summary>
        void RequestADID()
        {
            npa.GetAdvertisingId(this);
        }

        public void UnlockAchievement(string achievementId)
        {
            npa.unlockAchievementImmediate(achievementId, this);
        }

        public void SubmitLeaderBoardScore(string leaderBoardId, long score)
        {
            npa.submitScoreImmediate(leaderBoardId, score, this);
        }

        /// <summary>
        /// Compares the enum cast to int with -9, the same code LoginFailed checks on the raw
        /// result.
        /// </summary>
        public bool IsMaintenanceError(NPErrorCode errorCode)
        {
            return (int)errorCode == MAINTENANCE_ERROR_CODE;
        }

        /// <summary>
        /// True only for the connect failure and the four SSL failure codes; every other code,
        /// including success, returns false.
        /// </summary>
        public bool IsNetworkError(NPErrorCode errorCode)
        {
            switch (errorCode)
            {
                case NPErrorCode.NPErrorCode_Network_Connect_Failed:
                case NPErrorCode.NPERrorCode_SSL_Handshake_Failed:
                case NPErrorCode.NPERrorCode_SSL_Verify_Failed:
                case NPErrorCode.NPERrorCode_SSL_Pinning_Failed:
                case NPErrorCode.NPERrorCode_SSL_No_Cert_Failed:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Logs as a warning only when the FeatureMatrix config value is set and is not "Release";
        /// a missing or empty value logs nothing.
        /// </summary>
        public void StampDebugLog(string debuglog)
        {
            String temp = GameSystem.Config.Get("FeatureMatrix");

            if (!String.IsNullOrEmpty(temp))
            {
                if (temp != "Release")
                {
                    UnityEngine.Debug.LogWarning(debuglog);
                }
            }
        }

        /// <summary>
        /// Only guests see the dialog, and only when AllowGuest is on; confirming opens the account
        /// menu and cancelling does nothing.
        /// </summary>
        [Handler]
        public void OnSugestAccountLink(SugestAccountLink msg)
        {
            if (!IsGuest)
                return;

            if (AllowGuest)
            {
                var openMessage = new OpenDialogueMessage();
                openMessage.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/SugestAccountLink");
                openMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/Popup/Toy/YesAccountLink");
                openMessage.CancelText = LocalizationDataRepository.TranslateText("Text/Popup/Toy/NoAccountLink");
                openMessage.OnConfirmAction = () => { ShowAccountMenu(); };
                openMessage.OnCancelAction = () =>
                {

                };
                openMessage.Dispatch();
            }
        }

        [Handler]
        public void OnShowToyBanner(ShowToyBanner msg)
        {
            ShowBanner(msg.groupCode);
        }

        /// <summary>
        /// The group code is sent as a string; login success and maintenance failure both show
        /// group 1.
        /// </summary>
        public void ShowBanner(int groupCode)
        {
            npa.ShowBanner(groupCode.ToString(), this);
        }

        public void AddCsInfo(string key, string value)
        {
            csInfo.AddOrUpdate(key, value);
        }

        /// <summary>
        /// Ignored for an empty coupon, on iPhone, and when the server user is not loaded. On error
        /// the message is split on ':' and the second part picks a translation key, so a message
        /// such as "E:Used" looks up Text/CouponError/Used; with no colon, or an empty translation,
        /// no dialog is shown.
        /// </summary>
        [Handler]
        private void OnInputCoupon(ZenviRen.UI.Modal.InputCouponPopup.InputCoupon msg)
        {
            if (msg.Coupon.IsNullOrEmpty())
            {
                return;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return;
            }

            RPCModule rpcModule = GameSystem.FindModule<RPCModule>();
            ServerDataModule serverDataModule = GameSystem.FindModule<ServerDataModule>();

            if (rpcModule == null)
                return;

            if (serverDataModule == null)
                return;

            if (serverDataModule.User == null)
                return;

            if (serverDataModule.UserName.IsNullOrEmpty())
                return;

            rpcModule.Account.ReceiveTenCouponItemAsync(NpToken, msg.Coupon, (ret) =>
            {
                var message = new OpenDialogueMessage();
                message.Description = LocalizationDataRepository.TranslateText("Text/Coupon/Success");
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                message.OnConfirmAction = () =>
                {
                    // Confirming the success dialog closes every open popup, not just this dialog.
                    new ModalModule.CloseAllPopup().Dispatch();
                };
                message.Dispatch();
            }, (error) =>
            {
                string[] couponSplit = error.msg.Split(':');

                if (couponSplit.Length < 2)
                {
                    return;
                }

                string CouponMsg = LocalizationDataRepository.TranslateText(string.Format("Text/CouponError/{0}", couponSplit[1]));

                if (CouponMsg.IsNullOrEmpty())
                {
                    return;
                }

                var message = new OpenDialogueMessage();
                message.Description = CouponMsg;
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                message.Dispatch();
            });
        }



        [Handler]
        public void OnBillingRetoreRequest(BillingRetoreRequest msg)
        {
            BillingRetore();
        }

        /// <summary>
        /// Each item's ToyProductId gets the store prefix before the query, and the item list
        /// replaces RequestProducts so the result can match prices back to items. An empty list
        /// returns before either happens, leaving the previous list in place.
        /// </summary>
        [Handler]
        public void OnBillingRequestProducts(BillingRequestProducts msg)
        {
            List<string> purchaseList = new List<string>();

            if (msg.RequestProducts.IsEmpty())
            {
                return;
            }

            foreach (var data in msg.RequestProducts)
            {
                purchaseList.Add("com.nexon.melvezo.marvelbattlelines_" + data.ShopItemData.ToyProductId);
                StampDebugLog($"ToyProductId {"com.nexon.melvezo.marvelbattlelines_" + data.ShopItemData.ToyProductId}");
            }

            RequestProducts.Clear();

            RequestProducts = msg.RequestProducts;

            npa.BillingRequestProducts(purchaseList, this);
        }

        /// <summary>
        /// Needs a product id plus both localized name and price; without either text nothing
        /// happens and no input block is set. Otherwise shop input is blocked and the settlement
        /// dialog requested; the failure paths of the policy, payment and restore results dispatch
        /// DisableInputBlock.
        /// </summary>
        [Handler]   
        public void OnCheckBillingPolicy(CheckBillingPolicy msg)
        {
            if (msg.productId.IsNullOrEmpty())
            {
                return;
            }

            if (!msg.itemLocalName.IsNullOrEmpty()&&!msg.itemLocalPrice.IsNullOrEmpty())
            {
                StampDebugLog("OnCheckBillingPolicy");
                ZenviRen.UI.Shop.ShopUI.EnableInputBlock inputBlockmsg = new ZenviRen.UI.Shop.ShopUI.EnableInputBlock();
                inputBlockmsg.Dispatch();
                npa.ShowSettlementFund(msg.itemLocalName, msg.itemLocalPrice, msg.productId, this);
            }
        }

        /// <summary>
        /// productId arrives without the store prefix and must match a ToyProductId in
        /// RequestProducts, otherwise the payment is dropped with no message. ShopModule decides
        /// whether the item can be bought; only then is the payment info built with the prefixed id
        /// and the user meta.
        /// </summary>
        void BillingPayment(string productId)
        {
            if (productId.IsNullOrEmpty())
                return;

            ShopItemUIData data = RequestProducts.Find(td => td.ShopItemData.ToyProductId == productId);
            if (data == null)
                return;

            shopModule.CheckBuyableItem(data.ShopItemData.Name
                , () => {
                    NPA.NXPPaymentInfo info = new NXPPaymentInfo("com.nexon.melvezo.marvelbattlelines_" + productId);

                    Dictionary<String, String> meta = new Dictionary<string, string>();
                    // Nickname, Npsn and NpToken come from the last login and SetUserInfo, so they
                    // are empty before a finished login.
                    meta.Add("nickName", UserName);
                    meta.Add("npsn", Npsn);
                    meta.Add("npsntoken", NpToken);

                    info.Meta = meta;

                    Dictionary<String, String> payload = new Dictionary<string, string>();
                    payload.Add("payloadKey", "payloadValue");
                    info.ServicePayload = payload;

                    info.CharacterId = UserName;

                    npa.BillingPayment(info, this);
                    StampDebugLog($"npa.BillingPayment {productId}");
                }
                , (failReason) => {
                    // When ShopModule rejects the item, a red purchase-cancel dialog is shown and
                    // the reason is only logged.
                    OpenDialogueMessage message = new OpenDialogueMessage();

                    message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/PurchaseCancel");

                    message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                    message.Color = FrameColor.Red;
                    message.Dispatch();

                    StampDebugLog($"CheckBuyableItem Fail: {failReason}"); });
        }
        /// <summary>
        /// Ends the login chain by resetting authStep and logined so OnStartToy can run again.
        /// Maintenance code -9 shows banner group 1 and a red notice with no retry; the incorrect
        /// Google account error retries at once through StartToy; every other error shows a dialog
        /// whose confirm dispatches StartToy.
        /// </summary>
        void LoginFailed(NPResult npResult, NPErrorCode errCode)
        {
            StampDebugLog($"ToyModule.LoginFailed: {errCode}");

            authStep = AuthStep.None;

            logined = false;

            if (npResult.errorCode == MAINTENANCE_ERROR_CODE)
            {
                ShowBanner(1);

                OpenDialogueMessage message = new OpenDialogueMessage();

                message.Description = LocalizationDataRepository.TranslateText("Text/MainUI/NoticeBoardCanvas/ConnectionErrorCanvas/Panel/Text/143F6732");

                message.Color = FrameColor.Red;
                message.Dispatch();
                return;
            }

            if (errCode == NPErrorCode.NPErrorCode_NXP_INCORRECT_GOOGLE_ACCOUNT_BY_SIGN_IN_FAILED)
            {
                var msg = new StartToy();
                msg.force = false;
                msg.Dispatch();
                return;
            }

            OpenDialogueMessage cmessage = new OpenDialogueMessage();

            cmessage.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/RetryLogin");
            cmessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
            cmessage.OnConfirmAction = ()=> { var message = new StartToy();
                message.force = false;
                message.Dispatch(); };
            cmessage.Dispatch();
        }

        /// <summary>
        /// Single entry point for SDK results; the raw integer code is cast to NPErrorCode and
        /// passed with the result. The five login tags go to the account-link handler while
        /// isConnectAccount is set and to the login handler otherwise; CheckBillingPolicy and
        /// SettlementFund share one handler; tags not listed dispatch UnknownResultReceived.
        /// </summary>
        public void OnResult(NPResult npResult)
        {
            NPErrorCode errCode = NPErrorCode.NPErrorCode_Success;
            {
                errCode = (NPErrorCode)npResult.errorCode;

                var requestTag = npResult.requestTag;
                switch (requestTag)
                {
                    case NPRequestTypeTag.NPRequestTypeToyLoginTypeGuest:
                    case NPRequestTypeTag.NPRequestTypeToyLoginTypePassport:
                    case NPRequestTypeTag.NPRequestTypeToyLoginTypeNxp:
                    case NPRequestTypeTag.NPRequestTypeToyLoginTypeGooglePlus:
                    case NPRequestTypeTag.NPRequestTypeToyLoginTypeGameCenter:
                        if (isConnectAccount)
                            OnConnectAccountResult(npResult, errCode);
                        else
                            OnLoginResult(npResult, errCode);
                        break;
                    case NPRequestTypeTag.NPRequestTypeEnterToy:
                        OnEnterToyResult(npResult, errCode);
                        break;
                    case NPRequestTypeTag.NPRequestTypeGetUserInfo:
                        OnGetUserInfoResult(npResult, errCode);
                        break;
                    case NPRequestTypeTag.NPRequestTypeLogout:
                        OnLogoutResult(npResult, errCode);
                        break;
                    case NPRequestTypeTag.NPRequestTypeMemberWithdraw:
                        OnUnregisterResult(npResult, errCode);
                        break;
                    case NPRequestTypeTag.NPRequestTypeAlreadyLogined:
                        OnConnectAccountResult(npResult, errCode);
                        break;
                    case NPRequestTypeTag.NPRequestTypeBillingRequestProducts:
                        OnBillingRequestProductsResult(npResult, errCode);
                        break;
                    case NPRequestTypeTag.NPRequestTypeCheckBillingPolicy:
                    case NPRequestTypeTag.NPRequestTypeSettlementFund:
                        OnCheckBillingPolicyResult(npResult, errCode);
                        break;
                    case NPRequestTypeTag.NPRequestTypeBillingPayment:
                        OnBillingPaymentResult(npResult, errCode);
                        break;
                    case NPRequestTypeTag.NPRequestTypeBillingRestore:
                        OnBillingRestoreResult(npResult, errCode);
                        break;
                    case NPRequestTypeTag.NPRequestTypeGetAdvertisingId:
                        OnGetAdidResult(npResult, errCode);
                        break;
                    case NPRequestTypeTag.NPRequestTypeGameServiceClosed:
                        OnGameServiceClosedResult(npResult, errCode);
                        break;
                    default:
                        OnUnknownResultReceived(npResult, errCode);
                        break;
                }
            }
        }

        /// <summary>
        /// Matches the play guide, member center and web tags but takes no action for any of them.
        /// </summary>
        public void OnActionPerformedResult(NPResult npResult)
        {
            {
                var requestTag = npResult.requestTag;
                switch (requestTag)
                {
                    case NPRequestTypeTag.NPRequestTypeShowToyPlayGuide:
                    case NPRequestTypeTag.NPRequestTypeShowMemberCenter:
                        break;
                    case NPRequestTypeTag.NPRequestTypeShowWeb:
                        break;
                }
            }
        }

        /// <summary>
        /// Success marks the service entered and fetches user info; an auth crash error also marks
        /// it entered and falls back to Login(); any other code ends in LoginFailed.
        /// </summary>
        void OnEnterToyResult(NPResult npResult, NPErrorCode errCode)
        {
            StampDebugLog($"ToyModule.OnEnterToyResult: {authStep} / {errCode}");

            if (errCode == NPErrorCode.NPErrorCode_Success)
            {
                StampDebugLog($"errCode == NPErrorCode.Success");
                isToyEntered = true;
                npa.GetUserInfo(this);
                return;
            }

            if (npa.isAuthCrashError(npResult.errorCode))
            {
                StampDebugLog($"npa.isAuthCrashError(npResult.errorCode) : {npResult.errorCode}");
                isToyEntered = true;
                Login();
                return;
            }

            StampDebugLog($"LoginFailed : {npResult.errorCode}");
            LoginFailed(npResult, errCode);
        }

        /// <summary>
        /// A network-disconnected code hands off to npa.ResolveAlreadyLoginedUser and leaves
        /// authStep as it is. Success and account-already-linked both continue to GetUserInfo;
        /// user-changed calls npa.RecoverUser; other errors end in LoginFailed.
        /// </summary>
        void OnLoginResult(NPResult npResult, NPErrorCode errCode)
        {
            StampDebugLog($"ToyModule.OnLoginResult: {authStep} / {errCode} / {npResult.resultJson.ToString()}");

            if (errCode == NPErrorCode.NPErrorCode_Login_Network_Disconnected)
            {
                npa.ResolveAlreadyLoginedUser(this);
                return;
            }

            if (errCode != NPErrorCode.NPErrorCode_Success && errCode != NPErrorCode.NPErrorCode_NXP_ACCOUNT_ALREADY_LINKED)
            {
                if (errCode == NPErrorCode.NPErrorCode_NXP_USER_CHANGED)
                {
                    npa.RecoverUser(this);
                    return;
                }

                LoginFailed(npResult, errCode);
                return;
            }
            npa.GetUserInfo(this);
        }

        /// <summary>
        /// Last step of the login chain. On success it reads the ids from the result JSON, shows
        /// banner group 1, reinitializes push, records push agreement, sets the ads user id and
        /// dispatches LoginFinished before the tracking and funnel reports. On failure an auth
        /// crash error restarts through Login(), and any other code goes to LoginFailed.
        /// </summary>
        void OnGetUserInfoResult(NPResult npResult, NPErrorCode errCode)
        {
            StampDebugLog($"ToyModule.OnGetUserInfoResult: {authStep} {errCode}");

            if (errCode == NPErrorCode.NPErrorCode_Success)
            {
                logined = true;

                Npsn = npResult.resultJson["result"]["npsn"].Value;
                NpToken = npResult.resultJson["result"]["npToken"].Value;

                NpUserName = npResult.resultJson["result"]["npsnUserInfo"]["name"].Value;

                NpaCode = npResult.resultJson["result"]["npaCode"].Value;


                StampDebugLog($"ToyModule.NPSN: {Npsn}");
                StampDebugLog($"ToyModule.NpaCode: {NpaCode}");

                ShowBanner(1);

                npa.pushInit(this, SenderId);

                // Only a pushAgree of 1 sets Tapjoy cohort variable 5 to "agree"; any other value,
                // including a missing field that reads as 0, sets "disagree".
                var pushAgree = npResult.resultJson["result"]["pushAgree"].AsInt;
                if (pushAgree == 1)
                {
                    TapjoyUnity.Tapjoy.SetUserCohortVariable(5, "agree");
                }
                else
                {
                    TapjoyUnity.Tapjoy.SetUserCohortVariable(5, "disagree");
                }

                com.nexon.mpub.NXAds.instance.setUserId(NpaCode);
                PlayerPrefs.Save();

                var dispatchMsg = new LoginFinished();
                dispatchMsg.ErrorCode = errCode;
                dispatchMsg.Result = npResult;
                // Step is copied before authStep is reset on the next line, so the message keeps
                // how this login began.
                dispatchMsg.Step = authStep;
                dispatchMsg.DispatchResult(true);
                authStep = AuthStep.None;

                var zenmetixMessage = new ZENMETIXTrackingEvent();
                zenmetixMessage.eventName = "NPSN Creation";
                zenmetixMessage.Dispatch();


                var report = new ReportFunnelMessage();
                report.FunnelInfo = "04_NPSN_Complete";
                report.Dispatch();
            }
            else
            {
                if (npa.isAuthCrashError(npResult.errorCode))
                {
                    Login();
                }
                else
                {
                    LoginFailed(npResult, errCode);
                }
            }
        }

        /// <summary>
        /// Clears isConnectAccount first so later login results route normally again, and always
        /// dispatches ConnectAccountFinished. Code 99999 stops there with no dialog. On success,
        /// result type 1 fetches user info and type 2 deletes local duel data and asks to
        /// reconnect; other types do nothing. Other errors show the link-failed dialog.
        /// </summary>
        void OnConnectAccountResult(NPResult npResult, NPErrorCode errCode)
        {
            isConnectAccount = false;

            var finishedMsg = new ConnectAccountFinished();
            finishedMsg.ErrorCode = errCode;
            finishedMsg.Result = npResult;
            finishedMsg.DispatchResult(errCode == NPErrorCode.NPErrorCode_Success);

            if (errCode == (NPErrorCode)99999)
            {
                return;
            }

            if (errCode == NPErrorCode.NPErrorCode_Success)
            {
                var loginResultType = npResult.resultJson["result"]["loginResultType"].AsInt;

                switch (loginResultType)
                {
                    case 1: //NXPLoginResultType.NXPLoginResultTypeLink
                    {
                        npa.GetUserInfo(this);
                        break;
                    }
                    case 2: //NXPLoginResultType.NXPLoginResultTypeChange
                    {
                        // Local duel data is removed before the dialog, since confirming it calls
                        // Reconnect and restarts the app under the changed account.
                        ZenviRen.DuelSnapshot.DeleteData();

                        var message = new OpenDialogueMessage();
                        message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/ChangeAccountInfo");
                        message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                        message.OnConfirmAction = () => { Reconnect(); };
                        message.Color = FrameColor.Red;
                        message.Dispatch();

                        break;
                    }
                }
            }
            else
            {
                var message = new OpenDialogueMessage();
                message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/AccountLinkFailed");
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                message.Dispatch();
            }
        }

        /// <summary>
        /// An auth crash error counts as success as well. On success it deletes the duel snapshot,
        /// unregisters the tutorial module and asks the player to confirm, which calls Reconnect; a
        /// failure is only logged.
        /// </summary>
        void OnLogoutResult(NPResult npResult, NPErrorCode errCode)
        {
            bool isSuccess = (errCode == NPErrorCode.NPErrorCode_Success || npa.isAuthCrashError((int)errCode));

            LogoutFinished msg = new LogoutFinished();
            msg.ErrorCode = errCode;
            msg.Result = npResult;
            msg.DispatchResult(isSuccess);

            if (isSuccess)
            {
                ZenviRen.DuelSnapshot.DeleteData();
                GameSystem.UnregisterModule<ZenviRen.TutorialModule>();

                OpenDialogueMessage message = new OpenDialogueMessage();

                message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/SelectAccount");
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                message.OnConfirmAction = () => { Reconnect(); };
                message.Color = FrameColor.Red;
                message.Dispatch();
            }
            else
            {
                StampDebugLog($"Logout Fail: {errCode}\n{npResult.resultJson}");
            }
        }
        /// <summary>
        /// On SDK success it calls the server Withdraw only when the RPC module, server data, user
        /// and user name are all present, then in every success case shows the red dialog that
        /// leads to Reconnect. A failure is only logged.
        /// </summary>
        void OnUnregisterResult(NPResult npResult, NPErrorCode errCode)
        {
            if (errCode != NPErrorCode.NPErrorCode_Success)
            {
                StampDebugLog($"Unregister Fail: {errCode}\n{npResult.resultJson}");
                return;
            }

            RPCModule rpcModule = GameSystem.FindModule<RPCModule>();
            ServerDataModule serverDataModule = GameSystem.FindModule<ServerDataModule>();

            if (rpcModule != null)
            {
                if (serverDataModule != null)
                {
                    if (serverDataModule.User != null)
                    {
                        if (!serverDataModule.UserName.IsNullOrEmpty())
                        {
                            rpcModule.Account.Withdraw();

                            StampDebugLog($"OnUnregisterResult Fail: {serverDataModule.UserName}");
                        }
                    }
                }
            }

            OpenDialogueMessage message = new OpenDialogueMessage();
            message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/SelectAccount");
            message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
            message.OnConfirmAction = () => { Reconnect(); };
            message.Color = FrameColor.Red;
            message.Dispatch();
        }

        void OnGameServiceClosedResult(NPResult npResult, NPErrorCode errCode)
        {
            var msg = new GameServiceClosed();
            {
                msg.ErrorCode = errCode;

                msg.Result = npResult;
                msg.DispatchResult(errCode == NPErrorCode.NPErrorCode_Success);
            }
        }

        void OnUnknownResultReceived(NPResult npResult, NPErrorCode errCode)
        {
            StampDebugLog($"ToyModule.OnUnknownResultReceived: {errCode} / {npResult.requestTag}");
            var msg = new UnknownResultReceived();
            msg.ErrorCode = errCode;
            msg.Result = npResult;
            msg.DispatchResult(errCode == NPErrorCode.NPErrorCode_Success);
        }

        /// <summary>
        /// Clears the four SDK ids, resets server data and reloads the DB, clears logined, then
        /// restarts through RestartManager. Reached from the confirm action after logout,
        /// withdrawal or an account change.
        /// </summary>
        public void Reconnect()
        {
            NpToken = string.Empty;
            NpaCode = string.Empty;
            NpUserName = string.Empty;
            Npsn = string.Empty;

            ResetUser();
            logined = false;
            IxmeZa.RestartManager.Restart();
        }

        private void ResetUser()
        {
            var serverDataMod = GameSystem.FindModule<ServerDataModule>();
            if (serverDataMod != null)
            {
                serverDataMod.Reset();
            }
            // The pre- and post-asset-bundle DB init run in this order, as during the normal asset
            // bundle setup.
            DB.PreAssetBundleInit();
            DB.PostAssetBundleInit();
        }

        /// <summary>
        /// On success each returned product becomes a ProductInfo. Valid ones with a positive price
        /// are stored in ToyProductDic and, when a requested shop item matches, copied into its
        /// price fields, after which the item is refreshed with Invoke. A pending Tapjoy purchase
        /// then continues to CheckBillingPolicy. The Tapjoy flag and product are cleared on every
        /// path.
        /// </summary>
        void OnBillingRequestProductsResult(NPResult npResult, NPErrorCode errCode)
        {
            if (errCode != NPErrorCode.NPErrorCode_Success)
            {
                ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage message = new ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage();
                
                message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/ProductQueryFailed");
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                message.Dispatch();

                StampDebugLog($"OnBillingRequestProductsResult errCode {errCode}");
            }
            else
            {
                SimpleJSON.JSONArray products = (SimpleJSON.JSONArray)npResult.resultJson["result"]["products"];
                for (int idx = 0; idx < products.Count; ++idx)
                {
                    ProductInfo productInfo = new ProductInfo();
                    SimpleJSON.JSONNode product = products[idx];

                    productInfo.valid = product["valid"].AsInt;

                    productInfo.productId = product["productId"].Value;
                    productInfo.localizedPrice = product["localizedPrice"].Value;
                    productInfo.localizedTitle = product["localizedTitle"].Value;
                    productInfo.priceCurrencyCode = product["priceCurrencyCode"].Value;
                    productInfo.priceAmountMicros = product["priceAmountMicros"].AsLong;
                    productInfo.localizedDescription = product["localizedDescription"].Value;

                    StampDebugLog($"productId{productInfo.productId} / localizedPrice {productInfo.localizedPrice} / priceCurrencyCode {productInfo.priceCurrencyCode} / priceAmountMicros {productInfo.priceAmountMicros} / title {productInfo.localizedTitle}/ desc {productInfo.localizedDescription}");

                    // A shop item matches when the prefix plus its ToyProductId equals the store
                    // id returned in the result.
                    var data = RequestProducts.Find(td => "com.nexon.melvezo.marvelbattlelines_" + td.ShopItemData.ToyProductId == productInfo.productId);
                    if (productInfo.priceAmountMicros > 0 &&  productInfo.valid > 0)
                    {
                        // Integer division drops the fraction, so 4,990,000 micros becomes 4; that
                        // whole number is both TrackPrice and the shop item's ShopPrice.
                        long priceAmountMicrosToInt = (productInfo.priceAmountMicros / 1000000);
                        productInfo.TrackPrice = priceAmountMicrosToInt;

                        DictionaryExtMethod.AddOrUpdate(ToyProductDic, productInfo.productId, productInfo);

                        if (data != null)
                        {

                            data.ShopItemData.ShopPrice = (int)priceAmountMicrosToInt;
                            data.ShopItemData.ToyLocalPrice = productInfo.localizedPrice;
                            data.ShopItemData.ShopPriceType = productInfo.priceCurrencyCode;

                            data.Invoke();
                        }
                    }
                }

                if (this.isTapJoyPurchaseTouch)
                {
                    if (this.ToyProductDic.ContainsKey(this.TapJoyBannerPurchase))
                    {
                        // The pending Tapjoy purchase continues only when the reply held exactly
                        // one product, as a query for that single product does.
                        if (products.Count == 1)
                        {
                            var checkBillingPolicyMsg = new CheckBillingPolicy();
                            checkBillingPolicyMsg.productId = ToyProductDic[TapJoyBannerPurchase].productId.Replace("com.nexon.melvezo.marvelbattlelines_", string.Empty);
                            checkBillingPolicyMsg.itemLocalName = ToyProductDic[TapJoyBannerPurchase].localizedTitle;
                            checkBillingPolicyMsg.itemLocalPrice = ToyProductDic[TapJoyBannerPurchase].localizedPrice;
                            
                            checkBillingPolicyMsg.Dispatch();
                        }
                    }
                }
            }

            this.isTapJoyPurchaseTouch = false;

            this.TapJoyBannerPurchase = string.Empty;

        }
        /// <summary>
        /// Shared by the CheckBillingPolicy and SettlementFund tags. Code 10102 shows the
        /// purchase-cancel text and other errors the query-failed text, and both release the shop
        /// input block. Success reads productId from the result and continues to BillingPayment.
        /// </summary>
        void OnCheckBillingPolicyResult(NPResult npResult, NPErrorCode errCode)
        {
            if (errCode != NPErrorCode.NPErrorCode_Success)
            {
                ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage message = new ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage();

                if ((int)errCode == 10102)
                {
                    message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/PurchaseCancel");
                }
                else
                {
                    message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/ProductQueryFailed");
                }
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                message.Dispatch();

                StampDebugLog(errCode.ToString());
                ZenviRen.UI.Shop.ShopUI.DisableInputBlock disableBlock = new ZenviRen.UI.Shop.ShopUI.DisableInputBlock();
                disableBlock.Dispatch();
            }
            else
            {
                var productId = npResult.resultJson["result"]["productId"].Value;
                BillingPayment(productId);
            }

            StampDebugLog($"OnCheckBillingPolicy errCode {errCode}");
        }
        /// <summary>
        /// Checked in this order: the two NPSN mismatch codes start BillingRetore and return; the
        /// irregular-information code, PURCHASE_LIMIT and any other error each show a dialog and
        /// release the input block. On success only the first transaction is read, and state 35
        /// sends its productId and stampToken to RequestBuyInAppPurchase; any other state shows
        /// query-failed.
        /// </summary>
        void OnBillingPaymentResult(NPResult npResult, NPErrorCode errCode)
        {
            StampDebugLog($"OnBillingPaymentResult errCode {errCode}");

            if (errCode == NPErrorCode.NPErrorCode_NPSNUserIsNotSame || errCode == NPErrorCode.NPErrorCode_NPSNUserIsNotSameByPopUpReLogin)
            {
                BillingRetore();
                return;
            }
            else if (errCode == NPErrorCode.NPErrorCode_BillingPayment_CheckBillingPolicy_InitialState_Fail_IrregularMyInformation)
            {
                ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage message = new ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage();
                message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/PurchaseCancel");
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                message.Dispatch();
                StampDebugLog(errCode.ToString());
                ZenviRen.UI.Shop.ShopUI.DisableInputBlock disableBlock = new ZenviRen.UI.Shop.ShopUI.DisableInputBlock();
                disableBlock.Dispatch();
                return;
            }
            else if ((int)errCode == PURCHASE_LIMIT)
            {
                ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage message = new ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage();
                message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/PurchaseLimit");
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                message.Dispatch();
                StampDebugLog(errCode.ToString());
                ZenviRen.UI.Shop.ShopUI.DisableInputBlock disableBlock = new ZenviRen.UI.Shop.ShopUI.DisableInputBlock();
                disableBlock.Dispatch();
                return;
            }

            if (errCode != NPErrorCode.NPErrorCode_Success)
            {
                ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage message = new ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage();
                message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/ProductQueryFailed");
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                message.Dispatch();
                StampDebugLog(errCode.ToString());
                ZenviRen.UI.Shop.ShopUI.DisableInputBlock disableBlock = new ZenviRen.UI.Shop.ShopUI.DisableInputBlock();
                disableBlock.Dispatch();
            }
            else
            {
                SimpleJSON.JSONArray purchaseArray = (SimpleJSON.JSONArray)npResult.resultJson["result"]["billingTransactions"];

                var purchaseData = purchaseArray[0];

                int state = purchaseData["state"].AsInt;

                if (state == 35)
                {
                    string productId = purchaseData["productId"].Value;

                    string stampToken = purchaseData["stampToken"].Value;

                    string servicePayload = purchaseData["servicePayload"].Value;

                    RequestBuyInAppPurchase(productId, stampToken);
                }
                else
                {
                    ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage message = new ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage();
                    message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/ProductQueryFailed");
                    message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                    message.Dispatch();
                    StampDebugLog(errCode.ToString());
                    ZenviRen.UI.Shop.ShopUI.DisableInputBlock disableBlock = new ZenviRen.UI.Shop.ShopUI.DisableInputBlock();
                    disableBlock.Dispatch();
                }
            }
        }

        /// <summary>
        /// Each transaction with state 35 is sent to the server purchase call, and each other state
        /// shows a query-failed dialog and releases input, so one restore can produce several
        /// requests or dialogs. An empty transaction array does nothing.
        /// </summary>
        void OnBillingRestoreResult(NPResult npResult, NPErrorCode errCode)
        {
            if (errCode != NPErrorCode.NPErrorCode_Success)
            {
                ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage message = new ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage();

                message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/ProductRecoveryFailed");
                message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                message.Dispatch();

                StampDebugLog(errCode.ToString());
                ZenviRen.UI.Shop.ShopUI.DisableInputBlock disableBlock = new ZenviRen.UI.Shop.ShopUI.DisableInputBlock();
                disableBlock.Dispatch();
            }
            else
            {
                SimpleJSON.JSONArray purchaseArray = npResult.resultJson["result"]["billingTransactions"].AsArray;

                int purchaseIndex = 0;

                if (purchaseArray.Count > 0)
                {
                    while (purchaseIndex < purchaseArray.Count)
                    {
                        var purchaseData = purchaseArray[purchaseIndex];

                        int state = purchaseData["state"].AsInt;

                        if (state == 35)
                        {
                            string productId = purchaseData["productId"].Value;

                            string stampToken = purchaseData["stampToken"].Value;

                            string servicePayload = purchaseData["servicePayload"].Value;

                            RequestBuyInAppPurchase(productId, stampToken);
                        }
                        else
                        {
                            ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage message = new ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage();
                            message.Description = LocalizationDataRepository.TranslateText("Text/Popup/Toy/ProductQueryFailed");
                            message.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
                            message.Dispatch();
                            StampDebugLog(errCode.ToString());
                            ZenviRen.UI.Shop.ShopUI.DisableInputBlock disableBlock = new ZenviRen.UI.Shop.ShopUI.DisableInputBlock();
                            disableBlock.Dispatch();
                        }

                        purchaseIndex++;
                    }
                }
            }
        }
        /// <summary>
        /// Android reports Google Play Store and every other platform Apple App Store. When the
        /// product id is found in ToyProductDic, the tracking calls and the price and currency come
        /// from it; otherwise the server call gets price 0 and an empty currency, and nothing is
        /// tracked.
        /// </summary>
        public void RequestBuyInAppPurchase(string productId, string stampToken)
        {
            Int64 buyPrice = 0;
            string currency = string.Empty;
            string storeType = string.Empty;

            if (Application.platform == RuntimePlatform.Android)
            {
                storeType = "Google Play Store";
            }
            else
            {
                storeType = "Apple App Store";
            }

            if (ToyProductDic.ContainsKey(productId))
            {
                var firstpurchaseMsg = new ZENMETIXTrackingEvent();
                firstpurchaseMsg.eventName = "First purchase";
                firstpurchaseMsg.Dispatch();

                // The trackers get whole units from TrackPrice while the server gets the full
                // micros, so a 4,990,000-micro product tracks 4 and sends 4990000.
                com.nexon.mpub.NXAds.instance.trackingPurchase(productId, ToyProductDic[productId].TrackPrice, ToyProductDic[productId].priceCurrencyCode);
                Tapjoy.TrackPurchase(productId, ToyProductDic[productId].priceCurrencyCode, ToyProductDic[productId].TrackPrice, null);
                currency = ToyProductDic[productId].priceCurrencyCode;
                buyPrice = ToyProductDic[productId].priceAmountMicros;
            }

            shopModule.BuyInAppPurchase(stampToken, productId, buyPrice, storeType, 0, currency, CountryCode, ()=>{ StampDebugLog($"Buy OK {productId}"); }, (string failReason) => { StampDebugLog($"Buy FAIL {failReason}"); });
        }

        [Handler]
        void OnBuyShopItem(ShopMessage.BuyShopItem msg)
        {
            // Only items priced in Gem send the premium-currency event; every other price type is
            // ignored here.
            var itemData = msg.ShopItemUIData.ShopItemData;

            if(itemData != null)
            {
                if(itemData.ShopPriceType == "Gem")
                {
                    var nexonAnalyticMsg = new ZENMETIXTrackingEvent();
                    nexonAnalyticMsg.eventName = "Premium currency spend";
                    nexonAnalyticMsg.Dispatch();
                }
            }
        }

        /// <summary>
        /// Only a successful reply sets ADID; a failure leaves the earlier value.
        /// </summary>
        void OnGetAdidResult(NPResult npResult, NPErrorCode errCode)
        {
            if (errCode == NPErrorCode.NPErrorCode_Success)
            {
                ADID = npResult.resultJson["result"]["adId"].Value;
                StampDebugLog($"ADID {ADID}");
            }
        }

        /// <summary>
        /// Forwards each push notification received by the SDK as a NotificationReceived message
        /// with the raw JSON.
        /// </summary>
        public void OnRecvNotification(JSONNode recvNotification)
        {
            var msg = new NotificationReceived();
            msg.ReceiveNotification = recvNotification;
            msg.Dispatch();
        }

        /// <summary>
        /// Schedules one push per day for seven days, each with its own key type+i, starting
        /// afterPushDays from today at hour:min. Each key is cancelled before being set, so a
        /// repeat call replaces the week. Example: Free200GoldWeekly (21) with afterPushDays 1 sets
        /// keys 21 to 27 for tomorrow and the six days after it.
        /// </summary>
        void AddLocalPush7Days(LocalPushType type, string message, int hour, int min, int afterPushDays)
        {
            DateTime now = DateTime.Now;

            int localPushType = (int)type;


            for (int i = 0; i < 7; i++)
            {
                int pushKey = localPushType + i;

                npa.cancelLocalPush(pushKey);


                DateTime pushDate = now.AddDays(i + afterPushDays);

                var notiTime = new NPNotificationTime(pushDate.Year, pushDate.Month, pushDate.Day, hour, min, 0);

                NPNotificationData notiData = new NPNotificationData(pushKey, message, string.Empty, notiTime, NPAccount.LOCAL_PUSH_TYPE_ON);

                npa.dispatchLocalPush(notiData);

                Debug.LogFormat("set push {0} {1}", type.ToString(), new DateTime(pushDate.Year, pushDate.Month, pushDate.Day, hour, min, 0));
            }
        }

        /// <summary>
        /// Empty message text schedules nothing. Request types and Free200GoldRequest pass only
        /// hour and min with LOCAL_PUSH_TYPE_AFTER; reward and weekly types use seven-day runs;
        /// challenge and arena types fire once at sendTime when allowed. Types not listed, such as
        /// ChallengeOpen, are ignored.
        /// </summary>
        [Handler]
        public void OnToyLocalPush(ToyLocalPush msg)
        {
            if (msg.pushMsg.IsNullOrEmpty())
                return;

            switch (msg.localPushType)
            {
                case LocalPushType.GuildCardRequest:
                case LocalPushType.SingleCardPackRequest:
                    {
                        // Cancelling the same key first leaves at most one pending push per
                        // request type.
                        npa.cancelLocalPush((int)msg.localPushType);

                        var notiTime = new NPNotificationTime(0, 0, 0, msg.hour, msg.min, 0);

                        NPNotificationData notiData = new NPNotificationData((int)msg.localPushType, msg.pushMsg, string.Empty, notiTime, NPAccount.LOCAL_PUSH_TYPE_AFTER);

                        npa.dispatchLocalPush(notiData);
                        break;
                    }
                case LocalPushType.AttendanceReward:
                case LocalPushType.SingleCardPackReward_1:
                case LocalPushType.SingleCardPackReward_2:
                    {
                        AddLocalPush7Days(msg.localPushType, msg.pushMsg, msg.hour, msg.min, 0);
                        break;
                    }
                case LocalPushType.ChallengeClose:
                case LocalPushType.ChallengeReward:
                    {
                        npa.cancelLocalPush((int)msg.localPushType);
                        DateTime sendTime = msg.sendTime;
                        if (CheckNotificationTimeEnable(msg.localPushType, sendTime) == true)
                        {
                            var notiTime = new NPNotificationTime(sendTime.Year, sendTime.Month, sendTime.Day, sendTime.Hour, sendTime.Minute, 0);

                            NPNotificationData notiData = new NPNotificationData((int)msg.localPushType, msg.pushMsg, string.Empty, notiTime, NPAccount.LOCAL_PUSH_TYPE_ON);

                            npa.dispatchLocalPush(notiData);
                        }
                        break;
                    }
                case LocalPushType.Free200GoldWeekly:
                    {
                        // Key 17 is Free200Gold_NoUse's value; it is cleared before the weekly run
                        // on keys 21 to 27 is set.
                        npa.cancelLocalPush(17);
                        AddLocalPush7Days(LocalPushType.Free200GoldWeekly, msg.pushMsg, msg.hour, msg.min, 0);
                        break;
                    }
                case LocalPushType.Free200GoldRequest:
                    {
                        npa.cancelLocalPush((int)msg.localPushType);

                        DateTime now = DateTime.Now;
                        // newPush serves only the quiet-hour check; the scheduled push itself uses
                        // msg.hour and msg.min. Example: at 19:30 newPush is 21:30, inside the 21
                        // to 23 window, so no push is set.
                        DateTime newPush = now.Add(new TimeSpan(2,0,0));//2시간 이후 푸시

                        if (CheckNotificationTimeEnable(msg.localPushType, newPush) == true)
                        {
                            var notiTime = new NPNotificationTime(0, 0, 0, msg.hour, msg.min, 0);

                            NPNotificationData notiData = new NPNotificationData((int)msg.localPushType, msg.pushMsg, string.Empty, notiTime, NPAccount.LOCAL_PUSH_TYPE_AFTER);

                            npa.dispatchLocalPush(notiData);
                            Debug.LogFormat("set push Free200GoldRequest {0}", newPush);
                        }

                        int dayAfter = 0;

                        // From 21:00 on, the weekly 9:00 run starts two days ahead, otherwise
                        // tomorrow; at 22:15 the first weekly push is at 9:00 two days later.
                        if(now.Hour>=21)
                        {
                            dayAfter = 2;
                        }
                        else
                        {
                            dayAfter = 1;
                        }

                        AddLocalPush7Days(LocalPushType.Free200GoldWeekly, msg.pushMsg, 9, 0, dayAfter);
                        break;
                    }
                case LocalPushType.RankingArenaClose:
                    {
                        npa.cancelLocalPush((int)msg.localPushType);
                        DateTime sendTime = msg.sendTime;
                        if (CheckNotificationTimeEnable(msg.localPushType, sendTime) == true)
                        {
                            var notiTime = new NPNotificationTime(sendTime.Year, sendTime.Month, sendTime.Day, sendTime.Hour, sendTime.Minute, 0);

                            NPNotificationData notiData = new NPNotificationData((int)msg.localPushType, msg.pushMsg, string.Empty, notiTime, NPAccount.LOCAL_PUSH_TYPE_ON);

                            npa.dispatchLocalPush(notiData);
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Free200GoldRequest is blocked for hours 21 and 22; the challenge close, challenge reward
        /// and arena close types are blocked from 0:00 to 7:59, so 7:59 returns false and 8:00
        /// true. Every other case returns true.
        /// </summary>
        bool CheckNotificationTimeEnable(LocalPushType type, DateTime time)
        {
            switch(type)
            {
                case LocalPushType.Free200GoldRequest:

                    if (time.Hour >= 21 && time.Hour < 23)
                        return false;
                    break;
            }

            if(type == LocalPushType.ChallengeClose || type == LocalPushType.ChallengeReward || type == LocalPushType.RankingArenaClose)
            {
                if (time.Hour >= 0 && time.Hour < 8)
                    return false;
            }

            return true;
        }

        [Handler]
        public void OnToyLocalPushCancel(ToyLocalPushCancel msg)
        {
            // Cancels only the key equal to the type value; for the seven-day types the keys
            // value+1 to value+6 stay scheduled.
            npa.cancelLocalPush((int)msg.localPushType);
        }

        /// <summary>
        /// Banner callbacks from the SDK are turned into game messages with no other handling here.
        /// </summary>
        public void OnBannerClick(string landInfo)
        {
            var msg = new BannerClicked();
            msg.LandInfo = landInfo;
            msg.Dispatch();
        }

        public void OnBannerFailed(NPResult npResult)
        {
            var msg = new BannerFailed();
            msg.Result = npResult;
            msg.Dispatch();
        }

        public void OnBannerDismiss()
        {
            var msg = new BannerDismissed();
            msg.Dispatch();
        }

        /// <summary>
        /// Subscribes to static Tapjoy events; every dispatch adds one more subscription, so after
        /// two dispatches each callback runs twice per event.
        /// </summary>
        [Handler]
        public void OnPreLoadTapjoyPlacement(PreLoadTapjoyPlacement msg)
        {
            TJPlacement.OnContentReady += HandlePlacementContentReady;
            TJPlacement.OnPurchaseRequest += HandlePurchaseRequest;
            StampDebugLog($"OnPreLoadTapjoyPlacement ");
        }
    }
}
