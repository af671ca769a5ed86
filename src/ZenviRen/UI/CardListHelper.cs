/*
 * Filters and sorts lists of any item type by the card data each item maps to, and gives display
 * text for each sort choice. A caller-supplied delegate turns every list item into its card data,
 * so FilterCardList and SortCardList never depend on the item type itself. FilterCardList first
 * narrows by translated name, then applies one bitmask test per filter category. SortCardList
 * picks a chain of sort keys and hands it to SortComparision, which also reads the player's
 * owned-card state and gold through CardModule and MoneyModule.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Data;
using Melvezo;
using UnityEngine;

namespace ZenviRen.UI {
    using static ZenviRen.Data.DB;
public class CardListHelper
{
    /// <summary>
    /// Maps one list item to the card data that filtering and sorting read; it is called again for
    /// every comparison and every filter test, so it should be cheap.
    /// </summary>
    public delegate EvtaRel.Data.CardData GetCardData<T>(T data);

    /// <summary>
    /// The list is passed by ref because each step builds a new list and assigns it back, so the
    /// caller's variable ends up holding the filtered list while the list it passed in is left
    /// unchanged.
    /// </summary>
    public static void FilterCardList<T>(ref List<T> list, FilterData filterData, GetCardData<T> getCardData)
    {
        //이름으로 찾기
        if (!filterData.CardName.IsNullOrEmpty()) {
            // Matching is a case-insensitive substring test on the translated alias, and items
            // whose alias translates to null or empty are always dropped.
            List<T> filtered = new();
            foreach(var item in list) {
                var textAlias = LocalizationDataRepository.TranslateText(getCardData(item).currentAliasKey);
                if(textAlias.IsNullOrEmpty())continue;
                if(textAlias.ToLower().Contains(filterData.CardName.ToLower())) {
                    filtered.Add(item);
                }
            }
            list = filtered;
        }

        // Every FilterType value is applied in enum order, each narrowing the output of the
        // previous one. A mask with no bits set matches nothing, so the list becomes empty unless
        // that category's mask has bits set for the values it should keep.
        foreach(var type in (FilterType[]) Enum.GetValues(typeof(FilterType))) {
            switch(type) {
                case FilterType.Cost: //cost 비트 계산
                    // Bit position equals cost, e.g. cost 3 tests bit 8, so a mask of 8 keeps only
                    // cost-3 cards.
                    list = list.FindAll(t => (filterData.Cost & (1 << getCardData(t).cost)) > 0);
                    break;
                case FilterType.Rarity: //rarity 비트 계산
                    // Rarity is shifted one bit higher than its enum value, so rarity value 0
                    // tests bit 2, not bit 1.
                    list = list.FindAll(t => (filterData.Rarity & (1 << ((int)getCardData(t).rarity + 1))) > 0);
                    break;
                case FilterType.Level: //level 비트 계산
                    list = list.FindAll(t =>
                    {
                        var cardData = getCardData(t);
                        // The level comes from a per-item CardModule query rather than from the
                        // card data, so this filter costs one query per item.
                        var getCardLevel = new CardModule.GetCardLevel() { CardName = cardData.name };
                        getCardLevel.Query();
                        return (filterData.Level & (1 << getCardLevel.Level)) > 0;
                    });
                    break;
                case FilterType.CardType: //카드타입 비트 계산
                    list = list.FindAll(t => (filterData.CardType & (1 << (int)getCardData(t).cardType)) > 0);
                    break;
                case FilterType.Ability: //AbilityTag 비트 계산, null이면 false
                    list = list.FindAll(t => {
                        var e = getCardData(t).AbilityTag;
                        if(e is null) return false;
                        // The tag's integer value is its bit position, and cards with no tag never
                        // pass.
                        return (filterData.Ability & (1 << (int)getCardData(t).AbilityTag)) > 0;
                        });
                    break;
                case FilterType.Season: //시즌 비트 계산
                    list = list.FindAll(t => 
                    {
                        // The first character of the season string is removed and the rest is
                        // parsed as a number, e.g. a remainder of 3 tests bit 4 (1 << 2), so
                        // season 1 is bit 1.
                        var season = getCardData(t).season.Remove(0, 1).ToInt();
                        return (filterData.Season & (1 << (season - 1))) > 0;
                    });
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Sorts in place with a key chain chosen by sortType: the chosen key first, then tie-breakers,
    /// usually rarity, cost and attack. SortType.None and any value not listed leave the list
    /// untouched. List.Sort is not stable, so items equal on every key may change order. useLevel
    /// only affects the Atk, Hp and AtkHp keys.
    /// </summary>
    public static void SortCardList<T>(List<T> list, SortType sortType, GetCardData<T> getCardData, bool useLevel)
    {
        switch (sortType) {
            case SortType.Name:
                list.Sort((a, b) =>
                {
                    return SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Name, SortType.Rarity, SortType.Cost, SortType.Atk);
                });
                break;
            case SortType.Level: //레벨, 레어도, 코스트, 공격력
                list.Sort((a, b) =>
                {
                    return SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Level, SortType.Rarity, SortType.Cost, SortType.Atk);
                });
                break;
            case SortType.Rarity: //레어도, 코스트, 공격력
                list.Sort((a, b) =>
                {
                    return SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Rarity, SortType.Cost, SortType.Atk);
                });
                break;

            case SortType.Star: //별, 레어도, 코스트, 공격력
                list.Sort((a, b) =>
                {
                    return SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Star, SortType.Rarity, SortType.Cost, SortType.Atk);
                });

                break;
            case SortType.Cost: //코스트, 레어도, 공격력
                list.Sort((a, b) =>
                {
                    return SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Cost, SortType.Rarity, SortType.Atk);
                });

                break;
            case SortType.Atk: //공격력, 레어도, 코스트
                list.Sort((a, b) =>
                {
                    return SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Atk, SortType.Rarity, SortType.Cost);
                });
                break;
            case SortType.Hp:
                list.Sort((a, b) => {
                    return SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Hp, SortType.Rarity, SortType.Cost, SortType.Atk);
                });
                break;
            case SortType.AtkHp:
                list.Sort((a, b) =>
                {
                    return SortComparision(getCardData(a), getCardData(b), useLevel, SortType.AtkHp, SortType.Rarity, SortType.Cost);
                });

                break;
            case SortType.Season:
                list.Sort((a, b) =>
                {
                    return SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Season, SortType.Rarity, SortType.Cost, SortType.Atk);
                });
                break;
            case SortType.GetTime:
                list.Sort((a, b) =>
                {
                    return SortComparision(getCardData(a), getCardData(b), useLevel, SortType.GetTime, SortType.Rarity, SortType.Cost, SortType.Atk);
                });
                break;
            case SortType.Upradeable:
                list.Sort((a, b) =>
                {
                    return SortComparision(getCardData(a), getCardData(b), useLevel, SortType.Upradeable, SortType.Rarity, SortType.Cost, SortType.Atk);
                });
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Walks sortOrder and returns the first non-zero key comparison, or 0 if all keys tie. Except
    /// for Name, every key compares b to a, so larger values sort first. Cards the player does not
    /// own count as level 1 and time 0.
    /// </summary>
    private static int SortComparision(EvtaRel.Data.CardData a, EvtaRel.Data.CardData b, bool useLevel, params SortType[] sortOrder)
    {
        // The module is looked up again on every comparison, so a sort does this lookup about once
        // per comparison.
        var module = Melvezo.GameSystem.FindModule<CardModule>();
        int res = 0;
        foreach(var type in sortOrder) {
            switch(type) {
                case SortType.Name:
                    var aname = LocalizationDataRepository.TranslateText(a.currentAliasKey);
                    var bname = LocalizationDataRepository.TranslateText(b.currentAliasKey);
                    // Items with empty names sort after named ones and return at once without
                    // checking later keys; named items use ordinary string comparison, ascending.
                    if (aname.IsNullOrEmpty()) 
                        return bname.IsNullOrEmpty() ? 0 : 1;
                    if (bname.IsNullOrEmpty()) 
                        return -1;
                    res = aname.CompareTo(bname);
                    break;
                case SortType.Level:
                    var acard = module.GetCard(a.name);
                    var bcard = module.GetCard(b.name);

                    var alv = acard is null ? 1 : acard.level;
                    var blv = bcard is null ? 1 : bcard.level;
                    res = blv.CompareTo(alv);
                    break;
                case SortType.Rarity:
                    res = b.rarity.CompareTo(a.rarity);
                    break;
                case SortType.Star:
                    var starRowA = module.GetCard(a.name);
                    var starRowB = module.GetCard(b.name);
                    var lv = starRowA is null ? 1 : starRowA.level;
                    var lv2 = starRowB is null ? 1 : starRowB.level;
                    // Star ranks by level plus rarity value, e.g. level 3 and rarity 2 give 5,
                    // beating level 4 and rarity 0.
                    res = (lv2 + (int)b.rarity).CompareTo(lv + (int)a.rarity);
                    break;
                case SortType.Cost:
                    res = b.cost.CompareTo(a.cost);
                    break;
                case SortType.Atk:
                    var x = module.GetCard(a.name);
                    var y = module.GetCard(b.name);
                    // Without useLevel both cards are scored at level 1, so only base attack and
                    // rarity decide.
                    var alv2 = useLevel ? (x is null ? 1 : x.level) : 1;
                    var blv2 = useLevel ? (y is null ? 1 : y.level) : 1;
                    res = (EvtaRel.Duel.DuelCalculator.GetCharacterAttackByLevel(b.atk, CardLevelEnhanceDataRepository.EnhanceTable, blv2, b.rarity))
                    .CompareTo(EvtaRel.Duel.DuelCalculator.GetCharacterAttackByLevel(a.atk, CardLevelEnhanceDataRepository.EnhanceTable, alv2, a.rarity));
                    break;
                case SortType.Hp:
                    var hpRowA = module.GetCard(a.name);
                    var hpRowB = module.GetCard(b.name);
                    var alv3 = (useLevel && hpRowA != null) ? hpRowA.level : 1;
                    var blv3 = (useLevel && hpRowB != null) ? hpRowB.level : 1;
                    // HP is scaled with the same calculator as attack, passing hp in place of atk.
                    res = (EvtaRel.Duel.DuelCalculator.GetCharacterAttackByLevel(b.hp, CardLevelEnhanceDataRepository.EnhanceTable, blv3, b.rarity))
                    .CompareTo(EvtaRel.Duel.DuelCalculator.GetCharacterAttackByLevel(a.hp, CardLevelEnhanceDataRepository.EnhanceTable, alv3, a.rarity));
                    break;
                case SortType.AtkHp:
                    var sumRowA = module.GetCard(a.name);
                    var sumRowB = module.GetCard(b.name);
                    var alv4 = (useLevel && sumRowA != null) ? sumRowA.level : 1;
                    var blv4 = (useLevel && sumRowB != null) ? sumRowB.level : 1;
                    // Ranks by the sum of level-scaled attack and level-scaled HP, both at the
                    // same level.
                    var acah = EvtaRel.Duel.DuelCalculator.GetCharacterAttackByLevel(a.atk, CardLevelEnhanceDataRepository.EnhanceTable, alv4, a.rarity) + EvtaRel.Duel.DuelCalculator.GetCharacterAttackByLevel(a.hp, CardLevelEnhanceDataRepository.EnhanceTable, alv4, a.rarity);
                    var bcah = EvtaRel.Duel.DuelCalculator.GetCharacterAttackByLevel(b.atk, CardLevelEnhanceDataRepository.EnhanceTable, blv4, b.rarity) + EvtaRel.Duel.DuelCalculator.GetCharacterAttackByLevel(b.hp, CardLevelEnhanceDataRepository.EnhanceTable, blv4, b.rarity);
                    res = bcah.CompareTo(acah);
                    break;
                case SortType.Season:
                    // Parses the season the same way as the filter; int.Parse throws if the
                    // remainder after the first character is not a number.
                    var season = int.Parse(a.season.Remove(0, 1));
                    var season2 = int.Parse(b.season.Remove(0, 1));
                    res = season2.CompareTo(season);
                    break;
                case SortType.GetTime:
                    var timeRowA = module.GetCard(a.name);
                    var timeRowB = module.GetCard(b.name);
                    // Unowned cards get time 0 and so sort after owned cards.
                    var timeA = timeRowA == null ? 0 : timeRowA.lastUpdatedAt.RawValue;
                    var timeB = timeRowB == null ? 0 : timeRowB.lastUpdatedAt.RawValue;
                    res = timeB.CompareTo(timeA);
                    break;
                case SortType.Upradeable:
                    var co1 = module.GetCard(a.name);
                    var card1 = co1 == null ? null : CardDataRepository.GetCardData(co1.cardName.RawValue);
                    var level1 = co1 == null ? 1 : co1.level;
                    // Owned count is the extra copies plus what the card's rarity particles
                    // convert to; unowned cards have 0.
                    var count1 = co1 == null ? 0 : co1.extra + ParticleToCard(card1.rarity);
                    var reqiredCount1 = CardLevelUpRepository.GetRequiredCount(a.rarity, level1);
                    var reqiredGold1 = CardLevelUpRepository.GetRequiredGold(a.rarity, level1);
                    var reqiredTotalCount1 = 0;

                    var co2 = module.GetCard(b.name);
                    var card2 = co2 == null ? null : CardDataRepository.GetCardData(co2.cardName.RawValue);
                    var level2 = co2 == null ? 1 : co2.level;
                    var count2 = co2 == null ? 0 : co2.extra + ParticleToCard(card2.rarity);
                    var reqiredCount2 = CardLevelUpRepository.GetRequiredCount(b.rarity, level2);
                    var reqiredGold2 = CardLevelUpRepository.GetRequiredGold(b.rarity, level2);
                    var reqiredTotalCount2 = 0;

                    int gold = 0;
                    // The gold balance is queried on every comparison; a failed query leaves gold
                    // at 0, so no card counts as affordable.
                    var countQuery = new MoneyModule.GetMoneyQuery(EvtaRel.MoneyType.Gold.RawValue);
                    if(countQuery.Query())
                        gold = countQuery.Money;

                    // A required count of 0 or less starts the score at int.MinValue, so such
                    // cards always rank below cards that can still level up.
                    if(reqiredCount1 <= 0) 
                        reqiredTotalCount1 = int.MinValue;
                    if(reqiredCount2 <= 0) 
                        reqiredTotalCount2 = int.MinValue;

                    // Score: +1 when there are enough copies, +1 more when gold also covers the
                    // cost. E.g. 10 copies of 5 required with enough gold scores 2; enough copies
                    // without gold scores 1.
                    if(count1 >= reqiredCount1) {
                        reqiredTotalCount1++;
                        if(gold >= reqiredGold1)
                            reqiredTotalCount1++;
                    }
                    if(count2 >= reqiredCount2) {
                        reqiredTotalCount2++;
                        if(gold >= reqiredGold2)
                            reqiredTotalCount2++;
                    }

                    res = reqiredTotalCount2.CompareTo(reqiredTotalCount1);
                    // On equal scores, the card closer to its next level by copies owned divided
                    // by copies required comes first, e.g. 4 of 5 (0.8) before 2 of 5 (0.4).
                    if(res == 0) {
                        var co1Rate = (float)count1 / (float)reqiredCount1;
                        var co2Rate = (float)count2 / (float)reqiredCount2;
                        res = co2Rate.CompareTo(co1Rate);
                    }
                    break;
                default:
                    break;
            }

            if(res != 0)
                break;
        }

        return res;
    }

    /// <summary>
    /// Converts the particle balance for a rarity into whole card copies by integer division, e.g.
    /// 250 particles at a ratio of 100 give 2; a failed money query logs an error and gives 0.
    /// </summary>
    static int ParticleToCard(EvtaRel.Data.CardRarity rarity)
    {
        var r = ZenviRen.Data.DB.CardRarityDataRepository.Data[rarity];
        var query = new MoneyModule.GetMoneyQuery(r.ParticleName);
        if(!query.Query()) {
            Melvezo.Trace.Error("Invalid Money Type - Particle");
            return 0;
        }
        return query.Money / r.RatioOfExtraToParticle;
    }

    /// <summary>
    /// Returns the localized label for a sort type, the literal "None" for SortType.None, and
    /// "Error" for any other value.
    /// </summary>
    public static string GetSortText(SortType sortType)
    {
        switch (sortType) {
            case SortType.Name:
                return LocalizationDataRepository.TranslateText("Text/DeckEditor/SortType/Name");
            case SortType.Level:
                return LocalizationDataRepository.TranslateText("Text/DeckEditor/SortType/Level");
            case SortType.Rarity:
                return LocalizationDataRepository.TranslateText("Text/DeckEditor/SortType/Rarity");
            case SortType.Star:
                return LocalizationDataRepository.TranslateText("Text/DeckEditor/SortType/Star");
            case SortType.Cost:
                return LocalizationDataRepository.TranslateText("Text/DeckEditor/SortType/Cost");
            case SortType.Atk:
                return LocalizationDataRepository.TranslateText("Text/DeckEditor/SortType/Atk");
            case SortType.Hp:
                return LocalizationDataRepository.TranslateText("Text/DeckEditor/SortType/Hp");
            case SortType.AtkHp:
                return LocalizationDataRepository.TranslateText("Text/DeckEditor/SortType/AtkHp");
            case SortType.Season:
                return LocalizationDataRepository.TranslateText("Text/DeckEditor/SortType/Season");
            case SortType.GetTime:
                return LocalizationDataRepository.TranslateText("Text/DeckEditor/SortType/GetTime");
            case SortType.Upradeable:
                // The key is spelled Upgradable, unlike the enum member name.
                return LocalizationDataRepository.TranslateText("Text/DeckEditor/SortType/Upgradable");
            case SortType.None:
                return "None";
            default:
                return "Error";
        }
    }
}
}
