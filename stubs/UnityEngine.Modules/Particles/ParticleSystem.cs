// Stand-in for UnityEngine.ParticleSystem (+ modules, MinMaxCurve, Burst), ParticleSystemRenderer and TrailRenderer: plain; modules keep what is set, the system's clock runs while it plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, Circle = 10, SingleSidedEdge = 12, Rectangle = 18 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }

    public sealed class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public MinMaxCurve(float value) : this() { mode = ParticleSystemCurveMode.Constant; constantMax = value; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; curveMax = curve; }
            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this()
            { mode = ParticleSystemCurveMode.TwoCurves; curveMultiplier = multiplier; curveMin = min; curveMax = max; }

            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get => constantMax; set => constantMax = value; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get => curveMax; set => curveMax = value; }
            public AnimationCurve curveMin { get; set; }
            public AnimationCurve curveMax { get; set; }

            public float Evaluate(float time) => Evaluate(time, 1f);
            public float Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.Constant: return constantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(constantMin, constantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return (curveMax?.Evaluate(time) ?? 0f) * curveMultiplier;
                    default: return Mathf.Lerp(curveMin?.Evaluate(time) ?? 0f, curveMax?.Evaluate(time) ?? 0f, lerpFactor) * curveMultiplier;
                }
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>A curve's multiplier: its constant, or its curve multiplier (as Unity's *Multiplier properties).</summary>
        static float Mul(MinMaxCurve c) => c.mode == ParticleSystemCurveMode.Curve || c.mode == ParticleSystemCurveMode.TwoCurves ? c.curveMultiplier : c.constantMax;
        static MinMaxCurve WithMul(MinMaxCurve c, float value)
        {
            if (c.mode == ParticleSystemCurveMode.Curve || c.mode == ParticleSystemCurveMode.TwoCurves) c.curveMultiplier = value;
            else c.constantMax = value;
            return c;
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }
            public MinMaxGradient(Gradient min, Gradient max) : this() { mode = ParticleSystemGradientMode.TwoGradients; gradientMin = min; gradientMax = max; }

            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get => colorMax; set => colorMax = value; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradient { get => gradientMax; set => gradientMax = value; }
            public Gradient gradientMin { get; set; }
            public Gradient gradientMax { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct Burst
        {
            public Burst(float time, short count) : this(time, count, count) { }
            public Burst(float time, short minCount, short maxCount) : this()
            { this.time = time; count = new MinMaxCurve(minCount, maxCount); cycleCount = 1; probability = 1f; }
            public Burst(float time, MinMaxCurve count) : this() { this.time = time; this.count = count; cycleCount = 1; probability = 1f; }

            public float time { get; set; }
            public MinMaxCurve count { get; set; }
            public short minCount { get => (short)count.constantMin; set { var c = count; c.mode = ParticleSystemCurveMode.TwoConstants; c.constantMin = value; count = c; } }
            public short maxCount { get => (short)count.constantMax; set { var c = count; c.mode = ParticleSystemCurveMode.TwoConstants; c.constantMax = value; count = c; } }
            public int cycleCount { get; set; }
            public float repeatInterval { get; set; }
            public float probability { get; set; }
        }

        /// <summary>What the module structs read and write (Unity's modules are views onto the system).</summary>
        [Serializable]
        internal sealed class Data
        {
            // main
            public float duration = 5f, simulationSpeed = 1f, gravityModifierMultiplier = 1f;
            public bool loop = true, prewarm, playOnAwake = true, useUnscaledTime, startSize3D, startRotation3D;
            public MinMaxCurve startDelay, startLifetime = 5f, startSpeed = 5f, startSize = 1f, startSizeX = 1f, startSizeY = 1f, startSizeZ = 1f,
                startRotation, gravityModifier;
            public MinMaxGradient startColor = new MinMaxGradient(Color.white);
            public int maxParticles = 1000;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public ParticleSystemStopAction stopAction;
            // emission
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = 10f, rateOverDistance;
            public Burst[] bursts = new Burst[0];
            // shape
            public bool shapeEnabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float radius = 1f, angle = 25f, arc = 360f;
            public Vector3 shapeScale = Vector3.one, shapePosition, shapeRotation;
            // velocity over lifetime
            public bool velocityEnabled;
            public MinMaxCurve velocityX, velocityY, velocityZ, speedModifier = 1f;
            public ParticleSystemSimulationSpace velocitySpace;
            // limit velocity over lifetime
            public bool limitEnabled, limitSeparateAxes;
            public MinMaxCurve limit = 1f, limitX = 1f, limitY = 1f, limitZ = 1f;
            public float dampen;
            // noise
            public bool noiseEnabled, noiseSeparateAxes;
            public MinMaxCurve strength = 1f, strengthX = 1f, strengthY = 1f, strengthZ = 1f, scrollSpeed;
            public float frequency = 0.5f;
            public int octaveCount = 1;
        }

        public struct MainModule
        {
            internal Data d;
            public float duration { get => d.duration; set => d.duration = value; }
            public bool loop { get => d.loop; set => d.loop = value; }
            public bool prewarm { get => d.prewarm; set => d.prewarm = value; }
            public bool playOnAwake { get => d.playOnAwake; set => d.playOnAwake = value; }
            public MinMaxCurve startDelay { get => d.startDelay; set => d.startDelay = value; }
            public float startDelayMultiplier { get => Mul(d.startDelay); set => d.startDelay = WithMul(d.startDelay, value); }
            public MinMaxCurve startLifetime { get => d.startLifetime; set => d.startLifetime = value; }
            public float startLifetimeMultiplier { get => Mul(d.startLifetime); set => d.startLifetime = WithMul(d.startLifetime, value); }
            public MinMaxCurve startSpeed { get => d.startSpeed; set => d.startSpeed = value; }
            public float startSpeedMultiplier { get => Mul(d.startSpeed); set => d.startSpeed = WithMul(d.startSpeed, value); }
            public bool startSize3D { get => d.startSize3D; set => d.startSize3D = value; }
            public MinMaxCurve startSize { get => d.startSize; set => d.startSize = value; }
            public MinMaxCurve startSizeX { get => d.startSizeX; set => d.startSizeX = value; }
            public MinMaxCurve startSizeY { get => d.startSizeY; set => d.startSizeY = value; }
            public MinMaxCurve startSizeZ { get => d.startSizeZ; set => d.startSizeZ = value; }
            public float startSizeMultiplier { get => Mul(d.startSize); set => d.startSize = WithMul(d.startSize, value); }
            public float startSizeXMultiplier { get => Mul(d.startSizeX); set => d.startSizeX = WithMul(d.startSizeX, value); }
            public float startSizeYMultiplier { get => Mul(d.startSizeY); set => d.startSizeY = WithMul(d.startSizeY, value); }
            public float startSizeZMultiplier { get => Mul(d.startSizeZ); set => d.startSizeZ = WithMul(d.startSizeZ, value); }
            public bool startRotation3D { get => d.startRotation3D; set => d.startRotation3D = value; }
            public MinMaxCurve startRotation { get => d.startRotation; set => d.startRotation = value; }
            public MinMaxGradient startColor { get => d.startColor; set => d.startColor = value; }
            public MinMaxCurve gravityModifier { get => d.gravityModifier; set => d.gravityModifier = value; }
            public float gravityModifierMultiplier { get => d.gravityModifierMultiplier; set => d.gravityModifierMultiplier = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => d.simulationSpace; set => d.simulationSpace = value; }
            public float simulationSpeed { get => d.simulationSpeed; set => d.simulationSpeed = value; }
            public bool useUnscaledTime { get => d.useUnscaledTime; set => d.useUnscaledTime = value; }
            public ParticleSystemScalingMode scalingMode { get => d.scalingMode; set => d.scalingMode = value; }
            public int maxParticles { get => d.maxParticles; set => d.maxParticles = value; }
            public ParticleSystemStopAction stopAction { get => d.stopAction; set => d.stopAction = value; }
        }

        public struct EmissionModule
        {
            internal Data d;
            public bool enabled { get => d.emissionEnabled; set => d.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => d.rateOverTime; set => d.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => Mul(d.rateOverTime); set => d.rateOverTime = WithMul(d.rateOverTime, value); }
            public MinMaxCurve rateOverDistance { get => d.rateOverDistance; set => d.rateOverDistance = value; }
            public int burstCount
            {
                get => d.bursts.Length;
                set { var b = d.bursts; Array.Resize(ref b, Math.Max(0, value)); d.bursts = b; }
            }
            public int GetBursts(Burst[] bursts)
            {
                int n = Math.Min(bursts.Length, d.bursts.Length);
                Array.Copy(d.bursts, bursts, n);
                return n;
            }
            public void SetBursts(Burst[] bursts) => SetBursts(bursts, bursts?.Length ?? 0);
            public void SetBursts(Burst[] bursts, int size)
            {
                var b = new Burst[size];
                if (bursts != null) Array.Copy(bursts, b, Math.Min(size, bursts.Length));
                d.bursts = b;
            }
            public Burst GetBurst(int index) => d.bursts[index];
            public void SetBurst(int index, Burst burst) => d.bursts[index] = burst;
        }

        public struct ShapeModule
        {
            internal Data d;
            public bool enabled { get => d.shapeEnabled; set => d.shapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => d.shapeType; set => d.shapeType = value; }
            public float radius { get => d.radius; set => d.radius = value; }
            public float angle { get => d.angle; set => d.angle = value; }
            public float arc { get => d.arc; set => d.arc = value; }
            public Vector3 scale { get => d.shapeScale; set => d.shapeScale = value; }
            public Vector3 position { get => d.shapePosition; set => d.shapePosition = value; }
            public Vector3 rotation { get => d.shapeRotation; set => d.shapeRotation = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            internal Data d;
            public bool enabled { get => d.velocityEnabled; set => d.velocityEnabled = value; }
            public MinMaxCurve x { get => d.velocityX; set => d.velocityX = value; }
            public MinMaxCurve y { get => d.velocityY; set => d.velocityY = value; }
            public MinMaxCurve z { get => d.velocityZ; set => d.velocityZ = value; }
            public MinMaxCurve speedModifier { get => d.speedModifier; set => d.speedModifier = value; }
            public ParticleSystemSimulationSpace space { get => d.velocitySpace; set => d.velocitySpace = value; }
        }

        public struct LimitVelocityOverLifetimeModule
        {
            internal Data d;
            public bool enabled { get => d.limitEnabled; set => d.limitEnabled = value; }
            public bool separateAxes { get => d.limitSeparateAxes; set => d.limitSeparateAxes = value; }
            public MinMaxCurve limit { get => d.limit; set => d.limit = value; }
            public MinMaxCurve limitX { get => d.limitX; set => d.limitX = value; }
            public MinMaxCurve limitY { get => d.limitY; set => d.limitY = value; }
            public MinMaxCurve limitZ { get => d.limitZ; set => d.limitZ = value; }
            public float dampen { get => d.dampen; set => d.dampen = value; }
        }

        public struct NoiseModule
        {
            internal Data d;
            public bool enabled { get => d.noiseEnabled; set => d.noiseEnabled = value; }
            public bool separateAxes { get => d.noiseSeparateAxes; set => d.noiseSeparateAxes = value; }
            public MinMaxCurve strength { get => d.strength; set => d.strength = value; }
            public MinMaxCurve strengthX { get => d.strengthX; set => d.strengthX = value; }
            public MinMaxCurve strengthY { get => d.strengthY; set => d.strengthY = value; }
            public MinMaxCurve strengthZ { get => d.strengthZ; set => d.strengthZ = value; }
            public float frequency { get => d.frequency; set => d.frequency = value; }
            public MinMaxCurve scrollSpeed { get => d.scrollSpeed; set => d.scrollSpeed = value; }
            public int octaveCount { get => d.octaveCount; set => d.octaveCount = value; }
        }

        static readonly List<ParticleSystem> live = new List<ParticleSystem>();
        static bool hooked;

        [SerializeField] Data data = new Data();
        bool playing, paused, emitting, awoken;
        float clock;
        int count;

        public ParticleSystem()
        {
            live.Add(this);
            if (!hooked)
            {
                hooked = true;
                UnityStandIn.Engine.AddFrameHook(Tick, 40);
            }
        }

        public MainModule main => new MainModule { d = data };
        public EmissionModule emission => new EmissionModule { d = data };
        public ShapeModule shape => new ShapeModule { d = data };
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { d = data };
        public LimitVelocityOverLifetimeModule limitVelocityOverLifetime => new LimitVelocityOverLifetimeModule { d = data };
        public NoiseModule noise => new NoiseModule { d = data };

        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        public bool isStopped => !playing && !paused && count == 0;
        public bool isEmitting => emitting && !paused;
        public float time { get => clock; set => clock = Mathf.Max(0f, value); }
        public int particleCount => count;
        public bool useAutoRandomSeed { get; set; } = true;
        public uint randomSeed { get; set; }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Family(withChildren))
            {
                if (!ps.playing && !ps.paused) ps.clock = 0f;
                ps.playing = true;
                ps.paused = false;
                ps.emitting = true;
                ps.awoken = true;
            }
        }

        public void Pause() => Pause(true);
        public void Pause(bool withChildren)
        {
            foreach (var ps in Family(withChildren)) { ps.paused = true; ps.playing = false; }
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.emitting = false;
                ps.paused = false;
                // With StopEmitting and particles still counted, playing stays true. The count
                // only falls in the non-looping branch of Advance, so a looping system stopped
                // this way keeps isPlaying and IsAlive true indefinitely; in Unity it stops once
                // its particles die.
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear || ps.count == 0)
                {
                    ps.playing = false;
                    ps.count = 0;
                    ps.clock = 0f;
                }
            }
        }

        public void Clear() => Clear(true);
        public void Clear(bool withChildren)
        {
            foreach (var ps in Family(withChildren)) ps.count = 0;
        }

        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            foreach (var ps in Family(withChildren))
                if (ps.playing || ps.count > 0) return true;
            return false;
        }

        /// <summary>
        /// Only adds to the count, capped at maxParticles. The particles get no position, speed or
        /// age, and on a looping system they never expire.
        /// </summary>
        public void Emit(int emitCount) => count = Math.Min(data.maxParticles, count + Math.Max(0, emitCount));

        public void Simulate(float t) => Simulate(t, true, true, true);
        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true, true);
        public void Simulate(float t, bool withChildren, bool restart) => Simulate(t, withChildren, restart, true);
        /// <summary>
        /// fixedTimeStep is ignored and the whole t is applied in one Advance call. When it is
        /// true, Unity instead steps the simulation in Time.fixedDeltaTime intervals.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (var ps in Family(withChildren))
            {
                if (restart) { ps.clock = 0f; ps.count = 0; }
                ps.playing = false;
                ps.paused = true;
                ps.emitting = true;
                ps.awoken = true;
                ps.Advance(t * ps.data.simulationSpeed);
            }
        }

        /// <summary>
        /// Particles are only a number here, with no positions or ages. The count rises toward rate
        /// times the time spent emitting, limited by lifetime and maxParticles, and it never falls
        /// while loop is true. With rateOverTime 10, lifetime 5 and no delay, a clock of 0.25 gives
        /// ceil(2.5) = 3, and from 5 s on the count stays at 50. Unity spawns, moves and kills each
        /// particle.
        /// </summary>
        void Advance(float dt)
        {
            clock += dt;
            // Only the constants are read. startDelay and rateOverTime use constantMax, and
            // startLifetime takes the larger of its two constants, so ranges give no randomness.
            // Curve and TwoCurves values keep constants of 0 and count as 0. Bursts,
            // rateOverDistance and the shape, velocity and noise modules never change the count,
            // unlike in Unity.
            float delay = data.startDelay.constantMax;
            float lifetime = Mathf.Max(data.startLifetime.constantMax, data.startLifetime.constantMin);
            if (emitting && data.emissionEnabled && clock >= delay)
                count = Math.Min(data.maxParticles, Math.Max(count, (int)Math.Ceiling(data.rateOverTime.constantMax * Math.Min(clock - delay, lifetime))));
            if (!data.loop && clock >= delay + data.duration)
            {
                emitting = false;
                if (clock >= delay + data.duration + lifetime)
                {
                    count = 0;
                    if (playing)
                    {
                        playing = false;
                        OnStopped();
                    }
                }
            }
        }

        void OnStopped()
        {
            switch (data.stopAction)
            {
                case ParticleSystemStopAction.Disable: gameObject.SetActive(false); break;
                case ParticleSystemStopAction.Destroy: Object.Destroy(gameObject); break;
                case ParticleSystemStopAction.Callback: SendMessage("OnParticleSystemStopped", SendMessageOptions.DontRequireReceiver); break;
            }
        }

        static void Tick()
        {
            foreach (var ps in live.ToArray())
            {
                if (ps == null) { live.Remove(ps); continue; }
                if (ps.gameObject == null || !ps.gameObject.activeInHierarchy) continue;
                if (!ps.awoken)
                {
                    ps.awoken = true;
                    if (ps.data.playOnAwake) ps.Play(false);
                }
                if (!ps.playing || ps.paused) continue;
                float dt = ps.data.useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
                try { ps.Advance(dt * ps.data.simulationSpeed); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
    }

    /// <summary>
    /// Points are added only through AddPosition and are never dropped once time has passed.
    /// Unity's trail records the transform's path each frame and removes points older than time.
    /// </summary>
    public sealed class TrailRenderer : Renderer
    {
        readonly List<Vector3> points = new List<Vector3>();
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;
        public int positionCount => points.Count;
        public void Clear() => points.Clear();
        public void AddPosition(Vector3 position) => points.Add(position);
        public Vector3 GetPosition(int index) => points[index];
    }
}
