/*
 * Wraps MasterAudio calls so callers can restart a group's sound at a chosen volume, and start a
 * playlist without interrupting one that is already playing.
 */
using DarkTonic.MasterAudio;
using System;

namespace Melvezo
{
    //------------------------------------------------- PlayLoopedChainSound
    public static class MasterAudioEx
    {
        static public void PlayLoopedChainSound(string groupName, float volume = 1.0f)
        {
            // Stopping the group first means a repeated call restarts the sound instead of
            // layering another copy over one still playing.
            DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(groupName);
            DarkTonic.MasterAudio.MasterAudio.SetGroupVolume(groupName, volume);
            DarkTonic.MasterAudio.MasterAudio.PlaySound(groupName);
        }

        //------------------------------------------------- StartPlaylistIfNotPlaying
        public static void StartPlaylistIfNotPlaying(string playlistName)
        {
            string currentPlaylistName = DarkTonic.MasterAudio.MasterAudio.OnlyPlaylistController.PlaylistName;
            // The name match ignores case, so "Menu" and "menu" count as the same playlist. A
            // matching playlist that is not in the Playing state is started again.
            if (currentPlaylistName.ToLower() == playlistName.ToLower()
                && DarkTonic.MasterAudio.MasterAudio.OnlyPlaylistController.PlaylistState == DarkTonic.MasterAudio.PlaylistController.PlaylistStates.Playing)
            {
                return;
            }
            DarkTonic.MasterAudio.MasterAudio.StartPlaylist(playlistName);
        }
    }
}
