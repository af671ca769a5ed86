/*
 * Turns the tutorial JSON, a map from key to a list of JSON strings, into lists of
 * TutorialElementBase objects. It also loads that data as text from the bundled resources.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Melvezo;
using UnityEngine.Networking;

namespace ZenviRen
{
    public static class TutorialJsonParser
    {
        /// <summary>
        /// A null or empty input returns an empty dictionary. Otherwise each string in each list is
        /// deserialized on its own through one shared type-handling converter, which decides the
        /// concrete element type.
        /// </summary>
        public static Dictionary<string, List<TutorialElementBase>> JsonToElements(string jsonString)
        {
            Dictionary<string, List<TutorialElementBase>> dictionary = new Dictionary<string, List<TutorialElementBase>>();
            
            if (jsonString.IsNullOrEmpty())
            {
                return dictionary;
            }

            Dictionary<string, List<string>> elements = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(jsonString);

            EvtaRel.TypeHandlingConverter<TutorialElementBase> converter = new EvtaRel.TypeHandlingConverter<TutorialElementBase>();
            foreach (KeyValuePair<string, List<string>> keyValuePair in elements)
            {
                List<TutorialElementBase> elementList = new List<TutorialElementBase>();
                // The list is added to the dictionary before it is filled. Element order follows
                // the order in the JSON array.
                dictionary.Add(keyValuePair.Key, elementList);
                elementList.AddRange(keyValuePair.Value.Select(elem => JsonConvert.DeserializeObject<TutorialElementBase>(elem, converter)));
            }

            return dictionary;
        }

        public static string ReadEncryptedJson()
        {
            // Returns the text from LoadEncodedText for "Data/Tutorial" without changing it.
            return IxmeZa.BundleResources.LoadEncodedText("Data/Tutorial");
        }
    }
}
