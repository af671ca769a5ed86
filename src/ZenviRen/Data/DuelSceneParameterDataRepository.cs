namespace ZenviRen.Data
{
    using System.Collections.Generic;
    using IxmeZa;
    using ZenviRen.DuelScene;

    /// <summary>
    /// 스테이지 ID별로 미리 준비된 대전 화면 인자 (Data/DuelSceneParameterData). 예: 튜토리얼 AI 연습.
    /// </summary>
    public class DuelSceneParameterDataRepository
    {
        private readonly Dictionary<int, DuelSceneParameter> data;

        public DuelSceneParameterDataRepository()
        {
            data = BundleResources.LoadEncodedJson<Dictionary<int, DuelSceneParameter>>("Data/DuelSceneParameterData")
                ?? new Dictionary<int, DuelSceneParameter>();
        }

        /// <summary>
        /// 준비된 인자가 없는 스테이지는 기본 인자를 새로 만들어 준다.
        /// </summary>
        public DuelSceneParameter Get(int stageId)
        {
            return data.TryGetValue(stageId, out var parameter) ? parameter : new DuelSceneParameter();
        }
    }
}
