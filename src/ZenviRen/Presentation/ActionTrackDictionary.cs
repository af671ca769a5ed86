/*
 * Maps string keys to actions taking a float and records every key read through the indexer, so
 * that after a pass GetNotCalledActions returns the registered actions never requested. Missing
 * keys yield the supplied default or a no-op. Call ClearCalledActionList before reusing it for a
 * new pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviRen.Presentation
{
	public class ActionTrackDictionary
	{
		readonly Dictionary<string, Action<float>> dict;
		readonly List<string> called;
		Action<float> defaultAction;

		/// <summary>
		/// Keys with no entry give defaultAction, which does nothing when none is given.
		/// </summary>
		public ActionTrackDictionary(Action<float> defaultAction = null)
		{
			dict = new Dictionary<string, Action<float>>();
			called = new List<string>();
			this.defaultAction = defaultAction ?? (f => { });
		}

		public Action<float> this[string key]
		{
			get
			{
				// Records the key even when it has no entry, and records repeats. The list grows
				// until it is cleared; setting and Add never mark a key.
				called.Add(key);
				return dict.ContainsKey(key) ? dict[key] : defaultAction;
			}
			set
			{ 
				dict[key] = value;
			}
		}

		public void Add(string key, Action<float> action)
		{
			dict[key] = action;
		}

		public bool ContainsKey(string key)
		{
			return dict.ContainsKey(key);
		}

		public List<Action<float>> GetNotCalledActions()
		{
			var notCalledKeys = new List<string>();
			foreach (var key in dict.Keys)
			{
				// List.Contains scans the list linearly for each registered key.
				if (called.Contains(key) == false)
				{
					notCalledKeys.Add(key);
				}
			}
			var notCalledActions = new List<Action<float>>();
			foreach(var key in notCalledKeys)
			{
				notCalledActions.Add(dict[key]);
			}
			return notCalledActions;
		}

		public void ClearCalledActionList()
		{
			called.Clear();
		}
	}
}
