/*
 * Builds an IDuel either from duel type, two levels, two decks and a random seed, or from a
 * serialized duel string.
 */
using EvtaRel.Duel;
using static EvtaRel.Duel.DuelParameter;

namespace EvtaRel
{
    public interface IDuelGenerator
    {
        IDuel Generate(DuelType duelType, int level1, int level2, DeckInfo deck1, DeckInfo deck2, int randomSeed, bool useDevDuelOptions, ChallengeDuelOptions arenaDuelOptions);
        IDuel Generate(string serializedDuel, bool useDevDuelOptions);
    }
}
