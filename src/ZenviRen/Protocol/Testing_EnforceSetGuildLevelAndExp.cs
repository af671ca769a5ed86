/*
 * Declares an Arg message with an int level and an int exp, and an empty Ret message.
 */
using EvtaRel;
using SilvervineServerEngine;

namespace ZenviRen.Protocol
{
    public class Testing_EnforceSetGuildLevelAndExp
    {
        public class Arg : IJsonMessage
        {
            public int level;

            public int exp;
            /// <summary>
            /// level is taken before exp, and since both are ints, a swapped call still compiles.
            /// </summary>
            public Arg(int level, int exp)
            {
                this.level = level;
                this.exp = exp;
            }
        }

        public class Ret : IJsonMessage
        {

        }
    }
}
