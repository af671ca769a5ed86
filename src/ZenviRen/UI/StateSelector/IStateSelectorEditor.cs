namespace ZenviRen.UI.StateSelector
{
	/// <summary>
	/// A state selector whose states are set up in the inspector; at run time it is driven through Set like any
	/// IStateSelector (StateSelectorButtonAssistant finds it on its object).
	/// </summary>
	public interface IStateSelectorEditor : IStateSelector
	{
	}
}
