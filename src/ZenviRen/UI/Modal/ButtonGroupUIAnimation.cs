/*
 * Slides a group of buttons up from below into their recorded places, and drops them back down.
 * Awake computes an off-screen Y and records each target's local position. Show takes the targets
 * that are currently active, parks each at that Y while inactive, and tweens it back with a
 * stagger. Hide drops those same remembered buttons. Both first ask the shared tween pool to kill
 * whatever this component registered under its hash code, then register the new sequence.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ZenviRen.UI.Modal
{
    public partial class ButtonGroupUIAnimation : UIBehaviour
    {
        private Dictionary<GameObject, Vector3> defaultPositionDict;
        /// <summary>
        /// Buttons that were active at the last Show. Hide moves only these.
        /// </summary>
        private List<GameObject> showList;
        [SerializeField] private List<GameObject> targets = new List<GameObject>();
        private float hidePositionY;

        public ButtonGroupUIAnimation()
        {
            // Created in the constructor, so a Hide before any Show finds an empty list and
            // returns null.
            showList = new List<GameObject>();
        }

        protected override void Awake()
        {
            base.Awake();
            
            // A 1080-pixel-high screen gives -640, which is half the screen height plus another
            // 100 below.
            hidePositionY = -Screen.height * 0.5f - 100;
            defaultPositionDict = new Dictionary<GameObject, Vector3>();
            
            UpdateDefaultPosition();
        }
        
        public Tween Show()
        {
            ActiveTweenPool.Instance.Kill(GetHashCode(), false);
            
            showList.Clear();

            foreach (var btn in targets)
            {
                // Inactive targets are skipped entirely and are not moved or shown.
                if (!btn.gameObject.activeSelf)
                    continue;
                
                showList.Add(btn);
            }

            if (showList.Count > 0)
            {
                var seq = DOTween.Sequence();

                for (var i = 0; i < showList.Count; i++)
                {
                    var btn = showList[i];
                    var pos = btn.transform.localPosition;
                    
                    pos.y = hidePositionY;
                    
                    // The button ends up inactive at the hidden Y, so it stays invisible until its
                    // delayed tween's OnStart turns it on.
                    btn.gameObject.SetActive(true);
                    btn.transform.localPosition = pos;
                    btn.gameObject.SetActive(false);
                    
                    // A target added after the last UpdateDefaultPosition has no entry here, and
                    // the dictionary indexer would throw.
                    var toPos = defaultPositionDict[btn];
                    
                    // The button at index i waits i × 0.02 s, so the fourth starts 0.06 s after
                    // the first; each then eases into place over 0.3 s.
                    var tween = btn.transform.DOLocalMove(toPos, 0.3f)
                                    .SetEase(Ease.OutExpo)
                                    .SetDelay(i * 0.02f)
                                    .OnStart(() => { btn.gameObject.SetActive(true); });
                    
                    seq.Join(tween);
                }
                
                // If the sequence ends before every tween has started, make sure no button stays hidden.
                var shown = showList.ToArray();
                // The callback uses the array copy, so a later Clear of showList can't empty it.
                seq.OnKill(() =>
                {
                    foreach (var b in shown)
                        b.SetActive(true);
                });
                
                seq.Play();
                ActiveTweenPool.Instance.Add(GetHashCode(), seq);
                
                return seq;
            }
            
            return null;
        }

        public Tween Hide()
        {
            ActiveTweenPool.Instance.Kill(GetHashCode(), false);
            
            if (showList.Count > 0)
            {
                var seq = DOTween.Sequence();

                // The delay still comes from the index, so the fourth of four buttons starts 0.03
                // s after the first. The reverse loop changes only the order of joining.
                for (var i = showList.Count - 1; i >= 0; i--)
                {
                    var btn = showList[i];
                    var pos = btn.transform.localPosition;
                    
                    // Only Y is changed, so each button drops straight down from wherever it
                    // currently is.
                    pos.y = hidePositionY;
                    
                    seq.Join(btn.transform.DOLocalMove(pos, 0.16f)
                                    .SetEase(Ease.InQuad)
                                    .SetDelay(i * 0.01f));
                }
                
                seq.Play();
                ActiveTweenPool.Instance.Add(GetHashCode(), seq);
                
                return seq;
            }

            return null;
        }

        /// <summary>
        /// Call this again after the layout or the targets list changes, or Show will return
        /// buttons to stale positions.
        /// </summary>
        public void UpdateDefaultPosition()
        {
            defaultPositionDict.Clear();
            
            foreach (var btn in targets)
            {
                defaultPositionDict[btn] = btn.transform.localPosition;
            }
        }
    }
}
