/*
 * Adds JSON save and load for lists and dictionaries on top of Unity's JsonUtility, which
 * serializes only objects with fields and not a bare collection at the root. A list is wrapped in
 * a private shell with one List field, and a dictionary becomes two parallel Keys and Values
 * lists. Each File variant reads or writes text through FileEx and then calls the matching string
 * method. Loads either return a new collection, assign an out parameter, or refill a caller's
 * existing instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Melvezo
{
	/// <summary>
	/// UnityEngine.JsonUtility의 확장성 좀 높인거
	/// </summary>
	public class JsonUtilityEx
	{
		/// <summary>
		/// Only the field name matters in the JSON, so output looks like {"List":[...]}.
		/// </summary>
		private class ListShell<T>
		{
			public List<T> List;
		}

		private class DictionaryShell<TKey, TValue>
		{
			/// <summary>
			/// Keys[i] pairs with Values[i]; the two lists must stay the same length.
			/// </summary>
			public List<TKey> Keys;
			public List<TValue> Values;
		}
		
		public static string ToJson<T>(List<T> list, bool prettyPrint = false)
		{
			var shell = new ListShell<T>();
			shell.List = list;
			return JsonUtility.ToJson(shell, prettyPrint);
		}
		
		public static void SaveToJson<T>(List<T> list, string path, bool prettyPrint = false)
		{
			var json = ToJson(list, prettyPrint);
			FileEx.WriteAllText(path, json);
		}

		public static void FromJson<T>(out List<T> list, string json)
		{
			var shell = JsonUtility.FromJson<ListShell<T>>(json);
			list = shell.List;
		}
		
		public static void LoadFromJson<T>(out List<T> list, string path)
		{
			var json = FileEx.ReadAllText(path);
			FromJson(out list, json);
		}
		
		/// <summary>
		/// Refills the caller's list in place, so other references to it see the loaded items.
		/// </summary>
		public static void FromJson<T>(List<T> list, string json)
		{
			var shell = JsonUtility.FromJson<ListShell<T>>(json);
			
			list.Clear();
			list.AddRange(shell.List);
		}
		
		public static void LoadFromJson<T>(List<T> list, string path)
		{
			var json = FileEx.ReadAllText(path);
			FromJson(list, json);
		}

		public static List<T> ListFromJson<T>(string json)
		{
			var shell = JsonUtility.FromJson<ListShell<T>>(json);
			return shell.List;
		}


		/// <param name="elemType">리스트가 참조하는 원소의 타입입니다.</param>
		public static IList ListFromJson(string json, System.Type elemType)
		{
			// Builds ListShell<elemType> at run time; the string "List" below must match the
			// shell's field name.
			var shellType = typeof(ListShell<>).MakeGenericType(elemType);
			var shell = JsonUtility.FromJson(json, shellType);
			return Reflection.Get(shell, "List") as IList;
		}


		public static List<T> LoadListFromJson<T>(string path)
		{
			var json = FileEx.ReadAllText(path);
			return ListFromJson<T>(json);
		}

		public static IList LoadListFromJson(string path, System.Type elemType)
		{
			var json = FileEx.ReadAllText(path);
			return ListFromJson(json, elemType);
		}
		
		public static string ToJson<TKey, TValue>(Dictionary<TKey, TValue> dic, bool prettyPrint = false)
		{
			var shell = new DictionaryShell<TKey, TValue>();
			// Dictionary enumerates Keys and Values in the same order, which keeps each index
			// paired.
			shell.Keys = dic.Keys.ToList();
			shell.Values = dic.Values.ToList();
			return JsonUtility.ToJson(shell, prettyPrint);
		}
		
		public static void SaveToJson<TKey, TValue>(Dictionary<TKey, TValue> dic, string path, bool prettyPrint = false)
		{
			var json = ToJson(dic, prettyPrint);
			FileEx.WriteAllText(path, json);
		}

		public static void FromJson<TKey, TValue>(out Dictionary<TKey, TValue> dic, string json)
		{
			dic = DictionaryFromJson<TKey, TValue>(json);
		}
		
		public static void LoadFromJson<TKey, TValue>(out Dictionary<TKey, TValue> dic, string path)
		{
			var json = FileEx.ReadAllText(path);
			FromJson(out dic, json);
		}
		
		public static void FromJson<TKey, TValue>(Dictionary<TKey, TValue> dic, string json)
		{
			// Cleared before parsing, so when the counts mismatch the dictionary is left empty.
			dic.Clear();

			var shell = DictionaryFromJson<TKey, TValue>(json);
			if ( shell is null )
				return;

			foreach (var elem in shell)
			{
				dic.Add(elem.Key, elem.Value);
			}
		}
		
		public static void LoadFromJson<TKey, TValue>(Dictionary<TKey, TValue> dic, string path)
		{
			var json = FileEx.ReadAllText(path);
			FromJson(dic, json);
		}

		public static Dictionary<TKey, TValue> DictionaryFromJson<TKey, TValue>(string json)
		{
			var dictionaryShell = JsonUtility.FromJson<DictionaryShell<TKey, TValue>>(json);
			// For example, 3 keys and 2 values log an error and return null rather than a partial
			// result.
			if ( dictionaryShell.Keys.Count != dictionaryShell.Values.Count )
			{
				Debug.LogError("JsonUtilityEx.DictionaryFromJson(): Key/Value count mismatched. Invalid format.");
				return null;
			}
			
			var dic = new Dictionary<TKey, TValue>();
			for (var i = 0; i < dictionaryShell.Keys.Count; ++i)
			{
				var key = dictionaryShell.Keys[i];
				var value = dictionaryShell.Values[i];
				
				// On a duplicate key the first value stays: keys [a,b,a] with values [1,2,3] give
				// {a:1,b:2}.
				if ( !dic.TryAdd(key, value) )
				{
					Debug.LogWarning("JsonUtilityEx.DictionaryFromJson(): Key duplicated: " + key);
				}
			}
			return dic;
		}

		public static Dictionary<TKey, TValue> LoadDictionaryFromJson<TKey, TValue>(string path)
		{
			var json = FileEx.ReadAllText(path);
			return DictionaryFromJson<TKey, TValue>(json);
		}
		
	}
}
