/*
 * Pairs a level with a list of localization keys; the constructor stores the caller's list itself,
 * not a copy.
 */
using System.Collections.Generic;
using ZenviRen.Data;

namespace ZenviRen.Data
{
    public class LevelUnlockContentData
    {
        public int Level { get; private set; }
        public List<string> UnlockContentsLocalizationKey { get; private set; }

        public LevelUnlockContentData(int level_, List<string> keys_)
        {
            Level = level_;
            UnlockContentsLocalizationKey = keys_;
        }
    }
}
