using UnityEngine;

namespace ZenviRen.Sound
{
    public partial class SoundModule
    {
        /// <summary>
        /// The DynamicSoundGroupCreator prefab, loaded from Resources on first use and kept.
        /// </summary>
        private GameObject creatorPrefab;

        /// <summary>
        /// Starts the title music once the patch bundles are in: the main menu playlist, from its
        /// start, as when the module is registered.
        /// </summary>
        public void PlayTitle()
        {
            PlayMenuPlaylist(Playlist.MainMenu, false);
        }
    }
}
