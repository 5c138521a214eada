// Stand-in for the Unity engine's object model: objects, game objects, components, copying and destroying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object; a destroyed object compares equal to null.
    /// </summary>
    public class Object
    {
        internal bool _destroyed;

        public string name { get; set; }

        public static bool operator ==(Object p_a, Object p_b)
        {
            bool aNull = p_a is null || p_a._destroyed;
            bool bNull = p_b is null || p_b._destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }

            return ReferenceEquals(p_a, p_b);
        }

        public static bool operator !=(Object p_a, Object p_b) => !(p_a == p_b);

        public static implicit operator bool(Object p_object) => p_object != null;

        public override bool Equals(object p_other) => p_other is Object other ? this == other : p_other == null && _destroyed;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name;

        public static T Instantiate<T>(T p_original, Transform p_parent = null) where T : Object
        {
            return Cloner.Clone(p_original, p_parent);
        }

        /// <summary>
        /// Deferred to the next frame, as the engine does.
        /// </summary>
        public static void Destroy(Object p_object)
        {
            if (p_object is null || p_object._destroyed)
            {
                return;
            }

            EngineLoop.QueueDestroy(p_object);
        }
    }

    /// <summary>
    /// A node of the scene hierarchy holding components.
    /// </summary>
    public class GameObject : Object
    {
        internal readonly List<Component> _components = new();
        internal bool _live;
        private bool _activeSelf = true;

        public Transform transform { get; private set; }
        /// <summary>
        /// Any string is accepted, unlike Unity, which throws when the tag is not defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public GameObject(string p_name = "GameObject", params Type[] p_components)
        {
            name = p_name;
            bool rect = p_components.Contains(typeof(RectTransform));
            transform = rect ? new RectTransform() : new Transform();
            transform.Attach(this);
            _components.Add(transform);
            foreach (Type type in p_components.Where(x => !typeof(Transform).IsAssignableFrom(x)))
            {
                AddComponent(type);
            }
        }

        internal void ReplaceTransform(Transform p_transform)
        {
            _components[0] = p_transform;
            transform = p_transform;
            p_transform.Attach(this);
        }

        /// <summary>
        /// No OnEnable or OnDisable is called here, unlike Unity; only Awake runs, through
        /// EngineLoop.Awaken, when the object first becomes active in a live hierarchy.
        /// </summary>
        public void SetActive(bool p_value)
        {
            bool was = activeInHierarchy;
            _activeSelf = p_value;
            if (!was && activeInHierarchy && _live)
            {
                EngineLoop.Awaken(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type p_type)
        {
            var component = (Component)Activator.CreateInstance(p_type, true);
            component.Attach(this);
            _components.Add(component);
            if (_live && activeInHierarchy)
            {
                EngineLoop.Awaken(this);
            }

            return component;
        }

        internal void RemoveComponent(Component p_component) => _components.Remove(p_component);

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool p_includeInactive = false) => GetComponentsInChildren<T>(p_includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool p_includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, found, p_includeInactive);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject p_object, List<T> p_found, bool p_includeInactive)
        {
            if (!p_includeInactive && !p_object.activeSelf)
            {
                return;
            }

            p_found.AddRange(p_object._components.OfType<T>());
            foreach (Transform child in p_object.transform)
            {
                Collect(child.gameObject, p_found, p_includeInactive);
            }
        }
    }

    /// <summary>
    /// A part attached to a game object.
    /// </summary>
    public class Component : Object
    {
        public GameObject gameObject { get; private set; }
        public Transform transform => gameObject.transform;

        internal virtual void Attach(GameObject p_gameObject)
        {
            gameObject = p_gameObject;
            name = p_gameObject.name;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool p_includeInactive = false) => gameObject.GetComponentInChildren<T>(p_includeInactive);
        public T[] GetComponentsInChildren<T>(bool p_includeInactive = false) => gameObject.GetComponentsInChildren<T>(p_includeInactive);
    }

    /// <summary>
    /// A component that can be switched on and off.
    /// </summary>
    public class Behaviour : Component
    {
        [SerializeField]
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            // Only the flag is stored, unlike Unity, which calls OnEnable or OnDisable when
            // enabled changes.
            set => _enabled = value;
        }
    }

    /// <summary>
    /// Base of scripts; Awake, Start and OnDestroy are found by name as the engine does.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;

        internal void Call(string p_method)
        {
            for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(p_method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(this, null);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Runs the engine's frame work: destroys, starts and late layout passes.
    /// </summary>
    public static class EngineLoop
    {
        private static readonly List<Object> _destroyQueue = new();
        private static readonly List<MonoBehaviour> _startQueue = new();

        /// <summary>
        /// Raised at the end of each frame, after the starts.
        /// </summary>
        public static event Action OnLateFrame;

        /// <summary>
        /// Makes a built hierarchy part of the running scene and wakes it.
        /// </summary>
        public static void Load(GameObject p_root)
        {
            Awaken(p_root);
        }

        public static void RunFrame()
        {
            while (_destroyQueue.Count > 0)
            {
                Object item = _destroyQueue[0];
                _destroyQueue.RemoveAt(0);
                DestroyNow(item);
            }

            while (_startQueue.Count > 0)
            {
                MonoBehaviour behaviour = _startQueue[0];
                _startQueue.RemoveAt(0);
                // Start runs whether or not the behaviour is enabled, unlike Unity, which holds
                // off Start until a disabled script is enabled.
                if (behaviour._destroyed || behaviour._started)
                {
                    continue;
                }

                behaviour._started = true;
                behaviour.Call("Start");
            }

            OnLateFrame?.Invoke();
        }

        internal static void QueueDestroy(Object p_object)
        {
            if (!_destroyQueue.Contains(p_object))
            {
                _destroyQueue.Add(p_object);
            }
        }

        internal static void Awaken(GameObject p_object)
        {
            MarkLive(p_object);
            Wake(p_object);
        }

        private static void MarkLive(GameObject p_object)
        {
            p_object._live = true;
            foreach (Transform child in p_object.transform)
            {
                MarkLive(child.gameObject);
            }
        }

        private static void Wake(GameObject p_object)
        {
            if (!p_object.activeInHierarchy)
            {
                return;
            }

            foreach (MonoBehaviour behaviour in p_object._components.OfType<MonoBehaviour>().ToList())
            {
                if (behaviour._awoken)
                {
                    continue;
                }

                behaviour._awoken = true;
                behaviour.Call("Awake");
                _startQueue.Add(behaviour);
            }

            foreach (Transform child in p_object.transform.Children.ToList())
            {
                Wake(child.gameObject);
            }
        }

        private static void DestroyNow(Object p_object)
        {
            if (p_object._destroyed)
            {
                return;
            }

            // A Transform skips this branch and is only flagged destroyed while staying on its
            // object, unlike Unity, which refuses to destroy a Transform and logs an error.
            if (p_object is Component component and not Transform)
            {
                if (component is MonoBehaviour behaviour && behaviour._awoken)
                {
                    behaviour.Call("OnDestroy");
                }

                component._destroyed = true;
                component.gameObject.RemoveComponent(component);
                return;
            }

            if (p_object is GameObject gameObject)
            {
                foreach (Transform child in gameObject.transform.Children.ToList())
                {
                    DestroyNow(child.gameObject);
                }

                foreach (MonoBehaviour behaviour in gameObject._components.OfType<MonoBehaviour>().ToList())
                {
                    if (behaviour._awoken)
                    {
                        behaviour.Call("OnDestroy");
                    }
                }

                gameObject.transform.SetParent(null);
                foreach (Component part in gameObject._components)
                {
                    part._destroyed = true;
                }
            }

            p_object._destroyed = true;
        }
    }

    /// <summary>
    /// Copies a hierarchy as Instantiate does: serialized fields are copied and references inside the copy point
    /// at the copies.
    /// </summary>
    internal static class Cloner
    {
        public static T Clone<T>(T p_original, Transform p_parent) where T : Object
        {
            if (p_original is ScriptableObject)
            {
                // A shallow copy, so arrays, lists and other reference fields stay shared with the
                // original, unlike Unity, which deep-copies serialized data and adds "(Clone)" to
                // the name.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(p_original, null);
                return (T)copy;
            }

            GameObject source = p_original is Component c ? c.gameObject : (GameObject)(Object)p_original;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CreateCopy(source, map);
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component && pair.Key is not Transform)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }

            clone.transform.SetParent(p_parent, false);
            if (p_parent is null || p_parent.gameObject._live)
            {
                EngineLoop.Awaken(clone);
            }

            return (T)map[p_original];
        }

        private static GameObject CreateCopy(GameObject p_source, Dictionary<Object, Object> p_map)
        {
            // Copies keep the source's name unchanged, unlike Unity, which appends "(Clone)" to
            // the instantiated root.
            var copy = new GameObject(p_source.name) { tag = p_source.tag };
            copy.SetActive(p_source.activeSelf);
            if (p_source.transform is RectTransform rect)
            {
                copy.ReplaceTransform(new RectTransform { anchorMin = rect.anchorMin, anchorMax = rect.anchorMax, pivot = rect.pivot, anchoredPosition = rect.anchoredPosition, sizeDelta = rect.sizeDelta });
            }

            copy.transform.CopyPlacement(p_source.transform);
            p_map[p_source] = copy;
            p_map[p_source.transform] = copy.transform;
            foreach (Component component in p_source._components.Skip(1))
            {
                var part = (Component)Activator.CreateInstance(component.GetType(), true);
                part.Attach(copy);
                copy._components.Add(part);
                p_map[component] = part;
            }

            foreach (Transform child in p_source.transform)
            {
                CreateCopy(child.gameObject, p_map).transform.SetParent(copy.transform, false);
            }

            return copy;
        }

        private static void CopyFields(object p_source, object p_target, Dictionary<Object, Object> p_map)
        {
            for (Type type = p_source.GetType(); type != null && type != typeof(Component) && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute));
                    if (!serialized || typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }

                    field.SetValue(p_target, Remap(field.GetValue(p_source), p_map));
                }
            }
        }

        private static object Remap(object p_value, Dictionary<Object, Object> p_map)
        {
            switch (p_value)
            {
                case null:
                    return null;
                case Object engineObject:
                    return p_map.TryGetValue(engineObject, out Object copy) ? copy : engineObject;
                // The copy gets a fresh, empty event, so listeners set in the inspector are lost,
                // unlike Unity, which copies them.
                case UnityEventBase:
                    return Activator.CreateInstance(p_value.GetType());
                case string:
                    return p_value;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(Remap(array.GetValue(i), p_map), i);
                    }

                    return newArray;
                case IList list when p_value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(p_value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(Remap(item, p_map));
                    }

                    return newList;
            }

            Type valueType = p_value.GetType();
            if (valueType.IsClass && valueType.IsDefined(typeof(SerializableAttribute)))
            {
                object copy = Activator.CreateInstance(valueType, true);
                CopyFields(p_value, copy, p_map);
                return copy;
            }

            return p_value;
        }
    }
}
