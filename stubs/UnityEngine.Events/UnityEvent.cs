// Stand-in for UnityEngine.Events: the UnityAction delegates and UnityEvent / UnityEvent<T0>.
// An event holds two lists of calls: persistent ones (what Unity's scene file wires in the
// inspector; here the host program adds them with AddPersistentListener) and runtime ones
// (AddListener from the game's scripts). Invoke runs the persistent calls first, then the runtime
// ones; a listener that throws is logged and the others still run. RemoveAllListeners clears only
// the runtime calls. The persistent list is a serialized field, so Instantiate copies it and points
// calls whose target lies in the cloned hierarchy at the clones.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField]
        private List<Delegate> m_PersistentCalls = new List<Delegate>();

        [NonSerialized]
        private List<Delegate> m_Calls;

        // Removes the calls added at runtime; the persistent (scene-wired) calls stay.
        public void RemoveAllListeners()
        {
            if (m_Calls != null)
            {
                m_Calls.Clear();
            }
        }

        protected void AddPersistentCall(Delegate call)
        {
            if (call == null)
            {
                return;
            }
            if (m_PersistentCalls == null)
            {
                m_PersistentCalls = new List<Delegate>();
            }
            m_PersistentCalls.Add(call);
        }

        protected void AddCall(Delegate call)
        {
            if (call == null)
            {
                return;
            }
            if (m_Calls == null)
            {
                m_Calls = new List<Delegate>();
            }
            m_Calls.Add(call);
        }

        // Runs each call through dispatch: persistent calls first, then runtime ones, on a snapshot
        // taken before the first call (listeners added or removed meanwhile take effect next time).
        protected void InvokeCalls(Action<Delegate> dispatch)
        {
            var calls = new List<Delegate>();
            if (m_PersistentCalls != null)
            {
                calls.AddRange(m_PersistentCalls);
            }
            if (m_Calls != null)
            {
                calls.AddRange(m_Calls);
            }
            foreach (Delegate call in calls)
            {
                if (call == null || TargetDestroyed(call))
                {
                    continue;
                }
                Delegate current = call;
                Engine.Run(() => dispatch(current), "UnityEvent listener " + Describe(current));
            }
        }

        // A call on a destroyed Object is skipped, as Unity does.
        private static bool TargetDestroyed(Delegate call)
        {
            Object target = call.Target as Object;
            return !ReferenceEquals(target, null) && target == null;
        }

        private static string Describe(Delegate call)
        {
            Type type = call.Method.DeclaringType;
            return (type != null ? type.Name + "." : "") + call.Method.Name;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        // Host-facing: wires a call as the scene file would (survives RemoveAllListeners).
        public void AddPersistentListener(UnityAction call)
        {
            AddPersistentCall(call);
        }

        public void Invoke()
        {
            InvokeCalls(call => ((UnityAction)call)());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        // Host-facing: wires a call to a method with no parameters, as the scene file can (the
        // event's argument is then dropped).
        public void AddPersistentListener(UnityAction call)
        {
            AddPersistentCall(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokeCalls(call => ((UnityAction)call)());
        }
    }
}
