namespace Melvezo
{
    /// <summary>
    /// null만 넘기면, null인지 empty인지 알 수 없으니 null 대신 이걸 넘겨서 null이라는 것을 명확히 하자.
    /// </summary>
    public enum Null
    {
        /// <summary>
        /// The only member, passed instead of null.
        /// </summary>
        Value,
    }
}
