/*
 * Drives a row of resource icons and a "current/max" text label on the battlefield HUD. Awake
 * wraps each Image under the ResourcesSet child in a ResourceIcon, and each icon swaps its sprite
 * and plays a one-shot effect when its state changes. SetMax unlocks or locks icons by slot index
 * and redraws the label at once. SetCurrent tweens the double currentOutput toward the new whole
 * value, and each tween update calls RefreshOutput, which fills or empties the slots below max.
 * Because of this, slot states follow the animated value rather than the stored current.
 */
using ZenviRen.DuelScene;
using ZenviRen.Localization;
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    /// <summary>
    /// 전장씬의 자원 게이지 스크립트
    /// </summary>
    partial class BattlefieldResourceGauge : MonoBehaviour
    {
        /// <summary>
        /// Unlocked and Empty use the same empty sprite and differ only in the effect played and in
        /// how SetMax and RefreshOutput treat them.
        /// </summary>
        enum IconState { Empty, Unlocked, Locked, Full }
        private int current;
        private double currentOutput;
        private HorizontalLayoutGroup iconGroup;
        [SerializeField] private System.Collections.Generic.List<ResourceIcon> icons = new System.Collections.Generic.List<ResourceIcon>();
        private int max;
        #region Variable
        Text resourceText;

        partial class ResourceIcon
        {
            [SerializeField] private BattlefieldBoard board;
            [SerializeField] private Image image;
            [SerializeField] private IconState state;

            public ResourceIcon(Image image, BattlefieldBoard board)
            {
                this.image = image;
                this.board = board;
            }
            public IconState State { get => state; }

            /// <summary>
            /// Loads the sprite for the new state and, for every state but Locked, plays an effect
            /// that the callback moves onto the icon's own position and rotation. The state is
            /// stored only after the visuals are applied.
            /// </summary>
            public void SetState(IconState state, bool isForced = false)
            {
                // A repeated state is ignored unless isForced is set, so effects are not replayed
                // every tween tick.
                if (state == this.state && !isForced) return;

                switch (state)
                {
                    case IconState.Full:
                        image.sprite = IxmeZa.BundleResources.Load<Sprite>("Images/CommonUI/HUD_Icon_Resource");
                        CommonTools.EffectTool.PlayOnce("Prefabs/FX/Eff_rsc_refill", board.transform, true, (GameObject effect) =>
                        {
                            effect.transform.position = image.transform.position;
                            effect.transform.rotation = image.transform.rotation;
                        });
                        break;
                    case IconState.Unlocked:
                        image.sprite = IxmeZa.BundleResources.Load<Sprite>("Images/CommonUI/HUD_Icon_Resource_Empty");
                        CommonTools.EffectTool.PlayOnce("Prefabs/FX/Eff_rsc_break", board.transform, true, (GameObject effect) =>
                        {
                            effect.transform.position = image.transform.position;
                            effect.transform.rotation = image.transform.rotation;
                        });
                        break;
                    // Locked only changes the sprite and plays no effect.
                    case IconState.Locked:
                        image.sprite = IxmeZa.BundleResources.Load<Sprite>("Images/CommonUI/HUD_Icon_Resource_Locked");
                        break;
                    case IconState.Empty:
                        image.sprite = IxmeZa.BundleResources.Load<Sprite>("Images/CommonUI/HUD_Icon_Resource_Empty");
                        CommonTools.EffectTool.PlayOnce("Prefabs/FX/Eff_rsc_use", board.transform, true, (GameObject effect) =>
                        {
                            effect.transform.position = image.transform.position;
                            effect.transform.rotation = image.transform.rotation;
                        });
                        break;
                }

                this.state = state;
            }
        }
        #endregion

        #region MonoBehaviour
        /// <summary>
        /// Rebuilds the icon list from the scene on every Awake and drops any serialized entries,
        /// so slot order is the order GetComponentsInChildren returns.
        /// </summary>
        void Awake()
        {
            resourceText = transform.FindChildByName<Text>("ResourcesText");
            iconGroup = transform.FindChildByName<HorizontalLayoutGroup>("ResourcesSet");

            icons.Clear();
            BattlefieldBoard board = transform.GetComponentInParent<BattlefieldBoard>();

            // GetComponentsInChildren also returns an Image on ResourcesSet itself, so such an
            // Image would become slot 0.
            var images = iconGroup.GetComponentsInChildren<Image>();
            foreach(var image in images)
            {
                icons.Add(new ResourceIcon(image, board));
            }
        }
        #endregion

        #region Method
        public void Init()
        {
            SetMax(0);
            SetCurrent(0);
        }

        public void Set(int current, int max)
        {
            if (current == this.current && max == this.max) return;
        }

        public void SetCurrent(int value)
        {
            if (value == current) return;

            // Tween length is 0.05 seconds per unit of change. For example, going from 2 to 6
            // takes 4 × 0.05 = 0.2 seconds.
            var delta = Mathf.Abs(value - current) * 0.05f;
            var sequence = DOTween.To(() => currentOutput, x => currentOutput = x, value, delta);
            sequence.SetEase(Ease.Linear);
            sequence.OnUpdate(RefreshOutput);
            // The tween is handed to ActiveTweenPool under this component's hash code.
            ActiveTweenPool.Instance.Add(GetHashCode(), sequence);
            
            // current jumps to the target at once, while currentOutput and the icons catch up over
            // the tween.
            current = value;
        }

        public void SetMax(int value)
        {
            if (value == max) return;

            int count = 0;
            // Icons below the new max that were Empty or Locked become Unlocked; icons at or beyond it are
            // Locked unless they are Empty, which stay as they are.
            for(; count < icons.Count; count++)
            {
                if (count < value)
                {
                    if (icons[count].State == IconState.Empty || icons[count].State == IconState.Locked)
                    {
                        icons[count].SetState(IconState.Unlocked);
                    }
                }
                else
                {
                    if(icons[count].State != IconState.Empty)
                        icons[count].SetState(IconState.Locked);
                }
            }

            // The label pairs the animated currentOutput with the new max, each padded to two
            // digits. For example, 3 and 10 give "03/10".
            FontManager.CheckDefaultFont(resourceText).text = string.Format("{0}/{1}", currentOutput.ToString().PadLeft(2, '0'), value.ToString().PadLeft(2, '0'));

            max = value;
        }
        #endregion

        #region DebugOnly
        /// <summary>
        /// Debug hook for a UI slider: the slider's float value is cast to int, which drops any
        /// fraction, then passed on to the real setter.
        /// </summary>
        public void _Test_SetCurrent(Slider slider)
        {
            int value = (int)slider.value;
            SetCurrent(value);
        }

        public void _Test_SetMax(Slider slider)
        {
            int value = (int)slider.value;
            SetMax(value);
        }
        #endregion

        /// <summary>
        /// Looks only at slots below max. A slot whose index is less than the animated value
        /// becomes Full. Otherwise, a Full or Locked slot becomes Empty, and Empty or Unlocked
        /// slots are left alone. For example, at currentOutput 2.3 slots 0 to 2 are Full, because 2
        /// &lt; 2.3.
        /// </summary>
        void RefreshOutput()
        {
            for (int index = 0; index < max; index++)
            {
                if (index < currentOutput)
                {
                    icons[index].SetState(IconState.Full);
                }
                else if (icons[index].State != IconState.Empty && icons[index].State != IconState.Unlocked)
                {
                    icons[index].SetState(IconState.Empty);
                }

                FontManager.CheckDefaultFont(resourceText).text = string.Format("{0}/{1}", currentOutput.ToString().PadLeft(2, '0'), max.ToString().PadLeft(2, '0'));
            }
        }
    }
}
