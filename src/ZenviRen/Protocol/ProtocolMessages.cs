/*
 * Declares the JSON messages exchanged with the server: an inbox notice type and a set of
 * request/response pairs. Each pair's outer class nests an Arg class for the request payload and a
 * Ret class for the reply, both implementing IJsonMessage. Fields are public, and most are set
 * through constructors that copy each parameter into the field of the same name. The NewUser reply
 * is the only class that checks an argument, and it does so after assigning its fields.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvtaRel;
using SilvervineServerEngine;
using Message = SilvervineServerEngine.IJsonMessage;

namespace ZenviRen.Protocol
{
    /// <summary>
    /// Carries an inbox entry as a category plus free text; both fields start at their defaults, so
    /// an unset instance has msg null.
    /// </summary>
    public class InboxMsg: IJsonMessage
    {
        public InboxType type = default;
        public string msg = default;
    }
}

namespace ZenviRen.Protocol
{
    /// <summary>
    /// The request carries no data; the reply returns the new id as a long.
    /// </summary>
    public class Anonymous_NewEntityId
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public Anonymous_NewEntityId() {}
        public class Arg: IJsonMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)] public Arg() {}
        }
        public class Ret: IJsonMessage
        {
            public long newEntityId;
            [MethodImpl(MethodImplOptions.NoInlining)] public Ret(long newEntityId)
            {
                this.newEntityId = newEntityId;
            }
        }
    }
    
    public class Anonymous_UserExists
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public Anonymous_UserExists() {}
        public class Arg: IJsonMessage
        {
            /// <summary>
            /// isActiveOnly travels in the same request as accountId; the reply is a single bool.
            /// </summary>
            public string accountId;
            public bool isActiveOnly;
            public Arg(string accountId, bool isActiveOnly)
            {
                this.accountId = accountId;
                this.isActiveOnly = isActiveOnly;
            }
        }
        public class Ret: IJsonMessage
        {
            public bool exists;
            [MethodImpl(MethodImplOptions.NoInlining)] public Ret(bool exists)
            {
                this.exists = exists;
            }
        }
    }

    public class Anonymous_IsAvailableName
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public Anonymous_IsAvailableName() {}
        public class Arg: IJsonMessage
        {
            public string name;
            public Arg(string name)
            {
                this.name = name;
            }
        }
        public class Ret: IJsonMessage
        {
            public bool isAvailable;
            [MethodImpl(MethodImplOptions.NoInlining)] public Ret(bool isAvailable)
            {
                this.isAvailable = isAvailable;
            }
        }
    }

    public class Anonymous_IsAvailableVersion
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public Anonymous_IsAvailableVersion() {}
        public class Arg: IJsonMessage
        {
            /// <summary>
            /// The client's whole VersionInfo is sent, but the answer is only a yes/no flag; the
            /// server's own version comes from Anonymous_GetServerVersion instead.
            /// </summary>
            public VersionInfo version;
            public Arg(VersionInfo version)
            {
                this.version = version;
            }
        }
        public class Ret: IJsonMessage
        {
            public bool isAvailable;
            [MethodImpl(MethodImplOptions.NoInlining)] public Ret(bool isAvailable)
            {
                this.isAvailable = isAvailable;
            }
        }
    }

    public class Anonymous_GetServerVersion
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public Anonymous_GetServerVersion() {}
        public class Arg: IJsonMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)] public Arg() {}
        }
        /// <summary>
        /// Unlike the other Ret classes it has no explicit constructor, so version is filled by
        /// assigning the field directly.
        /// </summary>
        public class Ret: IJsonMessage
        {
            public VersionInfo version;
        }
    }

    public class Anonymous_FindUserId
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public Anonymous_FindUserId() {}
        public class Arg: IJsonMessage
        {
            public string userName;
            public Arg(string userName)
            {
                this.userName = userName;
            }
        }
        public class Ret: IJsonMessage
        {
            /// <summary>
            /// Nullable, so a reply can carry no id at all, which is distinct from any numeric id
            /// including 0.
            /// </summary>
            public long? userId;
            [MethodImpl(MethodImplOptions.NoInlining)] public Ret(long? userId)
            {
                this.userId = userId;
            }
        }
    }

    public class Anonymous_SubmitEntryTicket
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public Anonymous_SubmitEntryTicket() {}
        public class Arg: IJsonMessage
        {
            public string accountId;
            public string entryTicket;
            public Arg(string accountId, string entryTicket)
            {
                this.accountId = accountId;
                this.entryTicket = entryTicket;
            }
        }
        /// <summary>
        /// The reply carries no fields; its arrival is the only result the caller receives.
        /// </summary>
        public class Ret: IJsonMessage
        {
            [MethodImpl(MethodImplOptions.NoInlining)] public Ret() {}
        }
    }

    public class Anonymous_NewUser
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public Anonymous_NewUser() {}

        /// <summary>
        /// Holds the registration details; type and timezoneOffset are typed values, and every
        /// other field is passed as a string.
        /// </summary>
        public class Arg: IJsonMessage
        {
            public LoginType type;
            public string accountId;
            public string token;
            public string name;
            public string profileImage;
            public string npa;
            public string locale;
            public string version;
            public string country;
            public string osType;
            public string osVersion;
            public string market;
            public string deviceInfo;
            public TimezoneOffset timezoneOffset;

            public string adid;
            /// <summary>
            /// Fifteen positional parameters, many of them adjacent strings, so swapping two
            /// arguments at a call site still compiles; check argument order against this
            /// signature.
            /// </summary>
            public Arg(LoginType type, string accountId, string token, string name, string profileImage, string npa, string locale, string version, string country, string osType, string osVersion, string market, string deviceInfo, TimezoneOffset timezoneOffset, string adid)
            {
                this.type = type;
                this.accountId = accountId;
                this.token = token;
                this.name = name;
                this.profileImage = profileImage;
                this.npa = npa;
                this.locale = locale;
                this.version = version;
                this.country = country;
                this.osType = osType;
                this.osVersion = osVersion;
                this.market = market;
                this.deviceInfo = deviceInfo;
                this.timezoneOffset = timezoneOffset;
                this.adid = adid;
            }
        }
        
        public class Ret: IJsonMessage
        {
            public List<DocumentTableResync> resyncList;
            /// <summary>
            /// userId is nullable and may be absent in a reply, while userName is a plain string.
            /// </summary>
            public long? userId;
            public string userName;
            [MethodImpl(MethodImplOptions.NoInlining)] public Ret(List<DocumentTableResync> resyncList, long? userId, string userName)
            {
                this.resyncList = resyncList;
                this.userId = userId;
                this.userName = userName;
            // The fields are assigned before this check, and resyncList is passed to
            // Assert.IsNotNull, so a reply with nothing to resync should be built with an empty
            // list rather than null.
            Assert.IsNotNull(resyncList, "must not be null: resyncList List<DocumentTableResync>");
            }
        }
    }
}
