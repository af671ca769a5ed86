/*
 * Queues one shot that swaps the leader shown on a battlefield dialogue for either side, with a
 * description translated when the shot runs.
 */
using System;
using static ZenviRen.Data.DB;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene.Take
{
    public class ChangeBattlefieldLeader : TakeBase
    {
        [JsonProperty]
        public bool IsOpponent;
        [JsonProperty]
        public string LeaderName;
        [JsonProperty]
        public LocalizableText LeaderDesc;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            // The cast is unchecked, so a dialogue that is not a BattlefieldDialogue throws
            // InvalidCastException while shots are being created.
            CreateShots(controller, (BattlefieldDialogue)dialogue);
        }

        private void CreateShots(CutsceneController controller, BattlefieldDialogue dialogue)
        {
            controller.AddShot(() =>
            {
                var desc = String.Empty;
                // A null or empty key leaves the description as an empty string instead of
                // translating it.
                if (!LeaderDesc.LocalizeKey.IsNullOrEmpty())
                {
                    desc = GetTranslatedText(LeaderDesc.LocalizeKey, controller.GetUserName());
                }
                dialogue.ChangeBattlefieldLeader(IsOpponent, LeaderName, desc);
            });
        }

        public override LocalizableText[] GetLocalizables()
        {
            return new[] {LeaderDesc};
        }
    }
}
