// Stand-in for the Wwise Unity integration: sound events that only count their posts, nothing is heard.
using System;
using UnityEngine;

namespace AK.Wwise
{
    /// <summary>
    /// A named sound event; Post records the call instead of playing it.
    /// </summary>
    [Serializable]
    public class Event
    {
        public string Name;

        public Event()
        {
        }

        public Event(string p_name)
        {
            Name = p_name;
        }

        public int PostCount { get; private set; }
        public GameObject LastEmitter { get; private set; }

        /// <summary>
        /// Returns a playing id, 0 when there is no emitter (as the engine refuses the post).
        /// </summary>
        public uint Post(GameObject p_gameObject)
        {
            if (p_gameObject == null)
            {
                return 0;
            }

            PostCount++;
            LastEmitter = p_gameObject;
            return (uint)PostCount;
        }

        public override string ToString() => Name;
    }
}
