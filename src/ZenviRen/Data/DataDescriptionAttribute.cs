namespace ZenviRen.Data
{
    using System;

    /// <summary>
    /// 데이터 편집기에 보여 줄 항목 설명. 실행에는 영향이 없다.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class, AllowMultiple = false)]
    public class DataDescriptionAttribute : Attribute
    {
        public readonly string Description;
        /// <summary>설명 글자색 (#RRGGBBAA). 없으면 편집기 기본색.</summary>
        public readonly string Color;

        public DataDescriptionAttribute(string description, string color = null)
        {
            Description = description;
            Color = color;
        }
    }
}
