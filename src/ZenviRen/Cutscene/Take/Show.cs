/*
 * Describes a take that shows character boxes and, on the battlefield, parts of the duel UI, with
 * its fields filled from JSON. CreateShots picks a path by the dialogue's runtime type, and each
 * path queues a single shot. That shot's lambda sets the box background type, shows the boxes,
 * swaps in an image background when asked and applies custom options. Only the battlefield path
 * also reads ETC, a comma-separated list of CutsceneValues keys, and turns each known key into
 * Show calls on the dialogue through a static lookup table. GetCharacters merges card and image
 * characters into one speaker-to-style dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ZenviRen.Data.DB;
using Melvezo;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZenviRen.Cutscene.Take
{
    public class Show : TakeBase
    {
        [JsonProperty]
        public string CardCharacters;  // 기본적으로 Card로 출력되는 캐릭터들

        [JsonProperty]
        public Dictionary<string, string> ImageCharacters;   // 스타일 지정을 통해 별도리소스로 출력되는 캐릭터들

        /// <summary>
        /// Passed to ShowBox as given; in every path a null here becomes an empty dictionary.
        /// </summary>
        [JsonProperty]
        public Dictionary<string, int> Indices;

        /// <summary>
        /// Comma-separated UI keys from CutsceneValues, read only on the battlefield path; a
        /// non-empty value also makes the take unskippable.
        /// </summary>
        [JsonProperty]
        public string ETC;

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty]
        public CharacterBoxBackgroundType BackgroundType;
        [JsonProperty]
        public string BackgroundImagePath;  // BackgroundType이 Image일 때만 출력된다.

        [JsonProperty]
        public bool Direct; // 모션 없이 직접적으로 노출시킬 지 여부 (mWorldmap, mBattlefield 에서만 적용)

        /// <summary>
        /// Handed unchanged, possibly null, to ApplyCustomBoxOptions at the end of each shot.
        /// </summary>
        [JsonProperty]
        public Dictionary<string, CustomOption> CustomOptions;

        /// <summary>
        /// Key-to-case table shared by all Show instances and built lazily the first time a
        /// battlefield shot meets an ETC item; its numbers match the switch cases below.
        /// </summary>
        private static Dictionary<string, int> etcItemSetting;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // Any dialogue that is neither a WorldmapDialogue nor a BattlefieldDialogue must be a
            // GeneralDialogue, because otherwise the explicit cast throws InvalidCastException.
            if (dialogue is WorldmapDialogue)
            {
                CreateShots(controller, (WorldmapDialogue)dialogue);
            }
            else if (dialogue is BattlefieldDialogue)
            {
                CreateShots(controller, (BattlefieldDialogue)dialogue);
            }
            else
            {
                CreateShots(controller, (GeneralDialogue)dialogue);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateShots(CutsceneController controller, WorldmapDialogue dialogue)
        {
            var indices = Indices ?? new Dictionary<string, int>();
            // GetCharacters runs inside the shot, so the box contents reflect the fields when the
            // shot plays, not when it is queued. The default background type is set before
            // ShowBox, and the image background is applied afterwards to the same characters.
            controller.AddShot(() =>
            {
                dialogue.ChangeDefaultBoxBackgroundType(BackgroundType);
                dialogue.ShowBox(GetCharacters(), indices);

                if (BackgroundType == CharacterBoxBackgroundType.Image)
                {
                    dialogue.ChangeBoxBackgroundToImageBackground(GetCharacters(), BackgroundImagePath);
                }

                dialogue.ApplyCustomBoxOptions(CustomOptions);
            });
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateShots(CutsceneController controller, BattlefieldDialogue dialogue)
        {
            // Unlike the other paths, characters and ETC items are computed once here, when the
            // shot is queued, and the lambda captures them.
            var characters = GetCharacters();
            var indices = Indices ?? new Dictionary<string, int>();
            var etcItems = SplitETC();
            controller.AddShot(() =>
            {
                // With no card or image characters the box steps are skipped, so a Show that has
                // only ETC reveals UI parts without opening a box.
                if (characters.Count > 0)
                {
                    dialogue.ChangeDefaultBoxBackgroundType(BackgroundType);
                    dialogue.ShowBox(characters, indices);

                    if (BackgroundType == CharacterBoxBackgroundType.Image)
                    {
                        dialogue.ChangeBoxBackgroundToImageBackground(GetCharacters(), BackgroundImagePath);
                    }

                    dialogue.ApplyCustomBoxOptions(CustomOptions);
                }

                foreach (var etcItem in etcItems)
                {
                    if (etcItem == null)
                    {
                        continue;
                    }
                    if (etcItemSetting == null)
                    {
                        etcItemSetting = new Dictionary<string, int>(15)
                        {
                            {CutsceneValues.MyLeaderKey, 0},
                            {CutsceneValues.OpponentLeaderKey, 1},
                            {CutsceneValues.MyHUDKey, 2},
                            {CutsceneValues.MyEffectHUDKey, 3},
                            {CutsceneValues.OpponentHUDKey, 4},
                            {CutsceneValues.OpponentEffectHUDKey, 5},
                            {CutsceneValues.MyLifeGaugeKey, 6},
                            {CutsceneValues.OpponentLifeGaugeKey, 7},
                            {CutsceneValues.MyHandKey, 8},
                            {CutsceneValues.BattlefieldKey, 9},
                            {CutsceneValues.EffectBattlefieldKey, 10},
                            {CutsceneValues.LibraryKey, 11},
                            {CutsceneValues.MyResourceHudKey, 12},
                            {CutsceneValues.OpponentResourceHudKey, 13},
                            {CutsceneValues.DimKey, 14}
                        };
                    }

                    // Keys are matched exactly as trimmed, using the dictionary's default
                    // case-sensitive comparison, and an unknown key is ignored.
                    if (etcItemSetting.TryGetValue(etcItem, out var index))
                    {
                        // In the calls below, the first bool picks the side (false is mine, true
                        // is the opponent's), the second ShowHUD bool picks the effect variant,
                        // and Direct is passed through. For ETC "MyLeader, Battlefield" this runs
                        // case 0 and then case 9, calling ShowLeader(false, Direct) and
                        // ShowBattlefield(false).
                        switch (index)
                        {
                            case 0:  // CutsceneValues.MyLeaderKey
                                dialogue.ShowLeader(false, Direct);
                                break;
                            case 1:  // CutsceneValues.OpponentLeaderKey
                                dialogue.ShowLeader(true, Direct);
                                break;
                            case 2:  // CutsceneValues.MyHUDKey
                                dialogue.ShowHUD(false, false, Direct);
                                break;
                            case 3:  // CutsceneValues.MyEffectHUDKey
                                dialogue.ShowHUD(false, true, Direct);
                                break;
                            case 4:  // CutsceneValues.OpponentHUDKey
                                dialogue.ShowHUD(true, false, Direct);
                                break;
                            case 5:  // CutsceneValues.OpponentEffectHUDKey
                                dialogue.ShowHUD(true, true, Direct);
                                break;
                            case 6:  // CutsceneValues.MyLifeGaugeKey
                                dialogue.ShowLifeGauge(false);
                                break;
                            case 7:  // CutsceneValues.OpponentLifeGaugeKey
                                dialogue.ShowLifeGauge(true);
                                break;
                            case 8:  // CutsceneValues.MyHandKey
                                dialogue.ShowHand();
                                break;
                            case 9:  // CutsceneValues.BattlefieldKey
                                dialogue.ShowBattlefield(false);
                                break;
                            case 10: // CutsceneValues.EffectBattlefieldKey
                                dialogue.ShowBattlefield(true);
                                break;
                            case 11: // CutsceneValues.LibraryKey
                                dialogue.ShowLibrary();
                                break;
                            case 12: // CutsceneValues.MyResourceHudKey
                                dialogue.ShowResourceHud(false);
                                break;
                            case 13: // CutsceneValues.OpponentResourceHudKey
                                dialogue.ShowResourceHud(true);
                                break;
                            // The wildcard covers both leaders, both non-effect HUDs, the hand,
                            // the non-effect battlefield and the library. It leaves out the effect
                            // HUDs, life gauges, effect battlefield and resource HUDs.
                            case 14: // CutsceneValues.DimKey
                                dialogue.ShowLeader(false, Direct);
                                dialogue.ShowLeader(true, Direct);
                                dialogue.ShowHUD(false, false, Direct);
                                dialogue.ShowHUD(true, false, Direct);
                                dialogue.ShowHand();
                                dialogue.ShowBattlefield(false);
                                dialogue.ShowLibrary();
                                break;
                            default: continue;
                        }
                    }
                }
            });
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CreateShots(CutsceneController controller, GeneralDialogue dialogue)
        {
            var indices = Indices ?? new Dictionary<string, int>();

            controller.AddShot(() =>
            {
                dialogue.ChangeDefaultBoxBackgroundType(BackgroundType);
                dialogue.ShowBox(GetCharacters(), indices);

                if (BackgroundType == CharacterBoxBackgroundType.Image)
                {
                    dialogue.ChangeBoxBackgroundToImageBackground(GetCharacters(), BackgroundImagePath);
                }

                dialogue.ApplyCustomBoxOptions(CustomOptions);
            });
        }

        /// <summary>
        /// 개체 분리. CardCharacters, ImageCharacters 으로 분리되는 string을 Split한다.
        /// Dictionary의 형식은 <Speaker, CustomStyle>
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Dictionary<string, string> GetCharacters()
        {
            // Card names come from splitting CardCharacters on commas, dropping empty pieces and
            // trimming each one, and they get a null style; image characters are added afterwards
            // with their styles. For example, "A, B,,C" gives A, B and C. Because Dictionary.Add
            // is used, a name repeated in CardCharacters or present in both sources throws
            // ArgumentException.
            var cc = CardCharacters ?? string.Empty;
            var ic = ImageCharacters ?? new Dictionary<string, string>();

            var charactersWithouSpace = cc.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var characters = new Dictionary<string, string>();

            foreach (var character in charactersWithouSpace)
            {
                characters.Add(character.Trim(), null);
            }

            foreach (var pair in ic)
            {
                characters.Add(pair.Key, pair.Value);
            }

            return characters;
        }

        /// <summary>
        /// ETC 항목을 개체 분리함.
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string[] SplitETC()
        {
            // A null ETC gives an empty array, so the battlefield shot shows no UI parts. Items
            // are trimmed, so "MyHand , Library" yields MyHand and Library.
            var etc = ETC ?? string.Empty;
            var etcItemsWithSpace = etc.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return etcItemsWithSpace.Select(e => e.Trim()).ToArray();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool IsSkippable()
        {
            // A Show is skippable only when ETC is null or empty.
            return string.IsNullOrEmpty(ETC);
        }
        /// <summary>
        /// Value type of CustomOptions; Show reads none of these fields itself and passes the whole
        /// dictionary to ApplyCustomBoxOptions.
        /// </summary>
        public class CustomOption
        {
            [JsonProperty]
            public bool UseFx;

            [JsonProperty]
            public List<bool> SelectedFxIndices;

            [JsonProperty]
            public bool UseGrayScale;
        }
    }
}
