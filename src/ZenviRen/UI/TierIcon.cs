/*
 * Shows a tier badge. SetTier hides every direct child of this object, then turns on the image of
 * the gold, silver, bronze or unknown icon and sets that icon's glow and effect objects. Each Icon
 * is a serializable set of optional references, and its setters skip any that are null. The Odin
 * attributes only arrange the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Melvezo;
using UnityEngine.EventSystems;

namespace ZenviRen.UI
{
    public partial class TierIcon : UIBehaviour
    {
        [FoldoutGroup("Object Link")]
        [SerializeField]
        private Icon unknown;
        [FoldoutGroup("Object Link")]
        [SerializeField]
        private Icon bronze;
        [FoldoutGroup("Object Link")]
        [SerializeField]
        private Icon silver;
        [FoldoutGroup("Object Link")]
        [SerializeField]
        private Icon gold;

        /// <summary>
        /// These flags hold the glow and effect values last passed to SetTier.
        /// </summary>
        [Indent]
        [SerializeField]
        [Title("Property")]
        private bool isGlow = false;
        [Indent]
        [SerializeField]
        private bool isFx = false;

        [HideLabel, EnumToggleButtons]
        [Title("Tier")]
        public TierEnum tierEnum = TierEnum.Unknown;

        public enum TierEnum
        {
            Gold,
            Silver,
            Bronze,
            Unknown,
        }

        public void SetTier(string iconName, bool isGlow = false, bool isFx = false)
        {
            Icon targetIcon;

            // Hides whichever icon was shown before, because the calls below only turn parts on
            // for the chosen icon.
            DeactivateAll();

            this.isGlow = isGlow;
            this.isFx = isFx;

            // Matching is exact and case-sensitive; any other name, null included, falls back to
            // the unknown icon.
            switch (iconName)
            {
                case "Gold": targetIcon = gold; break;
                case "Silver": targetIcon = silver; break;
                case "Bronze": targetIcon = bronze; break;
                default: targetIcon = unknown; break;
            }

            targetIcon.SetActivate(true);
            targetIcon.SetGlow(isGlow);
            targetIcon.SetFx(isFx);
        }

        private void DeactivateAll()
        {
            int index;
            int childCount;

            childCount = this.transform.childCount;
            for (index = 0; index < childCount; index++)
            {
                // Only direct children are hidden; deeper objects keep their own active state.
                this.transform.GetChild(index).SetActive(false);
            }
        }

        [System.Serializable]
        private partial class Icon
        {
            /// <summary>
            /// Every reference here is optional; a null one is skipped by its setter.
            /// </summary>
            [SerializeField] private GameObject fx;
            [SerializeField]
            private Image image;
            [SerializeField]
            private Image glow;

            public void SetActivate(bool value)
            {
                if (image != null)
                {
                    image.SetActive(value);
                }
            }

            public void SetGlow(bool value)
            {
                if (glow != null)
                {
                    glow.SetActive(value);
                }
            }
            public void SetFx(bool value)
            {
                if (fx != null)
                {
                    fx.SetActive(value);
                }
            }
        }
    }
}
