using EvtaRel;

/// <summary>
/// Reading a string as one of the named-value classes (EnumImpl), e.g. a card name.
/// </summary>
public static class StringEnumExtMethod
{
	/// <summary>
	/// The value with this raw name; like EnumImpl.FromRawValue, an unknown name throws.
	/// </summary>
	public static T FromRawValue<T>(this string rawValue) where T : EnumImpl<T>
	{
		return EnumImpl<T>.FromRawValue(rawValue);
	}
}
