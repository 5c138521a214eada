// Game module DateTime: a span of game time given in days, hours and minutes.
using System;
using UnityEngine;

namespace ElleLia.VF.DateTime.Data
{
    /// <summary>
    /// A span of game time set in the inspector as days, hours and minutes.
    /// </summary>
    [Serializable]
    public struct TimeReference
    {
        [SerializeField] private int _days;
        [SerializeField] private int _hours;
        [SerializeField] private int _minutes;

        public TimeReference(int p_days, int p_hours, int p_minutes)
        {
            _days = p_days;
            _hours = p_hours;
            _minutes = p_minutes;
        }

        public int Days => _days;
        public int Hours => _hours;
        public int Minutes => _minutes;
        // A negative sum counts as 0.
        public ulong TotalMinutes => (ulong)Math.Max(0L, ((long)_days * 24 + _hours) * 60 + _minutes);
    }
}
