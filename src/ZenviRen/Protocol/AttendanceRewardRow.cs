/*
 * Holds one attendance reward entry keyed by its AttendanceRewardType and converts it to and from
 * a positional field list of sheet, date and index. The engine registers or loads the row through
 * the IRow members, which set docId and rowId, and attaches a table accessor; MarkAsChanged and
 * Delete work only after that accessor is attached. ExportFieldList_INTERNAL,
 * BuildFieldFrom_INTERNAL and GetFieldInfo must agree on one slot order: 0 sheet, 1 date, 2 index.
 */
using EvtaRel;
using System;
using SilvervineServerEngine;
using System.Runtime.CompilerServices;

namespace ZenviRen.Protocol
{
	public partial class AttendanceRewardRow : IDocumentRow<AttendanceRewardType>
	{
		public string sheet;
		public EpochDate<EpochDateBorder.BorderAttendance> date;
		public int index;
		public AttendanceRewardType type;
		private ITableAccessorForRow<AttendanceRewardRow> accessor;
		/// <summary>
		/// -1 marks a row not yet registered to a document; the DocId and RowId getters both assert
		/// against it.
		/// </summary>
		private long docId = -1;
		private long rowId = long.MinValue;

		public AttendanceRewardRow() { }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public AttendanceRewardRow(AttendanceRewardType type, string sheet, EpochDate<EpochDateBorder.BorderAttendance> date, int index)
		{
			this.type = type;
			this.sheet = sheet;
			this.date = date;
			this.index = index;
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
		/// <summary>
		/// The key is the enum value's text, and BuildFieldFrom_INTERNAL parses it back with
		/// EnumImpl, so the two conversions must stay inverse.
		/// </summary>
		public string Key_INTERNAL
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return type.ToString(); }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.RegisterTableAccessor_INTERNAL(ITableAccessorForRow accessor)
		{
			this.accessor = (ITableAccessorForRow<AttendanceRewardRow>)accessor;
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
			// Only positive document ids are accepted, so after this call docId can no longer hold
			// the -1 sentinel.
			Assert.IsTrue(docId > 0);
			this.docId = docId;
			this.rowId = rowId;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		void IRow.BuildFrom_INTERNAL(long docId, long rowId, string key, FieldListReader reader)
		{
			((IRow)this).RegisterToDocument_INTERNAL(docId, rowId);
			BuildFieldFrom_INTERNAL(key, reader);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildFieldFrom_INTERNAL(string key, FieldListReader reader)
		{
			this.type = EnumImpl<AttendanceRewardType>.FromRawValue(key);
			// With a null reader, sheet, date and index keep their current values, and only the
			// key-derived type is set.
			if (reader != null)
			{
				this.sheet = reader.GetClassOrThrow<string>(0);
				// The date is stored as its raw int and rebuilt through FromRawValue, mirroring
				// date.RawValue in the export.
				this.date = EpochDate<EpochDateBorder.BorderAttendance>.FromRawValue(reader.GetStructOrThrow<int>(1));
				this.index = reader.GetStructOrThrow<int>(2);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		object[] IRow.ExportFieldList_INTERNAL()
		{
			var reval = new object[3];
			Assert.IsNotNull(sheet, "sheet: null이어서는 안 되는 타입입니다.");
			reval[0] = sheet;
			reval[1] = date.RawValue;
			reval[2] = index;
			return reval;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static AttendanceRewardRow CreateDummyFromLog(long rowId, string key, FieldListReader reader)
		{
			// The dummy gets a rowId but no docId or accessor, so DocId asserts on it and
			// MarkAsChanged or Delete throw.
			var reval = new AttendanceRewardRow();
			reval.rowId = rowId;
			reval.BuildFieldFrom_INTERNAL(key, reader);
			return reval;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DBFieldInfo GetFieldInfo(int index)
		{
			if (index == 0)
				return new DBFieldInfo("sheet", typeof(string));
			if (index == 1)
				return new DBFieldInfo("date", typeof(EvtaRel.EpochDate<EvtaRel.EpochDateBorder.BorderAttendance>));
			if (index == 2)
				return new DBFieldInfo("index", typeof(int));
			// Any index outside 0 to 2 is rejected, matching the three-slot array from
			// ExportFieldList_INTERNAL.
			throw new ArgumentException();
		}
	}
}
