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
    public class GuildChatRow : IDocumentDequeRow
    {
        /// <summary>
        /// The only stored field, index 0; it is required and must not be null when exported.
        /// </summary>
        public string itemJson;
        
        Int64 docId; // 이 행이 속한 문서의 ID
        Int64 rowId; // 행마다 가지고 있는 고유 ID

        ITableAccessorForRow<GuildChatRow> accessor = null;

        /// <summary>
        /// 이 행이 들어 있는 단일 문서의 ID값을 가져옵니다.
        /// </summary>
        public Int64 DocId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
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
                // Rows in this queue have no key; they are told apart only by their row ID.
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            // The cast throws InvalidCastException if the engine passes an accessor for another
            // row type.
            this.accessor = (ITableAccessorForRow<GuildChatRow>)accessor;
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
            // Without an accessor, a change could not be recorded, so it fails loudly rather than
            // being silently lost.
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
            // A positive document ID is required; the row ID is taken as given.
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
            // The key is ignored because queue rows have none; a null reader leaves itemJson null.
            if (reader != null)
            {
                // Unlike the optional comment on join requests, a missing itemJson throws, so
                // every stored entry must carry it.
                itemJson = reader.GetClassOrThrow<string>(0);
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
            var vs = new object[1];
			// A null itemJson passes this only as a failed assertion; later code relies on the
			// slot holding a string.
			Assert.IsNotNull(itemJson, "itemJson: null이어서는 안 되는 타입입니다.");
            vs[0] = itemJson;

            return vs;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GuildChatRow CreateDummyFromLog(Int64 rowId, string key, FieldListReader reader)
        {
            // A log replay builds a detached copy with just the row ID and fields, so it cannot be
            // used to write.
            var dummy = new GuildChatRow();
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
                    // No default is given, matching the required read in BuildFieldFrom_INTERNAL.
                    return new DBFieldInfo("itemJson", typeof(string));
                default:
                    throw new ArgumentException();
            }
        }
        
        
    }
}
