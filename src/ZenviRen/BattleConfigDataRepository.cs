using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using UnityEngine;

using EvtaRel.Data;
using EvtaRel.Duel;

using Melvezo;

namespace ZenviRen
{
    /// <summary>
    /// Holds battle configs keyed by name, such as a duel type name, "TrialA" or "TrialB".
    /// </summary>
    public class BattleConfigDataRepository
    {
        readonly string BattleConfigDataPath;
        public readonly Dictionary<string, BattleConfigData> BattleConfigData;

        /// <summary>
        /// Reads the config table once; a missing table leaves it empty, so every key falls back
        /// to the duel's own rules.
        /// </summary>
        public BattleConfigDataRepository()
        {
            BattleConfigDataPath = "Data/BattleConfigData";
            BattleConfigData = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, BattleConfigData>>(BattleConfigDataPath)
                ?? new Dictionary<string, BattleConfigData>();
        }
    }
}
