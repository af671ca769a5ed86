/*
 * Maps a booster ticket record to and from a positional field list for the engine's document
 * tables. The engine first uses the explicit IRow methods to attach a table accessor and a
 * document/row id pair. BuildFrom_INTERNAL then fills the three public fields from a
 * FieldListReader, and ExportFieldList_INTERNAL writes them back in the same slot order that
 * GetFieldInfo reports. MarkAsChanged and Delete work only after an accessor is registered, and
 * the row carries no key because Key_INTERNAL returns null.
 */
using System;
using Newtonsoft.Json;
using SilvervineServerEngine;
namespace ZenviRen.Protocol {
    public partial class BoosterTicketRow : IDocumentRow<NoKey> {
        public string name;
        public string boosterPackKey;
        public Timestamp? endTime;
        private ITableAccessorForRow<BoosterTicketRow> accessor;
        /// <summary>
        /// The values -1 and long.MinValue mark a row not yet added to a document. Both the DocId
        /// and RowId getters assert on docId alone.
        /// </summary>
        private long docId = -1, rowId = long.MinValue;
        public BoosterTicketRow() { }

        public BoosterTicketRow(string name, string boosterPackKey, Timestamp? endTime) {
            this.name = name;
            this.boosterPackKey = boosterPackKey;
            this.endTime = endTime;
        }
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
                return null;
            }
        }
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor) {
            this.accessor = (ITableAccessorForRow<BoosterTicketRow>)accessor;
        }
        /// <summary>
        /// Forwards the change to the transaction's accessor. A row built with new or by
        /// CreateDummyFromLog has no accessor, so this throws InvalidOperationException.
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
        /// A null reader leaves every field as it was. The slot order 0 name, 1 boosterPackKey and
        /// 2 endTime must match ExportFieldList_INTERNAL and GetFieldInfo.
        /// </summary>
        void BuildFieldFrom_INTERNAL(string key, FieldListReader reader) {
            if (reader == null)
                return;
            name = reader.GetClassOrThrow<string>(0);
            boosterPackKey = reader.GetClassOrThrow<string>(1);
            {
                // endTime is stored as a nullable raw long: null stays null, and any other value
                // goes through Timestamp.FromRawValue.
                var __tempValue = reader.GetNullableStruct<long>(2);
                this.endTime = (__tempValue.HasValue ? new Timestamp?(Timestamp.FromRawValue(__tempValue.Value)) : default(Timestamp?));
            }
        }
        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader) {
            var thisAsIRow = this as IRow;
            // Ids are registered before the fields are read, and RegisterToDocument_INTERNAL
            // asserts that docId is greater than 0.
            thisAsIRow.RegisterToDocument_INTERNAL(docId, rowId);
            BuildFieldFrom_INTERNAL(key, reader);
        }
        object[] IRow.ExportFieldList_INTERNAL() {
            object[] fieldList = new object[3];
            Assert.IsNotNull(name, "name: null이어서는 안 되는 타입입니다.");
            fieldList[0] = name;
            Assert.IsNotNull(boosterPackKey, "boosterPackKey: null이어서는 안 되는 타입입니다.");
            fieldList[1] = boosterPackKey;
            // Reverses the read in BuildFieldFrom_INTERNAL: a set endTime becomes its raw long,
            // and an unset one becomes a null slot.
            fieldList[2] = endTime.HasValue ? (long)endTime.Value.RawValue : (long?)null;
            return fieldList;
        }
        /// <summary>
        /// Rebuilds a detached row from a logged field list. Only rowId is set, so docId stays -1
        /// and the DocId and RowId getters assert. With no accessor attached, MarkAsChanged and
        /// Delete throw.
        /// </summary>
        public static BoosterTicketRow CreateDummyFromLog(long rowId, string key, FieldListReader reader) {
            var ret = new BoosterTicketRow();
            ret.rowId = rowId;
            ret.BuildFieldFrom_INTERNAL(key, reader);
            return ret;
        }
        /// <summary>
        /// The index matches the slot positions used when reading and exporting. Any index outside
        /// 0-2 throws ArgumentException.
        /// </summary>
        public static DBFieldInfo GetFieldInfo(int index) {
            switch (index) {
                case 0:
                    {
                        return new DBFieldInfo("name", typeof(string));
                    }
                case 1:
                    {
                        return new DBFieldInfo("boosterPackKey", typeof(string));
                    }
                case 2:
                    {
                        return new DBFieldInfo("endTime", typeof(Timestamp?));
                    }
            }
            throw new System.ArgumentException();
        }
    }
}
