/*
 * Loads the server constant table from the bundled encoded JSON resource "Data/ServerConstants"
 * into a dictionary keyed by name when constructed, and looks up single entries by that name.
 */
using System.Collections.Generic;

namespace ZenviRen.Data
{
    public class ServerContantsRepository
    {

        private Dictionary<string, ServerConstatntData> data;

        public Dictionary<string, ServerConstatntData> Data
        {
            get { return data; }
            private set { data = value; }
        }

        public ServerContantsRepository()
        {
            Initialize();
        }

        /// <summary>
        /// Calling this again replaces the Data reference with a fresh load.
        /// </summary>
        public void Initialize()
        {
            Data = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, ServerConstatntData>>(@"Data/ServerConstants");
        }

        /// <summary>
        /// Returns null rather than throwing when the name is not a key of the table.
        /// </summary>
        public ServerConstatntData Find(string name)
        {
            ServerConstatntData data;
            if (Data.TryGetValue(name, out data))
            {
                return data;
            }
            return null;
        }
    }
}
