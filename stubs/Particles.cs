// Stand-in for the Unity engine, not Unity's code: a particle system that keeps its module values, and whose
// Play and Emit make particles that age by their lifetime, for GetParticles / SetParticles. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemShapeMultiModeValue { Random, Loop, PingPong, BurstSpread }

    public class ParticleSystem : Component
    {
        public float duration = 5, arc = 360;
        public MinMaxCurve startSpeed = 5, startLifetime = 5, orbitalZ;
        public Burst[] bursts = new Burst[0];
        public Vector3 shapeRotation;
        public ParticleSystemShapeMultiModeValue arcMode;
        public LayerMask collidesWith = -1;
        [NonSerialized] List<Particle> particles = new List<Particle>();
        [NonSerialized] bool playing;
        [NonSerialized] float playTime;
        [NonSerialized] int burstsDone;

        public bool isPlaying => playing;
        public int particleCount => particles.Count;
        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public CollisionModule collision => new CollisionModule(this);

        /// <summary>
        /// Starts only this system in this stub, unlike Unity, whose Play also plays child systems
        /// by default.
        /// </summary>
        public void Play()
        {
            playing = true;
            playTime = 0;
            burstsDone = 0;
            Simulate(0);
        }
        public void Stop() => playing = false;
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            playing = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) particles.Clear();
        }
        public void Emit(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Each particle gets only a lifetime and sits at the origin in this stub, unlike
                // Unity, which places particles by the shape module, gives them a start speed and
                // caps them at the max particle count.
                float life = startLifetime.Evaluate();
                particles.Add(new Particle { startLifetime = life, remainingLifetime = life });
            }
        }
        public int GetParticles(Particle[] buffer)
        {
            int count = Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, count);
            return count;
        }
        public void SetParticles(Particle[] buffer, int size) => particles = buffer.Take(size).ToList();

        // Each frame: fires the bursts whose time has come, ages the particles, and ends a play after its duration.
        internal void Simulate(float dt)
        {
            for (int i = 0; i < particles.Count; i++)
            {
                var p = particles[i];
                p.remainingLifetime -= dt;
                particles[i] = p;
            }
            particles.RemoveAll(p => p.remainingLifetime <= 0);
            if (!playing) return;
            playTime += dt;
            // Only the bursts emit here, unlike Unity, whose default emission also adds 10
            // particles per second over time.
            var due = bursts.OrderBy(b => b.time).ToArray();
            for (; burstsDone < due.Length && due[burstsDone].time <= playTime; burstsDone++)
                Emit((int)Math.Round(due[burstsDone].count.Evaluate()));
            // A play always ends after one duration in this stub, unlike Unity, where looping is
            // on by default and playback restarts.
            if (playTime >= duration) playing = false;
        }

        public struct Particle
        {
            public Vector3 position;
            public float remainingLifetime, startLifetime;
        }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
            internal float Evaluate() => Random.Range(constantMin, constantMax);
        }

        public struct Burst
        {
            public float time;
            public MinMaxCurve count;
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get => system.duration; set => system.duration = value; }
            public MinMaxCurve startSpeed { get => system.startSpeed; set => system.startSpeed = value; }
            public MinMaxCurve startLifetime { get => system.startLifetime; set => system.startLifetime = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public int burstCount => system.bursts.Length;
            public void SetBursts(Burst[] newBursts) => system.bursts = (Burst[])newBursts.Clone();
            public void SetBurst(int index, Burst burst) => system.bursts[index] = burst;
        }

        public struct VelocityOverLifetimeModule
        {
            readonly ParticleSystem system;
            internal VelocityOverLifetimeModule(ParticleSystem system) { this.system = system; }
            public MinMaxCurve orbitalZ { get => system.orbitalZ; set => system.orbitalZ = value; }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }
            public float arc { get => system.arc; set => system.arc = value; }
            public Vector3 rotation { get => system.shapeRotation; set => system.shapeRotation = value; }
            public ParticleSystemShapeMultiModeValue arcMode { get => system.arcMode; set => system.arcMode = value; }
        }

        public struct CollisionModule
        {
            readonly ParticleSystem system;
            internal CollisionModule(ParticleSystem system) { this.system = system; }
            public LayerMask collidesWith { get => system.collidesWith; set => system.collidesWith = value; }
        }
    }
}
