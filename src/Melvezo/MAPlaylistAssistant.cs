#if USE_MASTER_AUDIO

using System.Runtime.CompilerServices;
using UnityEngine;
using DarkTonic.MasterAudio;

namespace Melvezo
{
	[AddComponentMenu("SUF/MasterAudio/MaPlaylistAssistant")]
	[RequireComponent(typeof(PlaylistController))]
	public partial class MAPlaylistAssistant : MonoBehaviour
	{
		public partial class SongChanged : MessageBase
		{
		}

		public partial class SongEnded : MessageBase
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static MAPlaylistAssistant()
		{
			changedMsg = new SongChanged();
			endedMsg = new SongEnded();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Awake()
		{
			listController = GetComponent<PlaylistController>();
			listController.SongChanged += ListController_SongChanged;
			listController.SongEnded += ListController_SongEnded;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDestroy()
		{
			listController.SongEnded -= ListController_SongEnded;
			listController.SongChanged -= ListController_SongChanged;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ListController_SongChanged(string newSongName)
		{
			changedMsg.NewSongName = newSongName;
			changedMsg.ListController = listController;
			changedMsg.Dispatch();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ListController_SongEnded(string songName)
		{
			endedMsg.SongName = songName;
			endedMsg.ListController = listController;
			endedMsg.Dispatch();
		}
	}
}

#endif
