/*
 * Queues one cutscene shot that dispatches a ReportFunnelMessage carrying the funnelInfo string
 * read from data when the shot runs.
 */
using ZenviRen.Presentation;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class ReportFunnel : TakeBase
	{
		[JsonProperty]
		public string funnelInfo;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(ActionReportFunnel);
		}

		private void ActionReportFunnel()
		{
			new ReportFunnelMessage()
			{
				FunnelInfo = funnelInfo
			}.Dispatch();
		}
	}
}
