// Stand-in for UnityEngine.Events: UnityEvent with persistent (scene-wired, added by the host) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected List<Delegate> persistent = new List<Delegate>();
        protected List<Delegate> runtime = new List<Delegate>();

        public int GetPersistentEventCount()
        {
            return persistent.Count;
        }

        public Object GetPersistentTarget(int index) => persistent[index].Target as Object;

        public string GetPersistentMethodName(int index) => persistent[index].Method.Name;

        public void RemoveAllListeners()
        {
            runtime.Clear();
        }

        // Persistent listeners first, then runtime ones; a copy, so a listener may change the lists.
        protected List<Delegate> Calls()
        {
            return persistent.Concat(runtime).ToList();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            runtime.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            runtime.Remove(call);
        }

        // Host only: wires a listener as the scene's inspector would.
        public void AddPersistentListener(UnityAction call)
        {
            persistent.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in Calls())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            runtime.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            runtime.Remove(call);
        }

        // Host only: wires a listener as the scene's inspector would.
        public void AddPersistentListener(UnityAction<T0> call)
        {
            persistent.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Calls())
                call(arg0);
        }
    }
}
