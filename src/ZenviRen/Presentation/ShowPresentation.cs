/*
 * Message types derived from MessageBase that carry the data for presentation requests. Each
 * ShowPresentation subclass adds card, leader or box fields and inherits two optional callbacks.
 * PresentationEnd carries one callback, and PreparePrefabOnRoot names a prefab path, an object
 * name and a presentation type.
 */
using Melvezo;
using System;
using System.Collections.Generic;
using ZenviRen.UI.Shop;

namespace ZenviRen.Presentation
{
    public abstract class ShowPresentation : MessageBase
    {
        /// <summary>
        /// Both callbacks default to null, so a sender may leave either one unset.
        /// </summary>
        public Action OnComplete = null;
        public Action MustComplete = null;
    }

    public class ShowLeaderGet : ShowPresentation
    {
        public string LeaderName;
    }

    public class ShowCardLevelUp : ShowPresentation
    {
        public string CardName;
        public int BeforeLevel;
        public int AfterLevel;
        // game play context
        public int BeforeUserLevel;
        public int BeforeUserValue;
        public int RewardExp;
    }

    public class ShowCardGet : ShowPresentation
    {
        public string CardName;
    }

    public class ShowRandomBox : ShowPresentation
    {
        public List<string> CardNames;
        public RandomBoxCardPackData CardPackData;
        public bool SkipIntro = false;
    }

    public class PresentationEnd : MessageBase
    {
        public Action MustComplete = null;
    }

    public class PreparePrefabOnRoot : MessageBase
    {
        public string PrefabPath;
        public string Name;
        public Type PresentationType;
    }
}
