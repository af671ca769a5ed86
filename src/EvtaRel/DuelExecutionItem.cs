/*
 * Plain holder that pairs a name with a string of data.
 */
namespace EvtaRel
{
	public class DuelExecutionItem
	{
		public string name;
		public string data;
		public DuelExecutionItem(string name, string data) { this.name = name; this.data = data; }
	}
}
