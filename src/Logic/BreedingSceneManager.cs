/*
 * Keeps the scene-wide list of husbandries and re-raises their animal created and removed events
 * as its own, so listeners need only subscribe here. It also combines offsets from every resource
 * time subscriber into one multiplier. InitializeElement resolves the date-time manager and
 * subscribes to season changes. DisposeElement unsubscribes through that same reference, so it
 * must run after InitializeElement.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Helpers;
using System.Collections.Generic;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.DateTime.Logic;

namespace ElleLia.VF.Breeding.Logic
{
    public class BreedingSceneManager: LogicManager<ISceneContainer>, IBreedingSceneManager
    {
        private IDateTimeSceneManager _dateTimeManager;
        /// <summary>
        /// AddHusbandry keeps this list free of duplicates, and each entry has exactly one
        /// subscription from this manager to each of its two animal events.
        /// </summary>
        private readonly List<IHusbandryObjectManager> _husbandries = new();
        
        // ----------------------------
        // Public Read-Only
        // ----------------------------
        public IReadOnlyList<IHusbandryObjectManager> Husbandries => _husbandries;
        
        // ----------------------------
        // Events
        // ----------------------------
        public event System.Action<IAnimalObjectManager, AnimalCreateFlag> OnAnimalCreated;
        public event System.Action<IAnimalObjectManager, AnimalRemoveFlag> OnAnimalRemoved;
        public event FloatDelegate OnGetAnimalsResourcesTimeModifier;
        
        
        public BreedingSceneManager(ISceneContainer p_container) : base(p_container)
        {
            
        }
        
        public void InitializeElement()
        {
            // The reference is kept because DisposeElement needs the same calendar to remove the
            // season handler.
            _dateTimeManager = Container.GetElement<IDateTimeSceneManager>(true);
            _dateTimeManager.Calendar.OnSeasonChanged += SeasonChangedHandler;
        }
        
        public void DisposeElement()
        {
            // Clearing the events drops every outside listener at once, so no subscriber has to
            // unregister itself.
            OnAnimalCreated = null;
            OnAnimalRemoved = null;
            OnGetAnimalsResourcesTimeModifier = null;
            _dateTimeManager.Calendar.OnSeasonChanged -= SeasonChangedHandler;
        }
        
        // ----------------------------
        // Public API
        // ----------------------------
        public void AddHusbandry(IHusbandryObjectManager p_husbandryManager)
        {
            // The Contains check stops a second add from subscribing the handlers twice, which
            // would forward every animal event twice.
            if(!_husbandries.Contains(p_husbandryManager))
            {
                _husbandries.Add(p_husbandryManager);
                p_husbandryManager.OnAnimalCreated += AnimalCreatedHandler;
                p_husbandryManager.OnAnimalRemoved += AnimalRemovedHandler;
            }
        }
        
        public void RemoveHusbandry(IHusbandryObjectManager p_husbandryManager)
        {
            // Remove returns false for a husbandry that was never added, so handlers are only
            // detached from registered entries.
            if(_husbandries.Remove(p_husbandryManager))
            {
                p_husbandryManager.OnAnimalCreated -= AnimalCreatedHandler;
                p_husbandryManager.OnAnimalRemoved -= AnimalRemovedHandler;
            }
        }
        
        public float GetAnimalsResourcesTimeModifier()
        {
            // With no subscribers the neutral multiplier 1 is returned.
            if(OnGetAnimalsResourcesTimeModifier == null)
                return 1.0f;
            
            // The subscriber results are combined with the Add operation and treated as an offset
            // from 1. For example, offsets that combine to 0.25 give a return value of 1.25.
            var value = OnGetAnimalsResourcesTimeModifier.InvokeAllMembers(MathDelegateOperation.Add);
            return 1.0f + value;
        }
        
        private void AnimalCreatedHandler(IAnimalObjectManager p_animalManager, AnimalCreateFlag p_flag)
        {
            // The null-conditional call makes forwarding harmless when no scene listener is
            // attached.
            OnAnimalCreated?.Invoke(p_animalManager, p_flag);
        }
        
        private void AnimalRemovedHandler(IAnimalObjectManager p_animalManager, AnimalRemoveFlag p_flag)
        {
            OnAnimalRemoved?.Invoke(p_animalManager, p_flag);
        }
        
        private void SeasonChangedHandler()
        {
            
        }
    }
}
