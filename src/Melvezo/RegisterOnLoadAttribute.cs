namespace Melvezo
{
    /// <summary>
    /// 모듈 등록 방식을 Scene에 배치하는 Prefab 방식으로 변경(Melvezo.Game.prefab)
    /// <para>
    /// Unity의 RuntimeInitializeOnLoadMethod() 속성을 모사한 모듈 버전
    /// </para>
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class RegisterOnLoadAttribute : System.Attribute
    {
        /// <summary>
        /// Marks the module class to be skipped in play mode when true; the default false keeps
        /// ordinary load behaviour.
        /// </summary>
        public bool DontLoadOnPlayMode = false;
    }
}
