/*
 * Chore scheduling schemes; Default is an alias equal to MultipleManaged, value 5.
 */
using System;

namespace Melvezo
{
    public enum ChoreScheme
    {
        Single,
        SingleManaged,
        SingleReboot,
        SingleRebootManaged,
        Multiple,
        MultipleManaged,
        Thread,
        Default = MultipleManaged,
    }
}
