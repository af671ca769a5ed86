/*
 * Marker attribute for classes; it carries no data of its own.
 */
using System;

namespace Melvezo
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DevVariableGroupAttribute : Attribute
    {
        
    }
}
