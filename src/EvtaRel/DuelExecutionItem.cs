namespace EvtaRel
{
	/// <summary>
	/// Plain data holder with a name and a data string.
	/// </summary>
	public class DuelExecutionItem
	{
		public string name;
		public string data;
	}
}
