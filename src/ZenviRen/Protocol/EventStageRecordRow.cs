using System;

namespace ZenviRen.Protocol
{
    public partial class EventStageRecordRow : SilvervineServerEngine.IDocumentRow<string>
    {
        #region 필드들
        /// <summary>
        /// Stored as the EpochDate raw int in column 0 and rebuilt with FromRawValue on load.
        /// </summary>
        public EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderEventStage> today;
        public int todayProgress;
        public int todayLimit;
        public long? stageUid;
        public string eventStageId;
        #endregion

        #region 생성자
        public EventStageRecordRow() { }

        /// <summary>
        /// The key eventStageId is passed first; the other fields follow the column order.
        /// </summary>
        public EventStageRecordRow(string eventStageId, EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderEventStage> today, int todayProgress, int todayLimit, long? stageUid)
        {
            this.eventStageId = eventStageId;
            this.today = today;
            this.todayProgress = todayProgress;
            this.todayLimit = todayLimit;
            this.stageUid = stageUid;
        }
        #endregion

        #region Foregin Key 조작
        #endregion

        #region Inherit Key 조작
        #endregion

        #region 필드를 직접 수정하고 반드시 남겨야 하는 코드는 이 Region 내부에 작성하세요.
        #endregion

        #region <<내부 구현>>

        private SilvervineServerEngine.ITableAccessorForRow<EventStageRecordRow> accessor;
        /// <summary>
        /// -1 marks an unregistered row, so the DocId and RowId getters assert until
        /// RegisterToDocument_INTERNAL runs.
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
        public string Key_INTERNAL { get { return eventStageId; } }

        /// <summary>
        /// IRow 인터페이스를 통해서만 호출하는(Row를 외부에서 못바꾸게 개조되고 있음) 함수
        /// </summary>        
        void SilvervineServerEngine.IRow.RegisterTableAccessor_INTERNAL(SilvervineServerEngine.ITableAccessorForRow accessor)
        {
            this.accessor = (SilvervineServerEngine.ITableAccessorForRow<EventStageRecordRow>)accessor;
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
            // The key is not part of the exported field list; it is carried separately and
            // restored here even when reader is null.
            eventStageId = key;
            if (reader != null)
            {
                // GetStructOrThrow means columns 0 to 2 must be present and non-null, while column
                // 3 (stageUid) may be null.
                today = EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderEventStage>.FromRawValue(reader.GetStructOrThrow<int>(0));
                todayProgress = reader.GetStructOrThrow<int>(1);
                todayLimit = reader.GetStructOrThrow<int>(2);
                stageUid = reader.GetNullableStruct<long>(3);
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
            // Export order is today.RawValue, todayProgress, todayLimit, stageUid, matching read
            // indexes 0 to 3; reordering breaks stored data.
            return new object[] {
                today.RawValue,
                todayProgress,
                todayLimit,
                stageUid
            };
        }

        /// <summary>
        /// 로그에서 "RowValue" 기록에서 불러온 정보로 객체 복원할 때!
        /// </summary>
        public static EventStageRecordRow CreateDummyFromLog(long rowId, string key, SilvervineServerEngine.FieldListReader reader)
        {
            // Used for log restore; the parameterless constructor is declared outside this file,
            // and the resulting row has no accessor and docId -1.
            var row = new EventStageRecordRow();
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
                    // The reported type is EpochDate although the stored value is its raw int.
                    return new("today", typeof(EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderEventStage>));
                case 1:
                    return new("todayProgress", typeof(int));
                case 2:
                    return new("todayLimit", typeof(int));
                case 3:
                    return new("stageUid", typeof(long?));
            }

            // Only indexes 0 to 3 are valid.
            throw new ArgumentException();
        }
        #endregion
    }
}
