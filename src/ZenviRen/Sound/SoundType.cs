/*
 * Sound source kinds: particle, looping particle, timeline and timeline playlist.
 */
namespace ZenviRen.Sound
{
	public enum SoundType
	{
		Particle,
		ParticleLoop,
		Timeline,
		TimelinePlaylist
	}
}
