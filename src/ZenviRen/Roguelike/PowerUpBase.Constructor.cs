namespace ZenviRen.Roguelike
{
	public abstract partial class PowerUpBase
	{
		/// <summary>
		/// Takes the ID, the translated name and description and the three values from the data.
		/// </summary>
		protected PowerUpBase(ZenviRen.Data.PowerUpData data)
		{
			PowerUpID = data.PowerUpID;
			AliasName = data.GetTranslatedAliasName();
			Description = data.GetTransltaedDescription();
			values = data.GetValues();
		}
	}
}
