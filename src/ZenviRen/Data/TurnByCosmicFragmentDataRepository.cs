/*
 * On construction, loads a dictionary of TurnByCosmicFragmentData from the encoded JSON resource
 * Data/CosmicFragmentCreateRatio; calling Initialize again reloads it and replaces Table.
 */
using EvtaRel.Data;
using IxmeZa;
using System.Collections.Generic;

namespace ZenviRen.Data
{
    public class TurnByCosmicFragmentDataRepository
    {
        public Dictionary<string, TurnByCosmicFragmentData> Table;

        public TurnByCosmicFragmentDataRepository()
        {
            Initialize();
        }

        public void Initialize()
        {
            string key = "Data/CosmicFragmentCreateRatio";
            Table = BundleResources.LoadEncodedJson<Dictionary<string, TurnByCosmicFragmentData>>(key);
        }
    }
}
