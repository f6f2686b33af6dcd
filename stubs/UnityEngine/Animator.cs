// Stand-in for Unity's Animator. There is no state machine: each trigger (or Play) becomes the
// current state, and the clip events the host declares for it on the controller (animation clips
// are assets) are sent to the components of the animator's object after their delay, on scaled time
// or, with updateMode UnscaledTime, unscaled time.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime
    }

    public struct AnimatorStateInfo
    {
        public float speed;
    }

    /// <summary>
    /// The clip events of each state or trigger, declared by the host.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        internal readonly Dictionary<string, List<(string method, string argument, float delay)>> events =
            new Dictionary<string, List<(string, string, float)>>();

        /// <summary>
        /// Host: when the state (or trigger) plays, send method(argument) after delay seconds.
        /// </summary>
        public RuntimeAnimatorController On(string state, string method, string argument = null, float delay = 0f)
        {
            if (!events.TryGetValue(state, out var list))
            {
                events[state] = list = new List<(string, string, float)>();
            }
            list.Add((method, argument, delay));
            return this;
        }
    }

    public class Animator : Behaviour
    {
        static readonly List<Animator> all = new List<Animator>();

        public RuntimeAnimatorController runtimeAnimatorController;
        public AnimatorUpdateMode updateMode = AnimatorUpdateMode.Normal;

        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] readonly List<string> pendingTriggers = new List<string>();
        [NonSerialized] readonly List<(string state, string method, string argument, float at)> scheduled = new List<(string, string, string, float)>();
        [NonSerialized] float clock;
        [NonSerialized] string state = string.Empty;

        static Animator()
        {
            Engine.Ticked += (dt, unscaledDt) =>
            {
                all.RemoveAll(a => a.m_Destroyed);
                foreach (Animator animator in all.ToArray())
                {
                    if (animator.isActiveAndEnabled)
                    {
                        animator.Update(animator.updateMode == AnimatorUpdateMode.UnscaledTime ? unscaledDt : dt);
                    }
                }
            };
            Engine.Resetting += () => all.Clear();
        }

        public Animator()
        {
            all.Add(this);
        }

        /// <summary>
        /// The last trigger or state played, shown by the host.
        /// </summary>
        public string currentState => state;

        public void SetTrigger(string name)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Animator is not playing an AnimatorController (" + this.name + " trigger " + name + ")");
                return;
            }
            parameters[name] = true;
            pendingTriggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            parameters[name] = false;
            pendingTriggers.RemoveAll(t => t == name);
        }

        public void SetBool(string name, bool value) => parameters[name] = value;

        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;

        public void SetInteger(string name, int value) => parameters[name] = value;

        public void SetFloat(string name, float value) => parameters[name] = value;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Enter(stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { speed = 1f };

        public int GetCurrentAnimatorClipInfoCount(int layerIndex) => 0;

        void Enter(string stateName)
        {
            state = stateName;
            if (runtimeAnimatorController != null && runtimeAnimatorController.events.TryGetValue(stateName, out var list))
            {
                foreach (var e in list)
                {
                    scheduled.Add((stateName, e.method, e.argument, clock + e.delay));
                }
            }
        }

        /// <summary>
        /// Takes the pending triggers, then advances the clock by deltaTime and sends the clip
        /// events that came due, in time order. A trigger for the state still playing its clip
        /// is used up without effect: there is no transition from a state to itself.
        /// </summary>
        public void Update(float deltaTime)
        {
            while (pendingTriggers.Count > 0)
            {
                string trigger = pendingTriggers[0];
                pendingTriggers.RemoveAt(0);
                parameters[trigger] = false;
                if (state != trigger || !scheduled.Any(e => e.state == trigger))
                {
                    Enter(trigger);
                }
            }
            clock += deltaTime;
            while (true)
            {
                var due = scheduled.Where(e => e.at <= clock + 1e-5f).OrderBy(e => e.at).FirstOrDefault();
                if (due.method == null || m_Destroyed)
                {
                    break;
                }
                scheduled.Remove(due);
                if (!gameObject.SendMessage(due.method, due.argument))
                {
                    Debug.LogWarning("AnimationEvent '" + due.method + "' has no receiver on " + name);
                }
            }
        }
    }
}
