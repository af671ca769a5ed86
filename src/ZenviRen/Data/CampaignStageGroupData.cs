namespace ZenviRen.Data
{
	using Melvezo;
	using Newtonsoft.Json;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	/// <summary>
	/// 캠페인 스테이지 그룹
	/// </summary>
	public partial class CampaignStageGroupData
    {
        /// <summary>
        /// 지역별 맵에 표시될 페이지 번호
        /// </summary>
        public int Page;

		/// <summary>
		/// 챕터 번호
		/// </summary>
		public int ChapterNum;

        /// <summary>
        /// 스테이지 ID From
        /// </summary>
        public int StageIDFrom;

        /// <summary>
        /// 스테이지 ID To
        /// </summary>
        public int StageIDTo;

        /// <summary>
        /// 지역명
        /// </summary>
        public string WorldLocation;

        /// <summary>
        /// 지역명 Key
        /// </summary>
        public string WorldLocationKey;

        /// <summary>
        /// 장소명
        /// </summary>
        public string Location;

        /// <summary>
        /// 장소명 Key
        /// </summary>
        public string LocationKey;

        /// <summary>
        /// 배경 이미지
        /// </summary>
        public string BackgroundImage;

        /// <summary>
        /// 맵 경로 등의 데이터로 쓰일 노드 중첩 리스트
        /// </summary>
        public string Path;

        /// <summary>
        /// 스테이지 목록
        /// </summary>
        public List<CampaignStageData> Stages;

		/// <summary>
		/// 이 스테이지 리스트가 해당 스테이지를 포함하고 있는지
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Contains(int stageID)
		{
            // Both bounds are inclusive, so a group from 101 to 110 holds 110 but not 111.
            return this.StageIDFrom <= stageID && stageID <= this.StageIDTo;
		}

		/// <summary>
		/// 맵에서 경로를 표시할 때 사용할 노드 경로 정보를 담은 리스트를 구한다.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<Node> GetNodePath()
		{
			// An empty path is written back as "[]", which yields an empty list instead of a
			// deserialize failure.
			if (Path.IsNullOrEmpty())
			{
				Path = "[]";
			}
            // Path must be a JSON array of strings, one string per node.
            string[] tokens = JsonConvert.DeserializeObject<string[]>(this.Path);

            List<Node> nodePaths = new List<Node>();
            foreach (string token in tokens)
			{
                // Each token is handed to a Node constructor that takes a string.
                nodePaths.Add(new Node(token));
			}

            return nodePaths;
		}

		/// <summary>
		/// 맵에서 경로를 표시할 때 사용할 노드 데이터 클래스
		/// </summary>
		public partial class Node
        {
            /// <summary>
            /// Region and location of one node on the map path.
            /// </summary>
            public string RegionName;
            public string LocationName;
            /// <summary>
            /// 맵 안 경로에서 지나가는 스테이지 ID. 토큰의 마지막 부분이 숫자일 때만 있고 ("100003",
            /// "지역/100003"), 아니면 0.
            /// </summary>
            public int Number;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public Node()
            {
            }

            /// <summary>
            /// "지역/장소" 형식의 토큰. '/'가 없으면 지역만 있다.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Node(string token)
            {
                var index = token.IndexOf('/');
                RegionName = index < 0 ? token : token.Substring(0, index);
                LocationName = index < 0 ? string.Empty : token.Substring(index + 1);
                int.TryParse(token.Substring(token.LastIndexOf('/') + 1), out Number);
            }
        }
    }
}
