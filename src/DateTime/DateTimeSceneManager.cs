// Game module DateTime: the scene's game clock with its day, calendar and timers.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Save.Logic;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElleLia.VF.DateTime.Logic
{
    /// <summary>
    /// The scene clock: game time, its day and calendar events and the running timers.
    /// </summary>
    public interface IDateTimeSceneManager : ILogicManager<ISceneContainer>
    {
        GameDay Day { get; }
        GameCalendar Calendar { get; }
        event Action<ulong> OnTimeLapse;
        Timer CreateTimer(ulong p_minutes, object p_publisher, ulong p_elapsedMinutes);
        Timer CreateTimer(ulong p_endMinute, object p_publisher, Action p_onComplete);
        void ClearPublisherTimers(object p_publisher);
        void Wait(ulong p_minutes);
        void Sleep(ulong p_minutes);
    }

    /// <summary>
    /// Game time of day: minutes, hour boundaries and day ends.
    /// </summary>
    public class GameDay
    {
        public const ulong MinutesPerHour = 60;
        public const ulong MinutesPerDay = 1440;

        public event Action<byte> OnMinutesAdded;
        public event Action<byte> OnHoursAdded;
        public event Action OnDayEnd;

        public ulong TotalGameMinutes { get; internal set; }
        public ulong DayIndex => TotalGameMinutes / MinutesPerDay;
        public int Hour => (int)(TotalGameMinutes % MinutesPerDay / MinutesPerHour);
        public int Minute => (int)(TotalGameMinutes % MinutesPerHour);

        internal void RaiseMinutesAdded(byte p_minutes) => OnMinutesAdded?.Invoke(p_minutes);
        internal void RaiseHoursAdded(byte p_hours) => OnHoursAdded?.Invoke(p_hours);
        internal void RaiseDayEnd() => OnDayEnd?.Invoke();
    }

    /// <summary>
    /// Seasons of DaysPerSeason days each, in turn; OnSeasonChanged runs at the day end that starts
    /// a new one.
    /// </summary>
    public class GameCalendar
    {
        private readonly GameDay _day;

        public event Action OnSeasonChanged;

        public int DaysPerSeason { get; set; } = 28;

        internal GameCalendar(GameDay p_day)
        {
            _day = p_day;
        }

        internal void DayEnded()
        {
            if (DaysPerSeason > 0 && _day.DayIndex % (ulong)DaysPerSeason == 0)
            {
                OnSeasonChanged?.Invoke();
            }
        }
    }

    /// <summary>
    /// Runs game time in steps of at most 255 minutes that stop at every hour boundary and timer
    /// end, so each timer completes at its own minute; its time is saved with the scene.
    /// </summary>
    public class DateTimeSceneManager : LogicManager<ISceneContainer>, IDateTimeSceneManager, ISavableObjectManager
    {
        private readonly List<Timer> _timers = new();

        public GameDay Day { get; } = new();
        public GameCalendar Calendar { get; }

        public event Action<ulong> OnTimeLapse;

        public string SaveRegisterID => "date-time";
        public bool CanSaveObject => true;

        public DateTimeSceneManager(ISceneContainer p_container) : base(p_container)
        {
            Calendar = new GameCalendar(Day);
        }

        public Timer CreateTimer(ulong p_minutes, object p_publisher, ulong p_elapsedMinutes)
        {
            var timer = new Timer(p_publisher, p_minutes, p_elapsedMinutes);
            _timers.Add(timer);
            return timer;
        }

        public Timer CreateTimer(ulong p_endMinute, object p_publisher, Action p_onComplete)
        {
            ulong now = Day.TotalGameMinutes;
            var timer = new Timer(p_publisher, p_endMinute > now ? p_endMinute - now : 0UL, 0d, p_endMinute);
            timer.OnComplete += p_onComplete;
            _timers.Add(timer);
            return timer;
        }

        public void ClearPublisherTimers(object p_publisher)
        {
            _timers.RemoveAll(x => x.Publisher == p_publisher);
        }

        // Sets the clock without events, e.g. a new game's start time.
        public void SetTotalGameMinutes(ulong p_minutes)
        {
            Day.TotalGameMinutes = p_minutes;
        }

        public void Wait(ulong p_minutes)
        {
            Run(p_minutes, false);
        }

        // A time lapse: hours, day ends and timers run; OnTimeLapse(total) replaces the minutes events.
        public void Sleep(ulong p_minutes)
        {
            Run(p_minutes, true);
            OnTimeLapse?.Invoke(p_minutes);
        }

        private void Run(ulong p_minutes, bool p_lapse)
        {
            while (p_minutes > 0)
            {
                EngineLoop.RunFrame();
                ulong now = Day.TotalGameMinutes;
                ulong step = Math.Min(Math.Min(p_minutes, byte.MaxValue), GameDay.MinutesPerHour - now % GameDay.MinutesPerHour);
                var due = new Dictionary<Timer, ulong>();
                foreach (Timer timer in _timers)
                {
                    due[timer] = timer.GetDueMinute(now);
                    step = Math.Min(step, due[timer] - now);
                }
                Step(step, p_lapse, due);
                p_minutes -= step;
            }
        }

        private void Step(ulong p_step, bool p_lapse, Dictionary<Timer, ulong> p_due)
        {
            ulong now = Day.TotalGameMinutes += p_step;
            foreach (Timer timer in p_due.Keys)
            {
                timer.Advance(p_step);
            }
            if (!p_lapse)
            {
                Day.RaiseMinutesAdded((byte)p_step);
            }
            foreach (Timer timer in new List<Timer>(_timers))
            {
                // A timer cleared by an earlier handler in this step does not complete.
                if (p_due.TryGetValue(timer, out ulong dueMinute) && dueMinute <= now && _timers.Remove(timer))
                {
                    timer.Complete();
                }
            }
            if (now % GameDay.MinutesPerHour == 0)
            {
                Day.RaiseHoursAdded(1);
            }
            if (now % GameDay.MinutesPerDay == 0)
            {
                Day.RaiseDayEnd();
                Calendar.DayEnded();
            }
        }

        public void Save(ISaveRegisterController p_register)
        {
            p_register.SetValue(0, Day.TotalGameMinutes);
        }

        public void Load(ILoadRegisterController p_register)
        {
            Day.TotalGameMinutes = p_register.GetValue<ulong>(0);
        }
    }
}
