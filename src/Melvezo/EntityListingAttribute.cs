/*
 * Class attribute carrying a UseListing flag set by its constructor and a ListingAsTypes array
 * that stays null unless it is set as a named argument.
 */
using UnityEngine;

namespace Melvezo
{
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class EntityListingAttribute : System.Attribute
    {
        public System.Type[] ListingAsTypes;
        public bool UseListing;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EntityListingAttribute(bool useListing)
        {
            UseListing = useListing;
        }
    }
}
