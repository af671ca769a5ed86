/*
 * Maps a single-row record to and from a five-slot field list: a card name, count, max, expiry
 * timestamp and history string. As an IDocumentSingularRow its key is always string.Empty, and
 * BuildFrom_INTERNAL asserts that the incoming key matches. The engine registers an accessor and
 * ids through the explicit IRow methods. It reads fields with BuildFieldFrom_INTERNAL and writes
 * them back with ExportFieldList_INTERNAL, in the slot order that GetFieldInfo reports.
 */
using System;
using EvtaRel;
using Newtonsoft.Json;
using SilvervineServerEngine;
namespace ZenviRen.Protocol {
    public class CardRequestRow : IDocumentSingularRow {
        public CardName cardName;
        public int count;
        public int max;
        public Timestamp expire;
        public string history;
        /// <summary>
        /// These ids have no initializer and start at 0, unlike those in BoosterTicketRow and
        /// SeasonRecordRow. Before registration the DocId and RowId asserts therefore pass and both
        /// ids read 0.
        /// </summary>
        private long docId, rowId;
        private ITableAccessorForRow<CardRequestRow> accessor;
        public long DocId {
            get {
                Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return docId;
            }
        }
        public long RowId {
            get {
                Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
                return rowId;
            }
        }
        public string Key_INTERNAL {
            get {
                return string.Empty;
            }
        }
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor) {
            this.accessor = (ITableAccessorForRow<CardRequestRow>)accessor;
        }
        /// <summary>
        /// Throws InvalidOperationException when no accessor was registered, as for rows made by
        /// CreateDummyFromLog. Otherwise the accessor records the change under the given reason.
        /// </summary>
        public void MarkAsChanged(string changeReason) {
            if (accessor == null)
                throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            accessor.MarkAsChanged(this, changeReason);
        }
        public void Delete(string deleteReason) {
            if (accessor == null)
                throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            accessor.Delete(this, deleteReason);
        }
        void IRow.RegisterToDocument_INTERNAL(long docId, long rowId) {
            Assert.IsTrue(docId > 0);
            this.docId = docId;
            this.rowId = rowId;
        }
        /// <summary>
        /// A null reader leaves the fields untouched. Every slot is read with an OrThrow getter, so
        /// no slot has a fallback value. cardName arrives as its raw string and
        /// EnumImpl&lt;CardName&gt;.FromRawValue turns it back into the enum value, while expire
        /// arrives as a raw long.
        /// </summary>
        void BuildFieldFrom_INTERNAL(string key, FieldListReader reader) {
            if (reader == null)
                return;
            cardName = EnumImpl<CardName>.FromRawValue(reader.GetClassOrThrow<string>(0));
            count = reader.GetStructOrThrow<int>(1);
            max = reader.GetStructOrThrow<int>(2);
            expire = Timestamp.FromRawValue(reader.GetStructOrThrow<long>(3));
            history = reader.GetClassOrThrow<string>(4);
        }
        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader) {
            // A singular table holds its row only under the empty key. Any other key fails this
            // assert before the ids are registered.
            Assert.IsTrue(key == string.Empty, "단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다.");
            var thisAsIRow = this as IRow;
            thisAsIRow.RegisterToDocument_INTERNAL(docId, rowId);
            BuildFieldFrom_INTERNAL(key, reader);
        }
        /// <summary>
        /// Writes the raw forms that BuildFieldFrom_INTERNAL reads back: the enum's RawValue in
        /// slot 0 and the timestamp's RawValue in slot 3. cardName and history are asserted
        /// non-null.
        /// </summary>
        object[] IRow.ExportFieldList_INTERNAL() {
            object[] fieldList = new object[5];
            Assert.IsNotNull(cardName, "cardName: null이어서는 안 되는 타입입니다.");
            fieldList[0] = cardName.RawValue;
            fieldList[1] = count;
            fieldList[2] = max;
            fieldList[3] = expire.RawValue;
            Assert.IsNotNull(history, "history: null이어서는 안 되는 타입입니다.");
            fieldList[4] = history;
            return fieldList;
        }
        /// <summary>
        /// Only rowId is copied from the log. docId stays 0 and no accessor is attached, so
        /// MarkAsChanged and Delete throw.
        /// </summary>
        public static CardRequestRow CreateDummyFromLog(long rowId, string key, FieldListReader reader) {
            var ret = new CardRequestRow();
            ret.rowId = rowId;
            ret.BuildFieldFrom_INTERNAL(key, reader);
            return ret;
        }
        /// <summary>
        /// Slots 0-4 describe the same fields in reading order. Any other index throws
        /// ArgumentException.
        /// </summary>
        public static DBFieldInfo GetFieldInfo(int index) {
            switch (index) {
                case 0:
                    {
                        return new DBFieldInfo("cardName", typeof(CardName));
                    }
                case 1:
                    {
                        return new DBFieldInfo("count", typeof(int));
                    }
                case 2:
                    {
                        return new DBFieldInfo("max", typeof(int));
                    }
                case 3:
                    {
                        return new DBFieldInfo("expire", typeof(Timestamp));
                    }
                case 4:
                    {
                        return new DBFieldInfo("history", typeof(string));
                    }
            }
            throw new System.ArgumentException();
        }
    }
}
