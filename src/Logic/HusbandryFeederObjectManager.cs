/*
 * Tracks an integer amount of feed for one object and exposes the object as an always-selectable
 * interactable that hands out feeder interactions. The constructor looks up the interaction
 * definition in the project databases, so they must be available when it is built. AddFeed and
 * RemoveFeed change the amount and notify listeners. Save and Load store the amount in register
 * slot 0.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Save.Logic;
using System;
using UnityEngine;

namespace ElleLia.VF.Breeding.Logic
{
    public class HusbandryFeederObjectManager: LogicManager<IObjectContainer>, IHusbandryFeederObjectManager
    {
        private readonly HusbandryFeederData _data;
        private Interaction.Logic.Interaction _interaction;
        /// <summary>
        /// RemoveFeed never lets this drop below zero, while AddFeed applies any amount unchecked.
        /// </summary>
        private int _currentAmount;
        
        // ----------------------------
        // Public Read-Only
        // ----------------------------
        public HusbandryFeederData Data => _data;
        public int CurrentAmount => _currentAmount;
        
        public InteractionDefinitionSO InteractionDefinition { get; private set; }
        
        public Transform DetectableTransform => Container.GameObject.transform;
        public string InteractableName => _data.Name;
        public bool CanBeSelected => true;
        
        
        // ----------------------------
        // Events
        // ----------------------------
        public event Action OnInteractableUpdate;
        public event Action OnFeedValueChanged;
        public event Action<int> OnFeedAdded; 
        
        
        public string SaveRegisterID => "20357b5c-03bb-4568-9bbc-020e2ce9c1fe";
        public bool CanSaveObject => true;

        public HusbandryFeederObjectManager(IObjectContainer p_container, HusbandryFeederData p_data) : base(p_container)
        {
            _data = p_data;
            SetupInteractionDefinition();
        }
        
        public void DisposeElement()
        {
            OnFeedValueChanged = null;
            OnFeedAdded = null;
        }
        
        public void AssignToInteraction() { }


        // ----------------------------
        // Interaction Registry
        // ----------------------------
        public bool TryCreateInteraction(IInteractionObjectManager p_instigator, RaycastHit p_hitData, out Interaction.Logic.Interaction p_interaction)
        {
            // Each call replaces the stored interaction with a new one and always succeeds,
            // whatever the hit data is.
            _interaction = new FeederInteraction(p_instigator, this);
            p_interaction = _interaction;
            return true;
        }

        private void SetupInteractionDefinition()
        {
            var interactionDatabase = Container.Scene.Project.Databases.GetElement<InteractionsDatabaseSO>(true);
            // This is set only here, so the definition stays fixed for the life of the instance.
            InteractionDefinition = interactionDatabase.GetElementByID(458781u, true);
        }
        
        // ----------------------------
        // Control
        // ----------------------------
        public bool AddFeed(int p_amount)
        {
            // A negative amount here lowers the count without a range check. OnFeedValueChanged
            // fires before OnFeedAdded.
            _currentAmount += p_amount;
            OnFeedValueChanged?.Invoke();
            OnFeedAdded?.Invoke(p_amount);
            return true;
        }
        
        public bool RemoveFeed(int p_amount)
        {
            var nextAmount = _currentAmount - p_amount;
            // For example, with 3 in stock and a request for 5, nextAmount is -2, so the call
            // returns false and the count and events stay untouched.
            if (nextAmount < 0) return false;
                    
            _currentAmount = nextAmount;
            OnFeedValueChanged?.Invoke();
            return true;
        }
        
        public void Save(ISaveRegisterController p_register)
        {
            // Slot 0 is the slot Load reads back.
            p_register.SetValue(0u, _currentAmount, true);
        }
        
        public void Load(ILoadRegisterController p_register)
        {
            _currentAmount = p_register.GetValue<int>(0u, true);
            // Only OnFeedValueChanged fires after loading, not OnFeedAdded, so restored feed is
            // not reported as newly added.
            OnFeedValueChanged?.Invoke();
        }
    }
}
