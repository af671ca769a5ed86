/*
 * Drives named UI states with DOTween animations. TweenSelector_V3 finds a TweenState by name and
 * stops the tweens it started earlier: all of them when exclusive, otherwise only those stored
 * under the same name. It then applies the state, registers the returned tweens with
 * ActiveTweenPool under their hash codes, and raises OnComplete with the state name when the first
 * tween completes. Status applies each Property and builds one DOTween sequence from its tweeners.
 * Tweens of statuses whose name contains "Match" go to TweenSync, which can move a group's tweens
 * to the elapsed time of its first entry.
 */
using ZenviRen.UI.StateSelector;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace ZenviRen
{
    namespace UI
    {
        namespace StateSelector
        {
            public partial class TweenSelector_V3 : UIBehaviour, IStateSelectorEditor, IStateSelector
            {
                /// <summary>
                /// The string argument is the name passed to Set, so listeners can tell which state
                /// finished.
                /// </summary>
                public class CompleteEvent : UnityEvent<string> { }

                /// <summary>
                /// Keys are state names passed to Set, and each value holds the tweens that call
                /// started; this is the only record KillTweens and KillTween use to stop them.
                /// </summary>
                Dictionary<string, List<Tween>> tweenListByName = new Dictionary<string, List<Tween>>();

                [SerializeField, HideInInspector, TitleAttribute("Data")]
                List<TweenState> stateList;
                /// <summary>
                /// When true, setting any state stops the tweens of every state; when false, only
                /// the tweens previously started for the same name are stopped.
                /// </summary>
                [SerializeField, TitleAttribute("State")]
                bool exclusive;
                [ShowInInspector, DisplayAsString]
                string currentStateName;
                /// <summary>
                /// Only a null check guards the call in Awake; a name that matches no state makes
                /// Set return false and nothing is applied.
                /// </summary>
                [ValueDropdown("StateDropdownList"), SerializeField, HorizontalGroup("default")]
                string defaultStateName;

                CompleteEvent onComplete = new CompleteEvent();
                public CompleteEvent OnComplete => onComplete;

                protected override void Awake()
                {
                    base.Awake();
                    if (defaultStateName != null)
                        Set(defaultStateName);
                }

                public bool Set(string name)
                {
                    // Only the first state with a matching name is used, so duplicate names after
                    // it are never reached.
                    TweenState state = stateList.Find(x => x.Name == name);
                    if (state != null)
                    {
                        // Killing happens before Apply so the old tweens of this name (or of all
                        // names) no longer run when the new ones start.
                        if (exclusive)
                            KillTweens();
                        else
                            KillTween(name);

                        List<Tween> tweenList = state.Apply();
                        currentStateName = state.Name;
                        // The pool is keyed by GetHashCode, so the same key is used later in
                        // KillTweens and KillTween to stop these tweens.
                        tweenList.ForEach(x => { ActiveTweenPool.Instance.Add(x.GetHashCode(), x); });
                        // Overwriting the entry is fine because the old list for this name was
                        // already killed and removed above.
                        tweenListByName[name] = tweenList;
                        // Only the first tween of the list triggers OnComplete; this assignment
                        // replaces any completion callback that tween already had.
                        tweenList[0].onComplete = () => onComplete.Invoke(name);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                public void KillTweens()
                {
                    // Stops every recorded tween through the pool before the dictionary is
                    // emptied, so no entry is lost while its tweens still run.
                    tweenListByName.ForEach(x => x.Value.ForEach(y => { ActiveTweenPool.Instance.Kill(y.GetHashCode()); }));
                    tweenListByName.Clear();
                }

                void KillTween(string name)
                {
                    // Removing the key ends the loop on the next check, so the tweens of a name
                    // are killed at most once per call; a missing name does nothing.
                    while (true)
                    {
                        if (tweenListByName.ContainsKey(name))
                        {
                            tweenListByName[name].ForEach(x => { ActiveTweenPool.Instance.Kill(x.GetHashCode()); });
                            tweenListByName.Remove(name);
                        }
                        else
                            break;
                    }
                }
            }
        }

        internal static class TweenSync
        {
            /// <summary>
            /// Groups weak references to tweens by name; dead or inactive entries are pruned on
            /// each Add rather than when they finish.
            /// </summary>
            private static Dictionary<string, List<IxmeZa.WeakReference<Tween>>> data = new Dictionary<string, List<IxmeZa.WeakReference<Tween>>>();

            public static void Add(string name, Tween tw)
            {
                List<IxmeZa.WeakReference<Tween>> unSyncTweens;

                if (!data.TryGetValue(name, out unSyncTweens))
                {
                    unSyncTweens = new List<IxmeZa.WeakReference<Tween>>();
                    data.Add(name, unSyncTweens);
                }

                var weakTween = new IxmeZa.WeakReference<Tween>(tw);

                while (true)
                {
                    for (int i = 0; i < unSyncTweens.Count; i++)
                    {
                        // Entries that were collected or whose tween is no longer active are
                        // dropped; i is decremented so the same index is checked again after a
                        // removal.
                        if (!unSyncTweens[i].IsAlive || !unSyncTweens[i].Target.IsActive())
                            unSyncTweens.SwitchingRemoveAt(i--);
                    }

                    // With no live entry left, the new tween becomes the group's first entry and
                    // nothing is synchronized.
                    if (unSyncTweens.Count <= 0)
                    {
                        unSyncTweens.Add(weakTween);
                        return;
                    }

                    // The loop runs once: Loops of -1 (infinite) or a positive count leads to
                    // synchronizing, while zero or another negative value just adds the tween
                    // unsynchronized.
                    if (unSyncTweens.First().Target.Loops() == -1)
                        break;
                    else if (unSyncTweens.First().Target.Loops() <= 0)
                    {
                        unSyncTweens.Add(weakTween);
                        return;
                    }
                    else
                        break;
                }

                // Elapsed(true) counts completed loops as well, so the first entry's total running
                // time is the target position for every other tween.
                var duration = unSyncTweens.First().Target.Elapsed(true);

                // Index 0 is the reference and keeps running; for example, if it has run 1.5
                // seconds, every other entry is restarted with zero delay and jumped to 1.5
                // seconds, playing.
                for (int i = 1; i < unSyncTweens.Count; i++)
                {
                    unSyncTweens[i].Target.Restart(true, 0f);
                    unSyncTweens[i].Target.Goto(duration, true);
                }

                // The new tween gets the same treatment before it is added, so it starts in step
                // with the rest.
                tw.Restart(true, 0f);
                tw.Goto(duration, true);
                unSyncTweens.Add(weakTween);
            }
        }

        [System.Serializable]
        internal class TargetSet
        {
            public string Name;
        }

        [System.Serializable]
        internal partial class Property
        {
            [SerializeField, HorizontalGroup(30), LabelText("A"), LabelWidth(10)]
            bool active;
            [SerializeField, ShowIf("HasSelectable"), HorizontalGroup(30), LabelText("I"), LabelWidth(10)]
            bool interactable;

            [ValueDropdown("GetStatusNameDropdownList"), SerializeField, ShowIf("HasStatusSelector"), HorizontalGroup, HideLabel]
            string statusName;

            UnityEngine.UI.Graphic graphic;
            UnityEngine.UI.Selectable selectable;
            StatusSelector statusSelector;

            /// <summary>
            /// Each flag marks that its GetComponent lookup already ran, so a missing component is
            /// also cached and later additions to the target are not seen.
            /// </summary>
            bool isInitedGraphic = false;
            bool isInitedSelectable = false;
            bool isInitedStatusSelector = false;

            public void Apply()
            {
                if (target == null)
                    return;

                // Activation is always applied; when active is false the method stops here,
                // leaving color, interactability and status untouched.
                target.SetActive(active);

                if (!active)
                    return;

                if(HasGraphic())
                    graphic.color = Color;

                if (HasSelectable())
                    selectable.interactable = interactable;

                if (HasStatusSelector())
                    statusSelector.Set(statusName);
            }

            public bool IsEqualTarget(GameObject target)
            {
                return this.target == target;
            }

            /// <summary>
            /// The first call looks up the component once; every later call returns the cached
            /// result.
            /// </summary>
            bool HasGraphic()
            {
                if (isInitedGraphic)
                    return graphic != null;

                isInitedGraphic = true;
                graphic = target.GetComponent<UnityEngine.UI.Graphic>();
                return graphic != null;
            }

            bool HasSelectable()
            {
                if (isInitedSelectable)
                    return selectable != null;

                isInitedSelectable = true;
                selectable = target.GetComponent<UnityEngine.UI.Selectable>();
                return selectable != null;
            }

            bool HasStatusSelector()
            {
                if (isInitedStatusSelector)
                    return statusSelector != null;

                isInitedStatusSelector = true;
                statusSelector = target.GetComponent<StatusSelector>();
                return statusSelector != null;
            }
        }

        [System.Serializable]
        internal class Status
        {
            [SerializeField, GUIColor(0F, 1F, 0.992F, 1F), HorizontalGroup]
            public string Name;

            [SerializeField, Indent]
            public string TargetSetName;

            [SerializeField, ListDrawerSettings(HideAddButton = true, DraggableItems = false), Indent, LabelText("Property")]
            List<Property> propertyList;
            [SerializeField, ListDrawerSettings(HideAddButton = true, OnTitleBarGUI = "AddTweener"), Indent, LabelText("Tweener")]
            List<TweenerProperty> tweenerList;

            /// <summary>
            /// Properties are applied immediately; tweeners are then combined into one sequence,
            /// which is played and returned last in the list, and null is returned when tweenerList
            /// is null.
            /// </summary>
            [HorizontalGroup(50), GUIColor(0.56F, 0.88F, 1F, 1F), Button]
            public List<Tween> Apply()
            {
                foreach (var prop in propertyList)
                {
                    prop.Apply();
                }

                if (tweenerList != null)
                {
                    List<Tween> tweenList = new List<Tween>();

                    // For tweeners A (finite), B (finite, Join), C (infinite) and D (finite), A is
                    // appended, B runs alongside A, C's callback comes after them and D is
                    // appended after that.
                    var seqence = DOTween.Sequence();

                    foreach (var tweener in tweenerList)
                    {
                        // Infinite-loop tweeners are not placed in the sequence; this callback
                        // creates and plays them at their place in the timeline, and adds them to
                        // the same list the method returns.
                        Action TweenPlay = delegate
                        {
                            var tw = tweener.Apply();
                            tw.Play();
                            tweenList.Add(tw);

                            // Any status whose name contains "Match" puts its infinite-loop tweens
                            // in the shared "Match" group, so tweens from different statuses are
                            // synchronized together.
                            if (Name.Contains("Match"))
                                TweenSync.Add($"Match", tw);
                        };

                        if (tweener.IsInfiniteLoops())
                            seqence.AppendCallbackFix(() => TweenPlay());
                        else
                        {
                            var tw = tweener.Apply();

                            if (tweener.Join)
                                seqence.Join(tw);
                            else
                                seqence.Append(tw);
                        }
                    }

                    // The sequence is added after the loop, so any infinite-loop tweens added
                    // later by callbacks come after it in the list.
                    seqence.Play();
                    tweenList.Add(seqence);
                    return tweenList;
                }

                return null;
            }
        }
    }
}
