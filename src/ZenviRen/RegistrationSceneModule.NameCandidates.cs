using System.Collections.Generic;
using IxmeZa;
using Melvezo;
using UnityEngine;

namespace ZenviRen
{
    partial class RegistrationSceneModule
    {
        [SceneObject("Front UI Layer/RegistrationPopup")]
        private GameObject registrationPopup;

        private Dictionary<string, string> nameCandidates;

        /// <summary>
        /// Name parts the auto-generate button draws from (the keys; a random suffix follows).
        /// Read once from Data/NameCandidateData.
        /// </summary>
        private Dictionary<string, string> NameCandidates
        {
            get
            {
                if (nameCandidates == null || nameCandidates.Count == 0)
                {
                    nameCandidates = BundleResources.LoadEncodedJson<Dictionary<string, string>>("Data/NameCandidateData");
                }
                return nameCandidates;
            }
        }
    }
}
