/*
 * Plays a leader's voice clips through MasterAudio and picks the text scripts that go with them.
 * Each entry point first maps the given leader name to its original name through
 * LeaderDataRepository. Sound groups are looked up as "<original leader>_<VoiceType>". The play
 * and length methods return the clip length in seconds, or -1 when the leader has no voice or the
 * group or clip is missing. Scripts are string arrays read by reflection from LeaderSpeechData and
 * are gated by availability templates and per-mode stage options.
 */
using ZenviRen.Data;
using ZenviRen.Sound;
using EvtaRel.Duel;
using DarkTonic.MasterAudio;
using Melvezo;
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace IxmeZa
{
	using static ZenviRen.Data.DB;
	public static class VoiceHelper
	{
		/// <summary>
		/// Member names are used as text: ToString builds sound group names, LeaderSpeechData
		/// property names and "Allow" member names, and SelectFromVoicePool parses names back, so
		/// renaming a member breaks those lookups.
		/// </summary>
		public enum VoiceType
		{
			AttackMove,
			CardSwitch,
			FinishingAttack,
			FirstShard,
			InsufficientShards,
			MatchingScene,
			MatchLoss,
			MatchWin,
			MaximumShards,
			ShardObtainA,
			ShardObtainB,
			ShardObtainC,
			StartOfTurn,
			UsingActionCard,
			// Voices played only as sounds ("<leader>_<VoiceType>" groups); they have no speech
			// script.
			Victory,
			Lose,
			BattleWait,
			DefeatWin,
			Cutscene,
			Eject0,
		}

		/// <summary>
		/// Result of SelectFromVoicePool; VoiceIndex is zero-based.
		/// </summary>
		public class SelectedVoice
		{
			public string LeaderName;

			public VoiceHelper.VoiceType VoiceType;

			public int VoiceIndex;
		}

		/// <summary>
		/// Plays one variation without preloading or stopping earlier voices. An index outside the
		/// group's variations, such as -1, plays the group without naming a variation, so
		/// MasterAudio chooses one, and that clip's length is returned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float PlayVoice(string targetLeaderName, VoiceHelper.VoiceType voiceType, int index = 0, float delay = 0f)
		{
			string originalLeaderName = LeaderDataRepository.GetOriginalLeaderName(targetLeaderName);
			SoundModule soundModule = Melvezo.GameSystem.FindModule<SoundModule>();
			if (!soundModule.HasLeaderVoice(originalLeaderName))
			{
				return -1f;
			}
			MasterAudioGroup masterAudioGroup = MasterAudio.GrabGroup(originalLeaderName + "_" + voiceType, true);
			if (masterAudioGroup == null)
			{
				return -1f;
			}
			if (index < 0 || index >= masterAudioGroup.groupVariations.Count)
			{
				PlaySoundResult playSoundResult = MasterAudio.PlaySound(originalLeaderName + "_" + voiceType, 1f, null, delay);
				if (playSoundResult.ActingVariation.VarAudio.clip == null)
				{
					return -1f;
				}
				return playSoundResult.ActingVariation.VarAudio.clip.length;
			}
			string soundGroupVariationName = masterAudioGroup.groupVariations[index].name;
			if (masterAudioGroup.groupVariations[index].VarAudio.clip == null)
			{
				return -1f;
			}
			float result = masterAudioGroup.groupVariations[index].VarAudio.clip.length;
			MasterAudio.PlaySound(masterAudioGroup.name, 1f, null, delay, soundGroupVariationName);
			return result;
		}

		/// <summary>
		/// Like PlayVoice, but it loads the leader's voices on demand and stops the last tracked
		/// voice first. It plays through PlayVoiceAndTrack, so this voice is the one a later call
		/// stops.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float PlayVoiceAnywhere(string targetLeaderName, VoiceHelper.VoiceType voiceType, int index = 0, float delay = 0f)
		{
			string originalLeaderName = LeaderDataRepository.GetOriginalLeaderName(targetLeaderName);
			SoundModule soundModule = Melvezo.GameSystem.FindModule<SoundModule>();
			if (!soundModule.HasLeaderVoice(originalLeaderName))
			{
				return -1f;
			}
			// The first lookup passes false so that a group which is only not loaded yet is not
			// logged as missing; the retry after PreloadVoices passes true.
			MasterAudioGroup masterAudioGroup = MasterAudio.GrabGroup(originalLeaderName + "_" + voiceType, false);
			if (masterAudioGroup == null)
			{
				soundModule.PreloadVoices(new List<string>
				{
					originalLeaderName
				});
				masterAudioGroup = MasterAudio.GrabGroup(originalLeaderName + "_" + voiceType, true);
				if (masterAudioGroup == null)
				{
					return -1f;
				}
			}
			// Reached only once a group exists, so a failed lookup leaves the current voice
			// playing.
			soundModule.StopLastVoice();
			if (index >= 0 && index < masterAudioGroup.groupVariations.Count)
			{
				string soundGroupVariationName = masterAudioGroup.groupVariations[index].name;
				if (masterAudioGroup.groupVariations[index].VarAudio.clip == null)
				{
					return -1f;
				}
				float result = masterAudioGroup.groupVariations[index].VarAudio.clip.length;
				soundModule.PlayVoiceAndTrack(masterAudioGroup.name, soundGroupVariationName, delay);
				return result;
			}
			PlaySoundResult playSoundResult = soundModule.PlayVoiceAndTrack(originalLeaderName + "_" + voiceType, null, delay);
			if (playSoundResult.ActingVariation.VarAudio.clip == null)
			{
				return -1f;
			}
			return playSoundResult.ActingVariation.VarAudio.clip.length;
		}

		/// <summary>
		/// Unlike the play methods, an out-of-range index gives -1 rather than falling back to a
		/// chosen variation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float GetVoiceLength(string targetLeaderName, VoiceHelper.VoiceType voiceType, int index = 0)
		{
			string originalLeaderName = LeaderDataRepository.GetOriginalLeaderName(targetLeaderName);
			SoundModule soundModule = Melvezo.GameSystem.FindModule<SoundModule>();
			if (!soundModule.HasLeaderVoice(originalLeaderName))
			{
				return -1f;
			}
			MasterAudioGroup masterAudioGroup = MasterAudio.GrabGroup(originalLeaderName + "_" + voiceType, true);
			if (masterAudioGroup == null)
			{
				return -1f;
			}
			if (index < 0 || index >= masterAudioGroup.groupVariations.Count)
			{
				return -1f;
			}
			if (masterAudioGroup.groupVariations[index].VarAudio.clip == null)
			{
				return -1f;
			}
			return masterAudioGroup.groupVariations[index].VarAudio.clip.length;
		}

		/// <summary>
		/// Returns null when the leader has no speech data or the picked entry names no VoiceType
		/// member.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static VoiceHelper.SelectedVoice SelectFromVoicePool(string targetLeaderName)
		{
			string originalLeaderName = LeaderDataRepository.GetOriginalLeaderName(targetLeaderName);
			LeaderSpeechData speechData;
			if (!LeaderSpeechDataRepository.LeaderSpeechData.TryGetValue(originalLeaderName, out speechData))
			{
				return null;
			}
			// Splits on commas and spaces as separate characters and drops empty entries, so
			// "StartOfTurn_2, MatchWin" gives two entries.
			string[] voiceEntries = speechData.SelectionVoiceTypes.Split(", ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			string voiceTypeName = voiceEntries[UnityEngine.Random.Range(0, voiceEntries.Length)];
			int underscoreIndex = voiceTypeName.IndexOf('_');
			int voiceIndex = 0;
			// An optional "_n" suffix names a 1-based variation: "StartOfTurn_2" becomes type
			// StartOfTurn with VoiceIndex 1. With no suffix, the index stays 0.
			if (underscoreIndex != -1)
			{
				string variationNumber = voiceTypeName.Substring(underscoreIndex + 1);
				voiceIndex = variationNumber.ToInt(1) - 1;
				voiceTypeName = voiceTypeName.Substring(0, underscoreIndex);
			}
			VoiceHelper.SelectedVoice selectedVoice = new VoiceHelper.SelectedVoice();
			selectedVoice.LeaderName = originalLeaderName;
			selectedVoice.VoiceIndex = voiceIndex;
			if (Enum.IsDefined(typeof(VoiceHelper.VoiceType), voiceTypeName))
			{
				selectedVoice.VoiceType = (VoiceHelper.VoiceType)Enum.Parse(typeof(VoiceHelper.VoiceType), voiceTypeName);
				return selectedVoice;
			}
			Debug.LogErrorFormat("Reflection error: {0} not found.", voiceTypeName);
			return null;
		}

		/// <summary>
		/// soundIndex works both ways. On input, a non-negative value requests that script, wrapped
		/// by modulo, and a negative value asks for a random one. On output it holds the index
		/// used, or -1 whenever an empty string is returned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetVoiceScript(string targetLeaderName, bool isMyLeader, VoiceHelper.VoiceType voiceType, DuelParameter.DuelType duelType, ref int soundIndex)
		{
			int requestedIndex = soundIndex;
			soundIndex = -1;
			string originalLeaderName = LeaderDataRepository.GetOriginalLeaderName(targetLeaderName);
			LeaderSpeechData speechData;
			if (!LeaderSpeechDataRepository.LeaderSpeechData.TryGetValue(originalLeaderName, out speechData))
			{
				return string.Empty;
			}
			// The leader's OptionKey template must allow this voice type, and then the stage
			// options must allow this mode for this side.
			if (!CheckSpeechAvailability(voiceType, speechData.OptionKey))
			{
				return string.Empty;
			}
			if (!CheckModeAvailability(duelType, isMyLeader))
			{
				return string.Empty;
			}
			string[] scripts = GetScript(originalLeaderName, voiceType);
			if (scripts == null)
			{
				return string.Empty;
			}
			// Example: a request of 5 with 3 scripts gives index 2; a request of -1 picks any of 0
			// to 2.
			int scriptIndex = ((requestedIndex >= 0) ? (requestedIndex % scripts.Length) : UnityEngine.Random.Range(0, scripts.Length));
			string result = scripts[scriptIndex];
			soundIndex = scriptIndex;
			return result;
		}

		/// <summary>
		/// Takes an index already known, such as the one GetVoiceScript returned. It skips the
		/// availability checks and returns null instead of an empty string when no scripts are
		/// found.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetExactVoiceScript(string targetLeaderName, VoiceHelper.VoiceType voiceType, int soundIndex)
		{
			string originalLeaderName = LeaderDataRepository.GetOriginalLeaderName(targetLeaderName);
			string[] scripts = GetScript(originalLeaderName, voiceType);
			if (scripts == null)
			{
				return null;
			}
			return scripts[soundIndex];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string[] GetScript(string originalLeaderName, VoiceHelper.VoiceType voiceType)
		{
			return GetScript(originalLeaderName, voiceType.ToString());
		}

		/// <summary>
		/// Any exception from the reflective property lookup or the string[] cast is logged and
		/// turned into null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string[] GetScript(string originalLeaderName, string voiceType)
		{
			LeaderSpeechData value = default(LeaderSpeechData);
			if (!LeaderSpeechDataRepository.LeaderSpeechData.TryGetValue(originalLeaderName, out value))
			{
				return null;
			}
			try
			{
				return (string[])MemberInfoExtMethod.GetValue(typeof(LeaderSpeechData).GetProperty(voiceType), value);
			}
			catch (Exception message)
			{
				Debug.LogError(message);
				return null;
			}
		}

		/// <summary>
		/// Maps the duel type to a StageOptionData key, then returns My when isMyLeader is true and
		/// Opponent otherwise.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckModeAvailability(DuelParameter.DuelType duelType, bool isMyLeader)
		{
			Dictionary<string, StageOptionData> stageOptionData = LeaderSpeechDataRepository.StageOptionData;
			string key;
			switch (duelType)
			{
			case DuelParameter.DuelType.SpecialMission:
				key = "SpecialMission";
				break;
			case DuelParameter.DuelType.Challenge:
				key = "Arena";
				break;
			case DuelParameter.DuelType.CampaignStage:
				key = "Campaign";
				break;
			case DuelParameter.DuelType.OriginalStory:
				key = "EventMode";
				break;
			// Trial and every duel type not listed above share the "PvpMode" options.
			case DuelParameter.DuelType.Trial:
			default:
				key = "PvpMode";
				break;
			}
			if (!isMyLeader)
			{
				return stageOptionData[key].Opponent;
			}
			return stageOptionData[key].My;
		}

		/// <summary>
		/// keyword selects the template; the flag read is the member named "Allow" plus the voice
		/// type, so StartOfTurn reads AllowStartOfTurn.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool CheckSpeechAvailability(VoiceHelper.VoiceType voiceType, string keyword)
		{
			SpeechAvailabilityData speechAvailabilityData = LeaderSpeechDataRepository.SpeechAvailabilityTemplates[keyword];
			string name = voiceType.ToString().Insert(0, "Allow");
			MemberInfo[] member = typeof(SpeechAvailabilityData).GetMember(name);
			return (bool)member[0].GetMemberValue(speechAvailabilityData);
		}
	}
}
