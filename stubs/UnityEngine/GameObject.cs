// Stand-in for the Unity engine (plain: state, frames, messages; nothing drawn).
// GameObject: components, activation, lookups.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each object's components in a list with its transform first, and registers every
    /// object and component with Host. A new MonoBehaviour is woken only outside a scene build, on
    /// an object active in the hierarchy and not under a Resources placeholder; SetActive(true)
    /// wakes the whole tree under the same checks.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keep;
        internal bool asset;
        private Transform _transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            Host.objects.Add(this);
            Attach(rect ? new RectTransform() : new Transform(), false);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = _transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.activeSelfValue) return false;
                }
                return true;
            }
        }

        internal bool IsAsset
        {
            get
            {
                for (var t = _transform; t != null; t = t.parent)
                {
                    if (t.gameObject.asset) return true;
                }
                return false;
            }
        }

        internal void Attach(Component c, bool wake)
        {
            var t = c as Transform;
            if (t != null)
            {
                if (_transform != null)
                {
                    t.TakeOver(_transform);
                    components.Remove(_transform);
                    _transform.destroyed = true;
                }
                _transform = t;
                components.Insert(0, t);
            }
            else
            {
                components.Add(c);
            }
            c.go = this;
            Host.components.Add(c);
            var mb = c as MonoBehaviour;
            if (wake && mb != null && Host.building == 0 && activeInHierarchy && !IsAsset) Host.Wake(mb);
        }

        /// <summary>
        /// Unlike Unity, which refuses a second Transform, AddComponent&lt;Transform&gt; here swaps
        /// the new one in for the old.
        /// </summary>
        public T AddComponent<T>() where T : Component
        {
            if (typeof(T) == typeof(RectTransform) && _transform is RectTransform) return (T)(Component)_transform;
            var c = (T)Activator.CreateInstance(typeof(T), true);
            Attach(c, true);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (!c.destroyed && c is T) return (T)(object)c;
            }
            return default(T);
        }

        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, List<T> found)
        {
            if (t.destroyed || !t.gameObject.activeSelfValue) return;
            foreach (var c in t.gameObject.components)
            {
                if (!c.destroyed && c is T) found.Add((T)(object)c);
            }
            foreach (var child in t.children) Collect(child, found);
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            if (!value)
            {
                var was = activeInHierarchy;
                activeSelfValue = false;
                if (was) Host.Disable(this);
            }
            else
            {
                activeSelfValue = true;
                if (Host.building == 0 && activeInHierarchy && !IsAsset) Host.WakeTree(this);
            }
        }
    }
}
