/*
 * Asks the sound module to load the named sound under a group while shots are created, ahead of
 * playback, then queues a shot that plays it with its delay and wait setting.
 */
using ZenviRen.Data;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene.Take
{
    public class SoundEffect : TakeBase
    {
        [JsonProperty]
        public string SoundName;
        /// <summary>
        /// Defaults to true when the data omits it.
        /// </summary>
        [JsonProperty]
        public bool WaitDuringPlay = true;
        [JsonProperty]
        public float Delay;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            var module = GameSystem.FindModule<Sound.SoundModule>();
            module.LoadSoundGroups("UsedUrgently", SoundName);

            controller.AddShot(() =>
            {
                dialogue.PlaySoundEffect(SoundName, WaitDuringPlay, Delay);
            });
        }
    }
}
