/*
 * Declares the client-side view of one guild's replicated document: its account info, its level
 * and experience, member and join-request tables keyed by long, and a chat table, each exposed as
 * a readonly accessor.
 */
using SilvervineServerEngine;
using SilvervineServerEngine.Client;

namespace ZenviRen.Protocol
{
    public class GuildDocument : ClientDocumentBase
    {
        public readonly ClientDocumentSingularTableAccessor<GuildAccountRow> Info;
        //길드 경험치.성장레벨
        public readonly ClientDocumentSingularTableAccessor<GuildLevelAndExpRow> LevelAndExp;
        //유저 정보
        public readonly ClientDocumentPluralTableWithKeyAccessor<GuildMemberRow, long> User;
        //가입신청
        public readonly ClientDocumentPluralTableWithKeyAccessor<GuildJoinRequestRow, long> JoinRequest;
        //채팅
        public readonly ClientDocumentDequeTableAccessor<GuildChatRow> Chat;

        /// <summary>
        /// Each guild document gets its own new DatabaseMetadata and passes the doc id and
        /// replication callback to ClientDocumentBase.
        /// </summary>
        public GuildDocument(long docId, Silvervine.Collection.IDatabaseReplicationClientCallback callback) : base(docId, new DatabaseMetadata(), callback) { }
    }
}
