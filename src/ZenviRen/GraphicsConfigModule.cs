/*
 * Stores every graphics setting as a string keyed by ConfigType, applies one of three quality
 * presets, and serves the settings through set messages, queries and change broadcasts. On
 * registration it reads the saved quality from PlayerPrefs, caps it to normal on low-memory iOS
 * devices and applies that preset. Each preset writes Quality straight into the table and routes
 * every other setting through SetConfigValue, which stores it and broadcasts the change. This
 * module's broadcast handler reacts to Quality and QualityLimit. Update drives a shader time
 * vector and, in high quality, watches the frame rate and falls back to normal when it is too low.
 */
using Melvezo;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen
{
    public class GraphicsConfigModule : Module
    {
        public enum ConfigType
        {
            //그래픽 옵션 분류 - 세 단계 프리셋 + 각각 세분화된 옵션
            Quality,
            QualityLimit,
            Gyro,
            CardViewDetailReflection,
            CameraBloom,
            LeaderScaling,
            CharacterScaling,
            HandGlowing,
            BattlefieldEffect,
            EmissionRate,
            BurstRate,
            UseParticleMinimum,
            BattlefieldBackgroundMotion,
            UseHQTexture,
            NoFX,
            /// <summary>
            /// NoFX already takes 14 implicitly, so the explicit 15 matches the position
            /// EffectPolishing would get anyway.
            /// </summary>
            EffectPolishing = 15,
        }

        //그래픽 품질 관련 옵션에 대한 Enum - 낮음 품질, 보통 품질, 높은 품질
        public enum QualityOption
        {
            /// <summary>
            /// The numeric order matters: OnRegistered uses "greater than NormalQuality" to detect
            /// HighQuality, because only 10 exceeds 0.
            /// </summary>
            LowQuality = -10,
            NormalQuality = 0,
            HighQuality = 10,
        }

        public class ConfigValue
        {
            public readonly string Value;

            /// <summary>
            /// This constructor leaves Value null; the extension methods below fall back to their
            /// defaults when Value is null.
            /// </summary>
            ConfigValue() { }

            public ConfigValue(string value)
            {
                // A null string is stored as empty, so the public constructor never yields a null
                // Value.
                Value = value ?? string.Empty;
            }
        }

        public class GraphicsConfigSetMessage : MessageBase
        {
            public ConfigType ConfigType;
            public ConfigValue ConfigValue;
        }

        public class GraphicsConfigQuery : QueryBase
        {
            public ConfigType ConfigType;
            /// <summary>
            /// OnQuery fills this field through the out parameter of GetConfigValue; it stays null
            /// when the key is absent.
            /// </summary>
            [QueryReply]
            public ConfigValue ConfigValue;
        }

        public class GraphicsConfigChangedBroadcast : MessageBase
        {
            public ConfigType ConfigType;
            public ConfigValue ConfigValue;
        }

        /// <summary>
        /// Running time in seconds for the shader vector, reset to zero on scene load start, scene
        /// load completion and focus.
        /// </summary>
        private double timeFixed = 0;

        private Dictionary<ConfigType, ConfigValue> Configs = new Dictionary<ConfigType, ConfigValue>();

        /// <summary>
        /// Only true while in high quality; it enables the frame-rate fallback in Update.
        /// </summary>
        private bool checkFrameCountPerSecond = false;
        private int frameCount = 0;
        private double frameDeltaSeconds = 0;

        [Injection]
        private CardViewImageRenderModule cardViewImageRenderModule;

        public override void OnRegistered()
        {
            //그래픽 품질 저장 처리(PlayerPrefs)
            var savedOption = PlayerPrefs.GetInt("GraphicQualityOption");
            // PlayerPrefs.GetInt returns 0 for a missing key, which is NormalQuality, so a missing
            // key yields normal. Only a stored value outside the three members, such as 5, falls
            // back to HighQuality.
            var lastOption = Enum.IsDefined(typeof(QualityOption), savedOption)
                ? (QualityOption)savedOption
                : QualityOption.HighQuality;

            // systemMemorySize is in megabytes, so this applies to iOS devices with less than 1536
            // MB.
            if (UnityPlatform.IsForIOS && SystemInfo.systemMemorySize < 1536)
            {
                if (lastOption > QualityOption.NormalQuality)
                    lastOption = QualityOption.NormalQuality;

                var message = new ZenviRen.UI.Modal.ModalModule.SetBlockQualityOptionControl()
                {
                    Value = true,
                };

                // The message is dispatched only on these devices, with Value set to true.
                message.Dispatch();
            }

            SetQuality(lastOption);
        }

        //쉐이더 관련 처리
        public override void Update()
        {
            var deltaTime = Time.deltaTime;
            timeFixed += deltaTime;

            // Components are t/20, t, 2t and 3t. For example, with timeFixed at 10 the vector is
            // (0.5, 10, 20, 30).
            var shaderTime = new Vector4(
                (float)(timeFixed / 20),
                (float)timeFixed,
                (float)(timeFixed * 2),
                (float)(timeFixed * 3)
            );

            Shader.SetGlobalVector("_TimeFixed", shaderTime);

            // Frames rendered while the card view render module is busy add to neither the frame
            // count nor the elapsed time, so they do not lower the measured rate.
            if (checkFrameCountPerSecond && !cardViewImageRenderModule.IsBusy())
            {
                ++frameCount;
                frameDeltaSeconds += deltaTime;

                // The average is taken over a window of just over seven seconds. For example, 200
                // frames in 7.1 s give about 28.2 fps, which is below 30, so the game drops to
                // normal quality.
                if (frameDeltaSeconds > 7)
                {
                    if (GraphicsConfig.IsHighQuality)
                    {
                        if (frameCount / frameDeltaSeconds < 30)
                        {
                            // This calls the preset directly, not SetQuality, so the effect pool
                            // is not unloaded here. The preset also clears
                            // checkFrameCountPerSecond, which stops further checks.
                            SetAsNormalQuality();
                        }
                    }

                    frameCount = 0;
                    frameDeltaSeconds = 0;
                }
            }
        }

        [Handler]
        private void OnHandle(MVSceneLoadModule.LoadStarted msg)
        {
            frameCount = 0;
            frameDeltaSeconds = 0;

            checkFrameCountPerSecond = false;

            timeFixed = 0;
        }

        [Handler]
        private void OnHandle(MVSceneLoadModule.LoadCompleted msg)
        {
            frameCount = 0;
            frameDeltaSeconds = 0;

            // Sampling resumes only if high quality is active after the load.
            checkFrameCountPerSecond = GraphicsConfig.IsHighQuality;

            timeFixed = 0;
        }

        [Handler]
        private void OnHandle(InitialExecution.Focused msg)
        {
            frameCount = 0;
            frameDeltaSeconds = 0;

            // The counters are reset but checkFrameCountPerSecond is left as it is, so sampling
            // continues from a fresh window after focus returns.
            timeFixed = 0;
        }

        //조건/설정 관련 처리

        private void SetConfigValue(ConfigType configType, ConfigValue configValue)
        {
            // A null value is rejected: nothing is stored and no broadcast is sent.
            if (configValue is null)
            {
                Debug.LogWarning(configType + " 을 null로 설정하려 했습니다.");
                return;
            }

            if (configType == ConfigType.CameraBloom)
            {
                // Bloom is applied to the camera before the value is stored. SetCameraBloom writes
                // its own entry, and the next line then replaces it with the caller's object.
                SetCameraBloom(configValue.GetValueBool());
            }

            Configs[configType] = configValue;

            // The broadcast is dispatched after storing, so a query made while handling it already
            // sees the new value.
            new GraphicsConfigChangedBroadcast()
            {
                ConfigType = configType,
                ConfigValue = configValue
            }.Dispatch();
        }

        private bool GetConfigValue(ConfigType configType, out ConfigValue configValue)
        {
            // On a miss, configValue is null and the caller gets false.
            if (!Configs.TryGetValue(configType, out configValue))
            {
                Debug.LogWarning("존재하지 않는 GraphicsConfig Key를 얻어오려 했습니다. : " + configType);
                return false;
            }

            return true;
        }
        //그래픽 품질 - 보통, 낮음, 높은 품질별 각각의 품질에 대한 설정 변경
        private void SetQuality(QualityOption qualityOption)
        {
            switch (qualityOption)
            {
                case QualityOption.NormalQuality:
                    SetAsNormalQuality();
                    break;
                case QualityOption.HighQuality:
                    SetAsHighQuality();
                    break;
                // Only LowQuality reaches a preset here. Any other undefined value, for example
                // (QualityOption)5 from parsing "5", applies no preset but still unloads the
                // effect pool.
                default:
                    if (qualityOption == QualityOption.LowQuality)
                        SetAsLowQuality();
                    break;
            }

            //이펙트 설정 PoolChange
            EffectPrefabPool.UnloadAll();

            Debug.Log("Current Graphics Quality Setting: " + qualityOption);
        }

        //낮은 품질 설정하기
        private void SetAsLowQuality()
        {
            // Quality is written straight into the table instead of through SetConfigValue, so no
            // Quality broadcast is sent. The broadcast handler's Quality case would call
            // SetQuality and apply the preset again.
            Configs[ConfigType.Quality] = new ConfigValue(QualityOption.LowQuality.ToString());

            // QualityLimit is broadcast like the other settings, and the broadcast handler passes
            // it to EffectQualityLevelRepository.
            SetConfigValue(ConfigType.QualityLimit, new ConfigValue(0.ToString()));

            SetConfigValue(ConfigType.EmissionRate, new ConfigValue(0.0f.ToString()));
            SetConfigValue(ConfigType.BurstRate, new ConfigValue(0.0f.ToString()));
            SetConfigValue(ConfigType.UseParticleMinimum, new ConfigValue(false.ToString()));

            SetConfigValue(ConfigType.Gyro, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.CardViewDetailReflection, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.LeaderScaling, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.CharacterScaling, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.HandGlowing, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.CameraBloom, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.BattlefieldEffect, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.BattlefieldBackgroundMotion, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.UseHQTexture, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.EffectPolishing, new ConfigValue(true.ToString()));
            SetConfigValue(ConfigType.NoFX, new ConfigValue(true.ToString()));

            // Low and normal both cap the frame rate at 30; only high uses 60.
            SetTargetFPS(true);

            checkFrameCountPerSecond = false;
        }

        //보통 품질 설정하기
        private void SetAsNormalQuality()
        {
            Configs[ConfigType.Quality] = new ConfigValue(QualityOption.NormalQuality.ToString());

            SetConfigValue(ConfigType.QualityLimit, new ConfigValue(0.ToString()));

            // Literal strings with a dot parse the same in every culture, because GetValueFloat
            // tries the invariant culture first.
            SetConfigValue(ConfigType.EmissionRate, new ConfigValue("1.0"));
            SetConfigValue(ConfigType.BurstRate, new ConfigValue("0.1"));
            SetConfigValue(ConfigType.UseParticleMinimum, new ConfigValue(true.ToString()));

            SetConfigValue(ConfigType.Gyro, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.CardViewDetailReflection, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.LeaderScaling, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.CharacterScaling, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.HandGlowing, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.CameraBloom, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.BattlefieldEffect, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.BattlefieldBackgroundMotion, new ConfigValue(true.ToString()));

            SetConfigValue(ConfigType.UseHQTexture, new ConfigValue(true.ToString()));
            SetConfigValue(ConfigType.EffectPolishing, new ConfigValue(true.ToString()));
            SetConfigValue(ConfigType.NoFX, new ConfigValue(false.ToString()));

            SetTargetFPS(true);

            checkFrameCountPerSecond = false;
        }

        //높은 품질 설정하기
        private void SetAsHighQuality()
        {
            Configs[ConfigType.Quality] = new ConfigValue(QualityOption.HighQuality.ToString());

            SetConfigValue(ConfigType.QualityLimit, new ConfigValue(10.ToString()));

            SetConfigValue(ConfigType.EmissionRate, new ConfigValue("1.0"));
            SetConfigValue(ConfigType.BurstRate, new ConfigValue("1.0"));

            SetConfigValue(ConfigType.UseParticleMinimum, new ConfigValue(true.ToString()));

            SetConfigValue(ConfigType.Gyro, new ConfigValue(true.ToString()));
            SetConfigValue(ConfigType.CardViewDetailReflection, new ConfigValue(true.ToString()));
            SetConfigValue(ConfigType.LeaderScaling, new ConfigValue(true.ToString()));
            SetConfigValue(ConfigType.CharacterScaling, new ConfigValue(true.ToString()));
            SetConfigValue(ConfigType.HandGlowing, new ConfigValue(true.ToString()));
            SetConfigValue(ConfigType.CameraBloom, new ConfigValue(true.ToString()));
            SetConfigValue(ConfigType.BattlefieldEffect, new ConfigValue(true.ToString()));
            SetConfigValue(ConfigType.BattlefieldBackgroundMotion, new ConfigValue(true.ToString()));

            SetConfigValue(ConfigType.UseHQTexture, new ConfigValue(true.ToString()));
            SetConfigValue(ConfigType.EffectPolishing, new ConfigValue(false.ToString()));
            SetConfigValue(ConfigType.NoFX, new ConfigValue(false.ToString()));

            SetTargetFPS(false);

            checkFrameCountPerSecond = true;
        }

        /// <summary>
        /// When isLimited is true, the target frame rate is set to 30; otherwise it is set to 60.
        /// </summary>
        private void SetTargetFPS(bool isLimited)
        {
            if (isLimited)
            {
                Application.targetFrameRate = 30;
            }
            else
            {
                Application.targetFrameRate = 60;
            }
        }

        private void SetCameraBloom(bool isEnable)
        {
            var cameraMain = Camera.main;
            if (cameraMain != null)
            {
                // If there is no main camera or it has no FxPro component, only the stored value
                // changes.
                var effectFrustumPro = cameraMain.GetComponent<FxPro>();
                if (effectFrustumPro != null)
                {
                    // The enabled flag is written only when it differs from the requested state.
                    if (effectFrustumPro.enabled != isEnable)
                    {
                        effectFrustumPro.enabled = isEnable;
                    }
                }
            }

            Configs[ConfigType.CameraBloom] = new ConfigValue(isEnable.ToString());
        }

        [Handler]
        private void OnMessage(GraphicsConfigSetMessage msg)
        {
            SetConfigValue(msg.ConfigType, msg.ConfigValue);
        }

        [Handler]
        private bool OnQuery(GraphicsConfigQuery query)
        {
            // The query's reply field is filled directly. The returned bool reports whether the
            // key exists.
            return GetConfigValue(query.ConfigType, out query.ConfigValue);
        }

        [Handler]
        private void OnMessage(GraphicsConfigChangedBroadcast msg)
        {
            switch (msg.ConfigType)
            {
                case ConfigType.Quality:
                   //그래픽 품질 관련 숫자 - 낮음(-10) 보통(0) 높음(10)을 Enum에서 불러오기.
                    var quality = msg.ConfigValue.GetValueQualityOption();
                    SetQuality(quality);
                    break;

                case ConfigType.QualityLimit:
                    // Presets send "0" or "10". An unparsable string becomes 0 through
                    // GetValueInt.
                    EffectQualityLevelRepository.QualityLimit = msg.ConfigValue.GetValueInt();
                    break;
            }
        }
    }

    //그래픽 품질 관련 옵션 메세지 전송 String으로 설정 - 낮음(-10) 보통(0) 높음(10)
    public static class GraphicsConfigValueExtMethod
    {
        public static float GetValueFloat(this GraphicsConfigModule.ConfigValue configValue)
        {
            if (configValue is null)
                return 1.0f;

            // The invariant parse handles "0.1". A comma decimal such as "0,5" fails it, because
            // NumberStyles.Float excludes thousands separators. The value then goes to the
            // current-culture parse, which reads it as 0.5 in cultures that use a comma.
            if (!float.TryParse(configValue.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float value)
                && !float.TryParse(configValue.Value, out value))
                return 1.0f;

            return value;
        }

        public static int GetValueInt(this GraphicsConfigModule.ConfigValue configValue)
        {
            if (configValue is null)
                return 0;

            // A null configValue or an unparsable value such as "1.0" yields 0.
            if (!int.TryParse(configValue.Value, out int value))
                return 0;

            return value;
        }

        public static bool GetValueBool(this GraphicsConfigModule.ConfigValue configValue)
        {
            if (configValue is null)
                return true;

            // bool.ToString gives "True" or "False", and TryParse accepts either case. A null
            // value or unparsable text yields true.
            if (!bool.TryParse(configValue.Value, out bool value))
                return true;

            return value;
        }

        //그래픽 품질 관련 옵션 메세지 전송 String으로 설정 - 낮음(-10) 보통(0) 높음(10)
        public static GraphicsConfigModule.QualityOption GetValueQualityOption(this GraphicsConfigModule.ConfigValue configValue)
        {
            try
            {
                // Enum.Parse accepts member names such as "HighQuality" and numeric strings such
                // as "-10". An undefined number such as "5" parses without throwing and is
                // returned as is.
                return (GraphicsConfigModule.QualityOption)Enum.Parse(typeof(GraphicsConfigModule.QualityOption), configValue.Value);
            }
            catch
            {
                // Reached when Value is null or empty, when configValue is null, or when the text
                // is neither a member name nor a number; the result is HighQuality.
                return GraphicsConfigModule.QualityOption.HighQuality;
            }
        }
    }
}
