/*
 * Constructors of the key-value pair: an empty one and one setting both.
 */
namespace Melvezo
{
	public partial class ConfigAsset
	{
		public partial class KeyValue
		{
			public KeyValue()
			{
			}

			public KeyValue(string key, string value)
			{
				Key = key;
				Value = value;
			}
		}
	}
}
