/*
 * Two image resolutions with explicit values 0 and 10, so default(CardDataImageResolution) is Low.
 */
namespace ZenviRen.AssetBundle
{
	public enum CardDataImageResolution
	{
		Low = 0,
		High = 10
	}
}
