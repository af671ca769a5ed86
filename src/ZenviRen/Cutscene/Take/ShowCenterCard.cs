/*
 * Queues a shot that shows a card at the center of a battlefield dialogue; level stays 1 when JSON
 * omits it.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class ShowCenterCard : TakeBase
	{
		[JsonProperty]
		public bool isOpponent;

		[JsonProperty]
		public string cardName;

		[JsonProperty]
		public int level = 1;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			// For any other dialogue type, no shot is queued and the take does nothing.
			if (dialogue is BattlefieldDialogue)
			{
				BattlefieldDialogue battlefieldDialogue = (BattlefieldDialogue)dialogue;

				controller.AddShot(() =>
				{
					battlefieldDialogue.ShowCenterCard(isOpponent, cardName, level);
				});
			}
		}
	}
}
