/*
 * Sorts IndicatorData values into groups (mission, deck editor, guild, shop, card and bottom menu)
 * and maps any indicator onto one of the four bottom-menu indicators. It also converts an
 * unlock-feature scene name string or a bottom-bar ButtonType into an IndicatorData.
 * GetBottomMenuIndicatorType tests the group checks in a fixed order and uses Shop as the
 * catch-all. The string conversion shares one lazily built static lookup table across all calls.
 */
using System;
using System.Collections.Generic;
using ZenviRen.UI.MainMenu;

namespace ZenviRen.Data
{
    public static class IndicatorDataExtMethod
    {
        /// <summary>
        /// Maps scene names to small integer codes that ConvertUnlockFeatureToIndicatorData then
        /// switches into IndicatorData values. It stays null until the first non-null call, which
        /// fills it; later calls reuse it.
        /// </summary>
        private static Dictionary<string, int> featureTransTable;

        /// <summary>
        /// The checks run in order and the first match wins: bottom-menu values return themselves,
        /// then NewCard goes to DeckEditor, then mission, then guild. Anything left, including shop
        /// values and any value in no group, falls through to Shop. For example, Mail becomes
        /// Mission, DonateCard becomes Guild, and ShopItemUpdated reaches Shop only by the
        /// fallback.
        /// </summary>
        public static IndicatorData GetBottomMenuIndicatorType(this IndicatorData data)
        {
            if (data.IsBottomMenuType())
            {
                return data;
            }

            if (data.IsDeckEditorType())
            {
                return IndicatorData.DeckEditor;
            }

            if (data.IsMissionType())
            {
                return IndicatorData.Mission;
            }

            if (data.IsGuildType())
            {
                return IndicatorData.Guild;
            }

            return IndicatorData.Shop;
        }

        /// <summary>
        /// 미션 없데이트 목록
        /// </summary>
        public static bool IsMissionType(this IndicatorData data)
        {
            // The enum's default (zero) value counts as a mission type, so an unset indicator maps
            // to the Mission bottom menu.
            return data == default(IndicatorData)
                   || data == IndicatorData.Mail
                   || data == IndicatorData.AIPractice
                   || data == IndicatorData.SpecialMission
                   || data == IndicatorData.SpecialMissionCollection
                   || data == IndicatorData.RandomPVP
                   || data == IndicatorData.RankPVP
                   || data == IndicatorData.AdvancedArena
                   || data == IndicatorData.Challenge
                   || data == IndicatorData.NewCardBook
                   || data == IndicatorData.Notice
                   || data == IndicatorData.Operation
                   || data == IndicatorData.OriginalComics
                   || data == IndicatorData.Friend
                   || data == IndicatorData.EventQuest
                   || data == IndicatorData.EventStage
                   || data == IndicatorData.AttendanceCheck
                   || data == IndicatorData.DailyMission
                   || data == IndicatorData.DailyStage;
        }

        /// <summary>
        /// 덱에디터 업데이트 타입
        /// </summary>
        public static bool IsDeckEditorType(this IndicatorData data)
        {
            // NewCard is the only deck editor value, and it also belongs to the card group in
            // IsCardType.
            return data == IndicatorData.NewCard;
        }

        /// <summary>
        /// 길드 업데이트 목록
        /// </summary>
        public static bool IsGuildType(this IndicatorData data)
        {
            return data == IndicatorData.GuildChat
                   || data == IndicatorData.GuildJoinRequest
                   || data == IndicatorData.DonateCard
                   || data == IndicatorData.GuildJoin
                   || data == IndicatorData.GuildCardRequestable;
        }

        /// <summary>
        /// 상점 업데이트 목록
        /// </summary>
        public static bool IsShopType(this IndicatorData data)
        {
            // GetBottomMenuIndicatorType does not consult this check; it reaches Shop through its
            // final fallback.
            return data == IndicatorData.ShopItemUpdated
                   || data == IndicatorData.ShopFreeGoldAvailable
                   || data == IndicatorData.ShopFreeBoosterPackAvaliable;
        }

        /// <summary>
        /// 카드 업데이트 목록
        /// </summary>
        public static bool IsCardType(this IndicatorData data)
        {
            // DonateCard is also a guild type, so a value can satisfy both IsCardType and
            // IsGuildType.
            return data == IndicatorData.NewCard || data == IndicatorData.DonateCard;
        }

        /// <summary>
        /// 하단 버튼 업데이트 목록
        /// </summary>
        public static bool IsBottomMenuType(this IndicatorData data)
        {
            // These are the four values GetBottomMenuIndicatorType can return.
            return data == IndicatorData.Mission
                   || data == IndicatorData.DeckEditor
                   || data == IndicatorData.Guild
                   || data == IndicatorData.Shop;
        }


        /// <summary>
        /// A null or unrecognised name yields Mission. Lookup uses the dictionary's default
        /// ordinal, case-sensitive comparer. Some names do not map to the same-named indicator:
        /// "Matching" gives 6, which becomes RandomPVP; "Operation" gives 7, which becomes
        /// Challenge; "OriginalStory" gives 8, which becomes OriginalComics.
        /// </summary>
        public static IndicatorData ConvertUnlockFeatureToIndicatorData(this string sceneName)
        {
            if (sceneName == null)
            {
                return IndicatorData.Mission;
            }

            if (featureTransTable == null)
            {
                // The capacity of 9 matches the nine entries, so the table never needs to grow.
                featureTransTable = new Dictionary<string, int>(9)
                                    {
                                        { "SpecialMission", 0 },
                                        { "DeckEditor", 1 },
                                        { "Guild", 2 },
                                        { "Shop", 3 },
                                        { "DailyMission", 4 },
                                        { "Friend", 5 },
                                        { "Matching", 6 },
                                        { "Operation", 7 },
                                        { "OriginalStory", 8 }
                                    };
            }

            if (featureTransTable.TryGetValue(sceneName, out var feature))
            {
                switch (feature)
                {
                    case 0: return IndicatorData.SpecialMission;
                    case 1: return IndicatorData.DeckEditor;
                    case 2: return IndicatorData.Guild;
                    case 3: return IndicatorData.Shop;
                    case 4: return IndicatorData.DailyMission;
                    case 5: return IndicatorData.Friend;
                    case 6: return IndicatorData.RandomPVP;
                    case 7: return IndicatorData.Challenge;
                    case 8: return IndicatorData.OriginalComics;
                }
            }

            // Reached for names missing from the table and for any code the switch does not
            // handle.
            return IndicatorData.Mission;
        }

        /// <summary>
        /// Community maps to Guild. Any ButtonType other than the four handled here throws
        /// ArgumentOutOfRangeException rather than returning a default.
        /// </summary>
        public static IndicatorData ConvertBottomButtonTypeToIndicatorData(this ButtonType type)
        {
            switch (type)
            {
                case ButtonType.Mission: return IndicatorData.Mission;

                case ButtonType.DeckEditor: return IndicatorData.DeckEditor;

                case ButtonType.Community: return IndicatorData.Guild;

                case ButtonType.Shop: return IndicatorData.Shop;

                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
