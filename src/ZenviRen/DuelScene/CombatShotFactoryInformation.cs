/*
 * Lists the names of the non-public instance methods declared directly on CombatShotFactory that
 * carry [Shot]. It uses the same reflection filter the base factory's constructor applies to its
 * runtime type when filling the shot pool.
 */
using Melvezo;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public static class CombatShotFactoryInformation
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<string> GetFunctionList()
        {
            // Inherited methods are excluded by DeclaredOnly, and the list order follows
            // GetMethods, which is not guaranteed.
            var methodInfos = typeof(CombatShotFactory).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            var functionList = new List<string>();
            
            foreach (var methodInfo in methodInfos)
            {
                var attribute = methodInfo.GetAttribute<ShotAttribute>(false);
                if (attribute == null) continue;
                var functionName = methodInfo.Name;
                functionList.Add(functionName);
            }

            return functionList;
        }
    }
}
