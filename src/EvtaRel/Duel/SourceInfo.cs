/*
 * Immutable bundle of a player number, a slot and a character, all fixed by the constructor and
 * exposed as readonly fields.
 */
namespace EvtaRel.Duel
{
    /// <summary>
    /// ハンドラ専用
    /// </summary>
    public class SourceInfo
    {
        public readonly PlayerNo PlayerNo;
        public readonly Slot Slot;
        public readonly Character Character;
        public SourceInfo(PlayerNo playerNo, Slot slot, Character character) { PlayerNo = playerNo; Slot = slot; Character = character; }
    }
}
