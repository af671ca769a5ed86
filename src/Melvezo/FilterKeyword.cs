namespace Melvezo {
    
    /// <summary>
    /// In a filter, THIS stands for the listening object itself.
    /// </summary>
    public class FilterKeyword
    {
        /// <summary>
        /// 필터에서 사용되는 키워드로서 자신을 의미합니다.
        /// </summary>
        public const string THIS = "#This";
    }
}
