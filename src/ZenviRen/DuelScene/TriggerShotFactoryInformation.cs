/*
 * Uses reflection to collect the names of TriggerShotFactory's own non-public instance methods
 * that carry a ShotAttribute, and returns them as a list of strings.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Melvezo;

namespace ZenviRen.DuelScene
{
    public static class TriggerShotFactoryInformation
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<string> GetFunctionList()
        {
            // These flags leave out public, static and inherited methods, so only non-public
            // instance methods declared on TriggerShotFactory itself are listed.
            MethodInfo[] methods = typeof(TriggerShotFactory).GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic);
            var functionNameList = new List<string>();
            foreach (MethodInfo method in methods)
            {
                ShotAttribute attribute = method.GetAttribute<ShotAttribute>(false);
                if (attribute == null) continue;

                functionNameList.Add(method.Name);
            }

            return functionNameList;
        }
    }
}
