// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions, run by Engine's loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_OnEnableCalled;
        [NonSerialized] internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine, null);
        }

        /// <summary>
        /// Finds the method on the runtime type, most derived first, private methods of base
        /// classes included; a value is passed as its one parameter.
        /// </summary>
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo method = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
                return null;
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, value == null ? null : new[] { value }), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.StopCoroutines(c => c.owner == this && c.methodName == methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.StopCoroutines(c => c.owner == this && c.routine == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopCoroutines(c => c == routine);
        }

        /// <summary>
        /// Calls the method after time seconds of scaled time.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            // Unity's MonoBehaviour also has InvokeRepeating, CancelInvoke and IsInvoking, which
            // this stub lacks.
            Engine.AddInvoke(this, methodName, time);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitingOn;
        internal int yieldFrame;
        internal float deadline;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    /// <summary>
    /// Waits in unscaled time, so it runs on while timeScale is 0.
    /// </summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float seconds;
        float waitUntil = -1;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0)
                {
                    waitUntil = Time.unscaledTime + seconds;
                }
                return Time.unscaledTime < waitUntil;
            }
        }
    }

    /// <summary>
    /// Only isDone is modelled; Unity's AsyncOperation also exposes progress, priority,
    /// allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
