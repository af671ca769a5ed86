namespace ZenviRen.Localization
{
    using UnityEngine;

    /// <summary>
    /// Text와 TextMesh를 같은 방식으로 다루기 위한 글자/폰트 접근자.
    /// </summary>
    public interface ITextAccessor
    {
        Component Target { get; }

        string Value { get; set; }

        Font Font { get; set; }
    }
}
