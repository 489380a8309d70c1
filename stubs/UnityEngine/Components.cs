// Plain stand-in for UnityEngine's animation, audio, particle, rendering and collider components
// (Animation, AnimationState, AnimationClip, Animator, AudioClip, AudioSource, ParticleSystem,
// Canvas, Renderer, MeshRenderer, MeshFilter, Mesh, Collider, BoxCollider). They are silent and
// keep their state: a clip "plays" for its length, blank clips have length 0.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    /// <summary>The host sets name and length (blank clips: length 0).</summary>
    public class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    /// <summary>One clip's playback in an Animation, timed with Time.time from its start.</summary>
    public class AnimationState
    {
        float start, rest; // start: Time.time at time 0 while on; rest: time while off
        bool on;

        internal AnimationState(string name, AnimationClip clip, WrapMode wrapMode)
        {
            this.name = name; this.clip = clip; this.wrapMode = wrapMode;
        }

        public string name { get; set; }
        public AnimationClip clip { get; }
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;

        /// <summary>Seconds since the clip started (it runs on past length when looping).</summary>
        public float time
        {
            get => Running ? Math.Max(0f, Time.time - start) : rest;
            set { if (float.IsNaN(value)) return; if (Running) start = Time.time - value; else rest = value; }
        }
        public float normalizedTime
        {
            get => length > 0f ? time / length : 0f;
            set { if (length > 0f) time = value * length; }
        }

        internal void Begin(float at) { if (!Running) { start = at - rest; on = true; } }
        internal void End() { on = false; rest = 0f; }
        /// <summary>Time.time at which a non-looping clip ends.</summary>
        internal float EndTime => start + length;
        internal bool Loops => wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever;
        internal bool Running
        {
            get
            {
                if (on && length > 0f && (Loops || Time.time - start < length)) return true;
                if (on) End();
                return false;
            }
        }
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        AnimationClip m_Clip;

        public WrapMode wrapMode { get; set; }

        /// <summary>The default clip (Play()); setting it also adds it under its name.</summary>
        public AnimationClip clip
        {
            get => m_Clip;
            set { m_Clip = value; if (value != null && !states.ContainsKey(value.name ?? "")) AddClip(value, value.name); }
        }

        /// <summary>Adds (or replaces) a clip under a name; the host uses it to give clips lengths.</summary>
        public void AddClip(AnimationClip clip, string newName) =>
            states[newName ?? ""] = new AnimationState(newName, clip, clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode);

        public AnimationClip GetClip(string name) => states.TryGetValue(name ?? "", out var s) ? s.clip : null;

        /// <summary>The state of a clip; a name never added gets a blank clip (length 0).</summary>
        public AnimationState this[string name]
        {
            get
            {
                if (!states.TryGetValue(name ?? "", out var s))
                    AddClip(new AnimationClip { name = name }, name);
                return states[name ?? ""];
            }
        }

        public bool isPlaying { get { foreach (var s in states.Values) if (s.Running) return true; return false; } }
        public bool IsPlaying(string name) => states.TryGetValue(name ?? "", out var s) && s.Running;

        public bool Play() => m_Clip != null && Play(m_Clip.name);

        /// <summary>Stops the other clips and starts this one (a running one keeps its time).</summary>
        public bool Play(string animation)
        {
            var state = this[animation];
            foreach (var s in states.Values) if (s != state) s.End();
            state.Begin(Time.time);
            return true;
        }

        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);

        /// <summary>Starts the clip when the clips now playing end (at once if none does).</summary>
        public AnimationState PlayQueued(string animation)
        {
            var state = this[animation];
            float at = Time.time;
            foreach (var s in states.Values) if (s.Running && !s.Loops) at = Math.Max(at, s.EndTime);
            state.End();
            state.Begin(at);
            return state;
        }

        public void Stop() { foreach (var s in states.Values) s.End(); }
        public void Stop(string name) { if (states.TryGetValue(name ?? "", out var s)) s.End(); }
        public void Sample() { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>Host-facing: the last trigger set (null before any).</summary>
        public string lastTrigger { get; private set; }
        public void SetTrigger(string name) => lastTrigger = name;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
    }

    /// <summary>The host sets name and length.</summary>
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>Silent: a clip counts as playing for its length (real time), looping until stopped.</summary>
    public class AudioSource : Behaviour
    {
        float playStart = float.NaN, oneShotEnd = float.NegativeInfinity;
        static float Now => Time.realtimeSinceStartup;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        /// <summary>Host-facing: the clip last started by Play or PlayOneShot.</summary>
        public AudioClip lastPlayed { get; private set; }

        public void Play() { if (clip != null) { playStart = Now; lastPlayed = clip; } }
        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) return;
            oneShotEnd = Math.Max(oneShotEnd, Now + clip.length);
            lastPlayed = clip;
        }
        public void Stop() { playStart = float.NaN; oneShotEnd = float.NegativeInfinity; }
        public bool isPlaying => enabled &&
            ((!float.IsNaN(playStart) && clip != null && (loop || Now - playStart < clip.length)) || Now < oneShotEnd);
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>Particles emitted so far by Emit.</summary>
        public int particleCount { get; private set; }
        public void Emit(int count) => particleCount += Math.Max(0, count);
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Canvas : Behaviour { }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        public Mesh mesh { get => m_Mesh ??= new Mesh(); set => m_Mesh = value; }
    }

    public class Renderer : Component
    {
        Material m_Material;
        [NonSerialized] bool ownMaterial;
        public bool enabled { get; set; } = true;
        /// <summary>The renderer's own material: a copy of the shared one, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial) { m_Material = m_Material == null ? new Material() : new Material(m_Material); ownMaterial = true; }
                return m_Material;
            }
            set { m_Material = value; ownMaterial = true; }
        }
        public Material sharedMaterial { get => m_Material; set { m_Material = value; ownMaterial = false; } }
    }

    public class MeshRenderer : Renderer { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>World-space box; a bare collider is a point at its object.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>World-space box around the 8 corners.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale, pos = transform.position, half = size * 0.5f;
                Quaternion rot = transform.rotation;
                Bounds b = default;
                for (int i = 0; i < 8; i++)
                {
                    var corner = center + new Vector3((i & 1) != 0 ? half.x : -half.x, (i & 2) != 0 ? half.y : -half.y, (i & 4) != 0 ? half.z : -half.z);
                    var p = pos + rot * Vector3.Scale(corner, scale);
                    if (i == 0) b = new Bounds(p, Vector3.zero); else b.Encapsulate(p);
                }
                return b;
            }
        }
    }
}
