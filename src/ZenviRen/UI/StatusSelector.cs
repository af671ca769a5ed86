/*
 * Switches a UI element between statuses from a serialized list, where applying a status starts
 * its own tweens. A status can be chosen by name through Set or by list position through
 * SetStatus, and Awake applies the one at defaultIndex. Both paths first stop the tweens last
 * started for the status's TargetSetName, then store the new list under that key in tweenListDic,
 * so only one batch per target set is tracked at a time.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenviRen.UI
{
	public class StatusSelector : UIBehaviour, StateSelector.IStateSelector
	{
		[LabelText("Default")]
		[DisplayAsString]
		[HorizontalGroup("Default", 0f, 0, 0, 0)]
		[SerializeField]
		private string defaultName;

		[LabelText("Default")]
		[DisplayAsString]
		[LabelWidth(0.1f)]
		[HorizontalGroup("Default", 0f, 0, 0, 0)]
		[SerializeField]
		private int defaultIndex;

		[PropertyOrder(1)]
		[ListDrawerSettings(HideAddButton = true, DraggableItems = false)]
		[Title("Status", null, TitleAlignments.Left, true, true)]
		[SerializeField]
		private List<Status> statusList;

		/// <summary>
		/// Maps a TargetSetName to the tweens last started for it; the entry becomes null once
		/// KillTween has stopped them.
		/// </summary>
		private Dictionary<string, List<Tween>> tweenListDic = new Dictionary<string, List<Tween>>();

		public string DefaultName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return defaultName;
			}
		}

		public int DefaultIndex
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return defaultIndex;
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Awake()
		{
			// Applies the default status as soon as the component starts.
			SetStatus(defaultIndex);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Set(string name)
		{
			// Find returns the first status whose Name matches, or null when none does; in that
			// case no tweens are touched and false is returned.
			Status status = statusList.Find((Status x) => x.Name == name);
			if (status != null)
			{
				// Stopping the old tweens of this target set first keeps them from running
				// alongside the new ones Apply starts.
				KillTween(status.TargetSetName);
				AddTweenListDic(status.TargetSetName, status.Apply());
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetStatus(int index)
		{
			// Returns false for a missing or empty list; index itself is read straight from
			// statusList.
			if (statusList != null && statusList.Count > 0)
			{
				KillTween(statusList[index].TargetSetName);
				AddTweenListDic(statusList[index].TargetSetName, statusList[index].Apply());
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddTweenListDic(string key, List<Tween> tweenList)
		{
			if (!tweenListDic.ContainsKey(key))
			{
				tweenListDic.Add(key, null);
			}
			// Overwrites any earlier list for the key, so the dictionary always holds the latest
			// batch.
			tweenListDic[key] = tweenList;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void KillTween(string targetSetName)
		{
			if (!tweenListDic.ContainsKey(targetSetName))
			{
				// A target set that was never applied has nothing to stop.
				return;
			}
			if (tweenListDic[targetSetName] != null)
			{
				foreach (Tween item in tweenListDic[targetSetName])
				{
					item.Pause();
					item.Kill();
				}
				// Clearing the entry makes a repeated KillTween for the same name do nothing.
				tweenListDic[targetSetName] = null;
			}
		}
	}
}
