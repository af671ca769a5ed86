using System.Runtime.CompilerServices;

namespace Melvezo
{
    public partial class IniData
    {
        /// <summary>
        /// The sections of the ini text (see Load).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IniData(string content)
        {
            Load(content);
        }
    }
}
