/*
 * Scales the particle systems under an effect according to graphics settings, and can undo that
 * scaling. Awake snapshots each system's active state, max particles, constant emission rate and
 * bursts. Process runs on every enable and after the effect-polishing setting changes: it reads
 * the multipliers, turns off systems the quality repository rejects, and multiplies emission,
 * bursts and particle caps. Scaling starts from the current values, so the snapshot is written
 * back first to keep repeated runs from compounding. The component registers with GameSystem in
 * Awake and unregisters in OnDestroy.
 */
using System.Runtime.CompilerServices;
using Melvezo;
using ZenviRen.CommonTools;
using UnityEngine;
using UnityEngine.Serialization;

namespace ZenviRen.DuelScene
{
    [DisallowMultipleComponent]
    public partial class EffectPolisherProcessor : MonoBehaviour
    {
        /// <summary>
        /// Per-system values captured once in Awake, indexed in step with particleSystems. The
        /// RollBack methods restore them, and PolishEmissions uses them to tell which counts were
        /// originally zero.
        /// </summary>
        private struct OriginalProperty
        {
            public bool ActiveState;
            public int MaxParticles;
            public float EmissionRate;
            public ParticleSystem.Burst[] Bursts;
        }

        /// <summary>
        /// Floors for the emission and burst multipliers when particle minimum is on.
        /// </summary>
        public float MinimumEmissionRateMultiplier = 0.5f;
        public float MinimumBurstMultiplier = 0.5f;
        /// <summary>
        /// Includes systems on inactive children, so the snapshot and the scaling cover those too.
        /// </summary>
        private ParticleSystem[] particleSystems;
        private OriginalProperty[] prevEffectProperties;
        /// <summary>
        /// Last multipliers computed by Process; PolishEmissions receives them as parameters of the
        /// same name.
        /// </summary>
        private float emissionRateMultiplier = 1f;
        private float burstMultiplier = 1f;

        #region unity-callback

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Awake()
        {
            particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>(true);

            prevEffectProperties = new OriginalProperty[particleSystems.Length];
            for (int i = 0; i < particleSystems.Length; i++)
            {
                var psItem = particleSystems[i];
                var emission = psItem.emission;
                prevEffectProperties[i].ActiveState = psItem.GetActiveSelf();
                prevEffectProperties[i].MaxParticles = psItem.main.maxParticles;
                // Only the constant part of rateOverTime is recorded, so a curve-based rate comes
                // back from rollback as a plain constant.
                prevEffectProperties[i].EmissionRate = emission.rateOverTime.constant;
                prevEffectProperties[i].Bursts = new ParticleSystem.Burst[emission.burstCount];
                emission.GetBursts(prevEffectProperties[i].Bursts);
            }

            GameSystem.RegisterObject(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnEnable()
        {
            // Rolling back first matters because PolishEmissions multiplies whatever is current:
            // enabling twice at 0.5 without it would leave the rate at 0.25 of the original.
            RollBackEmissions();
            Process();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnDestroy()
        {
            GameSystem.UnregisterObject(this);
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Process(bool forceUseParticleMinimum = false)
        {
            // With effect polishing off, nothing is touched and the values stay as last restored
            // or applied.
            if (GraphicsConfigValueExtMethod.GetValueBool(GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.EffectPolishing)))
            {
                var useParticleMinimum = forceUseParticleMinimum || GraphicsConfigValueExtMethod.GetValueBool(GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.UseParticleMinimum));

                emissionRateMultiplier = GraphicsConfigValueExtMethod.GetValueFloat(GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.EmissionRate));
                // With the minimum on, the multiplier cannot go below the floor: a configured 0.2
                // becomes 0.5, while without the minimum 0.2 stays 0.2.
                emissionRateMultiplier = (useParticleMinimum) ? Mathf.Max(emissionRateMultiplier, MinimumEmissionRateMultiplier) : emissionRateMultiplier;

                burstMultiplier = GraphicsConfigValueExtMethod.GetValueFloat(GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.BurstRate));
                burstMultiplier = (useParticleMinimum) ? Mathf.Max(burstMultiplier, MinimumBurstMultiplier) : burstMultiplier;

                PolishShaders();
                PolishEmissions(emissionRateMultiplier, burstMultiplier);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void PolishEmissions(float emissionRateMultiplier, float burstMultiplier)
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                var psItem = particleSystems[i];

                // A system is stopped and cleared only when both multipliers are zero or below.
                // Otherwise any stopped system is restarted, including one that was already
                // stopped before polishing.
                if (emissionRateMultiplier <= 0 && burstMultiplier <= 0)
                {
                    psItem.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
                    psItem.Clear(false);
                }
                else if (psItem.isStopped)
                {
                    psItem.Play(false);
                }

                var emission = psItem.emission;
                if (emission.enabled)
                {
                    var rate = emission.rateOverTime;
                    rate.constant *= emissionRateMultiplier;

                    var bursts = new ParticleSystem.Burst[emission.burstCount];
                    emission.GetBursts(bursts);
                    for (int burstIndex = 0; burstIndex < bursts.Length; burstIndex++)
                    {
                        // Bursts are matched by index to the Awake snapshot, so this relies on the
                        // burst count being unchanged since then. Bursts originally at zero are
                        // not scaled; the others never drop below one.
                        if (prevEffectProperties[i].Bursts[burstIndex].maxCount != 0)
                        {
                            // The short cast truncates after the floor of one, so min 3 and max 5
                            // at 0.5 become 1 and 2.
                            bursts[burstIndex].minCount = (short)Mathf.Max(1, bursts[burstIndex].minCount * burstMultiplier);
                            bursts[burstIndex].maxCount = (short)Mathf.Max(1, bursts[burstIndex].maxCount * burstMultiplier);
                        }
                    }

                    emission.SetBursts(bursts);

                    emission.rateOverTime = rate;
                }

                var main = psItem.main;
                // The particle cap follows the burst multiplier, not the emission one. A cap of
                // 1000 at 0.5 becomes 500, and a cap that was originally zero is left alone.
                if (prevEffectProperties[i].MaxParticles != 0)
                {
                    main.maxParticles = (int)Mathf.Max(1, main.maxParticles * burstMultiplier);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void PolishShaders()
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                var ps = particleSystems[i];

                // Systems for which the repository reports no availability are deactivated;
                // RollBackShaders restores them to their recorded active state.
                if (!EffectQualityLevelRepository.IsAvailable(ps))
                {
                    ps.SetActive(false);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void RollBackEmissions()
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                var emission = particleSystems[i].emission;
                // Disabled emission modules keep their current rate and bursts, but maxParticles
                // is restored for every system.
                if (emission.enabled)
                {
                    emission.rateOverTime = new ParticleSystem.MinMaxCurve(prevEffectProperties[i].EmissionRate);
                    if (prevEffectProperties[i].Bursts != null)
                    {
                        emission.SetBursts(prevEffectProperties[i].Bursts);
                    }
                }

                var main = particleSystems[i].main;
                main.maxParticles = prevEffectProperties[i].MaxParticles;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void RollBackShaders()
        {
            for (int i = 0; i < particleSystems.Length; i++)
            {
                var ps = particleSystems[i];
                // Active state is written only where it differs from the snapshot.
                if (ps.GetActiveSelf() != prevEffectProperties[i].ActiveState)
                    ps.SetActive(prevEffectProperties[i].ActiveState);
            }
        }

        /// <summary>
        /// Receives graphics-config broadcasts. Only an EffectPolishing change reapplies scaling,
        /// restoring active states and emissions before Process so that earlier scaling and
        /// deactivations are undone; changes to the rate settings alone are not acted on here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        void OnMessage(GraphicsConfigModule.GraphicsConfigChangedBroadcast msg)
        {
            if (msg.ConfigType == GraphicsConfigModule.ConfigType.EffectPolishing)
            {
                RollBackShaders();
                RollBackEmissions();
                Process();
            }
        }
    }
}
