/*
 * Shows or hides all direct children of this object according to the current graphics quality
 * tier, re-evaluating when enabled and whenever OnChangeConfig receives a
 * GraphicsConfigSetMessage.
 */
using Melvezo;
using UnityEngine;

namespace ZenviRen
{
    [DisallowMultipleComponent]
    public partial class GraphicsConfigHelper : MonoBehaviour
    {
        [UnityHandler]
        private void OnEnable()
        {
            GameSystem.RegisterObject(this);
            this.Refresh();
        }

        [UnityHandler]
        private void OnDisable()
        {
            GameSystem.UnregisterObject(this);
        }

        private void Refresh()
        {
            // Stays true when no quality flag is set; the checks run low, normal, high, so if
            // several flags are true the last one wins.
            var visible = true;
            if (GraphicsConfig.IsLowQuality)
            {
                visible = this.showChildrenWhenLowQuality;
            }

            if (GraphicsConfig.IsNormalQuality)
            {
                visible = this.showChildrenWhenNormalQuality;
            }

            if (GraphicsConfig.IsHighQuality)
            {
                visible = this.showChildrenWhenHighQuality;
            }

            // Only direct children are toggled, and deeper descendants follow their parent's
            // active state.
            for (int i = 0; i < this.transform.childCount; ++i)
            {
                var child = this.transform.GetChild(i);
                child.gameObject.SetActive(visible);
            }
        }

        [Handler]
        private void OnChangeConfig(GraphicsConfigModule.GraphicsConfigSetMessage msg)
        {
            this.Refresh();
        }
    }
}
