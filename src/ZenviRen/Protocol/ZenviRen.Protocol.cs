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
    /// [시스템 내부용] 단수 테이블에 들어가는 행.
    /// 지정한 날짜를 기준으로 카드 리셋을 판단
    /// ]]></summary>
    public partial class CardRequestDateRow	:
        IDocumentSingularRow
    {
        /// <summary>
        /// Null means no rare draw date has been recorded; it exports as a null field and reads
        /// back as null.
        /// </summary>
        public EpochDate<EpochDateBorder.BorderCardRequest>? rareRequestDate;

        public CardRequestDateRow() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CardRequestDateRow(EpochDate<EpochDateBorder.BorderCardRequest>? rareRequestDate)
        {
            this.rareRequestDate    = rareRequestDate;
        }

        // 이 행이 속한 저널 문서의 ID. 상태 Add 전까지는 -1로 설정되어 있다가, Add된 후에는 문서 ID가 설정되므로 int 대신 long을 사용.
        private long            docId	= -1;
        public long             DocId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // docId starts at -1 and only RegisterToDocument_INTERNAL sets it, so this fires
                // for a row never added to a table.
                Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return docId;
            }
        }

        // 이 행의, 속한 저널 문서에서의 row index. 미추가 상태 또는 큐에서 제거된 상태일 때는 -9223372036854775808로 설정됨.
        private long            rowId   = long.MinValue;
        public long             RowId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The guard checks docId, not rowId: rowId stays at long.MinValue until
                // registration, and CreateDummyFromLog sets rowId while docId remains -1, so RowId
                // asserts on such a row.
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

                return string.Empty;    // 단일 행의 키는 항상 String.Empty
            }
        }



        // !!! Protocol Engine Internal Methods !!! 

        private ITableAccessorForRow<CardRequestDateRow>    accessor;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            // The cast throws InvalidCastException if the table hands over an accessor for a
            // different row type.
            this.accessor   = (ITableAccessorForRow<CardRequestDateRow>) accessor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MarkAsChanged(string changeReason)
        {
            // A row built by the constructor or CreateDummyFromLog has no accessor, so change
            // tracking is refused rather than silently dropped.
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
            // A null reader leaves every field at its current value; for a dummy row that means
            // the constructor defaults.
            if (reader == null)
                return;

            // Field 0 holds the raw int of the date; a missing value maps back to a null date, not
            // to the raw value 0.
            rareRequestDate = (reader.GetNullableStruct<int>(0) is int _rareRequestDate) ? EpochDate<EpochDateBorder.BorderCardRequest>.FromRawValue(_rareRequestDate) : (EpochDate<EpochDateBorder.BorderCardRequest>?) null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
        {
            // A singular table has exactly one row, so its key is always the empty string,
            // matching Key_INTERNAL.
            Assert.IsTrue(key == string.Empty, "단수 테이블에 들어가는 행은 키가 반드시 String.Empty여야 합니다.");

            ((IRow) this).RegisterToDocument_INTERNAL(docId, rowId);
            // Registration runs before the fields are read, so the row has its ids even when the
            // reader is null.
            BuildFieldFrom_INTERNAL(key, reader);
        }



        //   ===   FOR literalMessageData   ===

        [MethodImpl(MethodImplOptions.NoInlining)]
        object[] IRow.ExportFieldList_INTERNAL()
        {
            // The array position is the field index used by BuildFieldFrom_INTERNAL and
            // GetFieldInfo, so the three must change together.
            return new object[]
            {
                this.rareRequestDate?.RawValue,
            };
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CardRequestDateRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
        {
            // This row gets a rowId but no docId or accessor, so it can be read but not marked
            // changed or deleted.
            CardRequestDateRow  row = new CardRequestDateRow(); 
            row.rowId   = rowId; 
            row.BuildFieldFrom_INTERNAL(key, reader);
            return row;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DBFieldInfo   GetFieldInfo(int index)
        {
            switch (index)
            {
                // The DB type is the nullable date, while storage and export use the raw int.
                case 0: return new DBFieldInfo(           "rareRequestDate"                                           , typeof(EpochDate<EpochDateBorder.BorderCardRequest>?));// 희귀 뽑기 날짜
                default:    throw new ArgumentException();
            }
        }
    }






    /// <summary><![CDATA[
    /// [시스템 내부용] 우편에 대한 정보를 저장하는 행.
    /// 
    /// note) 우편 템플릿 번호는 Custom이 아닌 우편일 때 사용되며, 해당 번호에 대응되는 템플릿에 대해서는 아래의 '@#TEMPLATE_ID#@''만 사용할 수 있음을 정의함.
    /// 아래의 '@#TEMPLATE_REPLACE_STRING#@'는 템플릿 내용 문자열을 구성할 때, 변수를 치환할 수 있음을 의미함.
    ///  @#TEMPLATE_BEGIN#@  @#PARCEL_ID#@    @#TEMPLATE_ID#@    @#TEMPLATE_REPLACE_STRING#@                                 @#TEMPLATE_DESCRIPTION#@
    ///  @#TEMPLATE_BEGIN#@  @#PARCELID_1#@    @#TEMPLATE_REPLACE_STRING#@                             @#TEMPLATE_DESCRIPTION#@
    ///  @#TEMPLATE_BEGIN#@  @#PARCELID_2#@    1            @#TEMPLATE_REPLACE_STRING#@            Event Mail                                  이벤트 우편 변수치환 #1 - {0} 이벤트명 #2 - {1} 시작 날짜 #3 - {2} 종료 날짜   @#TEMPLATE_DESCRIPTION#@
    ///  @#TEMPLATE_BEGIN#@  @#PARCELID_2#@    2            @#TEMPLATE_REPLACE_STRING#@            Server Error Mail                           서버 오류에 따른 보상 우편 #1 - {0} 보상우편 관리자 입력                       @#TEMPLATE_DESCRIPTION#@ 
    ///  @#TEMPLATE_BEGIN#@  @#PARCELID_3#@    3            @#TEMPLATE_REPLACE_STRING#@            Gift Mail                                   선물하기로 인한 보상 #1 - {0} 보냈는 사람의 닉네임                                @#TEMPLATE_DESCRIPTION#@
    ///  @#TEMPLATE_BEGIN#@  @#PARCELID_3#@    4            @#TEMPLATE_REPLACE_STRING#@            Cancel Gift Mail                            선물하기 1:1  수령 거부 보상  #1 - {0} 받기 거부한 사람의 닉네임                  @#TEMPLATE_DESCRIPTION#@
    ///  @#TEMPLATE_BEGIN#@  @#PARCELID_3#@    5            @#TEMPLATE_REPLACE_STRING#@            Letter Gift Mail                            선물하기 쪽지, 편지 보상  #1 - {0} 보냈는 사람의 닉네임/{1} 글 제목           @#TEMPLATE_DESCRIPTION#@
    /// 
    /// note) INTERNAL 경로에는 반드시 CustomMsg만 우편내용을 담고 있으며, PKG ID는 사용되지 않음.
    /// [개발 노트] 이 객체는 게임 DB 내 다수의 문서들과 DB Server, Client 모든 쪽에서 다수 스레드가 동시에 접근함. 어떤 스레드에서는 읽기, 어떤 스레드에서는 쓰기를 시도할 수 있으므로, '멀티 스레드 세이프' 하지 않은 인터페이스나 공유 상태를 다루는 코드 등에 주의할 필요가 있음.
    /// ]]></summary>
    public partial class MailRow	:
        IDocumentRow<NoKey>
    {
        /// <summary>
        /// Every reference field here may be null; BuildFieldFrom_INTERNAL maps a missing value to
        /// null, and export writes null back.
        /// </summary>
        public string            templateMsg;

        public string            customMsg;
        public string            customMsgTitle;
        public ParcelOutput      parcelOutput;

        public Timestamp         creationTime;
        public ParcelInput       parcelInput;

        /// <summary>
        /// Null means the mail has no expiry; it is the only optional value-type field in this row.
        /// </summary>
        public Timestamp?           expireTime;

        public MailRow() { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MailRow(string templateMsg, string customMsg, string customMsgTitle, ParcelOutput parcelOutput, Timestamp creationTime, ParcelInput parcelInput, Timestamp? expireTime)
        {
            this.templateMsg    = templateMsg;
            this.customMsg      = customMsg;
            this.customMsgTitle = customMsgTitle;
            this.parcelOutput   = parcelOutput;
            this.creationTime   = creationTime;
            this.parcelInput    = parcelInput;
            this.expireTime     = expireTime;
        }

        // 이 행이 속한 저널 문서의 ID. 상태 Add 전까지는 -1로 설정되어 있다가, Add된 후에는 문서 ID가 설정되므로 int 대신 long을 사용.
        private long            docId	= -1;
        public long             DocId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                Assert.IsTrue(docId >= 0, "아직 테이블에 Add되지 않아서 DocId를 알 수 없습니다.");
                return docId;
            }
        }

        // 이 행의, 속한 저널 문서에서의 row index. 미추가 상태 또는 큐에서 제거된 상태일 때는 -9223372036854775808로 설정됨.
        private long            rowId   = long.MinValue;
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

        private ITableAccessorForRow<MailRow>    accessor;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
        {
            this.accessor   = (ITableAccessorForRow<MailRow>) accessor;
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

            // Field indices are not in declaration order: customMsgTitle is stored at 5, after
            // parcelInput at 4, and expireTime at 6.
            templateMsg         = reader.GetNullableClass<string>(0) is string  _templateMsg ? _templateMsg : default;
            customMsg           = reader.GetNullableClass<string>(1) is string  _customMsg ? _customMsg : default;
            customMsgTitle      = reader.GetNullableClass<string>(5) is string  _customMsgTitle ? _customMsgTitle : default;
            parcelOutput        = reader.GetNullableClass<string>(2) is string  _parcelOutput ? ParcelOutput.FromRawValue(_parcelOutput) : default;
            // creationTime is the only required field; a missing value makes the reader throw
            // instead of yielding a default.
            creationTime        = Timestamp.FromRawValue(reader.GetStructOrThrow<long>          (3));                                                             // 우편 생성 날짜
            parcelInput         = reader.GetNullableClass<string>(4) is string  _parcelInput ? ParcelInput.FromRawValue(_parcelInput) : default;
            // A missing field 6 gives null, so a stored row with no expiry stays without one.
            expireTime          = (reader.GetNullableStruct<long>(6) is long    _expireTime) ? Timestamp.FromRawValue(_expireTime) : (Timestamp?) null;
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
            // The order here must follow the stored indices, not the declared fields: index 2 is
            // parcelOutput, 4 is parcelInput, 5 is customMsgTitle, 6 is expireTime.
            return new object[]
            {
                this.templateMsg,

                this.customMsg,
                this.parcelOutput != null ? (object) this.parcelOutput.RawValue : null,

                this.creationTime.RawValue,
                this.parcelInput != null ? (object) this.parcelInput.RawValue : null,
                this.customMsgTitle,

                this.expireTime?.RawValue,
            };
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MailRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
        {
            // The dummy has rowId only, so the DocId and RowId asserts fire and MarkAsChanged and
            // Delete throw.
            MailRow  row = new MailRow(); 
            row.rowId   = rowId; 
            row.BuildFieldFrom_INTERNAL(key, reader);
            return row;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DBFieldInfo   GetFieldInfo(int index)
        {
            switch (index)
            {
                // Cases are listed in declaration order but keyed by stored index; any index
                // outside 0 to 6 throws.
                case 0: return new DBFieldInfo(           "templateMsg"                                               , typeof(string));// 템플릿 번호
                case 1: return new DBFieldInfo(           "customMsg"                                                 , typeof(string));
                case 5: return new DBFieldInfo(           "customMsgTitle"                                            , typeof(string));
                case 2: return new DBFieldInfo(           "parcelOutput"                                              , typeof(ParcelOutput));
                case 3: return new DBFieldInfo(           "creationTime"                                              , typeof(Timestamp));// 우편 생성 날짜
                case 4: return new DBFieldInfo(           "parcelInput"                                               , typeof(ParcelInput));
                case 6: return new DBFieldInfo(           "expireTime"                                                , typeof(Timestamp?));
                default:    throw new ArgumentException();
            }
        }
    }
}
