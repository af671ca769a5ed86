using System;

namespace ZenviRen.Protocol
{
    /// <summary>
    /// Keyed by name; the achievement value is the single stored column.
    /// </summary>
    public class AchievementRecordRow : SilvervineServerEngine.IDocumentRow<string>
    {
        #region 필드들
        public int value;
        public string name;
        #endregion

        #region 생성자
        #endregion

        #region Foregin Key 조작
        #endregion

        #region Inherit Key 조작
        #endregion

        #region 필드를 직접 수정하고 반드시 남겨야 하는 코드는 이 Region 내부에 작성하세요.
        #endregion

        #region <<내부 구현>>

        /// <summary>
        /// docId defaults to 0 here, so the DocId and RowId asserts do not catch an unregistered
        /// row.
        /// </summary>
        private long docId;
        private long rowId;
        private SilvervineServerEngine.ITableAccessorForRow<AchievementRecordRow> accessor;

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
        public string Key_INTERNAL { get { return name; } }

        /// <summary>
        /// IRow 인터페이스를 통해서만 호출하는(Row를 외부에서 못바꾸게 개조되고 있음) 함수
        /// </summary>        
        void SilvervineServerEngine.IRow.RegisterTableAccessor_INTERNAL(SilvervineServerEngine.ITableAccessorForRow accessor)
        {
            this.accessor = (SilvervineServerEngine.ITableAccessorForRow<AchievementRecordRow>)accessor;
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
            // The name comes from the row key, not from a column, and is set even when reader is
            // null.
            name = key;
            if (reader != null)
            {
                // Column 0 must be present and non-null or the read throws.
                value = reader.GetStructOrThrow<int>(0);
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
            // Only value is exported; name travels as the key.
            return new object[] {
                value
            };
        }

        /// <summary>
        /// 로그에서 "RowValue" 기록에서 불러온 정보로 객체 복원할 때!
        /// </summary>
        public static AchievementRecordRow CreateDummyFromLog(long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            // The restored row has no accessor, so MarkAsChanged and Delete throw on it.
            var row = new AchievementRecordRow();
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
                    return new("value", typeof(int));
            }

            // Any index other than 0 throws.
            throw new ArgumentException();
        }
        #endregion
    }
}
