/*
 * Declares two empty marker attributes, Referenced and Owned, which can be applied only to fields.
 */
using UnityEngine;

namespace Melvezo
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class ReferencedAttribute : System.Attribute
    {
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class OwnedAttribute : System.Attribute
    {
    }
}
