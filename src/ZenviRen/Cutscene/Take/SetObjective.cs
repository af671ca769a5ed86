/*
 * Parses Type into an ObjectiveControllerType when the cutscene is built, then queues a shot that
 * dispatches a message to show or hide the objective with Text. An unrecognized Type logs a
 * warning and queues nothing.
 */
using System;
using EvtaRel;
using Newtonsoft.Json;
using Melvezo;
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.Cutscene.Take
{
    public class SetObjective : TakeBase
    {
        [JsonProperty]
        public string Type;
        [JsonProperty]
        public bool   IsShow;
        [JsonProperty]
        public LocalizableText Text;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            object type = EnumEx.Parse(typeof(ObjectiveControllerType), Type, false);
            if (type == null)
            {
                Debug.LogWarning("잘못된 ObjectiveControllerType 입니다. : " + Type);
                return;
            }

            var objectiveType = (ObjectiveControllerType)type;
            controller.AddShot(() =>
            {
                new SetObjectiveControllerMessage
                {
                    Type = objectiveType,
                    TextKey = Text.LocalizeKey,
                    Text = GetTranslatedText(Text.LocalizeKey, controller.GetUserName()),
                    IsShow = IsShow,

                }.Dispatch();
            });
        }

        /// <summary>
        /// Exposes Text as this take's only localizable entry.
        /// </summary>
        public override LocalizableText[] GetLocalizables()
        {
            return new[]{Text};
        }

    }
}
