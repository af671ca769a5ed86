/*
 * Holds one row of the guild member list: identity, name and card image, level, grade, online
 * flag, support points and an optional last logout time.
 */
using SilvervineServerEngine;

namespace ZenviRen.UI.Guild
{
    public class GuildMemberScrollData : IScrollItemData
    {
        public long UserID;
        public string CharacterName;
        public string CharacterImg;
        public int Level;
        public Grade Grade;
        public bool isOnline;
        public float SupportPoint;
        public Timestamp? LastLogoutTime;

        public GuildMemberScrollData() {}

        /// <summary>
        /// Copies all eight fields one by one, so any field added to the class must be added here
        /// too.
        /// </summary>
        public GuildMemberScrollData(GuildMemberScrollData other)
        {
            UserID = other.UserID;
            CharacterName = other.CharacterName;
            CharacterImg = other.CharacterImg;
            Level = other.Level;
            Grade = other.Grade;
            isOnline = other.isOnline;
            SupportPoint = other.SupportPoint;
            LastLogoutTime = other.LastLogoutTime;
        }
    }
}
