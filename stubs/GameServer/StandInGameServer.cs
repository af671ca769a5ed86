// The stand-in game server: keeps users' documents (saved to a JSON file) and answers the client's RPCs with replies built from the requests.
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using EvtaRel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SilvervineServerEngine;
using SilvervineServerEngine.Server;
using ZenviRen.Protocol;

namespace GameServerStandIn
{
    /// <summary>A user: the account it logs in with and its document (the rows the client replicates).</summary>
    public class StandInUser
    {
        /// <summary>
        /// Keeps users by account id, each with a ServerDocument whose id comes from a counter
        /// starting at 10001, and answers RPCs through a GameServerHost: handlers for login,
        /// registration and account changes, and DefaultReply for any other call name. A login or a
        /// new user is stored in the session's UserState, which the account handlers then require.
        /// Save writes each user's tables as resyncs to the data file after logins, registrations
        /// and ChangeAccount calls. Load rebuilds the documents from that file at construction and
        /// moves the id counter past the highest loaded id.
        /// </summary>
        public string AccountId;
        public ServerDocument Document;

        public long UserId => Document.DocId;
        public AccountRow Account => Document.ReadSingle<AccountRow>();
    }

    /// <summary>
    /// Answers the calls of the login path and the account calls from the user's rows; every other call gets the host's
    /// fallback (its Ret type with the request's own values and otherwise empty ones, see DefaultReply) and is logged, so
    /// the log shows which calls a job still needs.
    /// </summary>
    public class StandInGameServer : IDisposable
    {
        private const long FirstUserId = 10001;

        private readonly GameServerHost host = new GameServerHost("ProjectMV");
        private readonly Dictionary<string, StandInUser> users = new Dictionary<string, StandInUser>();
        private readonly string dataFile;
        private long nextUserId = FirstUserId;
        private long nextEntityId = 1;

        /// <summary>The game's table metadata (its class is internal to the game's assembly).</summary>
        public IDatabaseMetadata Metadata { get; } =
            (IDatabaseMetadata)Activator.CreateInstance(typeof(UserDocument).Assembly.GetType("ZenviRen.Protocol.DatabaseMetadata"), true);

        public GameServerHost Host => host;
        public int Port => host.Port;
        public IEnumerable<StandInUser> Users => users.Values;

        public StandInGameServer(string dataFile = null)
        {
            this.dataFile = dataFile;
            // Enum-like key and field values (MoneyType, LeaderName, ...) are known once their class has made its values.
            foreach (var type in typeof(UserDocument).Assembly.GetTypes().Where(t => t.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(EnumImpl<>)))
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            Load();
            host.Fallback = (s, name, a) => DefaultReply(s, name, a);

            // No binary is too old for the stand-in: a version that names its major and minor number is available.
            host.Register("Anonymous_IsAvailableVersion", (s, a) => new { isAvailable = a["version"]?["major"] is JValue { Type: JTokenType.Integer } && a["version"]?["minor"] is JValue { Type: JTokenType.Integer } });
            host.Register("Anonymous_SubmitEntryTicket", (s, a) => new { });
            host.Register("Anonymous_NewEntityId", (s, a) => new { newEntityId = nextEntityId++ });
            host.Register("Anonymous_UserExists", (s, a) => new { exists = users.ContainsKey((string)a["accountId"] ?? string.Empty) });
            host.Register("Anonymous_IsAvailableName", (s, a) => new { isAvailable = IsAvailableName((string)a["name"]) });
            host.Register("Anonymous_FindUserId", (s, a) => new { userId = users.Values.FirstOrDefault(u => u.Account.userName == (string)a["userName"])?.UserId });
            host.Register("Anonymous_LoginSession", (s, a) => LoginSession(s, (string)a["accountId"], (string)a["timezoneOffset"]));
            host.Register("TestingAnonymous_LoginSession", (s, a) => LoginSession(s, (string)a["accountId"], null));
            host.Register("Anonymous_NewUser", (s, a) => NewUser(s, (string)a["accountId"], (string)a["name"], (string)a["profileImage"], (string)a["npa"], (string)a["timezoneOffset"]));
            host.Register("TestingAnonymous_NewUser", (s, a) => NewUser(s, (string)a["accountKey"], (string)a["accountKey"], "", "", null));

            host.Register("Account_ChangeUserName", (s, a) => ChangeAccount(s, "name", acc =>
            {
                var name = (string)a["name"];
                if (!IsAvailableName(name)) throw new LogicErrorException("DUPLICATED_NAME");
                acc.userName = name;
            }));
            host.Register("Account_SetProfileImage", (s, a) => ChangeAccount(s, "profileImage", acc => acc.profileImage = (string)a["profileImage"]));
            host.Register("Account_SetTutorialProgress", (s, a) => ChangeAccount(s, "tutorial", acc => acc.tutorialProgress = (string)a["newProgress"]));
            host.Register("Account_WritePlayerPrefs", (s, a) =>
            {
                var user = LoggedIn(s);
                var prefs = user.Document.ReadSingle<PlayerPrefsRow>();
                if (prefs == null) user.Document.Add(new PlayerPrefsRow { data = (string)a["data"] });
                else { prefs.data = (string)a["data"]; prefs.MarkAsChanged("playerPrefs"); }
                return new { userPatch = user.Document.TakePatch() };
            });
        }

        public void Start(int port = 0) => host.Start("127.0.0.1", port);

        public void Dispose()
        {
            host.Stop();
        }

        private bool IsAvailableName(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && users.Values.All(u => u.Account.userName != name);
        }

        private StandInUser LoggedIn(ServerSession session)
        {
            return session.UserState as StandInUser ?? throw new LogicErrorException("NOT_LOGGED_IN");
        }

        private object LoginSession(ServerSession session, string accountId, string timezoneOffset)
        {
            if (accountId == null || !users.TryGetValue(accountId, out var user))
                throw new LogicErrorException("NO_SUCH_USER");
            session.UserState = user;
            var now = Timestamp.Now;
            var login = user.Document.ReadSingle<LoginTimeRow>();
            if (login == null) user.Document.Add(new LoginTimeRow(now, null, null, null));
            else { login.loginTime = now; login.MarkAsChanged("login"); }
            if (timezoneOffset != null)
            {
                user.Account.timezoneOffset = TimezoneOffset.FromRawValue(timezoneOffset);
                user.Account.MarkAsChanged("login");
            }
            user.Document.TakePatch();
            Save();
            return new
            {
                resyncList = user.Document.Resync(),
                userId = user.UserId,
                userName = user.Account.userName,
                isInPVP = false,
                isForceLose = false,
                userCaches = new Dictionary<long, object>(),
            };
        }

        private object NewUser(ServerSession session, string accountId, string name, string profileImage, string npa, string timezoneOffset)
        {
            var user = CreateUser(accountId, name, profileImage, npa, timezoneOffset);
            session.UserState = user;
            return new { resyncList = user.Document.Resync(), userId = user.UserId, userName = name };
        }

        /// <summary>A new account with its first rows, as Anonymous.NewUser makes it (the server's own side of registration).</summary>
        public StandInUser CreateUser(string accountId, string name, string profileImage = null, string npa = null, string timezoneOffset = null)
        {
            if (string.IsNullOrEmpty(accountId)) throw new LogicErrorException("INVALID_ACCOUNT");
            if (users.ContainsKey(accountId)) throw new LogicErrorException("ALREADY_EXIST_USER");
            if (!IsAvailableName(name)) throw new LogicErrorException("DUPLICATED_NAME");
            var user = new StandInUser { AccountId = accountId, Document = new ServerDocument(nextUserId++, Metadata) };
            var now = Timestamp.Now;
            var doc = user.Document;
            doc.Add(new AccountRow(user.UserId, accountId, name, null, false, null, 1, profileImage ?? string.Empty, now, npa ?? string.Empty, null, null, 1,
                timezoneOffset == null ? null : TimezoneOffset.FromRawValue(timezoneOffset)));
            doc.Add(new LoginTimeRow(now, null, null, null));
            doc.Add(new LevelAndExpRow(1, 0, null));
            doc.Add(new MoneyRow { type = MoneyType.Gold });
            doc.Add(new MoneyRow { type = MoneyType.Gem });
            // The decks handed to new players: those the game's own table marks InitialDeck, the first of them the default.
            var decks = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, EvtaRel.Data.SampleDeckData>>("Data/InitialDeckData") ?? new Dictionary<string, EvtaRel.Data.SampleDeckData>();
            var deckIds = decks.Values.Where(d => d.InitialDeck)
                .Select(d => doc.Add(new DeckRow { deckName = d.Name, leaderCard = LeaderName.Get_Internal(d.LeaderCard), cards = JsonConvert.SerializeObject(d.Cards) })).ToList();
            if (deckIds.Count > 0) doc.Add(new DeckStructureRow { deckIds = JsonConvert.SerializeObject(deckIds), defaultDeckId = deckIds[0] });
            doc.TakePatch();
            users[accountId] = user;
            Save();
            return user;
        }

        private object ChangeAccount(ServerSession session, string reason, Action<AccountRow> change)
        {
            var user = LoggedIn(session);
            var account = user.Account;
            change(account);
            account.MarkAsChanged(reason);
            Save();
            return new { userPatch = user.Document.TakePatch() };
        }

        // --- replies to calls without a handler: the call's Ret with every field filled with an empty value ---

        /// <summary>
        /// The JSON of "ZenviRen.Protocol.&lt;name&gt;+Ret": a field that the request carries too (an id, a name, a count the
        /// client sent) comes back as sent; the others are empty values (no rows, empty lists, "" for strings, the user's
        /// pending patch), so that the client's reply handling finds no nulls where it asserts.
        /// </summary>
        public JObject DefaultReply(ServerSession session, string name, JObject arg = null)
        {
            var retType = typeof(UserDocument).Assembly.GetType("ZenviRen.Protocol." + name + "+Ret");
            var user = session?.UserState as StandInUser;
            var reply = retType == null ? new JObject() : (EmptyValue(retType, user?.UserId ?? 0, 0) as JObject ?? new JObject());
            foreach (var field in reply.Properties().ToList())
            {
                if (arg != null && arg.TryGetValue(field.Name, out var sent) && SameKind(field.Value, sent)) field.Value = sent.DeepClone();
                else if (user != null && retType.GetField(field.Name)?.FieldType == typeof(DocumentPatch)) field.Value = JObject.FromObject(user.Document.TakePatch());
            }
            return reply;
        }

        private static bool SameKind(JToken empty, JToken sent)
        {
            bool number(JToken t) => t.Type == JTokenType.Integer || t.Type == JTokenType.Float;
            return sent.Type != JTokenType.Null && (empty.Type == sent.Type || number(empty) && number(sent));
        }

        private static JToken EmptyValue(Type type, long docId, int depth)
        {
            if (type == typeof(string)) return string.Empty;
            if (Nullable.GetUnderlyingType(type) != null) return JValue.CreateNull();
            if (type == typeof(Timestamp)) return Timestamp.Now.RawValue;
            if (type.IsPrimitive || type == typeof(decimal)) return JToken.FromObject(Activator.CreateInstance(type));
            if (type.IsEnum) return JToken.FromObject(Activator.CreateInstance(type));
            if (type == typeof(DocumentPatch)) return JObject.FromObject(new DocumentPatch(docId));
            if (type == typeof(DocumentTableResync)) return JObject.FromObject(new DocumentTableResync());
            if (typeof(IDictionary).IsAssignableFrom(type)) return new JObject();
            if (typeof(IEnumerable).IsAssignableFrom(type)) return new JArray();
            var rawType = type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICustomFieldType<>));
            if (rawType != null && (type.IsValueType || type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null))
            {
                // A type that travels as its raw value: the raw value of an empty one.
                var empty = Activator.CreateInstance(type, true);
                var raw = rawType.GetProperty("RawValue").GetValue(empty);
                return raw == null ? JValue.CreateNull() : JToken.FromObject(raw);
            }
            var values = type.GetProperty("Values", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            if (values != null && typeof(IEnumerable).IsAssignableFrom(values.PropertyType))
            {
                // An enum-like class (its JSON is the raw value of one of its values): its first value.
                var first = ((IEnumerable)values.GetValue(null)).Cast<object>().FirstOrDefault();
                var raw = first?.GetType().GetProperty("RawValue")?.GetValue(first);
                return raw == null ? JValue.CreateNull() : JToken.FromObject(raw);
            }
            if (depth > 4 || type.IsInterface || type.IsAbstract) return JValue.CreateNull();
            var result = new JObject();
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                result[field.Name] = EmptyValue(field.FieldType, docId, depth + 1);
            return result;
        }

        // --- the users file: [{"AccountId":..., "UserId":..., "Tables":[<DocumentTableResync>...]}] ---

        private class SavedUser
        {
            public string AccountId;
            public long UserId;
            public List<DocumentTableResync> Tables;
        }

        public void Save()
        {
            if (string.IsNullOrEmpty(dataFile)) return;
            var saved = users.Values.Select(u => new SavedUser { AccountId = u.AccountId, UserId = u.UserId, Tables = u.Document.Resync() }).ToList();
            File.WriteAllText(dataFile, JsonConvert.SerializeObject(saved, Formatting.Indented));
        }

        private void Load()
        {
            if (string.IsNullOrEmpty(dataFile) || !File.Exists(dataFile)) return;
            var saved = JsonConvert.DeserializeObject<List<SavedUser>>(File.ReadAllText(dataFile)) ?? new List<SavedUser>();
            foreach (var s in saved)
            {
                var doc = new ServerDocument(s.UserId, Metadata);
                foreach (var table in s.Tables ?? new List<DocumentTableResync>())
                {
                    foreach (var data in table.Rows)
                    {
                        var row = Metadata.CreateRow(table.TableTypeId);
                        row.BuildFrom_INTERNAL(s.UserId, data.RowId, data.Key ?? string.Empty, data.CreateReader());
                        doc.Add(row);
                    }
                }
                doc.TakePatch();
                users[s.AccountId] = new StandInUser { AccountId = s.AccountId, Document = doc };
                nextUserId = Math.Max(nextUserId, s.UserId + 1);
            }
            Console.WriteLine("GameServer: " + users.Count + " user(s) loaded from " + dataFile);
        }
    }
}
