/*
 * Holds the single row of a singular table that stores a list of flag name strings. It converts
 * between the row object and a one-slot database field list. In memory the list is a
 * ListField<string>. In the database it is kept in the form produced by RawValue and read back
 * through ListField<string>.FromRawValue. Ids come from RegisterToDocument_INTERNAL, which
 * BuildFrom_INTERNAL calls, and changes go through the table accessor bound by
 * RegisterTableAccessor_INTERNAL.
 */
using System;
using System.Runtime.CompilerServices;
using SilvervineServerEngine;
using EvtaRel;

namespace ZenviRen.Protocol
{
    //================================================================================
    // RCO테이블 코드 (자동 생성됨)
    //================================================================================
    public partial class EventFlagRow : IDocumentSingularRow
    {
        /// <summary>
        /// Must be non-null on export, because ExportFieldList_INTERNAL reads its RawValue. A row
        /// made with the parameterless constructor and never built from a reader leaves it null.
        /// </summary>
        public ListField<string> flagNames;
        
        /// <summary>
        /// -1 until RegisterToDocument_INTERNAL runs, and the DocId and RowId getters assert docId
        /// &gt;= 0.
        /// </summary>
        private long docId = -1;
        private long rowId = Int64.MinValue;

        public EventFlagRow() { }

        /// <summary>
        /// Keeps the given ListField reference as it is. No ids or accessor are set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventFlagRow(ListField<string> flagNames)
        {
            this.flagNames = flagNames;
        }

        public long DocId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return docId;
            }
        }
        
        public long RowId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
                return rowId;
            }
        }
        
        public string Key_INTERNAL
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return string.Empty; }
        }

        /// <summary>
        /// Null until the table registers it, and while it is null MarkAsChanged and Delete throw.
        /// </summary>
        private ITableAccessorForRow<EventFlagRow> accessor;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            this.accessor = (ITableAccessorForRow<EventFlagRow>)accessor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkAsChanged(string changeReason)
        {
            // Throws for a row not yet bound to a transaction, such as one made by either
            // constructor or by CreateDummyFromLog.
            if (accessor == null)
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");

            accessor.MarkAsChanged(this, changeReason);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Delete(string deleteReason)
        {
            if (accessor == null)
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");

            accessor.Delete(this, deleteReason);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
        {
            // docId must be positive, while rowId is taken as given.
            Assert.IsTrue(docId > 0);

            this.docId = docId;
            this.rowId = rowId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
        {
            // A null reader leaves flagNames untouched.
            if (reader != null)
            {
                // Slot 0 is read as a string class value and turned into a ListField by
                // FromRawValue.
                flagNames = ListField<string>.FromRawValue(reader.GetClassOrThrow<string>(0));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
        {
            // The key is checked before the ids are registered and the fields are read.
            Assert.IsTrue(key == string.Empty, "단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다.");

            ((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            BuildFieldFrom_INTERNAL(key, reader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object[] IRow.ExportFieldList_INTERNAL()
        {
            // Asserted before flagNames.RawValue is read below.
            Assert.IsNotNull(flagNames, "flagNames: null이어서는 안 되는 타입입니다.");

            return new object[]
            {
                flagNames.RawValue
            }
            ;
        }

        // 포리스 직렬화 없이, MV 클래스로 바로 만드는 메서드
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EventFlagRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
        {
            EventFlagRow row = new EventFlagRow(); // MV의 클래스들은 직렬화 편의를 위해서 파라미터가 없는 생성자를 선언해 두었다.
            // Only rowId is set. docId stays -1 and no accessor is bound, so the result cannot
            // report its ids or be changed.
            row.rowId =rowId;
            row.BuildFieldFrom_INTERNAL(key, reader);
            return row;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DBFieldInfo GetFieldInfo(int index)
        {
            switch (index)
            {
                // Reports the in-memory type ListField<string> for slot 0, while
                // ExportFieldList_INTERNAL writes its RawValue.
                case 0: return new DBFieldInfo("flagNames", typeof(ListField<string>));
            }

            // Any index other than 0 throws ArgumentException.
            throw new ArgumentException();
        }
    }
}
