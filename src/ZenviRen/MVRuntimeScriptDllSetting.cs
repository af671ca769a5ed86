/*
 * Builds a setting by passing "RuntimeScripts" to its base, then calling AddAllDomainReferences
 * during construction.
 */
namespace ZenviRen
{
    public class MVRuntimeScriptDllSetting : Melvezo.RuntimeScriptDllSetting
    {
        public MVRuntimeScriptDllSetting() : base("RuntimeScripts")
        {
            AddAllDomainReferences();
        }
    }
}
