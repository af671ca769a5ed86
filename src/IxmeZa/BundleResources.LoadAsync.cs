/*
 * Loads an asset asynchronously as a chore that first yields control to the load and then yields a
 * result. Component types are loaded as their GameObject, and the component is taken from it;
 * other types are loaded directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvezo;

namespace IxmeZa
{
    public static partial class BundleResources
    {
        #region Load Resource

        public static IEnumerator<ChoreReturn<T>> LoadAsync<T>( string assetPath ) where T : UnityEngine.Object
        {
            // IsSubclassOf is false for Component itself, so a T of exactly Component takes the
            // direct-load branch.
            if ( typeof( T ).IsSubclassOf( typeof( Component ) ) )
            {
                var loadAsync = WaitFor.Return( LoadAsyncInternal<GameObject>( assetPath ) );
                
                yield return ChoreReturn.Control( loadAsync );
                if ( loadAsync.Value != null )
                {
                    yield return ChoreReturn.Return( loadAsync.Value.GetComponent<T>() );
                }
            }
            else
            {
                var loadTask = WaitFor.Return( LoadAsyncInternal<T>( assetPath ) );
                yield return ChoreReturn.Control( loadTask );
                yield return ChoreReturn.Return( loadTask.Value );
            }
            yield return ChoreReturn.Return<T>( null );
        }

        #endregion
    }
}
