/*
 * Declares the client-side view of a season group document: one season info row, schedule rows
 * keyed by long and season rows keyed by int, each held in its own readonly accessor.
 */
using SilvervineServerEngine;
using SilvervineServerEngine.Client;

namespace ZenviRen.Protocol
{
    public class SeasonGroupDocument : ClientDocumentBase
    {
        public readonly ClientDocumentSingularTableAccessor<SeasonInfoRow> Info;
        public readonly ClientDocumentPluralTableWithKeyAccessor<ScheduleRow, long> Schedule;
        public readonly ClientDocumentPluralTableWithKeyAccessor<SeasonRow, int> Season;

        public SeasonGroupDocument(long docId, Silvervine.Collection.IDatabaseReplicationClientCallback callback) : base(docId, new DatabaseMetadata(), callback) { }
    }
}
