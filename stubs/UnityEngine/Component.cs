// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Components forward name, tag, transform and lookups to their GameObject. MonoBehaviours add
    /// their coroutines and Invoke calls to Engine's shared lists, so Engine's loop, not Unity's
    /// player loop, decides when they run.
    /// </summary>
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public bool CompareTag(string tag) => go.tag == tag;
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.BroadcastMessage(methodName, value, options);
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (this is MonoBehaviour mb && go.live && mb.awoken)
                {
                    Engine.SetEnableState(mb, value);
                }
            }
        }

        public bool isActiveAndEnabled => isEnabled && go.activeInHierarchy;
    }

    /// <summary>
    /// Unlike Unity's MonoBehaviour, there is no InvokeRepeating, CancelInvoke or IsInvoking.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool onEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null, 0);

        public Coroutine StartCoroutine(string methodName, object value) => StartCoroutine(methodName, value, 1);

        Coroutine StartCoroutine(string methodName, object value, int argumentCount)
        {
            var method = Engine.FindMethod(GetType(), methodName);
            int needed = method?.GetParameters().Length ?? 0;
            if (method == null || needed != argumentCount)
            {
                Debug.LogError("Failed to call function " + methodName + " of class " + GetType().Name + "\nCalling function " + methodName
                    + " with " + argumentCount + " parameter but the function requires " + needed + ".");
                return null;
            }
            return Engine.StartCoroutine(this, (IEnumerator)method.Invoke(this, argumentCount == 1 ? new[] { value } : null), methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.done = true;
            }
        }

        public void StopCoroutine(IEnumerator routine) => Engine.coroutines.ForEach(c => c.done |= ReferenceEquals(c.owner, this) && c.routine == routine);

        public void StopCoroutine(string methodName) => Engine.coroutines.ForEach(c => c.done |= ReferenceEquals(c.owner, this) && c.methodName == methodName);

        public void StopAllCoroutines() => Engine.coroutines.ForEach(c => c.done |= ReferenceEquals(c.owner, this));

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal double until;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;

        public WaitForSecondsRealtime(float time) => until = Time.unscaledTime + time - 1e-4;

        public override bool keepWaiting => Time.unscaledTime < until;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    // As in Unity, a custom instruction is run as a nested enumerator that yields a frame while keepWaiting.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => predicate();
    }

    /// <summary>
    /// Only isDone, progress and allowSceneActivation exist; Unity's AsyncOperation also has
    /// priority and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
