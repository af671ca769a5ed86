/*
 * Converts a deck of card data to a text code and back. Encode checks the deck, maps each card's
 * uniqueId to one char, UTF-8 encodes the chars and Base64-encodes the bytes. Decode reverses
 * those steps into ids in the same order. Any failed rule or malformed input gives null.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Runtime.CompilerServices;
using static ZenviRen.Data.DB;
using EvtaRel.Data;
using Melvezo;

public static class DeckCodeHelper
{
    /// <summary>
    /// deck을 문자열로 인코딩합니다.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string Encode(List<CardData> deck)
    {
        if (CheckEncodingRules(deck) == false) return null;

        var idChars = new char[deck.Count];
        for (var i = 0; i < deck.Count; i++)
        {
            // For example, id 65 becomes 'A', which is the single UTF-8 byte 0x41 and encodes to
            // "QQ==".
            idChars[i] = (char)deck[i].uniqueId;
        }

        var bytes = System.Text.Encoding.UTF8.GetBytes(idChars);
        return Convert.ToBase64String(bytes);
    }

    /// <summary>
    /// Encode된 deck 문자열을 decode하여 카드id 리스트로 돌려줍니다.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<int> Decode(string encoded)
    {
        if (CheckEncodedRules(encoded) == false) return null;

        byte[] bytes;
        // Input that is not valid Base64 turns into a null result instead of an exception.
        try { bytes = Convert.FromBase64String(encoded); }
        catch (FormatException) { return null; }
        var idChars = System.Text.Encoding.UTF8.GetChars(bytes);
        var decoded = new List<int>();
        for (var i = 0; i < idChars.Length; i++)
        {
            decoded.Add(idChars[i]);
        }

        if (CheckDecodedRules(decoded) == false) return null;
        return decoded;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool CheckEncodingRules(List<CardData> deck)
    {
        if (deck == null) return false;
        // A deck passes only with exactly MaxCardCount cards, at least three of which are
        // character cards with cost 0.
        if (deck.Count != EvtaRel.Duel.Deck.MaxCardCount) return false;

        var characterCount = 0;
        foreach (var cardData in deck.Where(card => card.cardType.IsCharacterCard() && card.cost == 0))
        {
            characterCount++;
        }
        if (characterCount < 3) return false;

        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool CheckEncodedRules(string encoded) => !encoded.IsNullOrEmpty();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool CheckDecodedRules(List<int> decoded)
    {
        // Rejects an id above the repository's card count, while an id equal to that count still
        // passes.
        if (decoded.Exists(x => x > CardDataRepository.GetAllCard().Count)) return false;

        return true;
    }
}
