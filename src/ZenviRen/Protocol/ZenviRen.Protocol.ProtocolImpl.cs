using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using ZenviRen;
using ZenviRen.Protocol;
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
    /// <summary><![CDATA[
    /// [시스템 내부용] 우편을 저장하는 문서. (DeQue)
    /// template_msg, parcel_output, creation_time을 사용
    /// expire_time - 만료기간은 타입과 적용 경로에 따라서 다름.
    ///
    /// [개발 노트] 이 객체는 게임 DB 내 다수의 문서들과 DB Server, Client 모든 쪽에서 다수 스레드가 동시에 접근함. 어떤 스레드에서는 읽기, 어떤 스레드에서는 쓰기를 시도할 수 있으므로, '멀티 스레드 세이프' 하지 않은 인터페이스나 공유 상태를 다루는 코드 등에 주의할 필요가 있음.
    /// ]]></summary>
    public class ReceiptRow  :
        IDocumentDequeRow
    {
        public string            templateMsg;

        public ParcelOutput      parcelOutput;
        public Timestamp         creationTime;
        /// <summary>
        /// Unlike MailRow, expiry here is not nullable, so every receipt carries an expiry time.
        /// </summary>
        public Timestamp         expireTime;



        // 이 행이 소속된 문서의 ID. Doc Add에 의해서만 초기화됨.
        private long            docId;
        public long             DocId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Since docId defaults to 0, this passes on an unregistered row and returns 0.
                Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return docId;
            }
        }

        // 이 행의, 속한 저널 문서에서의 row index.
        private long            rowId;
        public long             RowId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 RowId를 알 수 없습니다.");
                return rowId;
            }
        }

        public string           Key_INTERNAL
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // 설령 테이블에 추가하지 않아서 Doc이 정해지지 않은 상태더라도 Key는 항상 계산할 수 있어야 하므로, DocId 속성이나 RowId 속성을 사용하지 않고 필드 카피를 그대로 사용함.

                return null;        // 사용하지 않는 키
            }
        }



        // !!! Protocol Engine Internal Methods !!! 

        private ITableAccessorForRow<ReceiptRow>    accessor;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            this.accessor   = (ITableAccessorForRow<ReceiptRow>) accessor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkAsChanged(string changeReason)
        {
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
            // Zero is rejected here although the getters accept it, so a registered row always has
            // a positive docId.
            Assert.IsTrue(docId > 0);

            this.docId  = docId;
            this.rowId  = rowId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
        {
            if (reader == null)
                return;

            // All four fields are required; a missing value throws instead of leaving a default,
            // so a partly filled receipt is never built.
            templateMsg             = reader.GetClassOrThrow<string>                (0);
            parcelOutput            = ParcelOutput.FromRawValue(reader.GetClassOrThrow<string>(1));
            creationTime            = Timestamp.FromRawValue(reader.GetStructOrThrow<long>          (2));
            expireTime              = Timestamp.FromRawValue(reader.GetStructOrThrow<long>          (3));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
        {
            ((IRow) this).RegisterToDocument_INTERNAL(docId, rowId);
            BuildFieldFrom_INTERNAL(key, reader);
        }



        //   ===   FOR literalMessageData   ===

        [MethodImpl(MethodImplOptions.NoInlining)]
        object[] IRow.ExportFieldList_INTERNAL()
        {
            // These asserts protect the dereference of parcelOutput below and keep export in step
            // with the required fields that the reader demands.
            Assert.IsNotNull<string>(this.templateMsg, "templateMsg: null이어서는 안 되는 타입입니다.");
            Assert.IsNotNull<ParcelOutput>(this.parcelOutput, "parcelOutput: null이어서는 안 되는 타입입니다.");

            // Positions 0 to 3 must match the reader indices and GetFieldInfo.
            return new object[]
            {
                this.templateMsg,

                this.parcelOutput.RawValue,
                this.creationTime.RawValue,
                this.expireTime.RawValue,
            };
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ReceiptRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
        {
            // The dummy has rowId only; DocId reads as 0 and, with no accessor, MarkAsChanged and
            // Delete throw.
            ReceiptRow  row = new ReceiptRow(); 
            row.rowId   = rowId; 
            row.BuildFieldFrom_INTERNAL(key, reader);
            return row;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DBFieldInfo   GetFieldInfo(int index)
        {
            switch (index)
            {
                case 0: return new DBFieldInfo(           "templateMsg"                                               , typeof(string));// 템플릿 번호
                case 1: return new DBFieldInfo(           "parcelOutput"                                              , typeof(ParcelOutput));
                case 2: return new DBFieldInfo(           "creationTime"                                              , typeof(Timestamp));// 우편 생성 날짜
                case 3: return new DBFieldInfo(           "expireTime"                                                , typeof(Timestamp));
                default:    throw new ArgumentException();
            }
        }
    }
}
