/*
 * Sends a reward type, a sheet string and an integer index; the reply carries a user DocumentPatch
 * and a ParcelOutput.
 */
namespace ZenviRen.Protocol {
	public class Account_ReceiveAttendanceReward {
		public class Arg : SilvervineServerEngine.IJsonMessage {
  public EvtaRel.AttendanceRewardType type;
  public string sheet;
  public int index;
			public Arg(EvtaRel.AttendanceRewardType type, string sheet, int index)
			{
				this.type = type;
				this.sheet = sheet;
				this.index = index;
			}
		}

		public class Ret : SilvervineServerEngine.IJsonMessage {
  public SilvervineServerEngine.DocumentPatch userPatch;
  public ParcelOutput parcel;
		}
	}
}
