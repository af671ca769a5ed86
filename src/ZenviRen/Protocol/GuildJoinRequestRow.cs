using System;
using System.Runtime.CompilerServices;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
    /// <summary>
    /// 하나의 행을 나타내는 클래스입니다.
    /// </summary>
    /// <remarks>
    /// 이 인스턴스를 그대로 보유하는 것은 절대 지양하시고, 필요한 경우 ID만 저장해서 사용하시기 바랍니다.
    /// </remarks>
    public class GuildJoinRequestRow : IDocumentRow<Int64>
    {
        /// <summary>
        /// Field index 0 in the stored list, kept as the timestamp's raw Int64 value rather than
        /// the struct itself.
        /// </summary>
        public SilvervineServerEngine.Timestamp date;
        public string comment;
        
        /// <summary>
        /// Not part of the stored field list: it travels only as the row key, written by
        /// Key_INTERNAL and parsed back from the key on load.
        /// </summary>
        public Int64 userId;
        
        Int64 docId; // 이 행이 속한 문서의 ID
        Int64 rowId; // 행마다 가지고 있는 고유 ID

        ITableAccessorForRow<GuildJoinRequestRow> accessor = null;

        /// <summary>
        /// 이 행이 들어 있는 단일 문서의 ID값을 가져옵니다.
        /// </summary>
        public Int64 DocId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A fresh row keeps the default docId of 0, which passes this check, so it does
                // not catch a row that was never added.
                Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return docId;
            }
        }

        /// <summary>
        /// 서버 엔진에서 내부적으로 사용하는 행의 ID값을 가져옵니다.
        /// </summary>
        public Int64 RowId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
                return rowId;
            }
        }

        /// <summary>
        /// 행의 유일키(unique key) 값을 가져옵니다.
        /// 각 행을 식별하는 유일키는 모두 다른 값을 가지기 때문에, 이 값을 통해서 각 행을 그룹화할 수 없습니다.
        /// </summary>
        public string Key_INTERNAL
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Two requests from the same user share one key, so the table can hold at most one
                // request per user.
                return userId.ToString();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            this.accessor = (ITableAccessorForRow<GuildJoinRequestRow>)accessor;
        }

        /// <summary>
        /// 현재 객체에 변경이 일어났음을 수동으로 통지합니다.
        /// DB 엔진은 일반적인 필드 설정에 대한 변경 여부는 자동으로 파악합니다.
        /// 다만, List 등의 참조 타입을 저장하는 필드의 경우는 내부 값이 변해도 엔진이 자동으로 파악하지 못하므로,
        /// 그 때 이 함수를 호출해서 데이터 변경이 일어났음을 통지해 주셔야 합니다.
        /// </summary>
        /// <param name="changeReason">
        /// 이번 통신이 일어나게 된 이유를 디버그용 문자열로 기입하시면 됩니다.
        /// 프로젝트 설정에서 '깊은 통신 로그 남기기' 옵션을 설정하면 이 문자열이 로그에 표시되므로,
        /// 데이터 변경 원인 추적이 쉬워집니다.
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkAsChanged(string changeReason)
        {
            if (accessor == null)
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            accessor.MarkAsChanged(this, changeReason);
        }

        /// <summary>
        /// 이 행을 삭제합니다.
        /// </summary>
        /// <param name="deleteReason">
        /// 이번 통신이 일어나게 된 이유를 디버그용 문자열로 기입하시면 됩니다.
        /// 프로젝트 설정에서 '깊은 통신 로그 남기기' 옵션을 설정하면 이 문자열이 로그에 표시되므로,
        /// 데이터 변경 원인 추적이 쉬워집니다.
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Delete(string deleteReason)
        {
            if (accessor == null)
                throw new InvalidOperationException("이 Row 객체는 트랜잭션에 연결되어 있지 않으므로, 이 객체를 통해서 변경 작업을 할 수 없습니다.");
            accessor.Delete(this, deleteReason);
        }

        /// <summary>
        /// 자신이 가지고 있던 Key값과 DocId값은 유지한 채, Row에서 가져온 새로운 rowId값으로 자기 자신을 업데이트합니다.
        /// </summary>
        /// <param name="docId"></param>
        /// <param name="rowId"></param>
        /// <remarks>
        /// 이 함수는 Write-Ahead Logging을 통한 리플레이 시 엔진에서 내부 자동 호출합니다.
        /// 클라이언트 프로그램에서 직접 호출하지 않도록 주의해 주시기 바랍니다.
        /// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterToDocument_INTERNAL(Int64 docId, Int64 rowId)
        {
            // Document IDs must be positive; zero or negative means the caller handed over an
            // unassigned document.
            Assert.IsTrue(docId > 0);
            this.docId = docId;
            this.rowId = rowId;
        }

        /// <summary>
        /// Row의 serialize된 필드 데이터를 현재 인스턴스로 불러들입니다.
        /// Dummy queue 에서만 사용됩니다.
        /// </summary>
        /// <param name="reader"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
        {
            // The key must be the decimal text of an Int64; any other key makes Parse throw before
            // any field is read.
            userId = Int64.Parse(key);
            
            // A null reader leaves date and comment at their defaults while still restoring userId
            // from the key.
            if (reader != null)
            {
                // The date is required: a missing value throws instead of falling back to a
                // default.
                date = Timestamp.FromRawValue(reader.GetStructOrThrow<Int64>(0));
                // A missing comment becomes an empty string, which keeps the non-null rule that
                // export asserts.
                comment = reader.GetClassOrDefault<string>(1, string.Empty);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.BuildFrom_INTERNAL(Int64 docId, Int64 rowId, string key, FieldListReader reader)
        {
            ((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);

            BuildFieldFrom_INTERNAL(key, reader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        object[] IRow.ExportFieldList_INTERNAL()
        {
            // Slot order must match GetFieldInfo: 0 is date, 1 is comment.
            var vs = new object[2];
            vs[0] = date.RawValue;
			Assert.IsNotNull(comment, "comment: null이어서는 안 되는 타입입니다.");
            vs[1] = comment;

            return vs;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GuildJoinRequestRow CreateDummyFromLog(Int64 rowId, string key, FieldListReader reader)
        {
            // The dummy gets no document ID and no accessor, so MarkAsChanged and Delete on it
            // throw.
            var dummy = new GuildJoinRequestRow();
            dummy.rowId = rowId;
            dummy.BuildFieldFrom_INTERNAL(key, reader);
            return dummy;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DBFieldInfo GetFieldInfo(int index)
        {
            switch (index)
            {
                case 0:
                    return new DBFieldInfo("date", typeof(Timestamp));
                case 1:
                    // The empty-string default here matches the fallback used when the comment is
                    // read back.
                    return new DBFieldInfo("comment", typeof(string), string.Empty);
                default:
                    throw new ArgumentException();
            }
        }
        
        
    }
}
