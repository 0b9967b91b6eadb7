// Stand-in for UnityEngine.GameObject: components, activation with Unity's lifecycle calls,
// messages, tags and lookup by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver,
    }

    public sealed class GameObject : Object
    {
        readonly List<Component> _components = new List<Component>();
        bool _active = true;

        internal bool KeepOnLoad;
        internal bool IsAsset;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            base.name = name;
            tag = "Untagged";
            transform = new Transform();
            transform.Attach(this);
            _components.Add(transform);
            EngineHost.Register(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components)
                AddComponent(type);
        }

        internal IEnumerable<Component> Components
        {
            get { return _components; }
        }

        public Transform transform { get; private set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is accepted as a tag here; Unity throws a UnityException when a tag that is
        /// not defined in its tag list is assigned.
        /// </summary>
        public string tag { get; set; }

        public int layer { get; set; }

        public bool activeSelf
        {
            get { return _active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (IsDestroyed || IsAsset)
                    return false;
                for (var t = transform; t != null; t = t.parent)
                {
                    if (!t.gameObject._active || t.gameObject.IsAsset)
                        return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_active == value)
                return;
            bool wasActive = activeInHierarchy;
            _active = value;
            if (activeInHierarchy != wasActive)
                EngineHost.ActivationChanged(this, !wasActive);
        }

        internal void SetActiveSilently(bool value)
        {
            _active = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.m_Type0) == null)
                    AddComponent(required.m_Type0);
            }
            var component = AddComponentSilently(componentType);
            EngineHost.ComponentAdded(component);
            return component;
        }

        internal Component AddComponentSilently(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            component.Attach(this);
            _components.Add(component);
            return component;
        }

        internal void RemoveComponent(Component component)
        {
            _components.Remove(component);
        }

        public Component GetComponent(Type type)
        {
            return _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.IsDestroyed);
        }

        public T GetComponent<T>()
        {
            return _components.OfType<T>().FirstOrDefault(c => !((Object)(object)c).IsDestroyed);
        }

        public T[] GetComponents<T>()
        {
            return _components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            found.AddRange(go._components.OfType<T>());
            foreach (var child in go.transform.Children)
                Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null && t.gameObject.activeInHierarchy)
                    return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = activeInHierarchy && EngineHost.Send(this, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// A name, or a path of names joined by "/" from a root; only active objects are found.
        /// </summary>
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split('/');
            foreach (var root in EngineHost.SceneObjects(true).Where(g => g.activeInHierarchy))
            {
                if (parts.Length == 1 ? root.name == name : root.transform.parent == null && root.name == parts[0])
                {
                    var t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined finds nothing and gives null in this stub, whereas Unity
        /// throws a UnityException for an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return EngineHost.SceneObjects(true).FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }
    }
}
