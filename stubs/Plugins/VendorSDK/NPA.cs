// Stands in for the publisher's TOY/NPA platform SDK (NPA: sign-in, push, coupons, billing): plain; signs nobody in by itself, billing answers unpaid; results come back on a later frame.
using System;
using System.Collections.Generic;
using SimpleJSON;

namespace NPA
{
    public enum NPLoginType
    {
        GUEST_ACCOUNT = 1,
        NPLoginTypeGuest = GUEST_ACCOUNT,
        NPLoginTypeGameCenter = 3,
        FACEBOOK_ACCOUNT = 101,
        GOOGLE_ACCOUNT = 103,
        GOOGLE_SERVICE = 104,
    }

    public enum NPErrorCode
    {
        NPErrorCode_Success = 0,
        NPErrorCode_Login_UserCanceled = 1001,
        NPErrorCode_Login_Network_Disconnected = 1002,
        NPErrorCode_Not_Logged_In = 1003,
        NPErrorCode_Network_Connect_Failed = 1101,
        NPERrorCode_SSL_Handshake_Failed = 1102,
        NPERrorCode_SSL_Verify_Failed = 1103,
        NPERrorCode_SSL_Pinning_Failed = 1104,
        NPERrorCode_SSL_No_Cert_Failed = 1105,
        NPErrorCode_NPSNUserIsNotSame = 2001,
        NPErrorCode_NPSNUserIsNotSameByPopUpReLogin = 2002,
        NPErrorCode_NXP_USER_CHANGED = 2101,
        NPErrorCode_NXP_ACCOUNT_ALREADY_LINKED = 2102,
        NPErrorCode_NXP_INCORRECT_GOOGLE_ACCOUNT_BY_SIGN_IN_FAILED = 2103,
        NPErrorCode_BillingPayment_UserCanceled = 3001,
        NPErrorCode_BillingPayment_CheckBillingPolicy_InitialState_Fail_IrregularMyInformation = 3002,
        NPErrorCode_Not_Supported = 9000,
    }

    public enum NPRequestTypeTag
    {
        NPRequestTypeNone = 0,
        NPRequestTypeToyLoginTypeGuest, NPRequestTypeToyLoginTypePassport, NPRequestTypeToyLoginTypeNxp,
        NPRequestTypeToyLoginTypeGooglePlus, NPRequestTypeToyLoginTypeGameCenter,
        NPRequestTypeEnterToy, NPRequestTypeGetUserInfo, NPRequestTypeLogout, NPRequestTypeMemberWithdraw,
        NPRequestTypeAlreadyLogined, NPRequestTypeBillingRequestProducts, NPRequestTypeCheckBillingPolicy,
        NPRequestTypeSettlementFund, NPRequestTypeBillingPayment, NPRequestTypeBillingRestore,
        NPRequestTypeGetAdvertisingId, NPRequestTypeGameServiceClosed,
        NPRequestTypeShowToyPlayGuide, NPRequestTypeShowMemberCenter, NPRequestTypeShowWeb,
        NPRequestTypeShowAchievement, NPRequestTypeShowLeaderBoard, NPRequestTypeUnlockAchievement, NPRequestTypeSubmitScore,
    }

    /// <summary>A locale; prints as its code, e.g. "en_US".</summary>
    public sealed class NPLocale
    {
        public static readonly NPLocale NPLocaleEn = new NPLocale("en_US"), NPLocaleKo = new NPLocale("ko_KR"),
            NPLocaleJa = new NPLocale("ja_JP"), NPLocaleEs = new NPLocale("es_ES"), NPLocaleZhtw = new NPLocale("zh_TW"),
            NPLocaleZhcn = new NPLocale("zh_CN"), NPLocaleDe = new NPLocale("de_DE"), NPLocaleFr = new NPLocale("fr_FR"),
            NPLocaleTh = new NPLocale("th_TH"), NPLocalePt = new NPLocale("pt_BR");
        readonly string code;
        NPLocale(string code) { this.code = code; }
        public override string ToString() => code;
    }

    /// <summary>A country, numbered by ISO 3166-1.</summary>
    public enum NPCountry { NPCountryUnknown = 0, NPCountryJapan = 392, NPCountryKorea = 410, NPCountryTaiwan = 158, NPCountryUnitedStates = 840 }

    public class NPResult
    {
        public int errorCode;
        public string errorText = "";
        public string errorDetail = "";
        public NPRequestTypeTag requestTag;
        public JSONNode resultJson = new JSONObject();

        public NPResult() { }
        public NPResult(NPRequestTypeTag tag, NPErrorCode code, JSONNode result = null)
        {
            requestTag = tag;
            errorCode = (int)code;
            errorText = code.ToString();
            var json = new JSONObject();
            json["errorCode"] = errorCode;
            json["errorText"] = errorText;
            json["result"] = result ?? new JSONObject();
            resultJson = json;
        }
    }

    public interface INPListener
    {
        void OnResult(NPResult npResult);
        void OnActionPerformedResult(NPResult npResult);
    }
    public interface INPRecvNotificationListener { void OnRecvNotification(JSONNode recvNotification); }
    public interface INPBannerListener
    {
        void OnBannerClick(string landInfo);
        void OnBannerFailed(NPResult npResult);
        void OnBannerDismiss();
    }
    public interface INPPlateListener { }

    public class NPOptions
    {
        public bool NgsmEnabled { get; private set; }
        public bool GoogleSignInInsteadOfGcidLogin { get; private set; }
        public List<NPLoginType> DefaultLoginTypeList { get; set; }
        public void setNgsmEnabled(bool enabled) => NgsmEnabled = enabled;
        public void setGoogleSignInInsteadOfGcidLogin(bool enabled) => GoogleSignInInsteadOfGcidLogin = enabled;
    }

    /// <summary>Customer-service details sent with help requests.</summary>
    public class NPCSInfo
    {
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public void AddOrUpdate(string key, string value) => Values[key] = value;
    }

    public class NXPPaymentInfo
    {
        public string ProductId { get; set; }
        public string CharacterId { get; set; }
        public Dictionary<string, string> ServicePayload { get; set; }
        public Dictionary<string, string> Meta { get; set; }
        public NXPPaymentInfo(string productId) { ProductId = productId; }
    }

    public class NPNotificationTime
    {
        public int Year, Month, Day, Hour, Minute, Second;
        public NPNotificationTime(int year, int month, int day, int hour, int minute, int second)
        { Year = year; Month = month; Day = day; Hour = hour; Minute = minute; Second = second; }
    }

    public class NPNotificationData
    {
        public int NotificationId;
        public string Message, Title;
        public NPNotificationTime Time;
        public int Type;
        public NPNotificationData(int notificationId, string message, string title, NPNotificationTime time, int type)
        { NotificationId = notificationId; Message = message; Title = title; Time = time; Type = type; }
    }

    /// <summary>
    /// The account client. Nobody is signed in unless a test calls SignInForTest; sign-in requests answer
    /// "cancelled", product queries list nothing buyable, payments answer unpaid unless a test calls ApprovePaymentsForTest.
    /// </summary>
    public class NPAccount
    {
        public const int LOCAL_PUSH_TYPE_ON = 0;
        public const int LOCAL_PUSH_TYPE_AFTER = 1;

        public static NPAccount Instance { get; } = new NPAccount();

        /// <summary>Name of the SDK's own GameObject in the scene.</summary>
        public readonly string GAMEOBJECT_NAME = "NPClient";

        NPLocale locale = NPLocale.NPLocaleEn;
        NPLoginType loginType = (NPLoginType)(-1);
        bool signedIn, gamePlatform, paymentsApproved;
        string npsn = "", npToken = "", userName = "";
        public NPOptions Options { get; private set; } = new NPOptions();
        public INPRecvNotificationListener NotificationListener { get; private set; }
        public string SenderId { get; private set; }
        public readonly Dictionary<int, NPNotificationData> LocalPushes = new Dictionary<int, NPNotificationData>();
        public readonly List<string> Funnels = new List<string>();
        public string LastShownWeb { get; private set; }

        // ---------------------------------------------------------------- test controls

        /// <summary>Signs a user in (a test's call; the SDK never does it by itself).</summary>
        public void SignInForTest(NPLoginType type, string npsn, string npToken, string name = "")
        {
            signedIn = true; loginType = type; this.npsn = npsn ?? ""; this.npToken = npToken ?? ""; userName = name ?? "";
        }

        /// <summary>Lets payments go through (a test's call); by default they answer unpaid.</summary>
        public void ApprovePaymentsForTest(bool approve) => paymentsApproved = approve;

        // ---------------------------------------------------------------- answers on a later frame

        static readonly Queue<Action> pending = new Queue<Action>();
        static bool hooked;

        static void Later(Action a)
        {
            if (!hooked) { hooked = true; UnityStandIn.Engine.AddFrameHook(Pump); }
            pending.Enqueue(a);
        }

        static void Pump()
        {
            int n = pending.Count;
            while (n-- > 0) pending.Dequeue()();
        }

        static void Answer(INPListener l, NPRequestTypeTag tag, NPErrorCode code, JSONNode result = null)
        {
            if (l == null) return;
            var r = new NPResult(tag, code, result);
            Later(() => l.OnResult(r));
        }

        static NPRequestTypeTag LoginTag(NPLoginType t) => t switch
        {
            NPLoginType.GUEST_ACCOUNT => NPRequestTypeTag.NPRequestTypeToyLoginTypeGuest,
            NPLoginType.NPLoginTypeGameCenter => NPRequestTypeTag.NPRequestTypeToyLoginTypeGameCenter,
            NPLoginType.GOOGLE_ACCOUNT or NPLoginType.GOOGLE_SERVICE => NPRequestTypeTag.NPRequestTypeToyLoginTypeGooglePlus,
            _ => NPRequestTypeTag.NPRequestTypeToyLoginTypeNxp,
        };

        // ---------------------------------------------------------------- account

        public NPLoginType GetLoginType() => signedIn ? loginType : (NPLoginType)(-1);
        public bool IsEnableGamePlatform() => gamePlatform;
        public void ConnectGamePlatform(INPListener listener) { }
        public void SetOptions(NPOptions options) => Options = options ?? new NPOptions();
        public void EnterToy(INPListener listener) => Answer(listener, NPRequestTypeTag.NPRequestTypeEnterToy, NPErrorCode.NPErrorCode_Success);
        public void Login(INPListener listener) => Login(signedIn ? loginType : NPLoginType.NPLoginTypeGuest, listener);
        public void Login(NPLoginType type, INPListener listener)
            => Answer(listener, LoginTag(type), signedIn && type == loginType ? NPErrorCode.NPErrorCode_Success : NPErrorCode.NPErrorCode_Login_UserCanceled);
        public void ResolveAlreadyLoginedUser(INPListener listener) => Answer(listener, NPRequestTypeTag.NPRequestTypeAlreadyLogined, NPErrorCode.NPErrorCode_Login_UserCanceled);
        public void RecoverUser(INPListener listener) => Answer(listener, LoginTag(loginType), NPErrorCode.NPErrorCode_Login_UserCanceled);
        public void ShowAccountMenu(INPListener listener) => Answer(listener, LoginTag(loginType), NPErrorCode.NPErrorCode_Login_UserCanceled);

        public void GetUserInfo(INPListener listener)
        {
            if (!signedIn) { Answer(listener, NPRequestTypeTag.NPRequestTypeGetUserInfo, NPErrorCode.NPErrorCode_Not_Logged_In); return; }
            var r = new JSONObject();
            r["npsn"] = npsn; r["npToken"] = npToken; r["npaCode"] = npsn;
            var info = new JSONObject(); info["name"] = userName;
            r["npsnUserInfo"] = info;
            r["pushAgree"] = 0;
            Answer(listener, NPRequestTypeTag.NPRequestTypeGetUserInfo, NPErrorCode.NPErrorCode_Success, r);
        }

        public void Logout(INPListener listener)
        {
            signedIn = false; loginType = (NPLoginType)(-1);
            Answer(listener, NPRequestTypeTag.NPRequestTypeLogout, NPErrorCode.NPErrorCode_Success);
        }

        public void UnregisterService(INPListener listener)
        {
            signedIn = false; loginType = (NPLoginType)(-1);
            Answer(listener, NPRequestTypeTag.NPRequestTypeMemberWithdraw, NPErrorCode.NPErrorCode_Success);
        }

        public bool isAuthCrashError(int errorCode) => false;

        public void setLocale(NPLocale value) { if (value != null) locale = value; }
        public NPLocale getLocale() => locale;
        NPCountry country = NPCountry.NPCountryUnitedStates;
        public NPCountry getCountry() => country;
        public string GetCountryLetterCode() => country switch
        {
            NPCountry.NPCountryJapan => "JP", NPCountry.NPCountryKorea => "KR", NPCountry.NPCountryTaiwan => "TW",
            NPCountry.NPCountryUnitedStates => "US", _ => "",
        };
        /// <summary>Where the device says it is (a test's call).</summary>
        public void SetCountryForTest(NPCountry value) => country = value;

        public void GetAdvertisingId(INPListener listener)
        {
            var r = new JSONObject(); r["adId"] = "";
            Answer(listener, NPRequestTypeTag.NPRequestTypeGetAdvertisingId, NPErrorCode.NPErrorCode_Success, r);
        }

        public void SendFunnel(string funnel) => Funnels.Add(funnel);

        // ---------------------------------------------------------------- screens the SDK would show (none here)

        public void ShowWeb(string title, string url) => LastShownWeb = url;
        public void ShowHelpCenter(NPCSInfo info) { }
        public void ShowPlate(int plateType, NPCSInfo info, INPPlateListener listener) { }
        public void ShowBanner(string groupCode, INPBannerListener listener) { }
        public void showAchievement(INPListener listener) { }
        public void showAllLeaderBoard(INPListener listener) { }
        public void unlockAchievementImmediate(string achievementId, INPListener listener) { }
        public void submitScoreImmediate(string leaderBoardId, long score, INPListener listener) { }

        // ---------------------------------------------------------------- billing: unpaid

        /// <summary>Lists the asked products as not buyable here (valid 0).</summary>
        public void BillingRequestProducts(List<string> productIds, INPListener listener)
        {
            var products = new JSONArray();
            foreach (var id in productIds ?? new List<string>())
            {
                var p = new JSONObject();
                p["productId"] = id; p["valid"] = 0; p["localizedPrice"] = ""; p["localizedTitle"] = "";
                p["priceCurrencyCode"] = ""; p["priceAmountMicros"] = 0; p["localizedDescription"] = "";
                products.Add(p);
            }
            var r = new JSONObject(); r["products"] = products;
            Answer(listener, NPRequestTypeTag.NPRequestTypeBillingRequestProducts, NPErrorCode.NPErrorCode_Success, r);
        }

        public void ShowSettlementFund(string itemName, string itemPrice, string productId, INPListener listener)
        {
            var r = new JSONObject(); r["productId"] = productId;
            Answer(listener, NPRequestTypeTag.NPRequestTypeCheckBillingPolicy,
                paymentsApproved ? NPErrorCode.NPErrorCode_Success : NPErrorCode.NPErrorCode_BillingPayment_UserCanceled, r);
        }

        public void BillingPayment(NXPPaymentInfo info, INPListener listener)
        {
            var r = new JSONObject();
            var transactions = new JSONArray();
            if (paymentsApproved && info != null)
            {
                var t = new JSONObject();
                t["productId"] = info.ProductId; t["state"] = 1; t["stampToken"] = Guid.NewGuid().ToString("N"); t["servicePayload"] = "";
                transactions.Add(t);
            }
            r["billingTransactions"] = transactions;
            Answer(listener, NPRequestTypeTag.NPRequestTypeBillingPayment,
                paymentsApproved ? NPErrorCode.NPErrorCode_Success : NPErrorCode.NPErrorCode_BillingPayment_UserCanceled, r);
        }

        /// <summary>Nothing was ever bought: no transactions to restore.</summary>
        public void BillingRestore(INPListener listener)
        {
            var r = new JSONObject(); r["billingTransactions"] = new JSONArray();
            Answer(listener, NPRequestTypeTag.NPRequestTypeBillingRestore, NPErrorCode.NPErrorCode_Success, r);
        }

        // ---------------------------------------------------------------- push

        public void pushInit(INPRecvNotificationListener listener, string senderId) { NotificationListener = listener; SenderId = senderId; }
        public void dispatchLocalPush(NPNotificationData data) { if (data != null) LocalPushes[data.NotificationId] = data; }
        public void cancelLocalPush(int notificationId) => LocalPushes.Remove(notificationId);
    }
}
