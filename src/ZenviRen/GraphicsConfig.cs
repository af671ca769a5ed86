/*
 * Static entry point for reading and writing graphics settings kept by GraphicsConfigModule. Reads
 * build a GraphicsConfigQuery each time and fall back to an empty ConfigValue outside play mode or
 * when the query fails. Writes wrap the type and value in a GraphicsConfigSetMessage and dispatch
 * it, with no play-mode check. The quality properties are shorthands: each call runs a fresh
 * Quality query and compares the resulting QualityOption.
 */
using System;
using Melvezo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using System.Runtime.CompilerServices;

namespace ZenviRen
{
    public static class GraphicsConfig
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static GraphicsConfigModule.ConfigValue GetConfigValue(GraphicsConfigModule.ConfigType configType)
        {
            // In edit mode the query is never attempted. Callers get an empty-string ConfigValue,
            // the same result as a failed query, so the two cases cannot be told apart.
            if (false == Application.isPlaying)
            {
                return new GraphicsConfigModule.ConfigValue(string.Empty);
            }
                
            return QueryAndGetValue(configType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static GraphicsConfigModule.ConfigValue QueryAndGetValue(GraphicsConfigModule.ConfigType configType)
        {
            GraphicsConfigModule.GraphicsConfigQuery query =
                new GraphicsConfigModule.GraphicsConfigQuery();
            query.ConfigType = configType;

            // Query() reports success as a bool. ConfigValue is read only after it returns true.
            bool querySuccess = query.Query();

            if (false == querySuccess)
            {
                Debug.LogWarning("GetGraphicsConfig Query Failed");
                // On failure a warning is logged every time, so frequent reads of the quality
                // properties can flood the log while the query keeps failing.
                return new GraphicsConfigModule.ConfigValue(string.Empty);
            }

            return query.ConfigValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetConfigValue(
            GraphicsConfigModule.ConfigType configType, 
            string configValue)
        {
            // This overload only wraps the raw string in a ConfigValue. It behaves the same as the
            // overload that takes a ConfigValue directly.
            GraphicsConfigModule.GraphicsConfigSetMessage msg = new GraphicsConfigModule.GraphicsConfigSetMessage();
            
            msg.ConfigType = configType;
            msg.ConfigValue = new GraphicsConfigModule.ConfigValue(configValue);
            
            // Dispatch is called even outside play mode, unlike GetConfigValue.
            msg.Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetConfigValue(
            GraphicsConfigModule.ConfigType configType,
            GraphicsConfigModule.ConfigValue configValue)
        {
            GraphicsConfigModule.GraphicsConfigSetMessage msg = new GraphicsConfigModule.GraphicsConfigSetMessage();
            msg.ConfigType = configType;
            msg.ConfigValue = configValue;
            msg.Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GraphicsConfigModuleEnabled()
        {
            // True when GameSystem can find a GraphicsConfigModule instance. Use this to learn
            // whether reads can succeed at all.
            return Melvezo.GameSystem.FindModule<GraphicsConfigModule>() != null;
        }

        public static bool IsNormalQuality
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // These quality properties are not cached. Each read goes through GetConfigValue
                // and a new query.
                GraphicsConfigModule.QualityOption qualityOption =
                    GetConfigValue(GraphicsConfigModule.ConfigType.Quality).GetValueQualityOption();
                
                return qualityOption == GraphicsConfigModule.QualityOption.NormalQuality;
            }
        }

        public static bool IsLowQuality
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                GraphicsConfigModule.QualityOption qualityOption =
                    GetConfigValue(GraphicsConfigModule.ConfigType.Quality).GetValueQualityOption();
                
                return qualityOption == GraphicsConfigModule.QualityOption.LowQuality;
            }
        }

        public static bool IsHighQuality
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                GraphicsConfigModule.QualityOption qualityOption =
                    GetConfigValue(GraphicsConfigModule.ConfigType.Quality).GetValueQualityOption();
                
                return qualityOption == GraphicsConfigModule.QualityOption.HighQuality;
            }
        }

        public static bool BelowNormalQuality
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                GraphicsConfigModule.QualityOption qualityOption =
                    GetConfigValue(GraphicsConfigModule.ConfigType.Quality).GetValueQualityOption();
                
                // This uses <= on the enum, so it is true for NormalQuality itself and for every
                // option ordered below it. The result therefore depends on QualityOption's
                // declared order.
                return qualityOption <= GraphicsConfigModule.QualityOption.NormalQuality;
            }
        }

        public static bool AboveNormalQuality
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                GraphicsConfigModule.QualityOption qualityOption =
                    GetConfigValue(GraphicsConfigModule.ConfigType.Quality).GetValueQualityOption();
                
                // Strictly greater, so NormalQuality is excluded here. It is the exact complement
                // of BelowNormalQuality.
                return qualityOption > GraphicsConfigModule.QualityOption.NormalQuality;
            }
        }
    }
}
