// Game module DateTime: a countdown in game minutes run by the clock.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;
using System;

namespace ElleLia.VF.DateTime.Logic
{
    /// <summary>
    /// Counts game minutes up to its length, sped up by its time multiplier, and raises OnComplete
    /// once when the clock reaches its end; an absolute timer ends at a fixed game minute. A saved
    /// timer keeps its progress; a loaded one comes back without handlers.
    /// </summary>
    public class Timer
    {
        private readonly ulong _minutes;
        private readonly ulong? _endMinute;
        private double _elapsed;
        private float _multiplier = 1f;

        public event Action OnComplete;

        public object Publisher { get; }

        internal Timer(object p_publisher, ulong p_minutes, double p_elapsedMinutes, ulong? p_endMinute = null)
        {
            Publisher = p_publisher;
            _minutes = p_minutes;
            _elapsed = p_elapsedMinutes;
            _endMinute = p_endMinute;
        }

        // 2 runs the timer twice as fast; 0 or less stops it.
        public void SetTimeMultiplier(float p_multiplier)
        {
            _multiplier = p_multiplier;
        }

        // The minute it completes at, at least the next one; ulong.MaxValue when stopped.
        internal ulong GetDueMinute(ulong p_now)
        {
            if (_endMinute.HasValue)
            {
                return Math.Max(_endMinute.Value, p_now + 1);
            }
            if (_multiplier <= 0f)
            {
                return ulong.MaxValue;
            }
            double left = Math.Max(0d, (_minutes - _elapsed) / _multiplier);
            return p_now + Math.Max(1UL, (ulong)Math.Ceiling(left - 1e-6));
        }

        internal void Advance(ulong p_minutes)
        {
            _elapsed += p_minutes * (double)(_endMinute.HasValue ? 1f : _multiplier);
        }

        internal void Complete()
        {
            OnComplete?.Invoke();
        }

        public void Save(ISaveRegisterController p_register)
        {
            p_register.SetValue(0, _minutes);
            p_register.SetValue(1, (float)_elapsed);
            p_register.SetValue(2, _multiplier);
        }

        public static Timer LoadAndCreate(ILoadRegisterController p_register, object p_publisher, ISceneContainer p_scene)
        {
            Timer timer = p_scene.GetElement<IDateTimeSceneManager>(true).CreateTimer(p_register.GetValue<ulong>(0), p_publisher, 0UL);
            timer._elapsed = p_register.GetValue<float>(1);
            timer._multiplier = p_register.GetValue<float>(2);
            return timer;
        }
    }
}
