using System;

namespace ZenviRen.Protocol
{
    /// <summary>
    /// Singular row: the table holds at most one such row, so its key is always the empty string
    /// and BuildFrom asserts that.
    /// </summary>
    public class PlayingEventStageRow : SilvervineServerEngine.IDocumentSingularRow
    {
        #region 필드들
        public string nowPlaying;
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
        /// Unlike the keyed rows, docId starts at 0 here, so the DocId and RowId asserts (docId
        /// &gt;= 0) pass even before the row is registered and return 0.
        /// </summary>
        private long docId;
        private long rowId;
        private SilvervineServerEngine.ITableAccessorForRow<PlayingEventStageRow> accessor;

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
            // RowId is guarded by the docId check, not its own value, so a row restored from a log
            // with a real rowId still fails this assert.
            get { SilvervineServerEngine.Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다."); return rowId; }
        }

        /// <summary>
        /// 이 Row가 행을 추가할 때의 키.  (단수 테이블은 기본적으로 String.Empty)
        /// </summary>
        public string Key_INTERNAL { get { return string.Empty; } }

        /// <summary>
        /// IRow 인터페이스를 통해서만 호출하는(Row를 외부에서 못바꾸게 개조되고 있음) 함수
        /// </summary>        
        void SilvervineServerEngine.IRow.RegisterTableAccessor_INTERNAL(SilvervineServerEngine.ITableAccessorForRow accessor)
        {
            // The cast throws InvalidCastException if the engine passes an accessor for a
            // different row type.
            this.accessor = (SilvervineServerEngine.ITableAccessorForRow<PlayingEventStageRow>)accessor;
        }

        /// <summary>
        /// 이 Row는 곧 Change Log로 변환되어 트랜잭션에 기록될 것이다
        /// </summary>
        public void MarkAsChanged(string changeReason)
        {
            // A row with no accessor (freshly constructed or restored from a log) cannot record
            // changes; mutate only rows obtained through a table.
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
            // docId must be strictly positive here, while the getters only require >= 0.
            SilvervineServerEngine.Assert.IsTrue(docId > 0);
            this.docId = docId;
            this.rowId = rowId;
        }

        private void BuildFieldFrom_INTERNAL(string key, SilvervineServerEngine.FieldListReader reader)
        {
            if (reader != null)
            {
                // Column 0 may be null, so nowPlaying can be null when nothing is being played.
                nowPlaying = reader.GetNullableClass<string>(0);
            }
        }

        /// <summary>
        /// IRow 인터페이스를 통해서만 호출하는(Row를 외부에서 못바꾸게 개조되고 있음) 함수
        /// </summary>
        void SilvervineServerEngine.IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            //< 단수 테이블의 경우 Key는 String.Empty여야 한다.
            SilvervineServerEngine.Assert.IsTrue(key == string.Empty, "단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다.");
            //> 단수 테이블의 경우 Key는 String.Empty여야 한다.

            ((SilvervineServerEngine.IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
            // With a null reader only the registration happens and nowPlaying keeps its current
            // value.
            BuildFieldFrom_INTERNAL(key, reader);
        }

        /// <summary>
        /// IRow 인터페이스를 통해서만 호출하는(Row를 외부에서 못바꾸게 개조되고 있음) 함수
        /// </summary>
        object[] SilvervineServerEngine.IRow.ExportFieldList_INTERNAL()
        {
            // Export order must match the column indexes used by BuildFieldFrom_INTERNAL and
            // GetFieldInfo.
            return new object[] { nowPlaying };
        }

        /// <summary>
        /// 로그에서 "RowValue" 기록에서 불러온 정보로 객체 복원할 때!
        /// </summary>
        public static PlayingEventStageRow CreateDummyFromLog(long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            // The log copy is never registered: docId stays at its default and accessor stays
            // null, so MarkAsChanged and Delete throw on it.
            var row = new PlayingEventStageRow();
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
                    return new("nowPlaying", typeof(string));
            }

            // Any index other than 0 throws, since this table has one column.
            throw new ArgumentException();
        }
        #endregion
    }
}
