using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using UnityEngine;

namespace ZenviRen.Data
{
    /// <summary>
    /// Holds tutorials built from the encrypted Json, one per key; the first access loads them, and
    /// a later Load only replaces them when it is forced.
    /// </summary>
    public class TutorialDataRepository
    {
        #region Variables

        private List<Tutorial> data;

        #endregion Variables

        #region Constructors

        /// <summary>
        /// The constructor of TutorialDataRepository
        /// Attempts to Load the tutorial data
        /// </summary>
        public TutorialDataRepository()
        {
            Load();
        }

        #endregion Constructors

        #region Public Functions

        /// <summary>
        /// A method to Load the encrypted Json file and add the Tutorials to the data list
        /// Default is NON-Forced load
        /// </summary>
        /// <param name="force"> true : overwrites the exisiting data with new data from the encrypted Json
        ///                      false : will not overwrite existing data, this will do nothing if data already exists</param>
        public void Load(bool force = false)
        {
            if (!force && data != null)
                return;

            // The list is replaced rather than cleared, so a forced load drops every tutorial,
            // including any that are no longer present in the Json.
            data = new List<Tutorial>();
            string strJson = TutorialJsonParser.ReadEncryptedJson();
            Dictionary<string, List<TutorialElementBase>> elements = TutorialJsonParser.JsonToElements(strJson);
            
            // Order in the list follows the dictionary enumeration, and Start tries tutorials in
            // that order.
            foreach (var element in elements)
            {
                Tutorial tutorial = new Tutorial(element.Key, element.Value);
                data.Add(tutorial);
            }
        }

        /// <summary>
        /// Reloads a specific tutorial data from the encrypted Json
        /// Removes the existing Tutorial with that key first
        /// </summary>
        /// <param name="key"> The key of a specific tutorial data </param>
        public void Reload(string key)
        {
            // Before the first load there is nothing to replace, so a full load covers the
            // requested key.
            if (data == null)
            {
                Load();
                return;
            }

            // The whole file is read and parsed even though only one key is used.
            string strJson = TutorialJsonParser.ReadEncryptedJson();
            Dictionary<string, List<TutorialElementBase>> elements = TutorialJsonParser.JsonToElements(strJson);

            // If data doesn't contain the selected key, nothing to change
            if (!elements.ContainsKey(key))
                return;

            // If several tutorials share the key, the loop keeps the last match and only that one
            // is removed.
            Tutorial from = null;
            foreach (Tutorial tutorial in data)
            {
                if (tutorial.Key == key)
                    from = tutorial;
            }

            if (from != null)
                data.Remove(from);

            // The reloaded tutorial goes to the end of the list, which moves it behind the others
            // in Start's order.
            data.Add(new Tutorial(key, elements[key]));
        }

        /// <summary>
        /// Attempts to start the first tutorial that starts
        /// </summary>
        /// <returns> The Tutorial that starts, will return Null if no tutorial starts </returns>
        public Tutorial Start()
        {
            foreach (var tutorial in data)
            {
                // Tutorial.Start decides whether a tutorial begins; the first one returning true
                // wins and the rest are not tried.
                if (tutorial.Start())
                    return tutorial;
            }

            return null;
        }

        /// <summary>
        /// Get the Tutorial with a tutorialKey
        /// </summary>
        /// <param name="key"> The key for the tutorial to get </param>
        /// <returns> The Tutorial with the key </returns>
        public Tutorial Get(string key)
        {
            // Returns null when no tutorial has the key.
            return data.FirstOrDefault(tutorial => tutorial.Key == key);
        }

        /// <summary>
        /// Check if the tutorial is cleared
        /// </summary>
        /// <param name="key"> The key for the tutorial to check </param>
        /// <returns> true if the tutorial is cleared
        ///           false if not </returns>
        public bool Cleared(string key)
        {
            foreach (var tutorial in data)
            {
                if (tutorial.Key == key)
                    return tutorial.Cleared;
            }

            // An unknown key counts as not cleared.
            return false;
        }

        public List<string> GetAllKeys()
        {
            return data.Select(tutorial => tutorial.Key).ToList();
        }

        /// <summary>
        /// An empty list returns true.
        /// </summary>
        public bool AllCleared() { return data.All(tutorial => tutorial.Cleared); }

        #endregion Public Functions
    }
}
