using Melvezo;
using IxmeZa;
using ZenviRen.DuelScene;

namespace ZenviRen.Roguelike
{
	/// <summary>
	/// 내전, 보스, 장로, 연마 등 듀얼을 진행하는 컷입니다.
	/// </summary>
	public partial class DuelEventCut : EventCut
	{
		public ZenviRen.Data.RoguelikeStageData StageData { get; private set; }
		public bool HasReward { get; private set; }



		public override void Process(RoguelikeModule roguelikeModule)
		{
			// This only starts the duel. HasReward is set separately through SetReward, and
			// PowerUp_B reads it.
			DuelFactory.CreateDuel(StageData);
		}

		public void SetReward(bool hasReward)
		{
			HasReward = hasReward;
		}
	}
}
