/*
 * A power acts when it is handed the RoguelikeModule to process.
 */
namespace ZenviRen.Roguelike
{
	public interface IPower
	{
		void Process(RoguelikeModule roguelikeModule);
	}
}
