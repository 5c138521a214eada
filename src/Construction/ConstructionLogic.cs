// Game module Construction: a building's construction state, its functional objects and upgrades.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.LargeResources.Logic;
using ElleLia.VF.Save.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ElleLia.VF.Construction.Logic
{
    /// <summary>
    /// Save stores these values as int and Load casts them back, so the numbers must stay stable.
    /// </summary>
    public enum ConstructionState
    {
        Planned = 0,
        UnderConstruction = 1,
        Built = 2
    }

    /// <summary>
    /// Where a functional object's object is put: a child object container, made from the prefab when built.
    /// </summary>
    public class ObjectInstaller : MonoBehaviour
    {
        [SerializeField] private GameObject _prefab;

        /// <summary>
        /// The search runs on every access and also covers the installer's own object, so a
        /// container placed by hand is found as well as one made from the prefab.
        /// </summary>
        public IObjectContainer ObjectContainer => GetComponentInChildren<ElleLia.Core.Architecture.Logic.ObjectContainer>();

        public void Install()
        {
            // Nothing is made without a prefab, or when a container is already present, so
            // repeated calls never add a second copy. The copy is parented under the installer.
            if (_prefab != null && ObjectContainer == null)
                Instantiate(_prefab, transform);
        }
    }

    /// <summary>
    /// A working part of a building (feeder, sign...), built with the building.
    /// </summary>
    [Serializable]
    public class FunctionalObject
    {
        [SerializeField] private string _name;
        [SerializeField] private ObjectInstaller _installer;
        [SerializeField] private bool _isBuilt;

        public string Name => _name;
        public ObjectInstaller Installer => _installer;
        public bool IsBuilt => _isBuilt;

        // The interactable managers of the installed object.
        public IEnumerable<IContainerElement<IObjectContainer>> Interactables =>
            (_installer != null ? _installer.ObjectContainer : null)?.GetElements<IContainerElement<IObjectContainer>>()
                .Where(x => x is IInteractableObjectManager) ?? Enumerable.Empty<IContainerElement<IObjectContainer>>();

        internal void Build()
        {
            if (_installer != null)
                _installer.Install();
            // The object counts as built even when it has no installer and so nothing was placed.
            _isBuilt = true;
        }
    }

    /// <summary>
    /// One upgrade slot of a site and whether it is built.
    /// </summary>
    [Serializable]
    public class ConstructionStageElement
    {
        [SerializeField] private UpgradeDefinitionSO _definition;
        [SerializeField] private bool _isBuilt;

        public UpgradeDefinitionSO Definition => _definition;
        /// <summary>
        /// Only code in this assembly, BuildUpgrade here, can mark an upgrade built.
        /// </summary>
        public bool IsBuilt { get => _isBuilt; internal set => _isBuilt = value; }
        /// <summary>
        /// The owning manager's constructor sets this. BuildUpgrade refuses elements owned by
        /// another construction, and TryBuildUpgrade refuses elements with no owner.
        /// </summary>
        public IConstruction Construction { get; internal set; }
    }

    /// <summary>
    /// The building site: its functional objects and upgrades.
    /// </summary>
    [Serializable]
    public class ConstructionSite
    {
        /// <summary>
        /// Empty arrays by default, so a site built in code or left unset in the inspector has no
        /// objects and no upgrades.
        /// </summary>
        [SerializeField] private FunctionalObject[] _functionalObjects = new FunctionalObject[0];
        [SerializeField] private ConstructionStageElement[] _upgrades = new ConstructionStageElement[0];

        public IReadOnlyList<FunctionalObject> FunctionalObjects => _functionalObjects;

        /// <summary>
        /// This returns the array itself. Save and Load match flags to upgrades by their index in
        /// it, so reordering the array changes which upgrades a save file marks.
        /// </summary>
        public ConstructionStageElement[] GetUpgradesElements() => _upgrades;
    }

    /// <summary>
    /// A building under or after construction.
    /// </summary>
    public interface IConstruction : ILogicManager<IObjectContainer>
    {
        ConstructionState State { get; }
        ConstructionSite Site { get; }
        ConstructionBlueprintSO Blueprint { get; }
        event Action<IConstruction> OnStateChanged;
        event Action<FunctionalObject, ObjectInstaller> OnFunctionalObjectBuilt;
        void SetState(ConstructionState p_state);
        bool BuildUpgrade(ConstructionStageElement p_element);
        void AddBuiltUpgradeListener<T>(Action<T> p_listener) where T : UpgradeDefinitionSO;
    }

    /// <summary>
    /// A manager that a construction brings to life (the building's own logic).
    /// </summary>
    public interface IConstructionImplementer : IContainerElement<IObjectContainer>
    {
        IConstruction Construction { get; }
    }

    /// <summary>
    /// A building with its config.
    /// </summary>
    public interface IBuildingObjectManager<out T> : IConstructionImplementer
    {
        T Config { get; }
    }

    /// <summary>
    /// Construction state of one building; becoming Built builds its functional objects. Saves its state and upgrades.
    /// </summary>
    public class ConstructionObjectManager : LogicManager<IObjectContainer>, IConstruction, IDisposeElement, ISavableObjectManager
    {
        /// <summary>
        /// These hold the type-filtering wrappers made by AddBuiltUpgradeListener, not the caller's
        /// delegates, so a caller cannot remove its own listener.
        /// </summary>
        private readonly List<Action<UpgradeDefinitionSO>> _upgradeListeners = new();

        public ConstructionState State { get; private set; }
        public ConstructionSite Site { get; }
        public ConstructionBlueprintSO Blueprint { get; }
        public string SaveRegisterID => "construction";
        public bool CanSaveObject => true;

        public event Action<IConstruction> OnStateChanged;
        public event Action<FunctionalObject, ObjectInstaller> OnFunctionalObjectBuilt;

        public ConstructionObjectManager(IObjectContainer p_container, ConstructionBlueprintSO p_blueprint, ConstructionState p_state, ConstructionSite p_site) : base(p_container)
        {
            Blueprint = p_blueprint;
            // The starting state is set directly: no functional objects are built and no event is
            // raised, even when it starts as Built.
            State = p_state;
            // A null site becomes an empty one. Every upgrade slot is then claimed by this manager
            // so that BuildUpgrade accepts it.
            Site = p_site ?? new ConstructionSite();
            foreach (ConstructionStageElement element in Site.GetUpgradesElements())
                element.Construction = this;
        }

        public void DisposeElement()
        {
            _upgradeListeners.Clear();
            OnStateChanged = null;
            OnFunctionalObjectBuilt = null;
        }

        public void SetState(ConstructionState p_state)
        {
            // Setting the current state again is a no-op and raises no event.
            if (State == p_state)
                return;
            State = p_state;
            if (p_state == ConstructionState.Built)
            {
                // Only objects not yet built are built, so entering Built twice builds nothing
                // twice. Leaving Built never unbuilds them. Each OnFunctionalObjectBuilt fires
                // before the one OnStateChanged.
                foreach (FunctionalObject functionalObject in Site.FunctionalObjects.Where(x => !x.IsBuilt))
                {
                    functionalObject.Build();
                    OnFunctionalObjectBuilt?.Invoke(functionalObject, functionalObject.Installer);
                }
            }
            OnStateChanged?.Invoke(this);
        }

        public bool BuildUpgrade(ConstructionStageElement p_element)
        {
            // Returns false, changing nothing, for a null slot, an upgrade already built, or a
            // slot owned by another construction.
            if (p_element == null || p_element.IsBuilt || p_element.Construction != this)
                return false;
            p_element.IsBuilt = true;
            // The listeners are copied first, so a listener that adds another one during the call
            // does not change the list being looped.
            foreach (Action<UpgradeDefinitionSO> listener in _upgradeListeners.ToList())
                listener(p_element.Definition);
            return true;
        }

        // The listener also hears at once of the matching upgrades already built.
        public void AddBuiltUpgradeListener<T>(Action<T> p_listener) where T : UpgradeDefinitionSO
        {
            Action<UpgradeDefinitionSO> listener = x =>
            {
                // Each wrapper passes on only definitions of type T. A listener for one upgrade
                // subtype hears nothing about the others.
                if (x is T definition)
                    p_listener(definition);
            };
            _upgradeListeners.Add(listener);
            foreach (ConstructionStageElement element in Site.GetUpgradesElements().Where(x => x.IsBuilt))
                listener(element.Definition);
        }

        public void Save(ISaveRegisterController p_register)
        {
            // Slot 0 holds the state as int, and slot 1 holds one built flag per upgrade, in array
            // order.
            p_register.SetValue(0, (int)State, true);
            p_register.SetValue(1, Site.GetUpgradesElements().Select(x => x.IsBuilt).ToArray(), true);
        }

        public void Load(ILoadRegisterController p_register)
        {
            // The state is applied through SetState, so loading Built builds the functional
            // objects and raises their events like live play.
            SetState((ConstructionState)p_register.GetValue<int>(0));
            // A missing array means no upgrades. Extra flags, or extra upgrades beyond the saved
            // ones, are ignored.
            bool[] built = p_register.GetValue<bool[]>(1) ?? new bool[0];
            ConstructionStageElement[] upgrades = Site.GetUpgradesElements();
            for (int i = 0; i < Math.Min(built.Length, upgrades.Length); i++)
            {
                // A flag that is false never unbuilds an upgrade that is already built. An upgrade
                // that is already built makes BuildUpgrade return false and nothing happens.
                if (built[i])
                    BuildUpgrade(upgrades[i]);
            }
        }
    }

    /// <summary>
    /// Makes the construction manager of a building from its inspector data.
    /// </summary>
    public class ConstructionObjectInstaller : ObjectContainerInstaller
    {
        [SerializeField] private ConstructionBlueprintSO _blueprint;
        [SerializeField] private ConstructionState _state;
        [SerializeField] private ConstructionSite _site;

        public override void Install()
        {
            // The new manager is not kept here.
            new ConstructionObjectManager(Container, _blueprint, _state, _site);
        }
    }

    /// <summary>
    /// Builds upgrades, paid from the bulk material stock.
    /// </summary>
    public interface IConstructionSceneManager : ILogicManager<ISceneContainer>
    {
        bool CanAfford(ConstructionStageElement p_element);
        bool TryBuildUpgrade(ConstructionStageElement p_element);
    }

    /// <summary>
    /// Builds upgrades when the stock covers their cost (no stock manager: only free ones).
    /// </summary>
    public class ConstructionSceneManager : LogicManager<ISceneContainer>, IConstructionSceneManager
    {
        public ConstructionSceneManager(ISceneContainer p_container) : base(p_container)
        {
        }

        public bool CanAfford(ConstructionStageElement p_element)
        {
            var stock = Container.GetElement<ILargeResourcesSceneManager>();
            // Costs of 0 or less always pass. Without a stock manager only upgrades whose every
            // cost is 0 or less are affordable. A cost of 5 with 3 in stock fails.
            return p_element.Definition.Cost.All(x => x.Amount <= 0 || (stock != null && stock.GetAmount(x.ResourceID) >= x.Amount));
        }

        public bool TryBuildUpgrade(ConstructionStageElement p_element)
        {
            // Every check, affordability included, runs before any stock is removed, so a refused
            // build costs nothing.
            if (p_element.IsBuilt || p_element.Construction == null || !CanAfford(p_element))
                return false;
            // The stock can be null here only when every cost is 0 or less, and then the loop
            // below never uses it.
            var stock = Container.GetElement<ILargeResourcesSceneManager>();
            foreach (var cost in p_element.Definition.Cost.Where(x => x.Amount > 0))
                stock.Remove(cost.ResourceID, cost.Amount);
            return p_element.Construction.BuildUpgrade(p_element);
        }
    }
}
