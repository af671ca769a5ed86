using System;
using Sirenix.OdinInspector;

namespace EvtaRel.Data
{
    /// <summary>
    /// Development stage of a card's content.
    /// </summary>
    [Serializable]
    public enum Progress
    {
        Developing, // 개발 중.
        Balancing, // 밸런싱 중.
        Testing, // 테스트 중.
        Completed, // 완료됨.
    }
}
