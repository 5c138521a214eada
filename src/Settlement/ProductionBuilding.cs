// Game module Settlement: production buildings with their workers, efficiency and chest.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Items.Logic;
using ElleLia.VF.Save.Logic;
using ElleLia.VF.Settlement.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ElleLia.VF.Settlement.Logic
{
    /// <summary>
    /// A building where settlers work and whose production goes into its chest.
    /// </summary>
    public interface IProductionBuildingManager : IConstructionImplementer, IInitializeElement, IEnableElement, IDisableElement, IDisposeElement
    {
        Transform Transform { get; }
        SettlersController SettlersController { get; }
        SettlerProfessionDefinitionSO SettlersProfession { get; }
        Chest Chest { get; }
        EfficiencyController EfficiencyController { get; }
    }

    /// <summary>
    /// The settlers employed in one building, at most the config's maximum.
    /// </summary>
    public class SettlersController
    {
        private readonly IProductionBuildingManager _building;
        private readonly ProductionObjectConfigSO _config;
        private readonly List<WorkplaceAiManager> _settlers = new();

        public IReadOnlyList<WorkplaceAiManager> Settlers => _settlers;
        public int MaxAmount => _config.SettlersMaxAmount;

        public SettlersController(IProductionBuildingManager p_building, ProductionObjectConfigSO p_config)
        {
            _building = p_building;
            _config = p_config;
        }

        // Takes the settler from any other workplace first; refused when full or already here.
        public bool AddSettler(WorkplaceAiManager p_settler)
        {
            if (p_settler == null || _settlers.Contains(p_settler) || _settlers.Count >= MaxAmount)
                return false;
            p_settler.Workplace?.SettlersController.RemoveSettler(p_settler);
            _settlers.Add(p_settler);
            p_settler.SetWorkplace(_building);
            return true;
        }

        public bool RemoveSettler(WorkplaceAiManager p_settler)
        {
            if (!_settlers.Remove(p_settler))
                return false;
            p_settler.SetWorkplace(null);
            return true;
        }
    }

    /// <summary>
    /// Work efficiency from 0 to 1: the share of worker places filled.
    /// </summary>
    public class EfficiencyController
    {
        private readonly SettlersController _settlers;

        public float Efficiency => _settlers.MaxAmount <= 0 ? 0f : Math.Clamp((float)_settlers.Settlers.Count / _settlers.MaxAmount, 0f, 1f);

        public EfficiencyController(SettlersController p_settlers)
        {
            _settlers = p_settlers;
        }
    }

    /// <summary>
    /// Base of production buildings: finds its construction and the work config on initialize, follows
    /// functional objects being built and state changes, and saves a child part in a runtime register
    /// (read back after the scene's objects have started).
    /// </summary>
    public class ProductionBuildingManager : LogicManager<IObjectContainer>, IProductionBuildingManager, IBuildingObjectManager<ProductionObjectConfigSO>, ISavableObjectManager
    {
        private readonly ProductionObjectConfigSO _config;
        protected IConstruction _construction;
        protected WorkSceneConfigSO _workSceneConfig;

        public ProductionObjectConfigSO Config => _config;
        public IConstruction Construction => _construction;
        public Transform Transform => Container.GameObject.transform;
        public SettlersController SettlersController { get; }
        public SettlerProfessionDefinitionSO SettlersProfession => _config.Profession;
        public Chest Chest { get; } = new();
        public EfficiencyController EfficiencyController { get; }
        public virtual string SaveRegisterID => "production-building";
        public bool CanSaveObject => true;

        public ProductionBuildingManager(IObjectContainer p_container, ProductionObjectConfigSO p_config) : base(p_container)
        {
            _config = p_config;
            SettlersController = new SettlersController(this, p_config);
            EfficiencyController = new EfficiencyController(SettlersController);
        }

        // Functional objects built before this runs are reported here.
        public virtual void InitializeElement()
        {
            _construction = Container.GetElement<IConstruction>(true);
            _workSceneConfig = Container.Scene.ResolveFromZenject<WorkSceneConfigSO>();
            _construction.OnStateChanged += StateChangedHandler;
            _construction.OnFunctionalObjectBuilt += FunctionalObjectBuilt;
            foreach (FunctionalObject functionalObject in _construction.Site.FunctionalObjects.Where(x => x.IsBuilt))
                FunctionalObjectBuilt(functionalObject, functionalObject.Installer);
        }

        public void EnableElement()
        {
        }

        public void DisableElement()
        {
        }

        public virtual void DisposeElement()
        {
            _construction.OnStateChanged -= StateChangedHandler;
            _construction.OnFunctionalObjectBuilt -= FunctionalObjectBuilt;
            foreach (WorkplaceAiManager settler in SettlersController.Settlers.ToList())
                SettlersController.RemoveSettler(settler);
        }

        protected virtual void FunctionalObjectBuilt(FunctionalObject p_fo, ObjectInstaller p_objInstaller)
        {
        }

        protected virtual void StateChangedHandler(IConstruction p_construction)
        {
        }

        // Null: the building has no child part to save.
        protected virtual string GetChildSaveRegisterID() => null;

        protected virtual void SaveChild(ISaveRegisterController p_register)
        {
        }

        protected virtual void LoadChild(ILoadRegisterController p_register)
        {
        }

        // The chest under keys 1 and 2; the child part in a runtime register under key 0.
        public void Save(ISaveRegisterController p_register)
        {
            Chest.Inventory.Save(p_register, 1);
            string id = GetChildSaveRegisterID();
            if (id == null)
                return;
            Guid child = p_register.CreateRuntimeRegister(id);
            p_register.SubscribeRuntimeRegisterSaveCallback(child, SaveChild);
            p_register.SetValue(0, child, true);
        }

        public void Load(ILoadRegisterController p_register)
        {
            Chest.Inventory.Load(p_register, 1, Container.Scene.Project.Databases);
            if (GetChildSaveRegisterID() == null)
                return;
            Guid child = p_register.GetValue<Guid>(0, true);
            if (child != Guid.Empty)
                p_register.SubscribeRuntimeRegisterLoadCallback(child, LoadChild);
        }
    }

    /// <summary>
    /// Makes a plain production building (one with no logic of its own) from its config.
    /// </summary>
    public class ProductionBuildingInstaller : ObjectContainerInstaller
    {
        [SerializeField] private ProductionObjectConfigSO _config;

        public override void Install()
        {
            new ProductionBuildingManager(Container, _config);
        }
    }
}
