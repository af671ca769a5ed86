/*
 * Queues one shot that gives the box of the character named by TargetCharacter a color background,
 * an image background loaded from BackgroundImagePath, or the battlefield background, chosen by
 * BackgroundType.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using EvtaRel;
using UnityEngine;

namespace ZenviRen.Cutscene.Take
{
    public partial class ChangeCharacterBoxBG : TakeBase
    {
        [JsonProperty]
        public string TargetCharacter;
        /// <summary>
        /// Read from JSON as the enum member's name rather than its number; although private, the
        /// JsonProperty attribute lets deserialization fill it.
        /// </summary>
        [JsonProperty, JsonConverter(typeof(StringEnumConverter))]
        private CharacterBoxBackgroundType BackgroundType;
        [JsonProperty]
        public string BackgroundImagePath;
        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() =>
            {
                switch (BackgroundType)
                {
                    case CharacterBoxBackgroundType.Color:
                        dialogue.ChangeBoxBackgroundToColorBackground(TargetCharacter, BackgroundColor);
                        break;
                    case CharacterBoxBackgroundType.Image:
                        dialogue.ChangeBoxBackgroundToImageBackground(TargetCharacter, BackgroundImagePath);
                        break;
                    case CharacterBoxBackgroundType.BattlefieldBackground:
                        dialogue.ChangeBoxBackgroundToBattlefieldBackground(TargetCharacter);
                        break;
                    // A value outside the three named cases, such as a number cast to the enum,
                    // falls back to the same color background as the Color case.
                    default:
                        dialogue.ChangeBoxBackgroundToColorBackground(TargetCharacter, BackgroundColor);
                        break;
                }
            });
        }
    }
}
