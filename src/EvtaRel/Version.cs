/*
 * Version 2.7.0, held as three integer constants.
 */
using System;

namespace EvtaRel
{
    public static class Version
    {
        public const int Major = 2;
        public const int Minor = 7;
        public const int Patch = 0;
    }
}
