/*
 * Picks the parent transform for an effect: front layers, then back layers, then root, with the
 * first set flag winning, else the given fallback.
 */
using UnityEngine;
using Melvezo;


namespace IxmeZa
{
    
    internal partial class FXHelper : MonoBehaviour
    {
        public Transform GetParent( Transform defaultFallback = null )
        {
            if ( AttachToFrontLayer ) return GameObjectEx.Find<Transform>( "Front Layers" );
            if ( AttachToBackLayer ) return GameObjectEx.Find<Transform>( "Back Layers" );
            if ( AttachToRoot ) return GameObjectEx.Find<Transform>( "Root" );

            return defaultFallback;
        }
    }
}
