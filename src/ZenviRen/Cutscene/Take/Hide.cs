/*
 * Turns a Hide take, read from JSON, into one cutscene shot that hides speech boxes and, on a
 * battlefield dialogue, leaders, HUD parts and other screen elements. CreateShots picks an
 * overload by the dialogue's runtime type. GetCharacters and SplitETC split the comma-separated
 * Characters and ETC strings, while Leaders is searched for substrings.
 */
using IxmeZa;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZenviRen.Cutscene.Take
{
    public class Hide : TakeBase
    {
        [JsonProperty] public string Characters;
        /// <summary>
        /// Matched by substring, not split: "MyLeader,OpponentLeader" hides both leaders.
        /// </summary>
        [JsonProperty] public string Leaders;
        /// <summary>
        /// Element names for the battlefield overload; unknown names are ignored. It also decides
        /// IsSkippable.
        /// </summary>
        [JsonProperty] public string ETC;
        /// <summary>
        /// Only HideBattlefield, HideLibrary and HideResourceHud receive this flag.
        /// </summary>
        [JsonProperty] public bool Direct;

        /// <summary>
        /// Any other dialogue type matches no case and adds no shot.
        /// </summary>
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            switch (dialogue)
            {
                case WorldmapDialogue worldmapDialogue:
                    CreateShots(controller, worldmapDialogue);
                    break;

                case BattlefieldDialogue battlefieldDialogue:
                    CreateShots(controller, battlefieldDialogue);
                    break;

                case GeneralDialogue generalDialogue:
                    CreateShots(controller, generalDialogue);
                    break;
            }
        }

        /// <summary>
        /// The list is built when the shot runs, so Characters is read at play time.
        /// </summary>
        private void CreateShots(CutsceneController controller, WorldmapDialogue dialogue)
        {
            controller.AddShot(() => { dialogue.HideBox(GetCharacters()); });
        }

        private void CreateShots(CutsceneController controller, BattlefieldDialogue dialogue)
        {
            // Unlike the other overloads, these values are computed once, when shots are created,
            // and captured by the shot.
            var characters = GetCharacters();
            var leaders = Leaders ?? string.Empty;
            var etcItems = SplitETC();

            controller.AddShot(() =>
            {
                // When no names were given, HideBox is skipped, so a take that only hides UI parts
                // leaves boxes alone.
                if (characters.Count > 0)
                    dialogue.HideBox(characters);

                if (leaders.Contains("MyLeader"))
                    dialogue.HideLeader(false);
                if (leaders.Contains("OpponentLeader"))
                    dialogue.HideLeader(true);

                foreach (var item in etcItems)
                {
                    // Trimming lets "MyHand, Library" match both names; matching stays
                    // case-sensitive.
                    switch (item.Trim())
                    {
                        // Covers leaders, non-effect HUDs, hand, battlefield, library and detail
                        // card, but not life gauges, effect HUDs or resource HUDs.
                        case "*":
                            dialogue.HideLeader(false);
                            dialogue.HideLeader(true);
                            dialogue.HideHUD(false, false);
                            dialogue.HideHUD(true, false);
                            dialogue.HideHand();
                            dialogue.HideBattlefield(Direct);
                            dialogue.HideLibrary(Direct);
                            dialogue.HideDetailCard();
                            break;
                        // The first argument of these hide calls is false for My… names and true
                        // for Opponent… names; HideHUD's second argument selects the effect HUD.
                        case "MyLeader":
                            dialogue.HideLeader(false);
                            break;

                        case "OpponentLeader":
                            dialogue.HideLeader(true);
                            break;

                        case "MyHUD":
                            dialogue.HideHUD(false, false);
                            break;

                        case "MyEffectHUD":
                            dialogue.HideHUD(false, true);
                            break;

                        case "OpponentHUD":
                            dialogue.HideHUD(true, false);
                            break;

                        case "OpponentEffectHUD":
                            dialogue.HideHUD(true, true);
                            break;

                        case "MyLifeGauge":
                            dialogue.HideLifeGauge(false);
                            break;

                        case "OpponentLifeGauge":
                            dialogue.HideLifeGauge(true);
                            break;

                        case "MyHand":
                            dialogue.HideHand();
                            break;

                        case "Battlefield":
                            dialogue.HideBattlefield(Direct);
                            break;

                        case "Library":
                            dialogue.HideLibrary(Direct);
                            break;

                        case "MyResourceHud":
                            dialogue.HideResourceHud(false, Direct);
                            break;

                        case "OpponentResourceHud":
                            dialogue.HideResourceHud(true, Direct);
                            break;

                        case "DetailCard":
                            dialogue.HideDetailCard();
                            break;
                    }
                }
            });
        }

        private void CreateShots(CutsceneController controller, GeneralDialogue dialogue)
        {
            controller.AddShot(() => { dialogue.HideBox(GetCharacters()); });
        }

        /// <summary>
        /// "A, B,,C" gives ["A","B","C"]; a whitespace-only piece, as in "A, ,B", survives the
        /// split and becomes an empty string.
        /// </summary>
        public List<string> GetCharacters()
        {
            var characters = Characters ?? string.Empty;
            var splitChar = new[] { ',' };
            var characterList = new List<string>();
            var splitArr = characters.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
            foreach (var character in splitArr)
            {
                characterList.Add(character.Trim());
            }

            return characterList;
        }

        private string[] SplitETC()
        {
            var etc = ETC ?? string.Empty;
            var splitChar = new[] { ',' };
            return etc.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// True only when ETC is null or empty, so a take hiding only characters or leaders is
        /// skippable.
        /// </summary>
        public override bool IsSkippable()
        {
            return string.IsNullOrEmpty(ETC);
        }
    }
}
