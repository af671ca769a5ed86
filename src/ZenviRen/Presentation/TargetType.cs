/*
 * Internal target kinds: particle system, image or color selector.
 */
namespace ZenviRen.Presentation
{
	internal enum TargetType
	{
		ParticleSystem,
		Image,
		ColorSelector
	}
}
