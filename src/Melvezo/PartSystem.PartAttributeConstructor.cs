namespace Melvezo
{
public partial class PartAttribute
{
	/// <summary>
	/// A part (entity field) that is constructed automatically when it is null; the filter is kept
	/// for its handlers.
	/// </summary>
	public PartAttribute(object filter)
	{
		Filter = filter;
		AutoConstruct = true;
	}
}
}
