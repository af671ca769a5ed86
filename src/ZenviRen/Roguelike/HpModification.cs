
/*
 * Abstract power whose subclasses implement Process against the given roguelike module.
 */
namespace ZenviRen.Roguelike
{
    public abstract class HpModification : IPower
    {
        public abstract void Process(RoguelikeModule duelModuel);
    }
}
