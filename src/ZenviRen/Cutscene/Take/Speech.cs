/*
 * A localizable text take tied to a speaker, created with the cutscene prefix and default
 * language. Its candidate key appends the speaker, so prefix "P" and Speaker "Hero" give "P/Hero".
 */
using static ZenviRen.Data.DB;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
    public class Speech : LocalizableText
    {
        [JsonProperty]
        public string Speaker;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Speech() : base(CutsceneValues.LocalizeKeyPrefix, CutsceneValues.DefaultLanguage)
        { }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCandidateKey(string prefix)
        {
            return $"{prefix}/{Speaker}";
        }
    }
}
