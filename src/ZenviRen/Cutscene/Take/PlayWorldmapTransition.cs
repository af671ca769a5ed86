/*
 * Queues one cutscene shot that, when run, has the dialogue play the world-map transition given by
 * Path.
 */
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class PlayWorldmapTransition : TakeBase
	{
		[JsonProperty]
		public string Path;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(() =>
			{
				dialogue.PlayWorldmapTransition(Path);
			});
		}
	}
}
