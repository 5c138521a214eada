// Stand-in for UnityEngine.Events: listener lists that UI components raise.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// Common base of the events, so a copied object gets fresh ones.
    /// </summary>
    public abstract class UnityEventBase
    {
    }

    /// <summary>
    /// An event without arguments.
    /// </summary>
    public class UnityEvent : UnityEventBase
    {
        private readonly List<Action> _listeners = new();

        public void AddListener(Action p_listener) => _listeners.Add(p_listener);
        public void RemoveListener(Action p_listener) => _listeners.Remove(p_listener);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke()
        {
            foreach (Action listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }

    /// <summary>
    /// An event with one argument.
    /// </summary>
    public class UnityEvent<T> : UnityEventBase
    {
        private readonly List<Action<T>> _listeners = new();

        public void AddListener(Action<T> p_listener) => _listeners.Add(p_listener);
        public void RemoveListener(Action<T> p_listener) => _listeners.Remove(p_listener);
        public void RemoveAllListeners() => _listeners.Clear();

        public void Invoke(T p_value)
        {
            foreach (Action<T> listener in _listeners.ToArray())
            {
                listener(p_value);
            }
        }
    }
}
