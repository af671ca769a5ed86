/*
 * Holds one guild location as a code and name pair, returned by GetLocationList.
 */
namespace ZenviRen.UI.Guild
{
    public class GuildLocationData
    {
        public string code;
        public string name;
    }
}
