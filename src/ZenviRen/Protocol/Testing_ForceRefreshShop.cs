/*
 * Declares an empty Arg message and a Ret message whose userPatch has no constructor, so it
 * defaults to null.
 */
using EvtaRel;
using SilvervineServerEngine;
using Assert = SilvervineServerEngine.Assert;

namespace ZenviRen.Protocol
{
    public class Testing_ForceRefreshShop
    {
        public class Arg : IJsonMessage
        {
        }

        public class Ret : IJsonMessage
        {
            public DocumentPatch userPatch;
        }
    }
}
