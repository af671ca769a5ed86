using System;

namespace ZenviRen.Protocol
{
    public partial class QuestRow : SilvervineServerEngine.IDocumentRow<EvtaRel.QuestKey>
    {
        #region 필드들
        /// <summary>
        /// Defaults apply only when a constructor that skips these fields is used; the shown
        /// constructor overwrites them all.
        /// </summary>
        public int progress = 0;
        public int limit;
        public bool rewarded = false;
        /// <summary>
        /// Null means no progress time is recorded; it is stored as a nullable long raw value.
        /// </summary>
        public SilvervineServerEngine.Timestamp? lastProgressAt;
        public EvtaRel.QuestKey key;
        #endregion

        #region 생성자
        public QuestRow() { }

        public QuestRow(EvtaRel.QuestKey key, int progress, int limit, bool rewarded, SilvervineServerEngine.Timestamp? lastProgressAt)
        {
            this.key = key;
            this.progress = progress;
            this.limit = limit;
            this.rewarded = rewarded;
            this.lastProgressAt = lastProgressAt;
        }
        #endregion

        #region Foregin Key 조작
        #endregion

        #region Inherit Key 조작
        #endregion

        #region 필드를 직접 수정하고 반드시 남겨야 하는 코드는 이 Region 내부에 작성하세요.
        #endregion

        #region <<내부 구현>>

        private SilvervineServerEngine.ITableAccessorForRow<QuestRow> accessor;
        /// <summary>
        /// -1 marks an unregistered row, so the DocId and RowId getters assert until registration.
        /// </summary>
        private long docId = -1;
        private long rowId = long.MinValue;

        /// <summary>
        /// Row 클래스 외부에서 이 Row의 DocId을 얻기 위한 프로퍼티
        /// </summary>
        public long DocId
        {
            get { SilvervineServerEngine.Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다."); return docId; }
        }

        /// <summary>
        /// Row 클래스 외부에서 이 Row의 RowId을 얻기 위한 프로퍼티
        /// </summary>
        public long RowId
        {
            get { SilvervineServerEngine.Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다."); return rowId; }
        }

        /// <summary>
        /// 이 Row가 행을 추가할 때의 키.
        /// </summary>
        public string Key_INTERNAL { get { return key.ToString(); } }

        /// <summary>
        /// IRow 인터페이스를 통해서만 호출하는(Row를 외부에서 못바꾸게 개조되고 있음) 함수
        /// </summary>        
        void SilvervineServerEngine.IRow.RegisterTableAccessor_INTERNAL(SilvervineServerEngine.ITableAccessorForRow accessor)
        {
            this.accessor = (SilvervineServerEngine.ITableAccessorForRow<QuestRow>)accessor;
        }

        /// <summary>
        /// 이 Row는 곧 Change Log로 변환되어 트랜잭션에 기록될 것이다
        /// </summary>
        public void MarkAsChanged(string changeReason)
        {
            if (accessor == null)
                throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            accessor.MarkAsChanged(this, changeReason);
        }

        /// <summary>
        /// 이 Row는 곧 Change Log로 변환되어 트랜잭션에 기록될 것이다
        /// 이 함수는 Change Log에 Delete로 기록됨
        /// </summary>
        public void Delete(string deleteReason)
        {
            if (accessor == null)
                throw new System.InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            accessor.Delete(this, deleteReason);
        }

        /// <summary>
        /// IRow 인터페이스를 통해서만 호출하는(Row를 외부에서 못바꾸게 개조되고 있음) 함수
        /// </summary>
        void SilvervineServerEngine.IRow.RegisterToDocument_INTERNAL(long docId, long rowId)
        {
            SilvervineServerEngine.Assert.IsTrue(docId > 0);
            this.docId = docId;
            this.rowId = rowId;
        }

        private void BuildFieldFrom_INTERNAL(string key, SilvervineServerEngine.FieldListReader reader)
        {
            // The key is parsed before the reader check, so a null reader still restores the key.
            this.key = EvtaRel.QuestKey.FromRawValue(key);
            if (reader != null)
            {
                progress = reader.GetStructOrThrow<int>(0);
                limit = reader.GetStructOrThrow<int>(1);
                rewarded = reader.GetStructOrThrow<bool>(2);
                // Column 3 is nullable: null stays null, otherwise the raw long becomes a
                // Timestamp.
                long? lastProgressAtTemp = reader.GetNullableStruct<long>(3);
                this.lastProgressAt = lastProgressAtTemp == null ? null : SilvervineServerEngine.Timestamp.FromRawValue(lastProgressAtTemp.Value);
            }
        }

        /// <summary>
        /// IRow 인터페이스를 통해서만 호출하는(Row를 외부에서 못바꾸게 개조되고 있음) 함수
        /// </summary>
        void SilvervineServerEngine.IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            ((SilvervineServerEngine.IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            BuildFieldFrom_INTERNAL(key, reader);
        }

        /// <summary>
        /// IRow 인터페이스를 통해서만 호출하는(Row를 외부에서 못바꾸게 개조되고 있음) 함수
        /// </summary>
        object[] SilvervineServerEngine.IRow.ExportFieldList_INTERNAL()
        {
            // Column order is progress, limit, rewarded, then the lastProgressAt raw value or
            // null, matching read indexes 0 to 3.
            return new object[] {
                progress,
                limit,
                rewarded,
                lastProgressAt == null ? (long?)null : lastProgressAt.Value.RawValue
            };
        }

        /// <summary>
        /// 로그에서 "RowValue" 기록에서 불러온 정보로 객체 복원할 때!
        /// </summary>
        public static QuestRow CreateDummyFromLog(long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            // Used for log restore; the row is not registered and has no accessor.
            var row = new QuestRow();
            row.rowId = rowId;
            row.BuildFieldFrom_INTERNAL(key, reader);
            return row;
        }

        /// <summary>
        /// Column Index에 해당하는 필드 타입, 필드 이름을 알려줍니다.
        /// </summary>
        public static SilvervineServerEngine.DBFieldInfo GetFieldInfo(int index)
        {
            switch (index)
            {
                case 0:
                    return new("progress", typeof(int));
                case 1:
                    return new("limit", typeof(int));
                case 2:
                    return new("rewarded", typeof(bool));
                case 3:
                    // The reported type is Timestamp? while the stored value is a nullable long
                    // raw value.
                    return new("lastProgressAt", typeof(SilvervineServerEngine.Timestamp?));
            }

            throw new ArgumentException();
        }
        #endregion
    }
}
