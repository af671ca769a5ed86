/*
 * Creates entity objects from a type-name string and, optionally, casts them and runs a typed
 * Initialize or Setup with zero to three arguments. Every factory here goes through
 * Create(string). In the editor, Create first asks GameSystem.RuntimeAssembly.Catalog and then
 * falls back to GameSystem.AssemblyCatalog; outside the editor it asks only the latter. A failed
 * lookup or cast is logged with Debug.LogError and returns null, so callers must null-check.
 * Initialize overloads target DisposableEntity types and Setup overloads target ResettableEntity
 * types, with the generic arity matching the argument count.
 */
using System.Diagnostics.Contracts;
using UnityEngine;

namespace Melvezo
{
    public class DynamicEntity
    {
        public DynamicEntity()
        {
        }

        /// <summary>
        /// Returns the first non-null instance from the catalogs, or null. For example, in the
        /// editor, if the runtime catalog yields null for "DynEffect", lookup continues in
        /// AssemblyCatalog; if that also yields null, an error is logged and null is returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static EntityBase Create(string typeName)
        {
            // The runtime catalog is consulted first, so a type it can build takes precedence over
            // the one in AssemblyCatalog.
            if (Application.isEditor)
            {
                EntityBase result =
                      GameSystem.RuntimeAssembly.Catalog.Create<EntityBase>(typeName)
                      ;

                // A null here is not an error; control falls through to the assembly catalog.
                if (result != null)
                    return result;
            }

            EntityBase entity = GameSystem.AssemblyCatalog.Create<EntityBase>(typeName);
            if (entity != null)
            {
                return entity;
            }

            // Reached only when every catalog consulted returned null.
            Debug.LogError("DynamicEntity.Create(): Can't find the entity: " + typeName);

            return null;
        }

        /// <summary>
        /// Builds the entity through Create(string), then narrows it with `as`. When the entity is
        /// not a T, the instance already built is not returned and the caller receives null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T Create<T>(string typeName) where T: class
        {
            EntityBase entity = Create(typeName);
            if (entity == null)
                return null;

            // Note: 클래스를 만들었는데 타입 캐스팅이 안될 경우에 대한 처리 필요
            var result = entity as T;
            if (result == null)
            {
                Debug.LogError("DynamicEntity.Create(): Can't regard " + typeName + " to" + typeof(T));
            }

            return result;
        }


        /// <summary>
        /// Requires the created entity to be a DisposableEntity; only then is its parameterless
        /// Initialize called. On a lookup or cast failure, Initialize is never called and null is
        /// returned.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DisposableEntity Initialize(string typeName)
        {
            // Create an entity
            var entity = Create(typeName);
            if (entity == null)
                return null;

            // Cast DisposableEntity
            var result = entity as DisposableEntity;
            if (result == null)
            {
                Debug.LogError("DynamicEntity.Initialize(): Can't initialize with 0 args:");
                return null;
            }

            // Initialize as a DisposableEntity
            result.Initialize();

            // Success
            return result;
        }

        /// <summary>
        /// The cast needs the exact generic argument, because classes are not variant. For example,
        /// Initialize&lt;int&gt;("X", 5) against a type deriving from DisposableEntity&lt;long&gt;
        /// fails the cast, logs the error and returns null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DisposableEntity<T1> Initialize<T1>(string typeName, T1 arg1)
        {
            // Create an entity
            var entity = Create(typeName);
            if (entity == null)
                return null;

            // Cast DisposableEntity
            var result = entity as DisposableEntity<T1>;
            if (result == null) // 타입 체크 처리
            {
                Debug.LogError("DynamicEntity.Initialize(): Can't initialize with 1 args: " + typeof(T1));
                return null;
            }

            // Initialize as a DisposableEntity
            result.Initialize(arg1);

            // Success
            return result;
        }

        /// <summary>
        /// Same flow as the one-argument overload; both T1 and T2 must match the entity's
        /// DisposableEntity&lt;,&gt; arguments exactly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DisposableEntity<T1, T2> Initialize<T1, T2>(string typeName, T1 arg1, T2 arg2)
        {
            // Create an entity
            var entity = Create(typeName);
            if (entity == null)
                return null;

            // Cast DisposableEntity
            var result = entity as DisposableEntity<T1, T2>;
            if (result == null) // 타입 체크 처리
            {
                Debug.LogError("DynamicEntity.Initialize(): Can't initialize with 2 args: " + typeof(T1) + " / " + typeof(T2));
                return null;
            }
            // Initialize as a DisposableEntity
            result.Initialize(arg1, arg2);

            // Success
            return result;
        }

        /// <summary>
        /// Three-argument form of the same create, cast and Initialize sequence.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DisposableEntity<T1, T2, T3> Initialize<T1, T2, T3>(
            string typeName, T1 arg1, T2 arg2, T3 arg3)
        {
            // Create an entity
            var entity = Create(typeName);
            if (entity == null)
                return null;

            // Cast DisposableEntity
            var result = entity as DisposableEntity<T1, T2, T3>;
            if (result == null) // 타입 체크 처리
            {
                Debug.LogError("DynamicEntity.Initialize(): Can't initialize with 3 args: " + typeof(T1) + " / " + typeof(T2) + " / " + typeof(T3));
                return null;
            }

            // Initialize as a DisposableEntity
            result.Initialize(arg1, arg2, arg3);

            // Success
            return result;
        }

        /// <summary>
        /// Setup overloads mirror Initialize but require ResettableEntity and call Setup instead of
        /// Initialize.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ResettableEntity Setup(string typeName)
        {
            // Create an entity
            var entity = Create(typeName);
            if (entity == null)
                return null;

            // Cast ResettableEntity
            var result = entity as ResettableEntity;
            if (result == null)
            {
                Debug.LogError("DynamicEntity.Setup(): Can't setup with 0 args:");
                return null;
            }

            // Setup as a ResettableEntity
            result.Setup();

            // Success
            return result;
        }

        /// <summary>
        /// For example, DynamicEntitySample calls Setup&lt;PointI&gt;("DynEffect",
        /// default(PointI)), which succeeds only if that type is a ResettableEntity&lt;PointI&gt;.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ResettableEntity<T1> Setup<T1>(string typeName, T1 arg1)
        {
            // Create an entity
            var entity = Create(typeName);
            if (entity == null)
                return null;

            // Cast ResettableEntity
            var result = entity as ResettableEntity<T1>;
            if (result == null)
            {
                Debug.LogError("DynamicEntity.Setup(): Can't setup with 1 args: " + typeof(T1));
                return null;
            }

            // Setup as a ResettableEntity
            result.Setup(arg1);

            // Success
            return result;
        }

        /// <summary>
        /// Both type arguments must match the entity's ResettableEntity&lt;,&gt; exactly, or null
        /// is returned without calling Setup.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ResettableEntity<T1, T2> Setup<T1, T2>(string typeName, T1 arg1, T2 arg2)
        {
            // Create an entity
            var entity = Create(typeName);
            if (entity == null)
                return null;

            // Cast ResettableEntity
            var result = entity as ResettableEntity<T1, T2>;
            if (result == null)
            {
                Debug.LogError("DynamicEntity.Setup(): Can't setup with 2 args: " + typeof(T1) + " / " + typeof(T2));
                return null;
            }

            // Setup as a ResettableEntity
            result.Setup(arg1, arg2);

            // Success
            return result;
        }

        /// <summary>
        /// Three-argument form; Setup runs only after the cast to ResettableEntity&lt;T1, T2,
        /// T3&gt; succeeds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ResettableEntity<T1, T2, T3> Setup<T1, T2, T3>(
            string typeName, T1 arg1, T2 arg2, T3 arg3)
        {
            // Create an entity
            var entity = Create(typeName);
            if (entity == null)
                return null;

            // Cast ResettableEntity
            var result = entity as ResettableEntity<T1, T2, T3>;
            if (result == null)
            {
                Debug.LogError("DynamicEntity.Setup(): Can't setup with 3 args: " + typeof(T1) + " / " + typeof(T2) + " / " + typeof(T3));
                return null;
            }

            // Setup as a ResettableEntity
            result.Setup(arg1, arg2, arg3);

            // Success
            return result;
        }
    }
}
