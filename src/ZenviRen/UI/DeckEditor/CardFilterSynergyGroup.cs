/*
 * Fills the synergy filter with one toggle per sprite returned by SynergyIconDataRepository,
 * cloning toggleNone under toggleGroup.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DeckEditor
{
    public class CardFilterSynergyGroup : CardFilterGroup
    {
        [SerializeField] private Toggle toggleNone;
        [SceneObject("./ToggleGroup")]
        private Transform              toggleGroup;

        public override FilterType FilterType => FilterType.Synergy;

        protected override void CreateToggles()
        {
            var synergySprite = SynergyIconDataRepository.GetAllSynergySprite();
            for (int i = 0; i < synergySprite.Count; i++)
            {
                var tmp = Instantiate(toggleNone, toggleGroup).gameObject;
                // Each clone keeps toggleNone's settings; only its Icon_Synergy sprite differs,
                // matching the sprite's list index.
                tmp.FindChildByName<Image>("Icon_Synergy").sprite = synergySprite[i];
            }
        }
    }
}
