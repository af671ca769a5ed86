namespace ZenviRen.Data
{
	/// <summary>
	/// None is last at 2, so a value that was never set reads as ParticleSystem, not None.
	/// </summary>
	public enum EffectType
	{
		ParticleSystem,
		Timeline,
		None
	}
}
