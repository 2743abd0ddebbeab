// Stand-in for the Unity engine's ParticleSystem (UnityEngine): module values kept; play state,
// playback time, emission (rate over time) and particle lifetimes run on the frame
// loop as counts (no particle positions). Plays on awake like Unity. Nothing drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public sealed class ParticleSystem : Component
    {
        // Only constant curves are made (from a float).
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] float m_Constant;

            public MinMaxCurve(float constant) : this() { m_Constant = constant; }

            public float Evaluate() { return m_Constant; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        // ---- values (serialized, so Instantiate copies them) ----
        [SerializeField] float durationValue = 5f;
        [SerializeField] bool playOnAwakeValue = true;
        [SerializeField] MinMaxCurve startDelayValue = 0f, startLifetimeValue = 5f;
        [SerializeField] int maxParticlesValue = 1000;
        [SerializeField] bool emissionEnabled = true;
        [SerializeField] MinMaxCurve rateOverTimeValue = 10f;
        /// <summary>
        /// The planes and colliders are only stored: particles here are death times with no
        /// positions, so nothing collides with them or fires a trigger, unlike Unity, where an
        /// enabled collision or trigger module acts on each particle.
        /// </summary>
        [SerializeField] Transform[] collisionPlanes = new Transform[0];
        [SerializeField] Component[] triggerColliders = new Component[0];

        // ---- play state ----
        bool playing, paused, emitting, seenLive;
        float playbackTime, clock, emitAccumulator, startAt;
        readonly List<float> deaths = new List<float>();     // each live particle's time of death on `clock`

        static readonly List<ParticleSystem> all = new List<ParticleSystem>();
        static bool registered;

        public ParticleSystem()
        {
            if (!registered)
            {
                registered = true;
                EngineLoop.RegisterSystem("Rendering.ParticleSystem", update: TickAll, reset: () => all.Clear());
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
            public bool playOnAwake { get { return ps.playOnAwakeValue; } set { ps.playOnAwakeValue = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return ps.rateOverTimeValue; } set { ps.rateOverTimeValue = value; } }
        }

        public struct CollisionModule
        {
            readonly ParticleSystem ps;
            internal CollisionModule(ParticleSystem ps) { this.ps = ps; }
            public void SetPlane(int index, Transform transform) { ps.collisionPlanes = Put(ps.collisionPlanes, index, transform, 6); }
        }

        public struct TriggerModule
        {
            readonly ParticleSystem ps;
            internal TriggerModule(ParticleSystem ps) { this.ps = ps; }
            public void SetCollider(int index, Component collider) { ps.triggerColliders = Put(ps.triggerColliders, index, collider, 6); }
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
        public bool isEmitting { get { Sync(); return playing && !paused && emitting; } }
        public int particleCount { get { Sync(); return deaths.Count; } }

        // ---- control ----
        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.PlaySelf(); }
        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { foreach (ParticleSystem p in Systems(withChildren)) p.StopSelf(stopBehavior); }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) if (p.playing) p.paused = true; }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.deaths.Clear(); }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return transform.GetComponentsInChildren<ParticleSystem>(true).Where(p => p == this || p.gameObject.activeInHierarchy);
        }

        void Restart()
        {
            playbackTime = 0f; emitAccumulator = 0f; emitting = true;
        }

        void PlaySelf()
        {
            Sync();
            if (paused) { paused = false; return; }
            if (playing && emitting) return;
            Restart();
            playing = true;
            startAt = clock + startDelayValue.Evaluate();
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
                deaths.Add(clock + startLifetimeValue.Evaluate());
        }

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
                if (!p.paused && (p.playing || p.deaths.Count > 0)) p.Advance(dt);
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
                playbackTime += step;
                if (emissionEnabled)
                {
                    emitAccumulator += rateOverTimeValue.Evaluate() * step;
                    int n = (int)emitAccumulator;
                    emitAccumulator -= n;
                    Spawn(n);
                }
                // Playback time always wraps and emission goes on, since this stub has no loop
                // setting, whereas Unity stops emitting after one duration when looping is turned
                // off.
                if (playbackTime >= durationValue) playbackTime -= durationValue;   // the system loops
            }
            deaths.RemoveAll(d => d <= clock);
            if (playing && !emitting && deaths.Count == 0) { playing = false; playbackTime = 0f; }
        }
    }
}
