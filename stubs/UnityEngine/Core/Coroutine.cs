// Unity engine stand-in: coroutines and the things they can wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < _until; }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool Done;
        internal float Progress;
        private bool _allowSceneActivation = true;

        public bool isDone
        {
            get { return Done; }
        }

        public float progress
        {
            get { return Done ? 1f : Progress; }
        }

        public bool allowSceneActivation
        {
            get { return _allowSceneActivation; }
            set { _allowSceneActivation = value; }
        }

        internal void Finish()
        {
            Done = true;
        }
    }

    /// <summary>A running coroutine: a stack of enumerators and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly string MethodName;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;
        private float _waitUntil;
        private int _yieldFrame;
        private bool _yieldedAtEndOfFrame;
        internal bool Finished;
        private bool _running;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Root = routine;
            MethodName = methodName ?? Engine.RoutineName(routine);
            _stack.Push(routine);
        }

        internal void Stop()
        {
            Finished = true;
            Owner.Coroutines.Remove(this);
        }

        /// <summary>True when what the coroutine waits for has happened at this point of the frame.</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (Finished || _running) return false;
            if (_wait is WaitForEndOfFrame) return endOfFrame && !(_yieldFrame == Time.frameCount && _yieldedAtEndOfFrame);
            if (endOfFrame || _yieldFrame == Time.frameCount) return false;
            if (_wait == null) return true;
            if (_wait is WaitForSeconds) return Time.time >= _waitUntil;
            var co = _wait as Coroutine;
            if (co != null) return co.Finished;
            var op = _wait as AsyncOperation;
            if (op != null) return op.isDone;
            var custom = _wait as CustomYieldInstruction;
            if (custom != null) return !custom.keepWaiting;
            return true;
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        internal void Resume()
        {
            _running = true;
            try
            {
                while (_stack.Count > 0 && !Finished)
                {
                    var top = _stack.Peek();
                    bool more;
                    try
                    {
                        more = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        Finished = true;
                        break;
                    }
                    if (!more)
                    {
                        _stack.Pop();
                        continue;
                    }
                    var yielded = top.Current;
                    var nested = yielded as IEnumerator;
                    if (nested != null && !(yielded is CustomYieldInstruction))
                    {
                        _stack.Push(nested);
                        continue;
                    }
                    _wait = yielded;
                    _yieldFrame = Time.frameCount;
                    _yieldedAtEndOfFrame = Engine.InEndOfFrame;
                    var seconds = yielded as WaitForSeconds;
                    if (seconds != null) _waitUntil = Time.time + seconds.Seconds;
                    return;
                }
                Finished = true;
            }
            finally
            {
                _running = false;
                if (Finished) Owner.Coroutines.Remove(this);
            }
        }
    }
}
