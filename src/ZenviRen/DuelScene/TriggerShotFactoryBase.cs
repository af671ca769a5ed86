/*
 * Builds presentation shots for duel executions by reflection. At construction, the [Shot]-marked
 * instance methods declared on the runtime type are sorted into three name-keyed pools according
 * to the type of their first parameter. Each CreateShot entry point looks up the source card's
 * trigger presentation data, picks the pool method named by its FunctionName, fills the shared
 * protected fields that method reads (Duel, From, Targets, LeaderTargets, Trigger, MethodInfo),
 * invokes it, and then clears those fields with Reset, so calls must not overlap. Trigger shots
 * are then given an event-card speech bubble, battle-log messages and an end message. When the
 * NoFX graphics setting reads "True", the LowQualityDefault routine is used instead of the chosen
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.Presentation;
using Melvezo;
using ZenviRen.Cutscene;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using EvtaRel.Data;
using DG.Tweening;
using IxmeZa;
using UnityEngine.UI;
using TargetType = EvtaRel.Duel.TargetInfo.Type;
using static EvtaRel.Data.TriggerType;
using Random = UnityEngine.Random;

using System.Reflection;
using EvtaRel;
using System.Linq.Expressions;


namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    // 팩토리 클래스는 프리젠테이션이 필요한 효과 별로 정의한다
    public partial class TriggerShotFactoryBase : Melvezo.Module
    {
        #region Modules
        
        /// <summary>
        /// Resolves slots from card ids or slot enums, and leaders from player numbers, for the
        /// target helpers below.
        /// </summary>
        [Injection]
        protected BattlefieldModule BattlefieldModule;
        [Injection]
        protected DuelSceneMainModule DuelSceneMainModule;
        [Injection]
        protected MyPlayerHandModule MyPlayerHandModule;
        [Injection]
        private GraphicsConfigModule graphicsConfigModule;

        #endregion

        // 데이터
        protected TriggerPresentationData Trigger;
        /// <summary>
        /// Holds the whole execution list only while the list overload of CreateShot runs; it is
        /// set back to null before that method returns.
        /// </summary>
        protected List<IExecution> Executions;

        // 룰
        protected Duel Duel;

        // 연출 대상
        protected Slot From;
        /// <summary>
        /// Slots converted from Slot and Character targets by GetSlotTargets; they are read by the
        /// shot routine while it is invoked.
        /// </summary>
        protected List<Slot> Targets;
        protected List<Leader> LeaderTargets;

        /// <summary>
        /// The pool routine chosen for the current call; Invoke returns null when this is null, and
        /// Reset clears it afterwards.
        /// </summary>
        protected MethodInfo MethodInfo;

        /// <summary>
        /// Maps routine names to methods that take trigger executions; the "None" entry maps to
        /// null, so a "None" name never selects a routine.
        /// </summary>
        private readonly Dictionary<string, MethodInfo> triggerMethodPool = new Dictionary<string, MethodInfo>()
        {
            {"None", null },
        };

        private readonly Dictionary<string, MethodInfo> conditionMethodPool = new Dictionary<string, MethodInfo>()
        {
            {"None", null },
        };

        private readonly Dictionary<string, MethodInfo> uiPresMethodPool = new Dictionary<string, MethodInfo>()
        {
            {"None", null },
        };

        /// <summary>
        /// Taken from the trigger pool in the constructor and invoked directly whenever the NoFX
        /// setting is on, bypassing the routine chosen by card data.
        /// </summary>
        private readonly MethodInfo lowQualityDefault = null;
        private readonly MethodInfo systemConditionPresentation = null;

        /// <summary>
        /// Reused for every check; Query() has to succeed and the config value has to be the exact
        /// string "True" for low-quality shots to be chosen.
        /// </summary>
        private readonly GraphicsConfigModule.GraphicsConfigQuery graphicsConfigQuery = new GraphicsConfigModule.GraphicsConfigQuery { ConfigType = GraphicsConfigModule.ConfigType.NoFX };

        /// <summary>
        /// The dictionary indexers below throw if LowQualityDefault or SystemConditionPresentation
        /// is missing from its pool, so the runtime type must declare both with the Shot attribute.
        /// </summary>
        public TriggerShotFactoryBase()
        {
            // The factory's own [Shot] routines go by name into the pool of the execution type they take.
            foreach (var method in GetType().GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (method.GetAttribute<ShotAttribute>(false) == null) continue;
                // The first parameter type picks the pool: ConditionTriggerExecution goes to the
                // condition pool, HandCardUIExecution to the UI pool, and any other type to the
                // trigger pool; a later method with the same name overwrites the earlier one.
                var type = method.GetParameters()[0].ParameterType;
                (type == typeof(ConditionTriggerExecution) ? conditionMethodPool : type == typeof(HandCardUIExecution) ? uiPresMethodPool : triggerMethodPool)[method.Name] = method;
            }
            lowQualityDefault = triggerMethodPool["LowQualityDefault"];
            systemConditionPresentation = conditionMethodPool["SystemConditionPresentation"];
        }
        
        /// <summary>
        /// Orderings accepted by SortSlotList; Column and Row sort absolutely, while the others
        /// sort by distance or angle relative to an origin slot.
        /// </summary>
        public enum SlotSortType
        {
            NearFromOrigin,
            FarFromOrigin,
            ClockWiseAroundOrigin,
            NearFromOriginColumn,
            NearFromOriginRow,
            Column,
            Row,
        }

        /// <summary>
        /// Only Duel, From, Trigger and MethodInfo are filled here; Targets and LeaderTargets are
        /// not, so a UI routine must not depend on them.
        /// </summary>
        public PresentationShotBase CreateShot(HandCardUIExecution exec, Duel duel)
        {
            Duel = duel;
            From = BattlefieldModule.GetSlot(exec.SourceCardId);
            Trigger = GetTriggerPresentationData(exec.TriggerType, exec.SourceCardName);
            MethodInfo = GetMethodInfo(uiPresMethodPool, Trigger);
            return Invoke(exec);
        }
        
        public PresentationShotBase CreateShot(ConditionTriggerExecution exec, Duel duel)
        {
            // A null SourceCardId also differs from -1, so it takes the common path, where From is
            // then set to null.
            return (exec.SourceCardId != -1 ? CreateCommonShot(exec, duel) : CreateSystemShot(exec, duel));
        }

        public PresentationShotBase CreateCommonShot(ConditionTriggerExecution exec, Duel duel)
        {
            Duel = duel;
            From = (exec.SourceCardId == null || exec.SourceCardId == -1) ? null : BattlefieldModule.GetSlot(exec.SourceCardId.Value);
            Targets = GetSlotTargets(exec.Targets);
            LeaderTargets = GetLeaderTargets(exec.Targets, duel.MyPlayerNo);
            Trigger = GetTriggerPresentationData(exec.TriggerType, exec.SourceCardName);
            MethodInfo = GetMethodInfo(conditionMethodPool, Trigger);
            return Invoke(exec);
        }
        
        /// <summary>
        /// Ignores card presentation data and always runs SystemConditionPresentation, with From
        /// and Trigger left null.
        /// </summary>
        public PresentationShotBase CreateSystemShot(ConditionTriggerExecution exec, Duel duel)
        {
            Duel = duel;
            Targets = GetSlotTargets(exec.Targets);
            LeaderTargets = GetLeaderTargets(exec.Targets, duel.MyPlayerNo);
            MethodInfo = systemConditionPresentation;
            Trigger = null;
            From = null;
            Trigger = null;
            return Invoke(exec);
        }

        private PresentationShotBase CreateTriggerShot(TriggerExecution exec, Duel duel)
        {
            // Uses the slot the source card last occupied, taken from the LastPosition map, rather
            // than the card's current slot.
            From = GetFromSlot(exec.SourceCardId, exec.LastPosition);
            Targets = GetSlotTargets(exec.Targets);
            Duel = duel;
            Trigger = GetTriggerPresentationData(exec.TriggerType, exec.SourceCardName);
            LeaderTargets = GetLeaderTargets(exec.Targets, duel.MyPlayerNo);
            MethodInfo = GetMethodInfo(triggerMethodPool, Trigger);
            // Because this branch calls the low-quality routine directly instead of going through
            // Invoke, Reset must be called by hand to clear the fields set above.
            if (graphicsConfigQuery.Query() && graphicsConfigQuery.ConfigValue.Value == "True")
            {
                var shot = (PresentationShotBase)lowQualityDefault.Invoke(this, new object[] { exec });
                Reset();
                return DecorateMessages(shot, exec, duel);
            }
            return DecorateMessages(Invoke(exec), exec, duel);
        }

        /// <summary>
        /// Does not check the graphics setting itself; the list CreateShot calls it only after that
        /// check has already succeeded.
        /// </summary>
        private PresentationShotBase CreateLowQualityShot(TriggerExecution exec, Duel duel)
        {
            From = GetFromSlot(exec.SourceCardId, exec.LastPosition);
            Duel = duel;
            Targets = GetSlotTargets(exec.Targets);
            Trigger = GetTriggerPresentationData(exec.TriggerType, exec.SourceCardName);
            LeaderTargets = GetLeaderTargets(exec.Targets, duel.MyPlayerNo);
            MethodInfo = GetMethodInfo(triggerMethodPool, Trigger);
            var shot = (PresentationShotBase)lowQualityDefault.Invoke(this, new object[] { exec });
            Reset();
            return DecorateMessages(shot, exec, duel);
        }

        /// <summary>
        /// Shots come out in order: for each TriggerExecution, its pre-merge shots, then its
        /// trigger shot, then, when the routine is not an unrolled one, one shot per inner
        /// execution; any other execution gets one requested shot. For example, with [T(inner A,
        /// B), C] and a non-unrolled routine the result is T, A, B, C, with null shots left out.
        /// </summary>
        public List<PresentationShotBase> CreateShot(PresentationTriggerExecution pte, List<IExecution> executions, Duel duel)
        {
            Executions = executions;
            var trigger = GetTriggerPresentationData(pte.Trigger, pte.SourceCardName);
            var methodInfo = GetMethodInfo(triggerMethodPool, trigger);
            var shots = new List<PresentationShotBase>();
            // If the first trigger's data names no known routine, nothing at all is produced,
            // including for the non-trigger executions.
            if (methodInfo == null)
            {
                return shots;
            }

            if (graphicsConfigQuery.Query() && graphicsConfigQuery.ConfigValue.Value == "True")
            {
                // Only the first TriggerExecution is presented in low-quality mode, and the rest
                // of the list is ignored.
                var triggerExecution = FindTriggerExecutions(executions)[0];
                shots.AddIfNotNull(CreateLowQualityShot(triggerExecution, duel));
                return shots;
            }
            
            // A routine returning UnrolledShotBase is treated as presenting the inner executions
            // itself, so they are not requested one by one below.
            var isNotRequested = methodInfo.ReturnType != typeof(UnrolledShotBase);
            
            foreach (var exec in executions)
            {
                if (exec is TriggerExecution triggerExecution)
                {
                    // Removes matching condition executions from the trigger's inner list, so the
                    // inner requests below do not present them a second time.
                    var preMergeInnerExecutions = FindPreMergeInnerExecutions(triggerExecution.Executions);
                    foreach (var innerExec in preMergeInnerExecutions)
                    {
                        shots.AddIfNotNull(CreatePreMergeShot(innerExec, duel));
                    }
                    shots.AddIfNotNull(CreateTriggerShot(triggerExecution, duel));
                    if (isNotRequested)
                    {
                        shots.AddRange(RequestPresentationShots(triggerExecution.Executions, duel));
                    }
                }
                else
                {
                    shots.AddIfNotNull(RequestPresentationShot(exec, duel));
                }
            }
            Executions = null;
            return shots;
        }

        /// <summary>
        /// Returns null for missing data, the name "None", or a name absent from the pool; callers
        /// treat null as "no shot".
        /// </summary>
        private MethodInfo GetMethodInfo(Dictionary<string, MethodInfo> methodPool, TriggerPresentationData triggerPresData)
        {
            if (triggerPresData == null || triggerPresData.FunctionName == "None")
            {
                return null;
            }

            if (!methodPool.ContainsKey(triggerPresData.FunctionName))
            {
                return null;
            }
            
            return methodPool[triggerPresData.FunctionName];
        }
        
        /// <summary>
        /// Reset runs only after a normal return; if the routine throws, reflection wraps the
        /// exception in a TargetInvocationException and the shared fields are left set.
        /// </summary>
        private PresentationShotBase Invoke(object execution)
        {
            if (MethodInfo == null)
            {
                return null;
            }

            var result = (PresentationShotBase)MethodInfo.Invoke(this, new object[] { execution });
            Reset();
            return result;
        }

        private void Reset()
        {
            Duel = null;
            From = null;
            Targets = null;
            LeaderTargets = null;
            Trigger = null;
            MethodInfo = null;
        }

        private List<PresentationShotBase> RequestPresentationShots(List<IExecution> execs, Duel duel)
        {
            var shots = new List<PresentationShotBase>();
            foreach (var exec in execs)
            {
                shots.AddIfNotNull(RequestPresentationShot(exec, duel));
            }

            return shots;
        }

        /// <summary>
        /// Hands the execution to the general presentation factory through a query object; a failed
        /// query yields null, which AddIfNotNull then drops.
        /// </summary>
        private PresentationShotBase RequestPresentationShot(IExecution exec, Duel duel)
        {
            var query = new PresentationShotFactoryBase.QueryShot(exec, duel);
            return query.Query() ? query.Shot : null;
        }

        private List<ConditionTriggerExecution> FindPreMergeInnerExecutions(List<IExecution> innerExecutions)
        {
            // Picks only condition executions whose source card name equals one of the two names
            // given, and takes them out of the list.
            var innerExecs = PopExecutions<ConditionTriggerExecution>(innerExecutions, cte => cte.SourceCardName == "IronManBlackAndGoldArmorTonyStark" || cte.SourceCardName == "SpiderManSpiderPunkPeterParker");
            return innerExecs.ToList();
        }

        private PresentationShotBase CreatePreMergeShot(ConditionTriggerExecution cte, Duel duel)
        {
            var shot = RequestPresentationShot(cte, duel);
            if (shot == null)
            {
                return null;
            }
            
            var list = shot.GetMessages();
            var message = BattleLogFactory.Trigger(cte.SourceCardName, cte.Targets);
            // Prepends a battle-log message at time 0, so the log appears as the pre-merge shot
            // starts.
            list.Add(0f, new ShowBattleLog(message));
            return shot;
        }
        
        /// <summary>
        /// Runs in a fixed order: the event-card speech, then either the trigger's own battle log
        /// or the logs carried by its ShowTriggerBattleLogByIndex executions, and finally the end
        /// message placed at the shot's duration.
        /// </summary>
        private PresentationShotBase DecorateMessages(PresentationShotBase shot, TriggerExecution exec, Duel duel)
        {
            if (shot == null)
            {
                return null;
            }
            
            if (exec.TriggerType == TriggerType.EventCard)
            {
                var local = duel.GetCardOwner(exec.SourceCardId);
                InsertOnCompleteEventCardMessage(shot, local, duel.MyPlayerNo);
            }

            if (exec.HasBattleLog)
            {
                var type = exec.TriggerType;
                var targets = exec.Targets;
                InsertBattleLogMessage(shot, exec.SourceCardName, type, targets);
            }
            else if (HasExecution<ShowTriggerBattleLogByIndex>(exec.Executions))
            {
                InsertBattleLogMessagesByExecution(shot, exec, duel);
            }
            
            AppendTriggerShotEndMessage(shot);
            return shot;
        }

        /// <summary>
        /// Places the speech bubble on whichever leader owns the event card, and also sets a flag
        /// on the main module as a side effect.
        /// </summary>
        private void InsertOnCompleteEventCardMessage(PresentationShotBase shot, PlayerNo playerNo, PlayerNo myPlayerNo)
        {
            var speech = new Leader.LeaderNormalSpeech()
            {
                SpeechType = Leader.SpeechType.UsingActionCard,
                Duration = 3f,
                BubbleType = SpeechBubbleType.Talk,
            };
            speech.SpeechTarget = playerNo == myPlayerNo ? Leader.SpeechTarget.MyLeader : Leader.SpeechTarget.OpponentLeader;
            
            var msgs = shot.GetMessages();
            msgs.Add(0f, speech);
            DuelSceneMainModule.HasNoInputAfterActionCard = true;
        }
        
        private void InsertBattleLogMessage(PresentationShotBase shot, string actorName, TriggerType type, List<TargetInfo> targets)
        {
            // With the static import of TriggerType, this is a constant pattern test for the
            // LeaderSkill trigger type, which selects the leader-skill log wording.
            var message = type is LeaderSkill
                ? BattleLogFactory.LeaderSkill(actorName, targets)
                : BattleLogFactory.Trigger(actorName, targets);
            
            var msgs = shot.GetMessages();
            msgs.Add(0, new ShowBattleLog(message));
        }

        /// <summary>
        /// Copies every message, with its time key, from each ShowTriggerBattleLogByIndex
        /// execution's own shot into the trigger shot.
        /// </summary>
        private void InsertBattleLogMessagesByExecution(PresentationShotBase shot, TriggerExecution execution, Duel duel)
        {
            ShowTriggerBattleLogByIndex showNoticeByIndex = null;
            foreach (var exec in execution.Executions)
            {
                var notice = exec as ShowTriggerBattleLogByIndex;
                if (notice == null)
                {
                    continue;
                }
                showNoticeByIndex = notice;
            
                var showMsg = RequestPresentationShot(exec, duel);
                if (showMsg == null)
                {
                    continue;
                }

                var msgs = showMsg.GetMessages();
                foreach (var keyValue in msgs)
                {
                    var list = shot.GetMessages();
                    list.Add(keyValue.Key, keyValue.Value);
                }
            }

            // Only the last matching execution found is removed from the inner list; if there was
            // none, the argument is null.
            execution.Executions.Remove(showNoticeByIndex);
        }

        private void AppendTriggerShotEndMessage(PresentationShotBase shot)
        {
            var msgs = shot.GetMessages();
            // Keyed at the shot's Duration, so the end message fires when the shot's timeline
            // finishes.
            msgs.Add(shot.Duration, new TriggerShotEndMessage());
        }

        /// <summary>
        /// 인덱스로 슬롯 가져오기
        /// </summary>
        protected Slot GetFromSlot(int sourceCardId, Dictionary<int, SlotEnum> lastPosition)
        {
            // Returns null when the card id has no recorded last position.
            return lastPosition.ContainsKey(sourceCardId) ? BattlefieldModule.GetSlot(lastPosition[sourceCardId]) : null;
        }
 
        /// <summary>
        /// 인덱스로 슬롯 가져오기
        /// </summary>
        protected List<Slot> GetSlotTargets(List<TargetInfo> targets)
        {
            List<Slot> slots = new List<Slot>();
            foreach (var target in targets)
            {
                // Only Slot and Character targets are turned into slots, and those without a
                // SlotEnum are skipped; leader targets are handled by GetLeaderTargets.
                if (target.TargetType == TargetInfo.Type.Slot || target.TargetType == TargetInfo.Type.Character)
                {
                    if (target.SlotEnum == null)
                    {
                        continue;
                    }
                    slots.Add(BattlefieldModule.GetSlot(target.SlotEnum.Value));
                }
            }

            return slots;
        }
        
        /// <summary>
        /// 타겟 정보로 리더 가져오기
        /// </summary>
        protected List<Leader> GetLeaderTargets(List<TargetInfo> targets, PlayerNo myPlayerNo)
        {
            List<Leader> leaders = new List<Leader>();
            foreach (var target in targets)
            {
                // Adds one leader per Leader target, so two targets naming the same player produce
                // that leader twice.
                if (target.TargetType == TargetInfo.Type.Leader)
                {
                    leaders.Add(GetLeader(target.PlayerNo));
                }
            }

            return leaders;
        }

        protected Leader GetLeader(PlayerNo playerNo)
        {
            return BattlefieldModule.GetLeader(playerNo);
        }

        /// <summary>
        /// 실행 목록에서 TriggerExecution을 찾아 반환
        /// </summary>
        protected List<TriggerExecution> FindTriggerExecutions(List<IExecution> executions)
        {
            List<TriggerExecution> list = new List<TriggerExecution>();
            foreach (var execution in executions)
            {
                var te = execution as TriggerExecution;
                list.AddIfNotNull(te);
            }

            // Logs an error but still returns the empty list to the caller.
            if (list.Count == 0)
            {
                Debug.LogError("TriggerExecution이 executions 내에 없습니다.");
            }

            return list;
        }

        protected Trigger GetTriggerData(TriggerType triggerType, string name)
        {
            var cpd = CardDataRepository.GetCardPresentationData(name);
            return cpd?.GetTriggerData(triggerType);
        }

        /// <summary>
        /// Resolves in two steps, card presentation data to trigger data and then its presentation
        /// name to shared presentation data; null is returned if the card or its trigger type has
        /// no data.
        /// </summary>
        protected TriggerPresentationData GetTriggerPresentationData(TriggerType triggerType, string actorName)
        {
            Trigger topPriority = GetTriggerData(triggerType, actorName);
            if (topPriority == null)
            {
                return null;
            }
            return CardDataRepository.GetTriggerPresentationData(topPriority.GetPresentationName());
        }
        
        protected Slot GetCenterSlotOfLine(Slot slot)
        {
            var valueOfColumn = slot.SlotEnum.GetLine();
            // Index of the middle slot in a line: with 5 columns, CeilToInt(2.5) - 1 = 2; with 4
            // columns, CeilToInt(2) - 1 = 1, the left of the two middle slots.
            var column = Mathf.CeilToInt(EvtaRel.Duel.Battlefield.Column / 2f) - 1;
            var lineSlotEnumList = EvtaRel.Duel.Battlefield.GetLineSlotEnumList(valueOfColumn);
            return BattlefieldModule.GetSlot(lineSlotEnumList[column]);
        }

        /// <summary>
        /// origin단위로 정렬
        /// </summary>
        protected void SortSlotList(Slot origin, List<Slot> targets, SlotSortType type)
        {
            switch (type)
            {
                case SlotSortType.NearFromOrigin:
                    targets.Sort((x, y) =>
                    {
                        // Squared grid distance, so no square root is needed for the comparison;
                        // for origin (1,1) and slot (2,3) it is 1 + 4 = 5.
                        var squareDistanceX = Mathf.Pow(Mathf.Abs(origin.Column - x.Column), 2) + Mathf.Pow(Mathf.Abs(origin.Row - x.Row), 2);
                        var squareDistanceY = Mathf.Pow(Mathf.Abs(origin.Column - y.Column), 2) + Mathf.Pow(Mathf.Abs(origin.Row - y.Row), 2);
                        return squareDistanceX < squareDistanceY ? -1 : squareDistanceX > squareDistanceY ? 1 : 0;
                    });
                    break;
                case SlotSortType.FarFromOrigin:
                    targets.Sort((x, y) =>
                    {
                        var squareDistanceX = Mathf.Pow(Mathf.Abs(origin.Column - x.Column), 2) + Mathf.Pow(Mathf.Abs(origin.Row - x.Row), 2);
                        var squareDistanceY = Mathf.Pow(Mathf.Abs(origin.Column - y.Column), 2) + Mathf.Pow(Mathf.Abs(origin.Row - y.Row), 2);
                        // Same squared distance as above, but the comparison is reversed so that
                        // farther slots come first.
                        return squareDistanceX > squareDistanceY ? -1 : squareDistanceX < squareDistanceY ? 1 : 0;
                    });
                    break;
                case SlotSortType.ClockWiseAroundOrigin:
                    // The angle from world forward (+z) is measured in 0 to 360 degrees.
                    // Cross(forward, v).y equals v.x, so slots with x >= 0 keep the Acos angle and
                    // the rest get 360 minus it. For example, +x gives 90 and -x gives 270, so the
                    // order turns from forward toward +x first.
                    float GetAngleFromZAxis(Slot toSlot)
                    {
                        var fromPosition = origin.transform.position;
                        var toPosition = toSlot.transform.position;
                        var relativeVec = toPosition - fromPosition;
                        var angle = Mathf.Acos(Vector3.Dot(Vector3.forward, relativeVec.normalized)) * Mathf.Rad2Deg;
                        Vector3 rotation = Vector3.Cross(Vector3.forward, relativeVec.normalized);
                        Vector3 convertedRotation = rotation.normalized;
                        return convertedRotation.y >= 0 ? angle : 360 - angle;
                    }

                    targets.Sort((x, y) =>
                    {
                        var xAngle = GetAngleFromZAxis(x);
                        var yAngle = GetAngleFromZAxis(y);

                        return xAngle < yAngle ? -1 : xAngle > yAngle ? 1 : 0;
                    });
                    break;
                case SlotSortType.NearFromOriginColumn:
                    targets.Sort((x, y) =>
                    {
                        var columnDistanceX = Mathf.Abs(origin.Column - x.Column);
                        var columnDistanceY = Mathf.Abs(origin.Column - y.Column);
                        return columnDistanceX < columnDistanceY ? -1 : columnDistanceX > columnDistanceY ? 1 : 0;
                    });
                    break;
                case SlotSortType.NearFromOriginRow:
                    targets.Sort((x, y) =>
                    {
                        var rowDistanceX = Mathf.Abs(origin.Row - x.Row);
                        var rowDistanceY = Mathf.Abs(origin.Row - y.Row);
                        return rowDistanceX < rowDistanceY ? -1 : rowDistanceX > rowDistanceY ? 1 : 0;
                    });
                    break;
                case SlotSortType.Column:
                    // Sorts in ascending column order; the nested ternary returns 0 when equal, 1
                    // when greater, and -1 when less.
                    targets.Sort((x, y) => x.Column >= y.Column ? x.Column <= y.Column ? 0 : 1 : -1);
                    break;
                case SlotSortType.Row:
                    // Sorts in ascending row order, using the same comparison as the column case.
                    targets.Sort((x, y) => x.Row >= y.Row ? x.Row <= y.Row ? 0 : 1 : -1);
                    break;
            }
        }

        /// <summary>
        /// 리스트에서 일치하는 실행 블록을 찾는다.
        /// </summary>
        protected T FindExecution<T>(List<IExecution> executions) where T : class, IExecution
        {
            // Returns the first execution of type T, or null when none matches.
            T findExecution = null;
            foreach (var execution in executions)
            {
                findExecution = execution as T;
                if (findExecution != null)
                {
                    break;
                }
            }

            return findExecution;
        }
        
        protected List<T> FindExecutions<T>(List<IExecution> executions) where T : class, IExecution
        {
            var findExecutions = new List<T>();
            foreach (var execution in executions)
            {
                var findExecution = execution as T;
                if (findExecution != null)
                {
                    findExecutions.Add(findExecution);
                }
            }

            return findExecutions;
        }

        /// <summary>
        /// Removes only the first match; when there is none, null is returned.
        /// </summary>
        protected T PopExecution<T>(List<IExecution> executions) where T : class, IExecution
        {
            var execution = FindExecution<T>(executions);
            executions.Remove(execution);
            return execution;
        }
        
        protected List<T> PopExecutions<T>(List<IExecution> executions) where T : class, IExecution
        {
            var list = FindExecutions<T>(executions);
            foreach (var exec in list)
            {
                executions.Remove(exec);
            }
            return list;
        }
        
        /// <summary>
        /// Iterates a separate list from FindExecutions, so removing items from executions does not
        /// disturb the enumeration.
        /// </summary>
        protected List<T> PopExecutions<T>(List<IExecution> executions, Predicate<T> match) where T : class, IExecution
        {
            var matchIExecList = new List<T>();
            foreach (var exec in FindExecutions<T>(executions))
            {
                if (match(exec))
                {
                    executions.Remove(exec);
                    matchIExecList.Add(exec);
                }
            }
            return matchIExecList;
        }
        
        private bool HasExecution<T>(List<IExecution> executions) where T : class, IExecution
        {
            return FindExecution<T>(executions) != null;
        }
        
        /// <summary>
        /// Looks only among the hand module's card objects; returns null when the id is not found
        /// there.
        /// </summary>
        protected Transform FindCardTransform(int cardID)
        {
            var obj = MyPlayerHandModule.GetCardObject(cardID);
            return obj != null ? obj.transform : null;
        }
        
        /// <summary>
        /// Ids with no card object are skipped, so the result can be shorter than the input.
        /// </summary>
        protected List<Transform> FindCardTransform(List<int> cardIDList)
        {
            var cards = new List<Transform>();
            foreach (var cardID in cardIDList)
            {
                var card = FindCardTransform(cardID);
                if (card != null)
                {
                    cards.Add(card.transform);
                }
            }
            return cards;
        }
    }
}
