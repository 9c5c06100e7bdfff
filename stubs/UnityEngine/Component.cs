// Stand-in for the Unity engine (plain: state, frames, messages; nothing drawn).
// Component, Behaviour and MonoBehaviour with coroutines and Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return go.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return go.GetComponentsInChildren<T>();
        }
    }

    /// <summary>
    /// Unlike Unity's Behaviour, this one has no enabled property. The enabled state is held only
    /// in MonoBehaviour's internal field.
    /// </summary>
    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool enabledState;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var routine = (IEnumerator)Host.Send(this, methodName);
            return Host.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in Host.coroutines)
            {
                if (c.owner == this && c.methodName == methodName) c.done = true;
            }
        }

        public void StopAllCoroutines()
        {
            Host.StopCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add(new Host.Invocation { owner = this, methodName = methodName, due = Time.time + time });
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeAt;
        internal int yieldFrame;
        internal bool done;
    }

    /// <summary>
    /// In Unity, WaitForSeconds derives from YieldInstruction. Here it is a plain class that only
    /// holds the seconds.
    /// </summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }
}
