namespace ZenviRen.Data
{
	using System.Runtime.CompilerServices;
	using Melvezo;

	/// <summary>
	/// 메인 캠페인 스테이지 데이터
	/// </summary>
	public class CampaignStageData : StageDataBase
	{
		/// <summary>
		/// 인트로 만화 Table ID. CutsceneOnly의 경우 컷신만 보는 경우다.
		/// </summary>
		public string Comics;

		/// <summary>
		/// 배틀 여부
		/// </summary>
		public bool IsBattle;

		/// <summary>
		/// 클리어 후 말풍선 표시
		/// </summary>
		public string AfterComics;
		/// <summary>
		/// 클리어 시 Dim
		/// </summary>
		public bool UseBlackOverlay;

		/// <summary>
		/// 메인 타이틀
		/// </summary>
		public string MainTitle;

		/// <summary>
		/// 메인 타이틀 Key
		/// </summary>
		public string MainTitleKey;

		/// <summary>
		/// 메인 텍스트
		/// </summary>
		public string MainText;

		/// <summary>
		/// 메인 텍스트 Key
		/// </summary>
		public string MainTextKey;

		/// <summary>
		/// 배경 이미지
		/// </summary>
		public string MainImage;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CampaignStageData()
		{
			// Every stage starts with a clear count of 0; LoadProgress may later replace this
			// object.
			this.ClearData = new StageClearData(0);
		}

		/// <summary>
		/// '다음 진행 스테이지 ID'를 구한다.
		/// </summary>
		public int? NextStageID { get; private set; }

		/// <summary>
		/// 메인 이미지 path
		/// </summary>
		public string MainImagePath { [MethodImpl(MethodImplOptions.NoInlining)] get { return "Images/MainMenuBg/" + this.MainImage; } }

		/// <summary>
		/// 컷신이 필요한지
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsIntroComics()
		{
			// "CutsceneOnly" marks a stage that has only a cutscene, so it is not treated as an
			// intro comic.
			if (this.Comics.IsNullOrEmpty() || this.Comics.Equals("CutsceneOnly"))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// '다음 스테이지ID'를 지정한다.
		/// </summary>
		/// <param name="nextStageID"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetNextStageID(int nextStageID)
		{
			// Set only by LoadStageData, to the next larger stage ID; the last stage keeps null.
			this.NextStageID = nextStageID;
		}
	}
}
