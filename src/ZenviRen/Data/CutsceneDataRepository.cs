namespace ZenviRen.Data
{
    /// <summary>
    /// 컷신 연출 설정 (Data/CutsceneData). PresentationDataRepository처럼 평문 JSON이며, 없으면 기본값으로 채운다.
    /// </summary>
    public class CutsceneDataRepository
    {
        private const string dataResourcePath = "Data/CutsceneData";

        public CutsceneData Data { get; private set; }

        public CutscenePresentationData PresentationData
        {
            get { return Data.Presentation; }
        }

        /// <summary>
        /// force 없이는 이미 읽은 데이터를 지키고 false를 준다.
        /// </summary>
        public bool Load(bool force = false)
        {
            if (!force && Data != null)
                return false;

            Data = IxmeZa.BundleResources.LoadJson<CutsceneData>(dataResourcePath) ?? new CutsceneData();
            return true;
        }
    }
}
