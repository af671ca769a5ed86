/*
 * Gives translator components the hierarchy name of their GameObject, using
 * GetHierarchyName(true).
 */
using UnityEngine;
using IxmeZa;

namespace ZenviRen.Localization
{
    [AddComponentMenu("")]
    public class TranslatorBase : MonoBehaviour
    {
        public string HierarchyName
        {
            get { return gameObject.GetHierarchyName(true); }
        }
    }
}
