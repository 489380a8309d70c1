// Plain stand-in for the Unity engine's coroutine types: YieldInstruction, Coroutine,
// WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, AsyncOperation, ResourceRequest.
// Engine runs them (see Engine.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;      // what the routine last yielded
        internal int frame;        // frame of that yield
        internal float until;      // WaitForSeconds: scaled time to resume at
        internal bool done;
        internal Coroutine() { }
    }

    /// <summary>Scaled time (Time.time), resumed no earlier than the next frame.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Resumed at the end of the frame (after LateUpdate).</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>Resumed on the next frame (the stand-in has one step per frame).</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal readonly bool isScene;
        bool done;
        internal AsyncOperation(bool isScene) { this.isScene = isScene; }

        public bool isDone => done;
        /// <summary>A scene load stays at 0.9 until allowSceneActivation lets it switch.</summary>
        public float progress => done ? 1f : isScene ? 0.9f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        Action<AsyncOperation> onDone;
        public event Action<AsyncOperation> completed
        {
            add { if (done) value?.Invoke(this); else onDone += value; }
            remove { onDone -= value; }
        }

        internal void Complete()
        {
            if (done) return;
            done = true;
            var d = onDone;
            onDone = null;
            d?.Invoke(this);
        }
    }

    /// <summary>From Resources.LoadAsync: done at once.</summary>
    public class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset) : base(false) { this.asset = asset; Complete(); }
        public Object asset { get; }
    }
}
