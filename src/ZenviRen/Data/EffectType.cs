namespace ZenviRen.Data
{
	/// <summary>
	/// None is 2, so a value that was never set reads as ParticleSystem, not None. Effect (a plain
	/// effect prefab played once) comes after it so the others keep their numbers.
	/// </summary>
	public enum EffectType
	{
		ParticleSystem,
		Timeline,
		None,
		Effect
	}
}
