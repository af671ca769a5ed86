/*
 * Declares a marker attribute with no members, for properties and fields.
 */
namespace ZenviRen.Data
{
    using System;

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class VisibleTriggerAttribute : Attribute
    {
    }
}
