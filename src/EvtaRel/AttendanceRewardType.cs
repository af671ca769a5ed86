/*
 * Defines the attendance reward kinds as a fixed set of EnumImpl instances. Monthly and Weekly are
 * each built once in the static constructor. The private constructor keeps other code from
 * creating more instances, and JSON reads and writes them as strings through
 * CustomClassFieldConverter.
 */
using Newtonsoft.Json;

namespace EvtaRel
{
    /// <summary>
    /// 出席報酬種類
    /// </summary>
    [JsonConverter(typeof(CustomClassFieldConverter<AttendanceRewardType, string>))]
    public class AttendanceRewardType : EnumImpl<AttendanceRewardType>
    {
        /// <summary>
        /// 出席報酬種類(月間)
        /// </summary>
        public static readonly AttendanceRewardType Monthly;
        
        /// <summary>
        /// 出席報酬種類(週間)
        /// </summary>
        public static readonly AttendanceRewardType Weekly;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static AttendanceRewardType()
        {
            // Each value's raw name is the string passed here. The fields are readonly, so these
            // two references stay the same for the life of the process.
            Monthly = new AttendanceRewardType("Monthly");
            Weekly = new AttendanceRewardType("Weekly");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private AttendanceRewardType(string name) : base(name)
        {
        }
    }
}
