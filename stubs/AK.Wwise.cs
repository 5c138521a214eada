// Stand-in for the Wwise Unity integration: sound events that are posted but never heard.
using System;
using UnityEngine;

namespace AK.Wwise
{
    /// <summary>
    /// A named sound event; posting it plays nothing.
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

        /// <summary>
        /// Nothing is heard here.
        /// </summary>
        public void Post(GameObject p_gameObject)
        {
        }

        public override string ToString() => Name;
    }
}
