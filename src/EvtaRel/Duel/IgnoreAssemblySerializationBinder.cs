/*
 * Resolves Json.NET type names through Type.GetType using only the type name, ignoring the given
 * assembly name.
 */
using Newtonsoft.Json.Serialization;
using System;

namespace EvtaRel.Duel
{
    public class IgnoreAssemblySerializationBinder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            return Type.GetType(typeName);
        }
    }
}
