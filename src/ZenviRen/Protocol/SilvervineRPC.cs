/*
 * Wraps one ISilvervineConnection in typed calls, one per operation, grouped into handler objects
 * that all share that connection. The root constructor hands the same connection to every handler.
 * Each handler method copies its parameters, in order, into the matching Arg object and passes it
 * to the connection with two literals: a group string and an operation string. Every operation has
 * two forms. The blocking form returns the Ret from Send, and the Async form returns nothing and
 * passes a success callback and a LogicError callback to SendAsync. The handlers defined in this
 * file keep no state beyond the connection reference, so their methods carry no ordering rules of
 * their own.
 */
using System;
using System.Runtime.CompilerServices;

namespace ZenviRen.Protocol
{
    public partial class SilvervineRPC
    {
        /// <summary>
        /// Every handler field is readonly and set once in the constructor, so a SilvervineRPC
        /// keeps the same handler objects for its whole life. A caller can hold on to, for example,
        /// rpc.Account and keep using it, and it will not stop matching rpc.Account later.
        /// </summary>
        public readonly AnonymousHandler Anonymous;
        public readonly TestingAnonymousHandler TestingAnonymous;
        public readonly AccountHandler Account;
        public readonly TestingHandler Testing;
        public readonly ShopHandler Shop;
        public readonly StoryHandler Story;
        public readonly CardHandler Card;
        public readonly TestingCardHandler TestingCard;
        public readonly DeckHandler Deck;
        public readonly FriendPVPHandler FriendPVP;
        public readonly PVPRoomHandler PVPRoom;
        public readonly InstantPVPHandler InstantPVP;
        public readonly RankingPVPHandler RankingPVP;
        public readonly RankingArenaHandler RankingArena;
        public readonly FriendHandler Friend;
        public readonly GuildHandler Guild;
        public readonly GuildChatHandler GuildChat;
        public readonly AIDuelHandler AIDuel;
        public readonly ChallengeHandler Challenge;
        public readonly BoosterHandler Booster;
        public readonly MailHandler Mail;
        public readonly DailyMissionHandler DailyMission;
        public readonly CollectionHandler Collection;
        public readonly QuestHandler Quest;
        public readonly EventStageHandler EventStage;
        public readonly ReceiptHandler Receipt;

        /// <summary>
        /// Passes the single connection argument to every handler, so all groups send through the
        /// same transport object. Neither this constructor nor the handler constructors in this
        /// file check it for null. A null connection is therefore only noticed when a handler
        /// method dereferences it to call Send or SendAsync. NoInlining here, as on every method
        /// below, stops the JIT from inlining the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SilvervineRPC(ISilvervineConnection connection)
        {
            // Each field gets a new handler instance per SilvervineRPC. Two SilvervineRPC objects
            // built on one connection share that connection but not their handler objects.
            Anonymous = new AnonymousHandler(connection);
            TestingAnonymous = new TestingAnonymousHandler(connection);
            Account = new AccountHandler(connection);
            Testing = new TestingHandler(connection);
            Shop = new ShopHandler(connection);
            Story = new StoryHandler(connection);
            Card = new CardHandler(connection);
            TestingCard = new TestingCardHandler(connection);
            Deck = new DeckHandler(connection);
            FriendPVP = new FriendPVPHandler(connection);
            PVPRoom = new PVPRoomHandler(connection);
            InstantPVP = new InstantPVPHandler(connection);
            RankingPVP = new RankingPVPHandler(connection);
            RankingArena = new RankingArenaHandler(connection);
            Friend = new FriendHandler(connection);
            Guild = new GuildHandler(connection);
            GuildChat = new GuildChatHandler(connection);
            AIDuel = new AIDuelHandler(connection);
            Challenge = new ChallengeHandler(connection);
            Booster = new BoosterHandler(connection);
            Mail = new MailHandler(connection);
            DailyMission = new DailyMissionHandler(connection);
            Collection = new CollectionHandler(connection);
            Quest = new QuestHandler(connection);
            EventStage = new EventStageHandler(connection);
            Receipt = new ReceiptHandler(connection);
        }

        

        /// <summary>
        /// Every method here uses the group string "Anonymous". Where a request needs an account
        /// identifier or token, it travels inside the Arg as an explicit parameter rather than
        /// coming from handler state.
        /// </summary>
        public class AnonymousHandler
        {
            /// <summary>
            /// The connection received from SilvervineRPC, which every method reads for each
            /// request. The only assignment in this class is in the constructor.
            /// </summary>
            private ISilvervineConnection connection;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public AnonymousHandler(ISilvervineConnection connection)
            {
                // Stores the reference exactly as passed, with no validation. If it is null, every
                // later call throws NullReferenceException at the connection.Send or
                // connection.SendAsync dereference, not here.
                this.connection = connection;
            }


            /// <summary>
            /// Blocking call with an empty Arg: the Arg constructor takes no values, so the request
            /// is just the group string, the operation string and an argument-less Arg. The whole
            /// result comes back in the returned Ret.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Anonymous_NewEntityId.Ret NewEntityId(
            )
            {
                // The generic pair fixes the request type and the reply type. A mismatched Arg/Ret
                // pair or wrong strings would still compile, so the type pair and both literals
                // must be kept in step by hand when editing.
                return connection.Send<Anonymous_NewEntityId.Arg, Anonymous_NewEntityId.Ret>(
                    "Anonymous",
                    "NewEntityId"
                    , new Anonymous_NewEntityId.Arg(
                    )
                );
            }
            /// <summary>
            /// Non-blocking twin of NewEntityId. It returns before any reply is known, and the
            /// outcome reaches the caller only through callback with a Ret or errorCallback with a
            /// LogicError. When and on which thread either one runs is decided inside SendAsync.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void NewEntityIdAsync(
            Action<Anonymous_NewEntityId.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                // Uses the same group string, operation string and empty Arg as the blocking form.
                // If either literal is changed in one form, it must be changed in the other too,
                // or the two forms will send different requests.
                connection.SendAsync<Anonymous_NewEntityId.Arg, Anonymous_NewEntityId.Ret>(
                    "Anonymous",
                    "NewEntityId"
                    , new Anonymous_NewEntityId.Arg(
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// The Arg is built positionally with accountId first, then isActiveOnly. The bool is
            /// forwarded exactly as given, with no default, so every caller chooses it explicitly.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Anonymous_UserExists.Ret UserExists(
            string accountId,
            bool isActiveOnly
            )
            {
                return connection.Send<Anonymous_UserExists.Arg, Anonymous_UserExists.Ret>(
                    "Anonymous",
                    "UserExists"
                    , new Anonymous_UserExists.Arg(
                        accountId,
                        isActiveOnly
                    )
                );
            }
            /// <summary>
            /// In the Async forms the callbacks come after the request values, success first and
            /// error second. A call therefore reads UserExistsAsync(id, true, onResult, onError),
            /// matching the order SendAsync takes them.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void UserExistsAsync(
                string accountId,
                bool isActiveOnly
            , Action<Anonymous_UserExists.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Anonymous_UserExists.Arg, Anonymous_UserExists.Ret>(
                    "Anonymous",
                    "UserExists"
                    , new Anonymous_UserExists.Arg(
                        accountId,
                        isActiveOnly
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// The single name string goes into the Arg untouched. No trimming, length check or
            /// null check happens on this side, so an empty or null name is forwarded as is.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Anonymous_IsAvailableName.Ret IsAvailableName(
            string name
            )
            {
                return connection.Send<Anonymous_IsAvailableName.Arg, Anonymous_IsAvailableName.Ret>(
                    "Anonymous",
                    "IsAvailableName"
                    , new Anonymous_IsAvailableName.Arg(
                        name
                    )
                );
            }
            /// <summary>
            /// Same single-string request as IsAvailableName. The answer arrives only through
            /// callback or errorCallback.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void IsAvailableNameAsync(
                string name
            , Action<Anonymous_IsAvailableName.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Anonymous_IsAvailableName.Arg, Anonymous_IsAvailableName.Ret>(
                    "Anonymous",
                    "IsAvailableName"
                    , new Anonymous_IsAvailableName.Arg(
                        name
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// Takes a structured VersionInfo, the same type LoginSession sends, whereas NewUser
            /// sends its version as a plain string. The object reference is placed into the Arg
            /// constructor directly, without conversion.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Anonymous_IsAvailableVersion.Ret IsAvailableVersion(
            VersionInfo version
            )
            {
                return connection.Send<Anonymous_IsAvailableVersion.Arg, Anonymous_IsAvailableVersion.Ret>(
                    "Anonymous",
                    "IsAvailableVersion"
                    , new Anonymous_IsAvailableVersion.Arg(
                        version
                    )
                );
            }
            /// <summary>
            /// Async form of IsAvailableVersion, with the same VersionInfo argument followed by the
            /// two callbacks.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void IsAvailableVersionAsync(
                VersionInfo version
            , Action<Anonymous_IsAvailableVersion.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Anonymous_IsAvailableVersion.Arg, Anonymous_IsAvailableVersion.Ret>(
                    "Anonymous",
                    "IsAvailableVersion"
                    , new Anonymous_IsAvailableVersion.Arg(
                        version
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// Parameterless, like NewEntityId: the caller supplies nothing, unlike
            /// IsAvailableVersion, which sends a VersionInfo for comparison.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Anonymous_GetServerVersion.Ret GetServerVersion(
            )
            {
                return connection.Send<Anonymous_GetServerVersion.Arg, Anonymous_GetServerVersion.Ret>(
                    "Anonymous",
                    "GetServerVersion"
                    , new Anonymous_GetServerVersion.Arg(
                    )
                );
            }
            /// <summary>
            /// Non-blocking form of GetServerVersion. Its empty Arg is built the same way as in the
            /// blocking form.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void GetServerVersionAsync(
            Action<Anonymous_GetServerVersion.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Anonymous_GetServerVersion.Arg, Anonymous_GetServerVersion.Ret>(
                    "Anonymous",
                    "GetServerVersion"
                    , new Anonymous_GetServerVersion.Arg(
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// A single string lookup key, passed through unchanged like IsAvailableName's name.
            /// The C# parameter name does not reach the request; only its position in the Arg
            /// constructor does.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Anonymous_FindUserId.Ret FindUserId(
            string userName
            )
            {
                return connection.Send<Anonymous_FindUserId.Arg, Anonymous_FindUserId.Ret>(
                    "Anonymous",
                    "FindUserId"
                    , new Anonymous_FindUserId.Arg(
                        userName
                    )
                );
            }
            /// <summary>
            /// Async form of FindUserId. userName is the only request value.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void FindUserIdAsync(
                string userName
            , Action<Anonymous_FindUserId.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Anonymous_FindUserId.Arg, Anonymous_FindUserId.Ret>(
                    "Anonymous",
                    "FindUserId"
                    , new Anonymous_FindUserId.Arg(
                        userName
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// Two string parameters in a row, accountId then entryTicket. Swapping them at a call
            /// site still compiles, so argument order is the only guard against sending them the
            /// wrong way round.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Anonymous_SubmitEntryTicket.Ret SubmitEntryTicket(
            string accountId,
            string entryTicket
            )
            {
                return connection.Send<Anonymous_SubmitEntryTicket.Arg, Anonymous_SubmitEntryTicket.Ret>(
                    "Anonymous",
                    "SubmitEntryTicket"
                    , new Anonymous_SubmitEntryTicket.Arg(
                        accountId,
                        entryTicket
                    )
                );
            }
            /// <summary>
            /// Async form keeps accountId before entryTicket. A reorder in one form must be copied
            /// to the other.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SubmitEntryTicketAsync(
                string accountId,
                string entryTicket
            , Action<Anonymous_SubmitEntryTicket.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Anonymous_SubmitEntryTicket.Arg, Anonymous_SubmitEntryTicket.Ret>(
                    "Anonymous",
                    "SubmitEntryTicket"
                    , new Anonymous_SubmitEntryTicket.Arg(
                        accountId,
                        entryTicket
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// The widest request: fifteen values copied positionally into Anonymous_NewUser.Arg.
            /// Thirteen are strings, so the compiler cannot catch two of them being swapped. When
            /// editing, keep this parameter list, the Arg argument list and the Async form in
            /// identical order.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Anonymous_NewUser.Ret NewUser(
            LoginType type,
            string accountId,
            string token,
            string name,
            string profileImage,
            string npa,
            string locale,
            string version,
            string country,
            string osType,
            string osVersion,
            string market,
            string deviceInfo,
            EvtaRel.TimezoneOffset timezoneOffset,
            string adid
            )
            {
                // The argument order follows the parameter order. version is the eighth value,
                // between locale and country, whereas in LoginSession it comes after market and
                // has a different type.
                return connection.Send<Anonymous_NewUser.Arg, Anonymous_NewUser.Ret>(
                    "Anonymous",
                    "NewUser"
                    , new Anonymous_NewUser.Arg(
                        type,
                        accountId,
                        token,
                        name,
                        profileImage,
                        npa,
                        locale,
                        version,
                        country,
                        osType,
                        osVersion,
                        market,
                        deviceInfo,
                        timezoneOffset,
                        adid
                    )
                );
            }
            /// <summary>
            /// Repeats the fifteen request values in NewUser's order, then the two callbacks. Any
            /// change to NewUser's parameters has to be mirrored here and in the Arg constructor.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void NewUserAsync(
                LoginType type,
                string accountId,
                string token,
                string name,
                string profileImage,
                string npa,
                string locale,
                string version,
                string country,
                string osType,
                string osVersion,
                string market,
                string deviceInfo,
                EvtaRel.TimezoneOffset timezoneOffset,
                string adid
            , Action<Anonymous_NewUser.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                // The same fifteen-value Arg as the blocking form, with the success and LogicError
                // callbacks passed after it.
                connection.SendAsync<Anonymous_NewUser.Arg, Anonymous_NewUser.Ret>(
                    "Anonymous",
                    "NewUser"
                    , new Anonymous_NewUser.Arg(
                        type,
                        accountId,
                        token,
                        name,
                        profileImage,
                        npa,
                        locale,
                        version,
                        country,
                        osType,
                        osVersion,
                        market,
                        deviceInfo,
                        timezoneOffset,
                        adid
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// Takes twelve request values. Compared with NewUser, it drops name, profileImage and
            /// npa, and takes version as VersionInfo rather than string. A version string used for
            /// NewUser therefore has to be turned into a VersionInfo before it can be passed here.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Anonymous_LoginSession.Ret LoginSession(
            LoginType type,
            string accountId,
            string token,
            string locale,
            string country,
            string osType,
            string osVersion,
            string market,
            VersionInfo version,
            string deviceInfo,
            EvtaRel.TimezoneOffset timezoneOffset,
            string adid
            )
            {
                // version goes ninth, after market. The Arg constructor receives the values in
                // this exact order.
                return connection.Send<Anonymous_LoginSession.Arg, Anonymous_LoginSession.Ret>(
                    "Anonymous",
                    "LoginSession"
                    , new Anonymous_LoginSession.Arg(
                        type,
                        accountId,
                        token,
                        locale,
                        country,
                        osType,
                        osVersion,
                        market,
                        version,
                        deviceInfo,
                        timezoneOffset,
                        adid
                    )
                );
            }
            /// <summary>
            /// Async form of LoginSession, with the twelve request values in the same order
            /// followed by the callbacks.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void LoginSessionAsync(
                LoginType type,
                string accountId,
                string token,
                string locale,
                string country,
                string osType,
                string osVersion,
                string market,
                VersionInfo version,
                string deviceInfo,
                EvtaRel.TimezoneOffset timezoneOffset,
                string adid
            , Action<Anonymous_LoginSession.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                // Builds the same twelve-value Arg as the blocking LoginSession, so the two forms
                // stay consistent only while both argument lists match.
                connection.SendAsync<Anonymous_LoginSession.Arg, Anonymous_LoginSession.Ret>(
                    "Anonymous",
                    "LoginSession"
                    , new Anonymous_LoginSession.Arg(
                        type,
                        accountId,
                        token,
                        locale,
                        country,
                        osType,
                        osVersion,
                        market,
                        version,
                        deviceInfo,
                        timezoneOffset,
                        adid
                    )
                    , callback
                    , errorCallback
                );
            }
        }

        /// <summary>
        /// Same shape as AnonymousHandler but sends under the group string "TestingAnonymous". Its
        /// requests are much smaller: NewUser takes only accountKey and LoginSession only
        /// accountId.
        /// </summary>
        public class TestingAnonymousHandler
        {
            /// <summary>
            /// The shared connection, assigned only in the constructor of this class.
            /// </summary>
            private ISilvervineConnection connection;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestingAnonymousHandler(ISilvervineConnection connection)
            {
                // Stored without a null check, so a null connection fails at the first Send or
                // SendAsync.
                this.connection = connection;
            }


            /// <summary>
            /// The operation string "NewUser" is the same one AnonymousHandler uses, and only the
            /// group literal tells the two requests apart. A group string copied from the wrong
            /// handler would silently change which request is sent.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestingAnonymous_NewUser.Ret NewUser(
            string accountKey
            )
            {
                return connection.Send<TestingAnonymous_NewUser.Arg, TestingAnonymous_NewUser.Ret>(
                    "TestingAnonymous",
                    "NewUser"
                    , new TestingAnonymous_NewUser.Arg(
                        accountKey
                    )
                );
            }
            /// <summary>
            /// Async form of the single-key NewUser.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void NewUserAsync(
                string accountKey
            , Action<TestingAnonymous_NewUser.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<TestingAnonymous_NewUser.Arg, TestingAnonymous_NewUser.Ret>(
                    "TestingAnonymous",
                    "NewUser"
                    , new TestingAnonymous_NewUser.Arg(
                        accountKey
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// Sends a bare accountId. Unlike Anonymous LoginSession, there is no token, version or
            /// device data in the Arg.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestingAnonymous_LoginSession.Ret LoginSession(
            string accountId
            )
            {
                return connection.Send<TestingAnonymous_LoginSession.Arg, TestingAnonymous_LoginSession.Ret>(
                    "TestingAnonymous",
                    "LoginSession"
                    , new TestingAnonymous_LoginSession.Arg(
                        accountId
                    )
                );
            }
            /// <summary>
            /// Async form of the single-value LoginSession.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void LoginSessionAsync(
                string accountId
            , Action<TestingAnonymous_LoginSession.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<TestingAnonymous_LoginSession.Arg, TestingAnonymous_LoginSession.Ret>(
                    "TestingAnonymous",
                    "LoginSession"
                    , new TestingAnonymous_LoginSession.Arg(
                        accountId
                    )
                    , callback
                    , errorCallback
                );
            }
        }

        /// <summary>
        /// Sends under the group string "Account". None of its requests put an account identifier
        /// in the Arg, so the account being acted on is not chosen by any parameter here.
        /// </summary>
        public class AccountHandler
        {
            /// <summary>
            /// The shared connection, assigned only in this class's constructor.
            /// </summary>
            private ISilvervineConnection connection;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public AccountHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }


            /// <summary>
            /// A single new name string, forwarded with no length or content check on this side.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Account_ChangeUserName.Ret ChangeUserName(
            string name
            )
            {
                return connection.Send<Account_ChangeUserName.Arg, Account_ChangeUserName.Ret>(
                    "Account",
                    "ChangeUserName"
                    , new Account_ChangeUserName.Arg(
                        name
                    )
                );
            }
            /// <summary>
            /// Async form of ChangeUserName, with the result delivered only through the callbacks.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ChangeUserNameAsync(
                string name
            , Action<Account_ChangeUserName.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Account_ChangeUserName.Arg, Account_ChangeUserName.Ret>(
                    "Account",
                    "ChangeUserName"
                    , new Account_ChangeUserName.Arg(
                        name
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// profileImage is sent as a string, with no check applied here.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Account_SetProfileImage.Ret SetProfileImage(
            string profileImage
            )
            {
                return connection.Send<Account_SetProfileImage.Arg, Account_SetProfileImage.Ret>(
                    "Account",
                    "SetProfileImage"
                    , new Account_SetProfileImage.Arg(
                        profileImage
                    )
                );
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetProfileImageAsync(
                string profileImage
            , Action<Account_SetProfileImage.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Account_SetProfileImage.Arg, Account_SetProfileImage.Ret>(
                    "Account",
                    "SetProfileImage"
                    , new Account_SetProfileImage.Arg(
                        profileImage
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// Parameterless request with an empty Arg. Calling it twice sends two identical
            /// requests, since nothing here tracks whether it was already called.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Account_Attend.Ret Attend(
            )
            {
                return connection.Send<Account_Attend.Arg, Account_Attend.Ret>(
                    "Account",
                    "Attend"
                    , new Account_Attend.Arg(
                    )
                );
            }
            /// <summary>
            /// Async form of Attend. Repeated calls are likewise not suppressed on this side.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AttendAsync(
            Action<Account_Attend.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Account_Attend.Arg, Account_Attend.Ret>(
                    "Account",
                    "Attend"
                    , new Account_Attend.Arg(
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// Forwards type, sheet and index positionally. index is a plain int with no range
            /// check here, so a negative or out-of-range value such as -1 is forwarded unchanged.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Account_ReceiveAttendanceReward.Ret ReceiveAttendanceReward(
            EvtaRel.AttendanceRewardType type,
            string sheet,
            int index
            )
            {
                return connection.Send<Account_ReceiveAttendanceReward.Arg, Account_ReceiveAttendanceReward.Ret>(
                    "Account",
                    "ReceiveAttendanceReward"
                    , new Account_ReceiveAttendanceReward.Arg(
                        type,
                        sheet,
                        index
                    )
                );
            }
            /// <summary>
            /// Async form of ReceiveAttendanceReward, with the same three values in the same order.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ReceiveAttendanceRewardAsync(
                EvtaRel.AttendanceRewardType type,
                string sheet,
                int index
            , Action<Account_ReceiveAttendanceReward.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Account_ReceiveAttendanceReward.Arg, Account_ReceiveAttendanceReward.Ret>(
                    "Account",
                    "ReceiveAttendanceReward"
                    , new Account_ReceiveAttendanceReward.Arg(
                        type,
                        sheet,
                        index
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// newProgress is forwarded as a plain string. This side enforces no format and does
            /// not compare it with any earlier value.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Account_SetTutorialProgress.Ret SetTutorialProgress(
            string newProgress
            )
            {
                return connection.Send<Account_SetTutorialProgress.Arg, Account_SetTutorialProgress.Ret>(
                    "Account",
                    "SetTutorialProgress"
                    , new Account_SetTutorialProgress.Arg(
                        newProgress
                    )
                );
            }
            /// <summary>
            /// Async form of SetTutorialProgress.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetTutorialProgressAsync(
                string newProgress
            , Action<Account_SetTutorialProgress.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Account_SetTutorialProgress.Arg, Account_SetTutorialProgress.Ret>(
                    "Account",
                    "SetTutorialProgress"
                    , new Account_SetTutorialProgress.Arg(
                        newProgress
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// Parameterless, and nothing on this side asks for confirmation. One call sends the
            /// request immediately.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Account_Withdraw.Ret Withdraw(
            )
            {
                return connection.Send<Account_Withdraw.Arg, Account_Withdraw.Ret>(
                    "Account",
                    "Withdraw"
                    , new Account_Withdraw.Arg(
                    )
                );
            }
            /// <summary>
            /// Async form of Withdraw. It also sends at once, with no confirmation step here.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WithdrawAsync(
            Action<Account_Withdraw.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Account_Withdraw.Arg, Account_Withdraw.Ret>(
                    "Account",
                    "Withdraw"
                    , new Account_Withdraw.Arg(
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// data is a single string, so any structured preferences must be serialized by the
            /// caller first. No size limit is applied on this side.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Account_WritePlayerPrefs.Ret WritePlayerPrefs(
            string data
            )
            {
                return connection.Send<Account_WritePlayerPrefs.Arg, Account_WritePlayerPrefs.Ret>(
                    "Account",
                    "WritePlayerPrefs"
                    , new Account_WritePlayerPrefs.Arg(
                        data
                    )
                );
            }
            /// <summary>
            /// Async form of WritePlayerPrefs with the same single string.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void WritePlayerPrefsAsync(
                string data
            , Action<Account_WritePlayerPrefs.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Account_WritePlayerPrefs.Arg, Account_WritePlayerPrefs.Ret>(
                    "Account",
                    "WritePlayerPrefs"
                    , new Account_WritePlayerPrefs.Arg(
                        data
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// Parameterless request with an empty Arg.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Account_ReadEventNews.Ret ReadEventNews(
            )
            {
                return connection.Send<Account_ReadEventNews.Arg, Account_ReadEventNews.Ret>(
                    "Account",
                    "ReadEventNews"
                    , new Account_ReadEventNews.Arg(
                    )
                );
            }
            /// <summary>
            /// Async form of ReadEventNews.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ReadEventNewsAsync(
            Action<Account_ReadEventNews.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Account_ReadEventNews.Arg, Account_ReadEventNews.Ret>(
                    "Account",
                    "ReadEventNews"
                    , new Account_ReadEventNews.Arg(
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// toyToken then coupon, both strings. As with SubmitEntryTicket, a swapped pair
            /// compiles, so the order at the call site must match.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Account_ReceiveTenCouponItem.Ret ReceiveTenCouponItem(
            string toyToken,
            string coupon
            )
            {
                return connection.Send<Account_ReceiveTenCouponItem.Arg, Account_ReceiveTenCouponItem.Ret>(
                    "Account",
                    "ReceiveTenCouponItem"
                    , new Account_ReceiveTenCouponItem.Arg(
                        toyToken,
                        coupon
                    )
                );
            }
            /// <summary>
            /// Async form of ReceiveTenCouponItem, keeping toyToken before coupon.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ReceiveTenCouponItemAsync(
                string toyToken,
                string coupon
            , Action<Account_ReceiveTenCouponItem.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Account_ReceiveTenCouponItem.Arg, Account_ReceiveTenCouponItem.Ret>(
                    "Account",
                    "ReceiveTenCouponItem"
                    , new Account_ReceiveTenCouponItem.Arg(
                        toyToken,
                        coupon
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// Parameterless request with an empty Arg. Repeat calls are not filtered here.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Account_ReceiveExtraExpReward.Ret ReceiveExtraExpReward(
            )
            {
                return connection.Send<Account_ReceiveExtraExpReward.Arg, Account_ReceiveExtraExpReward.Ret>(
                    "Account",
                    "ReceiveExtraExpReward"
                    , new Account_ReceiveExtraExpReward.Arg(
                    )
                );
            }
            /// <summary>
            /// Async form of ReceiveExtraExpReward.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ReceiveExtraExpRewardAsync(
            Action<Account_ReceiveExtraExpReward.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Account_ReceiveExtraExpReward.Arg, Account_ReceiveExtraExpReward.Ret>(
                    "Account",
                    "ReceiveExtraExpReward"
                    , new Account_ReceiveExtraExpReward.Arg(
                    )
                    , callback
                    , errorCallback
                );
            }
        }

        public partial class TestingHandler
        {
            /// <summary>
            /// Connection used by the "Testing" group calls below, received from the SilvervineRPC
            /// constructor.
            /// </summary>
            private ISilvervineConnection connection;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public TestingHandler(ISilvervineConnection connection)
            {
                // Stored without validation. A null fails only when one of the methods sends.
                this.connection = connection;
            }


            /// <summary>
            /// level then exp, both int. Swapping them compiles, and no range or sign check is
            /// applied, so EnforceSetLevelAndExp(0, -5) is forwarded as is.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_EnforceSetLevelAndExp.Ret EnforceSetLevelAndExp(
            int level,
            int exp
            )
            {
                return connection.Send<Testing_EnforceSetLevelAndExp.Arg, Testing_EnforceSetLevelAndExp.Ret>(
                    "Testing",
                    "EnforceSetLevelAndExp"
                    , new Testing_EnforceSetLevelAndExp.Arg(
                        level,
                        exp
                    )
                );
            }
            /// <summary>
            /// Async form of EnforceSetLevelAndExp, with the same value order.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void EnforceSetLevelAndExpAsync(
                int level,
                int exp
            , Action<Testing_EnforceSetLevelAndExp.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Testing_EnforceSetLevelAndExp.Arg, Testing_EnforceSetLevelAndExp.Ret>(
                    "Testing",
                    "EnforceSetLevelAndExp"
                    , new Testing_EnforceSetLevelAndExp.Arg(
                        level,
                        exp
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// moneyType is a free string rather than an enum, so a misspelt type is not caught on
            /// this side. amount is forwarded without any sign check.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_AddMoney.Ret AddMoney(
            string moneyType,
            int amount
            )
            {
                return connection.Send<Testing_AddMoney.Arg, Testing_AddMoney.Ret>(
                    "Testing",
                    "AddMoney"
                    , new Testing_AddMoney.Arg(
                        moneyType,
                        amount
                    )
                );
            }
            /// <summary>
            /// Async form of AddMoney.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddMoneyAsync(
                string moneyType,
                int amount
            , Action<Testing_AddMoney.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Testing_AddMoney.Arg, Testing_AddMoney.Ret>(
                    "Testing",
                    "AddMoney"
                    , new Testing_AddMoney.Arg(
                        moneyType,
                        amount
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// Has the same (moneyType, amount) shape as AddMoney but a different operation string.
            /// This side rejects neither zero nor negative amounts in either call.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_ConsumeMoney.Ret ConsumeMoney(
            string moneyType,
            int amount
            )
            {
                return connection.Send<Testing_ConsumeMoney.Arg, Testing_ConsumeMoney.Ret>(
                    "Testing",
                    "ConsumeMoney"
                    , new Testing_ConsumeMoney.Arg(
                        moneyType,
                        amount
                    )
                );
            }
            /// <summary>
            /// Async form of ConsumeMoney.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ConsumeMoneyAsync(
                string moneyType,
                int amount
            , Action<Testing_ConsumeMoney.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Testing_ConsumeMoney.Arg, Testing_ConsumeMoney.Ret>(
                    "Testing",
                    "ConsumeMoney"
                    , new Testing_ConsumeMoney.Arg(
                        moneyType,
                        amount
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// A single int amount, forwarded unchecked.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_AddExp.Ret AddExp(
            int amount
            )
            {
                return connection.Send<Testing_AddExp.Arg, Testing_AddExp.Ret>(
                    "Testing",
                    "AddExp"
                    , new Testing_AddExp.Arg(
                        amount
                    )
                );
            }
            /// <summary>
            /// Async form of AddExp.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddExpAsync(
                int amount
            , Action<Testing_AddExp.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Testing_AddExp.Arg, Testing_AddExp.Ret>(
                    "Testing",
                    "AddExp"
                    , new Testing_AddExp.Arg(
                        amount
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// Parameterless request with an empty Arg. Whatever it yields comes back in the Ret.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_DumpDocumentLog.Ret DumpDocumentLog(
            )
            {
                return connection.Send<Testing_DumpDocumentLog.Arg, Testing_DumpDocumentLog.Ret>(
                    "Testing",
                    "DumpDocumentLog"
                    , new Testing_DumpDocumentLog.Arg(
                    )
                );
            }
            /// <summary>
            /// Async form of DumpDocumentLog.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void DumpDocumentLogAsync(
            Action<Testing_DumpDocumentLog.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Testing_DumpDocumentLog.Arg, Testing_DumpDocumentLog.Ret>(
                    "Testing",
                    "DumpDocumentLog"
                    , new Testing_DumpDocumentLog.Arg(
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// A single boosterPackKey string, not checked here.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_AddBoosterTicket.Ret AddBoosterTicket(
            string boosterPackKey
            )
            {
                return connection.Send<Testing_AddBoosterTicket.Arg, Testing_AddBoosterTicket.Ret>(
                    "Testing",
                    "AddBoosterTicket"
                    , new Testing_AddBoosterTicket.Arg(
                        boosterPackKey
                    )
                );
            }
            /// <summary>
            /// Async form of AddBoosterTicket.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddBoosterTicketAsync(
                string boosterPackKey
            , Action<Testing_AddBoosterTicket.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Testing_AddBoosterTicket.Arg, Testing_AddBoosterTicket.Ret>(
                    "Testing",
                    "AddBoosterTicket"
                    , new Testing_AddBoosterTicket.Arg(
                        boosterPackKey
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// Has the same single-key request shape as AddBoosterTicket but a distinct operation
            /// string. It is one round trip, not AddBoosterTicket followed by another call from
            /// this side.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_AddAndUseBoosterTicket.Ret AddAndUseBoosterTicket(
            string boosterPackKey
            )
            {
                return connection.Send<Testing_AddAndUseBoosterTicket.Arg, Testing_AddAndUseBoosterTicket.Ret>(
                    "Testing",
                    "AddAndUseBoosterTicket"
                    , new Testing_AddAndUseBoosterTicket.Arg(
                        boosterPackKey
                    )
                );
            }
            /// <summary>
            /// Async form of AddAndUseBoosterTicket.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddAndUseBoosterTicketAsync(
                string boosterPackKey
            , Action<Testing_AddAndUseBoosterTicket.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Testing_AddAndUseBoosterTicket.Arg, Testing_AddAndUseBoosterTicket.Ret>(
                    "Testing",
                    "AddAndUseBoosterTicket"
                    , new Testing_AddAndUseBoosterTicket.Arg(
                        boosterPackKey
                    )
                    , callback
                    , errorCallback
                );
            }
            /// <summary>
            /// Parameterless request with an empty Arg.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Testing_AddAllLeader.Ret AddAllLeader(
            )
            {
                return connection.Send<Testing_AddAllLeader.Arg, Testing_AddAllLeader.Ret>(
                    "Testing",
                    "AddAllLeader"
                    , new Testing_AddAllLeader.Arg(
                    )
                );
            }
            /// <summary>
            /// Async form of AddAllLeader. As with every Async method here, it returns before the
            /// reply, which arrives only through callback or errorCallback.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddAllLeaderAsync(
            Action<Testing_AddAllLeader.Ret> callback,
            Action<LogicError> errorCallback
            )
            {
                connection.SendAsync<Testing_AddAllLeader.Arg, Testing_AddAllLeader.Ret>(
                    "Testing",
                    "AddAllLeader"
                    , new Testing_AddAllLeader.Arg(
                    )
                    , callback
                    , errorCallback
                );
            }
        }
    }
}
