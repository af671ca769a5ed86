/*
 * Marks a field whose DevVariable gets ShouldScreenBinded set.
 */
using System;

namespace Melvezo
{
    [AttributeUsage(AttributeTargets.Field)]
    public class DevVariableBindAttribute : Attribute
    {
    }
}
