// Stand-in for the Unity engine's ParticleSystem (UnityEngine): module values kept; play state,
// playback time, emission (rate over time, bursts, Emit) and particle lifetimes run on the frame
// loop as counts (no particle positions). Plays on awake like Unity. Nothing drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] ParticleSystemCurveMode m_Mode;
            [SerializeField] float m_CurveMultiplier, m_ConstantMin, m_ConstantMax;
            [SerializeField] AnimationCurve m_CurveMin, m_CurveMax;

            public MinMaxCurve(float constant) : this() { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMax = constant; m_CurveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; m_ConstantMax = max; m_CurveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { m_Mode = ParticleSystemCurveMode.Curve; m_CurveMultiplier = multiplier; m_CurveMax = curve; }
            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this() { m_Mode = ParticleSystemCurveMode.TwoCurves; m_CurveMultiplier = multiplier; m_CurveMin = min; m_CurveMax = max; }

            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float curveMultiplier { get { return m_CurveMultiplier; } set { m_CurveMultiplier = value; } }
            public AnimationCurve curve { get { return m_CurveMax; } set { m_CurveMax = value; } }
            public AnimationCurve curveMin { get { return m_CurveMin; } set { m_CurveMin = value; } }
            public AnimationCurve curveMax { get { return m_CurveMax; } set { m_CurveMax = value; } }

            public float Evaluate(float time) { return Evaluate(time, 1f); }
            public float Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.Constant: return m_ConstantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return (m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f) * m_CurveMultiplier;
                    default:
                        float a = m_CurveMin != null ? m_CurveMin.Evaluate(time) : 0f, b = m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f;
                        return Mathf.Lerp(a, b, lerpFactor) * m_CurveMultiplier;
                }
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] ParticleSystemGradientMode m_Mode;
            [SerializeField] Color m_ColorMin, m_ColorMax;
            [SerializeField] Gradient m_GradientMin, m_GradientMax;

            public MinMaxGradient(Color color) : this() { m_Mode = ParticleSystemGradientMode.Color; m_ColorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { m_Mode = ParticleSystemGradientMode.TwoColors; m_ColorMin = min; m_ColorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { m_Mode = ParticleSystemGradientMode.Gradient; m_GradientMax = gradient; }
            public MinMaxGradient(Gradient min, Gradient max) : this() { m_Mode = ParticleSystemGradientMode.TwoGradients; m_GradientMin = min; m_GradientMax = max; }

            public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public Color color { get { return m_ColorMax; } set { m_ColorMax = value; } }
            public Color colorMin { get { return m_ColorMin; } set { m_ColorMin = value; } }
            public Color colorMax { get { return m_ColorMax; } set { m_ColorMax = value; } }
            public Gradient gradient { get { return m_GradientMax; } set { m_GradientMax = value; } }
            public Gradient gradientMin { get { return m_GradientMin; } set { m_GradientMin = value; } }
            public Gradient gradientMax { get { return m_GradientMax; } set { m_GradientMax = value; } }

            public Color Evaluate(float time) { return Evaluate(time, 1f); }
            public Color Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemGradientMode.Color: return m_ColorMax;
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(m_ColorMin, m_ColorMax, lerpFactor);
                    case ParticleSystemGradientMode.TwoGradients:
                        return Color.Lerp(m_GradientMin != null ? m_GradientMin.Evaluate(time) : Color.white, m_GradientMax != null ? m_GradientMax.Evaluate(time) : Color.white, lerpFactor);
                    default: return m_GradientMax != null ? m_GradientMax.Evaluate(time) : Color.white;
                }
            }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }

        public struct Burst
        {
            public Burst(float time, short count) : this(time, (MinMaxCurve)count) { }
            public Burst(float time, short minCount, short maxCount) : this(time, new MinMaxCurve(minCount, maxCount)) { }
            public Burst(float time, MinMaxCurve count) : this() { this.time = time; this.count = count; cycleCount = 1; repeatInterval = 0.01f; probability = 1f; }
            public Burst(float time, MinMaxCurve count, int cycleCount, float repeatInterval) : this(time, count) { this.cycleCount = cycleCount; this.repeatInterval = repeatInterval; }
            public float time { get; set; }
            public MinMaxCurve count { get; set; }
            public short minCount { get { return (short)count.constantMin; } set { var c = count; c.constantMin = value; count = c; } }
            public short maxCount { get { return (short)count.constantMax; } set { var c = count; c.constantMax = value; count = c; } }
            public int cycleCount { get; set; }          // 0: repeat forever
            public float repeatInterval { get; set; }
            public float probability { get; set; }
        }

        // ---- values (serialized, so Instantiate copies them) ----
        [SerializeField] float durationValue = 5f;
        [SerializeField] bool loopValue = true;
        [SerializeField] bool playOnAwakeValue = true;
        [SerializeField] MinMaxCurve startDelayValue = 0f, startLifetimeValue = 5f, startSpeedValue = 5f, startSizeValue = 1f, startRotationValue = 0f, gravityModifierValue = 0f;
        [SerializeField] MinMaxGradient startColorValue = Color.white;
        [SerializeField] float simulationSpeedValue = 1f;
        [SerializeField] int maxParticlesValue = 1000;
        [SerializeField] ParticleSystemSimulationSpace simulationSpaceValue;
        [SerializeField] bool emissionEnabled = true;
        [SerializeField] MinMaxCurve rateOverTimeValue = 10f, rateOverDistanceValue = 0f;
        [SerializeField] Burst[] burstsValue = new Burst[0];
        [SerializeField] bool collisionEnabled, triggerEnabled;
        [SerializeField] Transform[] collisionPlanes = new Transform[0];
        [SerializeField] Component[] triggerColliders = new Component[0];

        // ---- play state ----
        bool playing, paused, emitting, seenLive;
        float playbackTime, clock, emitAccumulator, startAt;
        readonly List<float> deaths = new List<float>();     // each live particle's time of death on `clock`
        readonly List<int> burstCycles = new List<int>();

        static readonly List<ParticleSystem> all = new List<ParticleSystem>();
        static System.Random random = new System.Random(0);
        static bool registered;

        public ParticleSystem()
        {
            if (!registered)
            {
                registered = true;
                EngineLoop.RegisterSystem("Rendering.ParticleSystem", update: TickAll, reset: () => { all.Clear(); random = new System.Random(0); });
            }
            all.Add(this);
        }

        // ---- modules: views onto the system, as in Unity (setting through a copy changes the system) ----
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public CollisionModule collision { get { return new CollisionModule(this); } }
        public TriggerModule trigger { get { return new TriggerModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.durationValue; } set { ps.durationValue = Math.Max(0.05f, value); } }
            public bool loop { get { return ps.loopValue; } set { ps.loopValue = value; } }
            public bool playOnAwake { get { return ps.playOnAwakeValue; } set { ps.playOnAwakeValue = value; } }
            public MinMaxCurve startDelay { get { return ps.startDelayValue; } set { ps.startDelayValue = value; } }
            public MinMaxCurve startLifetime { get { return ps.startLifetimeValue; } set { ps.startLifetimeValue = value; } }
            public MinMaxCurve startSpeed { get { return ps.startSpeedValue; } set { ps.startSpeedValue = value; } }
            public MinMaxCurve startSize { get { return ps.startSizeValue; } set { ps.startSizeValue = value; } }
            public MinMaxCurve startRotation { get { return ps.startRotationValue; } set { ps.startRotationValue = value; } }
            public MinMaxCurve gravityModifier { get { return ps.gravityModifierValue; } set { ps.gravityModifierValue = value; } }
            public MinMaxGradient startColor { get { return ps.startColorValue; } set { ps.startColorValue = value; } }
            public float simulationSpeed { get { return ps.simulationSpeedValue; } set { ps.simulationSpeedValue = value; } }
            public int maxParticles { get { return ps.maxParticlesValue; } set { ps.maxParticlesValue = Math.Max(0, value); } }
            public ParticleSystemSimulationSpace simulationSpace { get { return ps.simulationSpaceValue; } set { ps.simulationSpaceValue = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return ps.rateOverTimeValue; } set { ps.rateOverTimeValue = value; } }
            public float rateOverTimeMultiplier { get { return ps.rateOverTimeValue.constant; } set { var c = ps.rateOverTimeValue; c.constant = value; ps.rateOverTimeValue = c; } }
            public MinMaxCurve rateOverDistance { get { return ps.rateOverDistanceValue; } set { ps.rateOverDistanceValue = value; } }
            public int burstCount { get { return ps.burstsValue.Length; } set { Burst[] b = ps.burstsValue; Array.Resize(ref b, Math.Max(0, value)); ps.burstsValue = b; } }
            public void SetBursts(Burst[] bursts) { ps.burstsValue = (Burst[])bursts.Clone(); }
            public void SetBursts(Burst[] bursts, int size) { ps.burstsValue = bursts.Take(size).ToArray(); }
            public int GetBursts(Burst[] bursts) { int n = Math.Min(bursts.Length, ps.burstsValue.Length); Array.Copy(ps.burstsValue, bursts, n); return n; }
            public void SetBurst(int index, Burst burst) { ps.burstsValue[index] = burst; }
            public Burst GetBurst(int index) { return ps.burstsValue[index]; }
        }

        public struct CollisionModule
        {
            readonly ParticleSystem ps;
            internal CollisionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.collisionEnabled; } set { ps.collisionEnabled = value; } }
            public int maxPlaneCount { get { return 6; } }
            public void SetPlane(int index, Transform transform) { ps.collisionPlanes = Put(ps.collisionPlanes, index, transform, 6); }
            public Transform GetPlane(int index) { return index >= 0 && index < ps.collisionPlanes.Length ? ps.collisionPlanes[index] : null; }
        }

        public struct TriggerModule
        {
            readonly ParticleSystem ps;
            internal TriggerModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.triggerEnabled; } set { ps.triggerEnabled = value; } }
            public int maxColliderCount { get { return 6; } }
            public void SetCollider(int index, Component collider) { ps.triggerColliders = Put(ps.triggerColliders, index, collider, 6); }
            public Component GetCollider(int index) { return index >= 0 && index < ps.triggerColliders.Length ? ps.triggerColliders[index] : null; }
        }

        static T[] Put<T>(T[] array, int index, T value, int max)
        {
            if (index < 0 || index >= max) throw new IndexOutOfRangeException("index must be between 0 and " + (max - 1));
            if (index >= array.Length) Array.Resize(ref array, index + 1);
            array[index] = value;
            return array;
        }

        // ---- state ----
        public bool isPlaying { get { Sync(); return playing && !paused; } }
        public bool isPaused { get { Sync(); return paused; } }
        public bool isStopped { get { Sync(); return !playing && !paused; } }
        public bool isEmitting { get { Sync(); return playing && !paused && emitting; } }
        public int particleCount { get { Sync(); return deaths.Count; } }
        public float time { get { return playbackTime; } set { playbackTime = Mathf.Clamp(value, 0f, durationValue); } }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { return Systems(withChildren).Any(p => { p.Sync(); return p.playing || p.deaths.Count > 0; }); }

        // ---- control ----
        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.PlaySelf(); }
        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { foreach (ParticleSystem p in Systems(withChildren)) p.StopSelf(stopBehavior); }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) if (p.playing) p.paused = true; }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.deaths.Clear(); }
        public void Emit(int count) { Spawn(count); }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return transform.GetComponentsInChildren<ParticleSystem>(true).Where(p => p == this || p.gameObject.activeInHierarchy);
        }

        void Restart()
        {
            playbackTime = 0f; emitAccumulator = 0f; emitting = true;
            burstCycles.Clear();
            for (int i = 0; i < burstsValue.Length; i++) burstCycles.Add(0);
        }

        void PlaySelf()
        {
            Sync();
            if (paused) { paused = false; return; }
            if (playing && emitting) return;
            Restart();
            playing = true;
            startAt = clock + startDelayValue.Evaluate(0f, Rand());
        }

        void StopSelf(ParticleSystemStopBehavior behavior)
        {
            emitting = false;
            paused = false;
            if (behavior == ParticleSystemStopBehavior.StopEmittingAndClear) deaths.Clear();
            if (deaths.Count == 0) playing = false;
            playbackTime = 0f;
        }

        void Spawn(int count)
        {
            for (int i = 0; i < count && deaths.Count < maxParticlesValue; i++)
                deaths.Add(clock + startLifetimeValue.Evaluate(durationValue <= 0f ? 0f : playbackTime / durationValue, Rand()));
        }

        static float Rand() { return (float)random.NextDouble(); }

        // Follows the object's activity: plays on becoming live (play on awake), stops and clears when it goes.
        void Sync()
        {
            GameObject go = gameObject;
            bool live = !destroyed && go != null && go.IsLive;
            if (live == seenLive) return;
            seenLive = live;
            if (live) { if (playOnAwakeValue) PlaySelf(); }
            else { playing = paused = emitting = false; deaths.Clear(); }
        }

        static void TickAll()
        {
            float dt = Time.deltaTime;
            foreach (ParticleSystem p in all.ToList())
            {
                if (p.destroyed) { all.Remove(p); continue; }
                p.Sync();
                if (!p.paused && (p.playing || p.deaths.Count > 0)) p.Advance(dt * p.simulationSpeedValue);
            }
        }

        void Advance(float dt)
        {
            if (dt <= 0f) return;
            float start = clock;
            clock += dt;
            if (playing && emitting && clock > startAt)
            {
                float from = Math.Max(start, startAt);
                float step = clock - from;
                float t0 = playbackTime;
                playbackTime += step;
                if (emissionEnabled)
                {
                    emitAccumulator += rateOverTimeValue.Evaluate(durationValue <= 0f ? 0f : Mathf.Clamp01(t0 / durationValue), Rand()) * step;
                    int n = (int)emitAccumulator;
                    emitAccumulator -= n;
                    Spawn(n);
                    FireBursts(playbackTime);
                }
                if (playbackTime >= durationValue)
                {
                    if (loopValue)
                    {
                        playbackTime -= durationValue;
                        for (int i = 0; i < burstCycles.Count; i++) burstCycles[i] = 0;
                        if (emissionEnabled) FireBursts(playbackTime);
                    }
                    else { playbackTime = durationValue; emitting = false; }
                }
            }
            deaths.RemoveAll(d => d <= clock);
            if (playing && !emitting && deaths.Count == 0) { playing = false; playbackTime = 0f; }
        }

        // Fires each burst cycle whose time has been reached (once per loop of the duration).
        void FireBursts(float to)
        {
            while (burstCycles.Count < burstsValue.Length) burstCycles.Add(0);
            for (int i = 0; i < burstsValue.Length; i++)
            {
                Burst b = burstsValue[i];
                int cycles = b.repeatInterval > 0f ? b.cycleCount : 1;   // 0: repeats for the whole duration
                while (cycles == 0 || burstCycles[i] < cycles)
                {
                    float at = b.time + burstCycles[i] * b.repeatInterval;
                    if (at > to || at > durationValue) break;
                    burstCycles[i]++;
                    if (Rand() <= b.probability) Spawn(Mathf.RoundToInt(b.count.Evaluate(0f, Rand())));
                }
            }
        }
    }
}
