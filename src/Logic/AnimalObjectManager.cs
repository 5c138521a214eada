/*
 * Runs one animal's life on the game clock. It moves the animal through a chain of age
 * definitions, schedules feeding checks and counts missed meals until death. It also renews
 * resources on a repeating timer and rolls reproduction on another. Hour and day-end events from
 * the date-time manager drive aging. The feed and renewal timers re-create themselves on
 * completion, and the reproduction timer does so while the current age allows it. Subscribers to
 * the OnGet… events supply efficiency, male count and timer multiplier. Save and Load exchange
 * hunger, feed end minute, age and the renewal timer through numbered register slots.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.Core.Extensions;
using ElleLia.Helpers;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.DateTime.Logic;
using ElleLia.VF.Save.Logic;
using System;
using UnityEngine;

namespace ElleLia.VF.Breeding.Logic
{
    public class AnimalObjectManager : LogicManager<IObjectContainer>, IAnimalObjectManager, ISavableObjectManager
    {
        private readonly BreedingSceneConfigSO _sceneConfig;
        private readonly AnimalObjectData _data;
        private readonly IDateTimeSceneManager _dateTimeSceneManager;
        private readonly IBreedingSceneManager _breedingManager;

        /// <summary>
        /// Set from outside through SetCreationFlag and only exposed through CreationFlag; nothing
        /// else in this class reads it.
        /// </summary>
        private AnimalCreateFlag _creationFlag;

        private AnimalAgeSO _currentAge;
        public int AgeInDays => _ageInDays;
        /// <summary>
        /// Whole days lived. It starts at the scheme's spawn age and rises by one at every day end,
        /// separately from the age countdown.
        /// </summary>
        private int _ageInDays;
        /// <summary>
        /// Minutes left in the current age. HoursAddedHandler counts it down, and it is reset to
        /// the age's full duration whenever a new age begins. It is unsigned, so every subtraction
        /// is clamped at zero.
        /// </summary>
        private ulong _ageTimer;

        /// <summary>
        /// Kept so its multiplier can be changed and so it can be saved. The feed timer has no
        /// field, because Load rebuilds it from _cachedFeedEndMinute.
        /// </summary>
        private Timer _resourcesRenewalTimer;
        private Timer _reproductionIntervalTimer;
        
        /// <summary>
        /// Marks that the last feed check failed; _hungryDays counts the failed checks after the
        /// first, one per feed interval rather than per calendar day.
        /// </summary>
        private bool _isHungry;
        private int _hungryDays;
        /// <summary>
        /// Absolute game minute at which the pending feed check fires, stored so a loaded game
        /// resumes that same check instead of starting a fresh interval.
        /// </summary>
        private ulong _cachedFeedEndMinute;

        public event Action<IAnimalObjectManager> OnDied;
        public event Action<IAnimalObjectManager> OnResourcesRenewal;
        /// <summary>
        /// Each subscriber reports whether it could feed the animal, and FeedTimerHandler needs all
        /// of them to agree.
        /// </summary>
        public event BoolDelegate<IAnimalObjectManager> OnRequireFeed;
        public event BoolDelegate OnCanReproduce;
        public event Action<AnimalSchemeSO> OnReproduced;
        
        /// <summary>
        /// With several handlers on these value-returning events, Invoke returns only the last
        /// handler's result. With none, callers fall back to defaults: 0 males, multiplier 1, and
        /// efficiency 1 or 0 depending on the use.
        /// </summary>
        public event Func<int> OnGetMalesInBuildingCount;
        public event Func<float> OnGetWorkEfficiencyInBuilding;
        public event Func<float> OnGetResourcesRenewalTimerMultiplier;

        public AnimalAgeSO CurrentAge => _currentAge;
        public AnimalObjectData Data => _data;
        public AnimalCreateFlag CreationFlag => _creationFlag;
        
        /// <summary>
        /// Subscribes to the day events at once, so aging runs as soon as the manager exists, while
        /// renewal and feed timers wait for InitializeElement. The starting age and its full
        /// duration come from the scheme.
        /// </summary>
        public AnimalObjectManager(IObjectContainer p_container, AnimalObjectData p_data, BreedingSceneConfigSO p_sceneConfig) : base(p_container)
        {
            _sceneConfig = p_sceneConfig;
            _data = p_data;
            
            _dateTimeSceneManager = Container.Scene.GetElement<IDateTimeSceneManager>(true);
            _dateTimeSceneManager.Day.OnDayEnd += DayEndHandler;
            _dateTimeSceneManager.Day.OnHoursAdded += HoursAddedHandler;

            _ageInDays = p_data.Scheme.Age.SpawnAgeInDays;
            _currentAge = _data.Scheme.Age;
            _ageTimer = _currentAge.Time.TotalMinutes;

            // A starting age that can already reproduce gets its cycle here; younger animals get
            // it in NextAge when they reach such an age.
            if (_currentAge.CanReproduce && _data.Scheme.CanBePregnant)
            {
                CreateReproductionTimer();
            }

            _breedingManager = Container.Scene.GetElement<IBreedingSceneManager>(true);
        }

        /// <summary>
        /// Reads the efficiency and multiplier handlers at this moment, so only handlers subscribed
        /// before this call shape the first renewal and feed intervals.
        /// </summary>
        public void InitializeElement()
        {
            CreateResourcesRenewalTimer();
            if (_data.Scheme.RequiresFeeding)
            {
                CreateFeedTimer();
            }
        }

        /// <summary>
        /// Unhooks from the day events and asks the date-time manager to clear the timers published
        /// under this instance. Of the events, only OnRequireFeed and OnDied are reset.
        /// </summary>
        public void DisposeElement()
        {
            OnRequireFeed = null;
            OnDied = null;
            
            _dateTimeSceneManager.Day.OnDayEnd -= DayEndHandler;
            _dateTimeSceneManager.Day.OnHoursAdded -= HoursAddedHandler;

            _dateTimeSceneManager.ClearPublisherTimers(this);
        }
        
        public void SetCreationFlag(AnimalCreateFlag p_flag)
        {
            _creationFlag = p_flag;
        }

        /// <summary>
        /// Changes the running renewal timer's speed without restarting it. The speed is the
        /// building multiplier times the breeding manager's general modifier, the same product used
        /// at creation. It needs _resourcesRenewalTimer to be set already.
        /// </summary>
        public void RefreshRenewalTimerMultiplier()
        {
            float multiplier = OnGetResourcesRenewalTimerMultiplier?.Invoke() ?? 1f;
            _resourcesRenewalTimer.SetTimeMultiplier(multiplier * _breedingManager.GetAnimalsResourcesTimeModifier());
            
            LogDebug($"Resource renewal timer has been updated with {multiplier} time multiplier!");
        }

        /// <summary>
        /// Work efficiency shortens the interval. For example, RenewableInterval 600 with
        /// efficiency 0.5 and config modifier 2 gives a divisor of 1 + 0.5 × 2 = 2, so 300 minutes,
        /// truncated to whole minutes. The time multiplier then acts on top of that.
        /// </summary>
        private void CreateResourcesRenewalTimer()
        {
            float workEfficiency = OnGetWorkEfficiencyInBuilding?.Invoke() ?? 1f;
            float workModifier = _sceneConfig.AnimalsProductionWorkEfficiencyModifier;
            
            ulong minutes = (ulong)(_data.Scheme.RenewableInterval / (1f + (workEfficiency * workModifier)));
                
            float multiplier = OnGetResourcesRenewalTimerMultiplier?.Invoke() ?? 1f;
            
            LogDebug($"Resource renewal timer has {minutes} minutes (with time multiplier x{multiplier}) " +
                     $"that means {(1f + (workEfficiency * workModifier)) * 100f}% efficiency!");

            float generalModifier = _breedingManager.GetAnimalsResourcesTimeModifier();
            // Each call builds a new timer and replaces the field, so efficiency changes take
            // effect from the next cycle on.
            _resourcesRenewalTimer = _dateTimeSceneManager.CreateTimer(minutes, this, 0UL);
            _resourcesRenewalTimer.OnComplete += ResourcesRenewalTimerHandler;
            _resourcesRenewalTimer.SetTimeMultiplier(multiplier * generalModifier);
        }
        
        /// <summary>
        /// Notifies listeners first, then starts the next cycle with freshly read efficiency and
        /// multipliers.
        /// </summary>
        private void ResourcesRenewalTimerHandler()
        {
            OnResourcesRenewal?.Invoke(this);
            CreateResourcesRenewalTimer();
        }

        /// <summary>
        /// Here efficiency lengthens the interval. For example, FeedInterval 1440 with efficiency
        /// 0.5 gives 1440 × 1.5 = 2160 minutes. Without a handler the factor is 1.
        /// </summary>
        private void CreateFeedTimer()
        {
            float multiplier = OnGetWorkEfficiencyInBuilding?.Invoke() is { } x ? 1f + x : 1f;
            ulong minutes = (ulong)(_data.Scheme.FeedInterval * multiplier);
            
            // The timer is set by absolute end minute rather than by duration, which is what lets
            // Save store it and Load reuse it.
            ulong endMinute = _dateTimeSceneManager.Day.TotalGameMinutes + minutes;
            _cachedFeedEndMinute = endMinute;
            
            _dateTimeSceneManager.CreateTimer(endMinute, this, FeedTimerHandler);
        }

        /// <summary>
        /// With no feed handlers the animal counts as fed; otherwise every handler must return
        /// true. With HungryDaysBeforeDie 2, the first miss sets the counter to 0, the second to 1,
        /// and the third to 2, which raises OnDied. A value of 0 raises it on the first miss. A new
        /// check is scheduled in every branch.
        /// </summary>
        private void FeedTimerHandler()
        {
            if (OnRequireFeed != null && !OnRequireFeed.InvokeAllMembers(BoolDelegateOperation.And, this))
            {
                if (_isHungry)
                {
                    _hungryDays++;
                }
                else
                {
                    _isHungry = true;
                    _hungryDays = 0;
                }
                
                if (_hungryDays >= _data.Scheme.HungryDaysBeforeDie)
                {
                    OnDied?.Invoke(this);
                }
            }
            else
            {
                // A meal ends the hunger, so later misses count from the start again.
                _isHungry = false;
                _hungryDays = 0;
            }
            
            CreateFeedTimer();
        }

        /// <summary>
        /// Counts calendar days only; moving between ages is done by the minute countdown, not by
        /// this counter.
        /// </summary>
        private void DayEndHandler()
        {
            _ageInDays++;
        }
        
        /// <summary>
        /// No timer object is made; aging is tracked by resetting the _ageTimer countdown to the
        /// new age's full duration.
        /// </summary>
        private void CreateAgeTimer()
        {
            _ageTimer = _currentAge.Time.TotalMinutes;
        }
        
        /// <summary>
        /// Receives the game hours just added. With the age modifier, higher efficiency slows
        /// aging: efficiency 1 and death modifier 1 give progress 1 / 2, so one hour removes 30 of
        /// its sixty minutes. Elapsed minutes are truncated before the clamped subtraction.
        /// </summary>
        private void HoursAddedHandler(byte p_hours)
        {
            float multiplier = OnGetWorkEfficiencyInBuilding?.Invoke()  ?? 1f;

            if (_currentAge.UseAgeModifier)
            {
                float progress = (1f / (1f + (multiplier * _sceneConfig.AnimalsDeathTimeWorkModifier)));

                ulong elapsedMinutes = (ulong)(p_hours * GameDay.MinutesPerHour * progress);
                _ageTimer = elapsedMinutes >= _ageTimer ? 0UL : _ageTimer - elapsedMinutes;
                
                LogDebug($"progress age with {progress * 100f}% ({elapsedMinutes} minutes per 1 game hour)");
            }
            else
            {
                // Without the age modifier each hour takes its full sixty minutes off the timer.
                ulong elapsedMinutes = p_hours * GameDay.MinutesPerHour;
                _ageTimer = elapsedMinutes >= _ageTimer ? 0UL : _ageTimer - elapsedMinutes;
            }

            // Advances at most one age per call; minutes past the age's end are not carried into
            // the next age, since the countdown is clamped and then reset.
            if (_ageTimer <= 0)
            {
                NextAge();
            }
        }

        /// <summary>
        /// A natural-death age raises OnDied, and an age without a successor logs an error. Both
        /// return without changing state, so the countdown stays at zero and the same branch runs
        /// again on the next hours added.
        /// </summary>
        private void NextAge()
        {
            if (_currentAge.NaturalDeath)
            {
                OnDied?.Invoke(this);
                return;
            }

            if (_currentAge.NextAge == null)
            {
                Debug.LogError($"[{Container.GameObject.name}] Age \"{_currentAge.Name}\" has no next age definition and is not defined as Natural Death Age!");
                return;
            }
            
            // The timer is created only when the next age gains the reproduction ability, and only
            // for an animal that can be pregnant.
            if (!_currentAge.CanReproduce && _currentAge.NextAge.CanReproduce && _data.Scheme.CanBePregnant)
            {
                CreateReproductionTimer();
            }

            // The age is switched before the countdown is reset, so CreateAgeTimer reads the new
            // age's duration.
            _currentAge = _currentAge.NextAge;
            CreateAgeTimer();
        }
        
        /// <summary>
        /// Starts one interval of ReproductionInterval minutes; its handler schedules the next one.
        /// </summary>
        private void CreateReproductionTimer()
        {
            _reproductionIntervalTimer = _dateTimeSceneManager.CreateTimer(_data.Scheme.ReproductionInterval.TotalMinutes, this, 0UL);
            _reproductionIntervalTimer.OnComplete += ReproductionIntervalTimerHandler;
        }

        /// <summary>
        /// The next interval is armed before the OnCanReproduce check, so a refused attempt keeps
        /// the cycle going. Chance is base × males × max(minimum, efficiency). For example, base
        /// 0.1, two males, efficiency 0.3 and minimum 0.5 give 0.1 × 2 × 0.5 = 0.1, a 10% roll. No
        /// males means zero chance, and a chance of 1 or more always succeeds.
        /// </summary>
        private void ReproductionIntervalTimerHandler()
        {
            // An age that can't reproduce ends the chain of timers.
            if (!_currentAge.CanReproduce)
            {
                return;
            }

            CreateReproductionTimer();
            
            if (!OnCanReproduce.InvokeAllMembers())
            {
                return;
            }

            int males = OnGetMalesInBuildingCount?.Invoke() ?? 0;
            float efficiency = OnGetWorkEfficiencyInBuilding?.Invoke() ?? 0f;
            float chance = _data.Scheme.BaseReproductionChance * males * Mathf.Max(_data.Scheme.MinReproductionChance, efficiency);
            
            LogDebug($"Trying to reproduce with {chance * 100f}% chance!");
            
            if (UnityEngine.Random.Range(0f, 1f) < chance)
            {
                // One child scheme is picked at random from ChildAnimals and handed to listeners.
                OnReproduced?.Invoke(_data.Scheme.ChildAnimals.GetRandom());
            }
        }
        
        private void LogDebug(string p_message)
        {
            if (_sceneConfig.DebugInfo)
            {
                Debug.Log($"[{_data.Scheme.ElementName}]: {p_message}");
            }
        }
        
        public string SaveRegisterID => "3324c176-0947-4706-8edd-9d27b9e74f57";
        public bool CanSaveObject => true;

        /// <summary>
        /// Slots 0 to 6 hold hunger state, feed end minute, the renewal timer's register GUID, age
        /// ID, days and age countdown. Load reads the same indices with the same types, so both
        /// must change together. The renewal timer writes itself through the runtime register's
        /// save callback.
        /// </summary>
        public void Save(ISaveRegisterController p_register)
        {
            Guid timerGuid = p_register.CreateRuntimeRegister("27171bff-af47-49ff-885b-88cdc5bfcd2e");
            p_register.SubscribeRuntimeRegisterSaveCallback(timerGuid, _resourcesRenewalTimer.Save);

            p_register.SetValue(0, _isHungry);
            p_register.SetValue(1, _hungryDays);
            p_register.SetValue(2, _cachedFeedEndMinute);
            
            p_register.SetValue(3, timerGuid);
            
            p_register.SetValue(4, _currentAge.ElementID);
            p_register.SetValue(5, _ageInDays);
            p_register.SetValue(6, _ageTimer);
        }

        /// <summary>
        /// Restores the fields first, then rebuilds the timers. Timers this manager published
        /// earlier are cleared, and the feed check resumes at its saved end minute. The
        /// reproduction timer starts a full interval, since its progress is not saved.
        /// </summary>
        public void Load(ILoadRegisterController p_register)
        {
            _isHungry = p_register.GetValue<bool>(0);
            _hungryDays = p_register.GetValue<int>(1);
            _cachedFeedEndMinute = p_register.GetValue<ulong>(2);

            Guid timerGuid = p_register.GetValue<Guid>(3);

            UintID ageID = p_register.GetValue<UintID>(4);
            _ageInDays = p_register.GetValue<int>(5);
            _ageTimer = p_register.GetValue<ulong>(6);
            
            // If the saved age isn't in the database, the age set at construction stays, while the
            // loaded countdown is still used.
            AnimalAgeSO age = Container.Scene.Project.Databases.GetDatabaseElement<AnimalAgeSO>(ageID);
            if (age != null)
            {
                _currentAge = age;
            }
            else
            {
                Debug.LogError($"Failed to find age with id \"{ageID.ToHex()}");
            }
            
            _dateTimeSceneManager.ClearPublisherTimers(this);
            if (_data.Scheme.RequiresFeeding)
            {
                _dateTimeSceneManager.CreateTimer(_cachedFeedEndMinute, this, FeedTimerHandler);
            }
            if (_currentAge.CanReproduce && _data.Scheme.CanBePregnant)
            {
                CreateReproductionTimer();
            }
            
            // An empty GUID means no renewal timer register was saved, so a fresh timer is built.
            // Otherwise the timer and its completion handler are restored when that runtime
            // register loads.
            if (timerGuid != Guid.Empty)
            {
                p_register.SubscribeRuntimeRegisterLoadCallback(timerGuid, register =>
                {
                    _resourcesRenewalTimer = Timer.LoadAndCreate(register, this, Container.Scene);
                    _resourcesRenewalTimer.OnComplete += ResourcesRenewalTimerHandler;
                });
            }
            else
            {
                CreateResourcesRenewalTimer();
            }
        }
    }
}
