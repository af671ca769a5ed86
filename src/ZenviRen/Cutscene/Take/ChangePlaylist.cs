/*
 * Queues a shot that switches music to the playlist named PlaylistName through SoundModule's
 * simple playback call.
 */
using Newtonsoft.Json;
using ZenviRen.Sound;

namespace ZenviRen.Cutscene.Take
{
    public class ChangePlaylist : TakeBase
    {
        [JsonProperty] public string PlaylistName;

        public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
        {
            controller.AddShot(() =>
            {
                SoundModule.PlayPlaylistSimple(PlaylistName);
            });
        }
    }
}
