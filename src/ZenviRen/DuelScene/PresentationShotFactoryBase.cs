/*
 * Builds a presentation shot for a duel execution by answering QueryShot. The constructor finds
 * the concrete factory's [Shot] methods and indexes them by execution type. The handler picks the
 * method matching the execution's runtime type, invokes it with the execution and duel, and writes
 * the result back into the query.
 */
using Melvezo;
using System;
using System.Collections.Generic;
using System.Reflection;
using Module = Melvezo.Module;
using System.Runtime.CompilerServices;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using JetBrains.Annotations;

namespace ZenviRen.DuelScene
{
    public class PresentationShotFactoryBase : Module
    {
        /// <summary>
        /// Query carrying the execution and duel in, and the built shot back out through Shot.
        /// </summary>
        public class QueryShot : QueryBase
        {
            public readonly IExecution Execution;
            public readonly EvtaRel.Duel.Duel Duel;
            [QueryReply] public PresentationShotBase Shot;

            public QueryShot(IExecution execution, EvtaRel.Duel.Duel duel)
            {
                Execution = execution;
                Duel = duel;
            }
        }

        [Injection] protected BattlefieldModule BattlefieldModule;
        [Injection] protected CombatShotFactory CombatShotFactory;
        /// <summary>
        /// Maps an execution type to its builder method: the factory's [Shot] methods, by their
        /// first parameter's type.
        /// </summary>
        private readonly Dictionary<Type, MethodInfo> methodPool = new Dictionary<Type, MethodInfo>();

        public PresentationShotFactoryBase()
        {
            // Only non-public instance methods declared on the most-derived type are scanned. Each
            // [Shot] method needs at least one parameter. Two methods with the same first
            // parameter type leave only the later-enumerated one.
            foreach (var method in GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                if (method.GetAttribute<ShotAttribute>(false) != null)
                    methodPool[method.GetParameters()[0].ParameterType] = method;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private bool OnHandle(QueryShot query)
        {
            PresentationShotBase shot = CreateShot(query.Execution, query.Duel);
            query.Shot = shot;
            // False when no builder matched or the builder returned null.
            return shot != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private PresentationShotBase CreateShot(IExecution execution, EvtaRel.Duel.Duel duel)
        {
            MethodInfo method;
            // The match is on the exact runtime type, so a subclass of a registered execution type
            // finds nothing and yields null.
            if (!methodPool.TryGetValue(execution.GetType(), out method))
            {
                return null;
            }

            // The builder must accept (execution, duel) in that order; exceptions it throws
            // surface wrapped in TargetInvocationException.
            PresentationShotBase result = (PresentationShotBase)method.Invoke(this, new object[] { execution, duel });

            return result;
        }
    }

    [MeansImplicitUse]
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class ShotAttribute : Attribute
    {
        public string Filter;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ShotAttribute(string filter = null)
        {
            Filter = filter;
        }

        /// <summary>
        /// What the routine's shot presents itself (TriggerShotFactory).
        /// </summary>
        public RequiredExecutionType[] RequiredExecutionTypes = new RequiredExecutionType[0];

        /// <summary>
        /// Orders routines that share an execution; lower runs first.
        /// </summary>
        public int Order;

        public ShotAttribute(params RequiredExecutionType[] requiredExecutionTypes)
        {
            RequiredExecutionTypes = requiredExecutionTypes;
        }
    }
}
