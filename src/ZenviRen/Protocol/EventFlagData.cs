/*
 * Holds an event flag's name and a last-logout cutoff, as a DateTime in the raw form and a
 * SilvervineServerEngine Timestamp in the other.
 */
using SilvervineServerEngine;
using System;

namespace ZenviRen.Protocol
{
    public class EventFlagRawData
    {
        public string Name;
        public DateTime LastLogoutTimeBefore;
    }


    public class EventFlagData
    {
        public string Name;
        public Timestamp LastLogoutTimeBefore;
    }
}
