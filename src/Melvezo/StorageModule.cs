/*
 * Keeps a LocalStorage of type T for a module's lifetime and writes it back with a delay. Save
 * only marks a request; Update writes once SaveLingerTime seconds of real time have passed since
 * the latest request. SaveNow writes at once, unregistering also writes, and an IOException while
 * writing becomes a SaveFailed message. SaveAll and SaveAllNow apply to each registered
 * StorageModule.
 */
using System.IO;
using UnityEngine;

namespace Melvezo {
	public abstract class StorageModule : Module {
		public class SaveCall : MessageBase {
		}
		public class SaveFailed : MessageBase {
			public string Text;
		}

		public static void SaveAll() {
			int i;
			for (i = 0; i < GameSystem.ModuleManager.Modules.Count; ++i) {
				ModuleManager.ModuleInfo info = GameSystem.ModuleManager.Modules[i];
				StorageModule storageModule = info.Module as StorageModule;
				if (storageModule != null) {
					storageModule.Save();
				}
			}
		}

		public static void SaveAllNow() {
			int i;
			for (i = 0; i < GameSystem.ModuleManager.Modules.Count; ++i) {
				ModuleManager.ModuleInfo info = GameSystem.ModuleManager.Modules[i];
				StorageModule storageModule = info.Module as StorageModule;
				if (storageModule != null) {
					storageModule.SaveNow();
				}
			}
		}

		public abstract void Save();
		public abstract void SaveNow();
	}

	public class StorageModule<T> : StorageModule where T : LocalStorage, new() {
		public T Storage { get; private set; }

		public const float DEFAULT_SAVE_LINGER_TIME = 3f;
		public float SaveLingerTime = DEFAULT_SAVE_LINGER_TIME;
		
		private bool saveRequested;
		private float saveRequestTime;

		public override void OnRegistered() {
			Storage = new T();
			// A failed load falls back to default contents.
			if (!Storage.Load()) {
				Storage.MakeDefault();
			}
		}

		public override void Update() {
			// Example: a request at 10.0 s with the 3 s linger is written on the first Update
			// after 13.0 s; a further Save at 12.0 s pushes that past 15.0 s.
			if (saveRequested && (saveRequestTime + SaveLingerTime < Time.realtimeSinceStartup)) {
				DoSave();
				saveRequested = false;
			}
		}

		public override void OnUnregistering() {
			DoSave();
		}

		public override void Save() {
			saveRequested = true;
			saveRequestTime = Time.realtimeSinceStartup;
		}

		public override void SaveNow() {
			DoSave();
			// Clearing the request stops Update from writing the same data again.
			saveRequested = false;
		}

		/// <summary>
		/// A SaveCall message schedules a delayed save.
		/// </summary>
		[Handler]
		private void Handler(StorageModule.SaveCall msg) {
			Save();
		}

		private void DoSave() {
			// Only IOException is caught; other exceptions from Storage.Save propagate to the
			// caller.
			try {
				Storage.Save();
			} catch (IOException e) {
				SaveFailed msg = new SaveFailed();
				msg.Text = e.Message;
				msg.Dispatch();
			}
		}
	}
}
