/*
 * Keeps one user's preferences as a string-to-string map in memory, loaded from the server's
 * PlayerPrefs row on login and written back whole as JSON by Save. Typed getters parse the stored
 * text, and the private setters store each value's ToString() text. Public mutators either call
 * Save after a real change or, in the WithoutSave variants and SetSpecialMissionUnlocked, leave
 * the change in memory until a caller invokes Save. Save sends only when a user is logged in and
 * an account RPC is available, and a failed write is only logged. A reset message clears the map
 * without saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using MVTCG.Network;
using Newtonsoft.Json;
using ZenviRen.Protocol;
using static ZenviRen.Protocol.SilvervineRPC;

namespace ZenviRen
{
	class PlayerPrefsModule : Module
	{
		[Injection] ServerDataModule serverData;

		//Key:string, Value:string
		private Dictionary<string, string> playerPrefs = new Dictionary<string, string>();

		/// <summary>
		/// With HARD_KEY appended this gives the separate hard-mode key "specopshard".
		/// </summary>
		private static readonly string SPECIAL_MISSION_KEY = "specops";
		private static readonly string HARD_KEY = "hard";

		[Handler]
		private void Handler(LoginModule.LoginSuccessMessage msg)
		{
			PlayerPrefsRow row = serverData.User.PlayerPrefs.TryRead();
			// With no row or empty data the current map is kept, which is empty on first login.
			if (row != null && !row.data.IsNullOrEmpty())
			{
				// Replaces the map outright, so unsaved in-memory changes made before login are
				// dropped.
				playerPrefs = JsonConvert.DeserializeObject<Dictionary<string, string>>(row.data);
			}
		}

		public class ResetPlayerPrefsMessage : MessageBase
		{
		}

		[Handler]
		private void Handler(ResetPlayerPrefsMessage msg)
		{
			// Clears memory only; the server copy stays until the next Save.
			playerPrefs.Clear();
		}

		/// <summary>
		/// 초기화 됐을 경우 true
		/// </summary>
		/// <returns></returns>
		public bool PlayerPrefsReady()
		{
			// The field starts as an empty dictionary, so this is false only if login deserialized
			// to null, as stored JSON "null" would.
			return playerPrefs != null;
		}

		public bool HasKey(string key)
		{
			return playerPrefs.ContainsKey(key);
		}

		public void DeleteKey(string key)
		{
			if (playerPrefs.ContainsKey(key))
			{
				playerPrefs.Remove(key);
				Save();
			}
		}

		/// <summary>
		/// key 존재할 경우 true
		/// </summary>
		public bool DeleteKeyWithoutSave(string key)
		{
			if (playerPrefs.ContainsKey(key)) {
				playerPrefs.Remove(key);
				return true;
			}
			return false;
		}

		public void DeleteAll()
		{
			// Skips Save when there is nothing to clear, avoiding an empty server write.
			if (playerPrefs.Count > 0)
			{
				playerPrefs.Clear();
				Save();
			}
		}

		public void DeleteAll(Func<string, bool> predicate)
		{
			// ToArray snapshots the keys so removing entries inside the loop does not change the
			// collection being enumerated.
			var targetKeys = playerPrefs.Keys.Where(predicate).ToArray();
			var modified = false;

			foreach (var targetKey in targetKeys)
			{
				if (playerPrefs.Remove(targetKey))
				{
					modified = true;
				}
			}

			if (modified)
			{
				Save();
			}
		}

		public void SaveBoolIfChanged(string key, bool newValue)
		{
			// A missing key reads as false, so saving false for a missing key stores nothing.
			// bool.Parse throws on stored text such as "1".
			if (GetBool(key) != newValue)
			{
				SetBool(key, newValue);
				Save();
			}
		}

		public void SaveBoolIfChanged_Reddot(string key, bool newValue) {
			// Legacy int text is converted in place by GetBool_Reddot. If the converted value
			// already equals newValue, that rewrite stays unsaved.
			if (GetBool_Reddot(key) != newValue) {
				SetBool(key, newValue);
				Save();
			}
		}

		public void SaveIntIfChanged(string key, int newValue)
		{
			// A missing key reads as 0, so saving 0 for a missing key stores nothing.
			if (GetInt(key) != newValue)
			{
				SetInt(key, newValue);
				Save();
			}
		}

		public void SaveStringIfChanged(string key, string newValue)
		{
			if (GetString(key) != newValue)
			{
				SetString(key, newValue);
				Save();
			}
		}

		public void SaveFloat(string key, float newValue)
		{
			// No comparison here, so every call writes to the server.
			SetFloat(key, newValue);
			Save();
		}

		/// <summary>
		/// Returns false if it is the same as before. Do not call Save.
		/// </summary>
		public bool SetBoolWithoutSave_Reddot(string key, bool newValue) {
			var oldValue = GetBool_Reddot(key);
			SetBool(key, newValue);
			return oldValue != newValue;
		}

		/// <summary>
		/// Returns false if it is the same as before. Do not call Save.
		/// </summary>
		public bool SetBoolWithoutSave(string key, bool newValue)
		{
			var oldValue = GetBool(key);
			SetBool(key, newValue);
			return oldValue != newValue;
		}

		/// <summary>
		/// Returns false if it is the same as before. Do not call Save.
		/// </summary>
		public bool SetIntWithoutSave(string key, int newValue)
		{
			var oldValue = GetInt(key);
			SetInt(key, newValue);
			return oldValue != newValue;
		}

		/// <summary>
		/// Returns false if it is the same as before. Do not call Save.
		/// </summary>
		public bool SetStringWithoutSave(string key, string newValue)
		{
			var oldValue = GetString(key);
			SetString(key, newValue);
			return oldValue != newValue;
		}

		/// <summary>
		/// Always returns true. Do not call Save.
		/// </summary>
		public bool SetFloatWithoutSave(string key, float value)
		{
			SetFloat( key, value );
			return true;
		}

		/// <summary>
		/// 특수임무 해금 관련 특별 조치 - 현 진행 챕터만 해금 상태로 저장한다. (덜 한 스토리가 해금되지 않도록, 한 스토리만 저장하도록.)
		/// </summary>
		/// <param name="isHard">하드 여부</param>
		/// <param name="chapter">챕터</param>
		public void SetSpecialMissionUnlocked(bool isHard, int chapter)
		{
			// A missing key reads as int.MaxValue, so the first call always stores. Later calls
			// only lower it: stored 5 and chapter 3 give 3, chapter 7 keeps 5. No Save is made.
			var oldChapter = GetInt(SPECIAL_MISSION_KEY + ((!isHard) ? String.Empty : HARD_KEY), int.MaxValue);
			if (chapter < oldChapter)
			{
				SetInt(SPECIAL_MISSION_KEY + ((!isHard) ? String.Empty : HARD_KEY), chapter);
			}
		}

		/// <summary>
		/// 특수임무 해금 - 플레이어가 확인했을 경우 로컬에서 해금 정보 삭제
		/// </summary>
		public void SetSpecialMissionUnlockResolved()
		{
			// Each DeleteKey saves on its own, so clearing both keys can cost two server writes.
			DeleteKey(SPECIAL_MISSION_KEY);
			DeleteKey(SPECIAL_MISSION_KEY + HARD_KEY);
		}

		public bool GetBool(string key)
		{
			// bool.Parse accepts "True" or "False" in any letter case and throws FormatException
			// on anything else.
			return playerPrefs.ContainsKey(key) ? bool.Parse(playerPrefs[key]) : false;
		}

		public bool GetBool_Reddot(string key) {
			if (!playerPrefs.ContainsKey(key))
				return false;

			bool r;
			if (bool.TryParse(playerPrefs[key], out r))
				return r;

			int i;
			// Legacy numeric text is read as true only for 1, so "2" gives false. The entry is
			// rewritten as "True" or "False" without Save.
			if (int.TryParse(playerPrefs[key], out i)) {
				r = i == 1;
				playerPrefs[key] = r.ToString();
				return r;
			}

			// Text that is neither bool nor int gives false and is left unchanged.
			return false;
		}

		public bool GetBool_Reddot(string key, bool defaultValue)
		{
			if (!playerPrefs.ContainsKey(key))
				return defaultValue;

			bool r;
			if (bool.TryParse(playerPrefs[key], out r))
				return r;

			int i;
			if (int.TryParse(playerPrefs[key], out i)) {
				r = i == 1;
			} else {
				// Unparseable text returns the default and leaves the stored value as it is.
				return defaultValue;
			}

			playerPrefs[key] = r.ToString();
			return r;
		}

		public int GetInt(string key)
		{
			// int.Parse throws on non-integer text, such as a stored "True".
			return playerPrefs.ContainsKey(key) ? int.Parse(playerPrefs[key]) : 0;
		}

		public float GetFloat(string key)
		{
			// float.Parse and SetFloat's ToString both use the current culture, so values
			// round-trip only under the same culture.
			return playerPrefs.ContainsKey(key) ? float.Parse(playerPrefs[key]) : 0;
		}

		public string GetString(string key)
		{
			return playerPrefs.ContainsKey(key) ? playerPrefs[key] : null;
		}

		public bool GetBool(string key, bool defaultValue)
		{
			return playerPrefs.ContainsKey(key) ? bool.Parse(playerPrefs[key]) : defaultValue;
		}

		public int GetInt(string key, int defaultValue)
		{
			return playerPrefs.ContainsKey(key) ? int.Parse(playerPrefs[key]) : defaultValue;
		}

		public float GetFloat(string key, float defaultValue)
		{
			return playerPrefs.ContainsKey(key) ? float.Parse(playerPrefs[key]) : defaultValue;
		}

		public string GetString(string key, string defaultValue)
		{
			return playerPrefs.ContainsKey(key) ? playerPrefs[key] : defaultValue;
		}

		/// <summary>
		/// 특수임무 해금 - 해금 정보 가져오기. 있다면 Unlock 챕터를, 없다면 null 반환.
		/// </summary>
		public int? GetSpecialMissionUnlock()
		{
			var data = playerPrefs.GetOrDefault(SPECIAL_MISSION_KEY);
			return (data == null) ? (int?)null : Int32.Parse(data);
		}

		/// <summary>
		/// 특수임무 하드 해금 - 해금 정보 가져오기. 있다면 Unlock 챕터를, 없다면 null 반환.
		/// </summary>
		public int? GetSpecialMissionHardUnlock()
		{
			var data = playerPrefs.GetOrDefault(SPECIAL_MISSION_KEY + HARD_KEY);
			return (data == null) ? (int?)null : Int32.Parse(data);
		}

		private void SetBool(string key, bool value)
		{
			if (playerPrefs.ContainsKey(key))
			{
				playerPrefs[key] = value.ToString();
			}
			else
			{
				playerPrefs.Add(key, value.ToString());
			}
		}

		private void SetInt(string key, int value)
		{
			if (playerPrefs.ContainsKey(key))
			{
				playerPrefs[key] = value.ToString();
			}
			else
			{
				playerPrefs.Add(key, value.ToString());
			}
		}

		private void SetFloat(string key, float value)
		{
			if (playerPrefs.ContainsKey(key))
			{
				playerPrefs[key] = value.ToString();
			}
			else
			{
				playerPrefs.Add(key, value.ToString());
			}
		}

		private void SetString(string key, string value)
		{
			if (playerPrefs.ContainsKey(key))
			{
				playerPrefs[key] = value;
			}
			else
			{
				playerPrefs.Add(key, value);
			}
		}

 		public void Save()
		{
			// When these checks fail, Save does nothing, and changes stay only in memory until a
			// later Save succeeds.
			if (this.serverData != null && !(this.serverData.User == null) && LoginModule.IsLoggedIn)
			{
				var rpc = GameSystem.FindModule<RPCModule>();
				if (rpc != null && rpc.Account != null)
				{
					// The whole map is serialized on each call, not just the changed keys.
					var json = JsonConvert.SerializeObject(playerPrefs);
					// The success callback is empty. On failure the in-memory map keeps its
					// changes, and there is no retry.
					rpc.Account.WritePlayerPrefsAsync(json, result => { }, result =>
					{
						Trace.Error("WritePlayerPrefsAsync is Failed: ", result.msg);
					});
				}
			}
		}
	}
}
