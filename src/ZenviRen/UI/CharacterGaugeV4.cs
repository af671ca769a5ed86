/*
 * Drives a unit's attack and health meters and a combat summary panel, and adds a CenterTransform
 * laid out against the attack and health texts. Awake registers with the game system, resets both
 * meters, hides the panel and builds the CenterTransform with its RelativeLayout; OnDestroy
 * unregisters. Each value setter schedules a layout refresh one second later. SetCombatInfo shows
 * the panel and fills in per-player kill icons or damage texts, and DisableCombatInfo hides it.
 */
using Melvezo;
using ZenviRen.Localization;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public partial class CharacterGaugeV4 : MonoBehaviour
    {
        [SerializeField] private MeterBase attackMeter;
        [SerializeField] private Transform attackText;
        [SerializeField] private Text damageTextP1;
        [SerializeField] private Text damageTextP2;
        [SerializeField] private MeterBase healthMeter;
        [SerializeField] private Transform healthText;
        [SerializeField] private GameObject killIconP1;
        [SerializeField] private GameObject killIconP2;
        [SerializeField] private GameObject lineAttackText;
        [SerializeField] private StatusSelector statusSelector;
        public RectTransform CenterTransform { get; private set; }

        private void Awake()
        {
            Melvezo.GameSystem.RegisterObject(this);

            healthMeter.SetValueAndRange(0, 0, 9999);
            attackMeter.SetValueAndRange(0, 0, 9999);

            DisableCombatInfo();

            // Created as a child at runtime; it must exist before SetHP or SetAttack runs, because
            // both fetch its RelativeLayout, and ClearValues calls both.
            CenterTransform = new GameObject("CenterTransform").AddComponent<RectTransform>();
            CenterTransform.SetParent(transform);

            CenterTransform.sizeDelta = Vector2.one;
            CenterTransform.anchoredPosition3D = Vector3.zero;
            CenterTransform.localRotation = Quaternion.identity;
            CenterTransform.localScale = Vector3.one;

            RelativeLayout layout = CenterTransform.gameObject.AddComponent<RelativeLayout>();

            layout.LeftAnchorTarget = attackText.transform;
            layout.LeftAnchorPoint = new Vector2(0, .5f);
            layout.RightAnchorTarget = healthText.transform;
            layout.RightAnchorPoint = new Vector2(1, .5f);

            // The refresh is deferred one second; each later SetHP or SetAttack schedules its own,
            // so several may be pending at once.
            DOVirtualEx.DelayedCallFix(1.0f, () => layout.UpdateNow());
        }

        public void ClearValues()
        {
            SetAttack(0);
            SetHP(0);
        }

        /// <summary>
        /// Mirrors the registration in Awake, skipped once the game system is no longer
        /// initialized.
        /// </summary>
        void OnDestroy()
        {
            if (Melvezo.GameSystem.IsInitialized)
                Melvezo.GameSystem.UnregisterObject(this);
        }

        /// <summary>
        /// The cast truncates toward zero, so a meter value of 4.7 reads as 4.
        /// </summary>
        public int GetHP() => (int)healthMeter.Value;
        public int GetAttack() => (int)attackMeter.Value;

        public void SetHP(int value)
        {
            healthMeter.Value = value;

            // The layout is looked up again rather than cached; it is the one Awake added.
            RelativeLayout layout = CenterTransform.GetComponent<RelativeLayout>();
            DOVirtualEx.DelayedCallFix(1.0f, () => layout.UpdateNow());
        }
        public void SetHPMax(int value)
        {
            healthMeter.SetValueAndRange(0, 0, value);
        }
        public void SetAttack(int value)
        {
            attackMeter.Value = value;

            RelativeLayout layout = CenterTransform.GetComponent<RelativeLayout>();
            DOVirtualEx.DelayedCallFix(1.0f, () => layout.UpdateNow());
        }

        public void SetCombatInfo(bool isP1Dead, int p1Damage, bool isP2Dead, int p2Damage, bool isBattleLIneAttack, int battleLineDamage)
        {
            // Switches to Show only when the selector is not already active, so repeated calls
            // leave an open panel as it is.
            if (!statusSelector.IsActive())
                statusSelector.Set("Show");

            // For each player, a kill icon replaces the damage text; otherwise damage is shown
            // with a minus sign, so a damage of 12 becomes "-12".
            if (isP1Dead)
            {
                killIconP1.SetActive(true);
                damageTextP1.SetActive(false);
            }
            else
            {
                killIconP1.SetActive(false);
                damageTextP1.SetActive(true);
                FontManager.CheckDefaultFont(damageTextP1).text = $"-{p1Damage}";
            }

            if (isP2Dead)
            {
                killIconP2.SetActive(true);
                damageTextP2.SetActive(false);
            }
            else
            {
                killIconP2.SetActive(false);
                damageTextP2.SetActive(true);
                FontManager.CheckDefaultFont(damageTextP2).text = $"-{p2Damage}";
            }

            if (isBattleLIneAttack)
            {
                lineAttackText.SetActive(true);
                // Line damage is shown without a sign, so 7 shows as "7".
                FontManager.CheckDefaultFont(lineAttackText.GetComponent<Text>()).text = battleLineDamage.ToString();
            }
            else
            {
                lineAttackText.SetActive(false);
            }
        }

        public void DisableCombatInfo() {
            // Only the selector state changes; kill icons and texts keep their last settings until
            // the next SetCombatInfo.
            statusSelector.Set("Hide");
        }
    }
}
