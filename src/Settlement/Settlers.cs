// Game module Settlement: settlers, their attributes and workplaces, and the scene's settlers.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.DateTime.Logic;
using ElleLia.VF.Settlement.Data;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Settlement.Logic
{
    /// <summary>
    /// Who a settler is.
    /// </summary>
    [Serializable]
    public class SettlerBaseInfo
    {
        [SerializeField] private string _name;

        public SettlerBaseInfo()
        {
        }

        public SettlerBaseInfo(string p_name)
        {
            _name = p_name;
        }

        public string Name => _name;
    }

    /// <summary>
    /// Points a settler has gathered per attribute; levels follow from the attribute's definition.
    /// </summary>
    public class SettlerAttributes
    {
        private readonly Dictionary<SettlerAttributeDefinitionSO, float> _points = new();

        public float GetAttributePoints(SettlerAttributeDefinitionSO p_attribute) =>
            p_attribute != null && _points.TryGetValue(p_attribute, out float points) ? points : 0f;

        public int GetAttributeLevel(SettlerAttributeDefinitionSO p_attribute) =>
            p_attribute == null ? 0 : p_attribute.GetLevel(GetAttributePoints(p_attribute));

        public void AddAttributePoint(SettlerAttributeDefinitionSO p_attribute, float p_points)
        {
            if (p_attribute != null && p_points > 0f)
                _points[p_attribute] = GetAttributePoints(p_attribute) + p_points;
        }
    }

    /// <summary>
    /// A settler living in the scene.
    /// </summary>
    public interface ISettlerAiManager : ILogicManager<IObjectContainer>
    {
        SettlerBaseInfo BaseInfo { get; }
        SettlerFlags Flags { get; }
        SettlerAttributes Attributes { get; }
        bool CanBeHired();
        bool IsWarrior();
    }

    /// <summary>
    /// A settler: counted among the scene's living settlers from initialize to dispose; children cannot be hired.
    /// </summary>
    public class SettlerAiManager : LogicManager<IObjectContainer>, ISettlerAiManager, IInitializeElement, IDisposeElement
    {
        private ISettlersSceneManager _sceneManager;

        public SettlerBaseInfo BaseInfo { get; }
        public SettlerFlags Flags { get; set; }
        public SettlerAttributes Attributes { get; } = new();

        public SettlerAiManager(IObjectContainer p_container, SettlerBaseInfo p_baseInfo, SettlerFlags p_flags) : base(p_container)
        {
            BaseInfo = p_baseInfo ?? new SettlerBaseInfo();
            Flags = p_flags;
        }

        public bool CanBeHired() => !Flags.HasFlag(SettlerFlags.IsChild);

        public bool IsWarrior() => Flags.HasFlag(SettlerFlags.IsWarrior);

        public void InitializeElement()
        {
            _sceneManager = Container.Scene.GetElement<ISettlersSceneManager>(true);
            _sceneManager.AddSettler(this);
        }

        public void DisposeElement()
        {
            _sceneManager?.RemoveSettler(this);
        }
    }

    /// <summary>
    /// Where a settler works.
    /// </summary>
    public interface IWorkplaceAiManager : ILogicManager<IObjectContainer>
    {
        ISettlerAiManager Settler { get; }
        IProductionBuildingManager Workplace { get; }
        ulong BecomingEmployeeMinute { get; }
    }

    /// <summary>
    /// A settler's workplace and the game minute it was hired there; it leaves the workplace when disposed.
    /// </summary>
    public class WorkplaceAiManager : LogicManager<IObjectContainer>, IWorkplaceAiManager, IDisposeElement
    {
        public ISettlerAiManager Settler => Container.GetElement<ISettlerAiManager>(true);
        public IProductionBuildingManager Workplace { get; private set; }
        public ulong BecomingEmployeeMinute { get; private set; }

        public WorkplaceAiManager(IObjectContainer p_container) : base(p_container)
        {
        }

        // Called by the workplace's SettlersController.
        internal void SetWorkplace(IProductionBuildingManager p_workplace)
        {
            Workplace = p_workplace;
            if (p_workplace != null)
                BecomingEmployeeMinute = Container.Scene.GetElement<IDateTimeSceneManager>()?.Day.TotalGameMinutes ?? 0;
        }

        public void DisposeElement()
        {
            Workplace?.SettlersController.RemoveSettler(this);
        }
    }

    /// <summary>
    /// Makes a settler, with its workplace part, on the object.
    /// </summary>
    public class SettlerObjectInstaller : ObjectContainerInstaller
    {
        [SerializeField] private SettlerBaseInfo _baseInfo;
        [SerializeField] private SettlerFlags _flags;

        public override void Install()
        {
            new SettlerAiManager(Container, _baseInfo, _flags);
            new WorkplaceAiManager(Container);
        }
    }

    /// <summary>
    /// The scene's living settlers.
    /// </summary>
    public interface ISettlersSceneManager : ILogicManager<ISceneContainer>
    {
        IReadOnlyList<ISettlerAiManager> AliveSettlers { get; }
        SettlersSceneConfigSO Config { get; }
        void AddSettler(ISettlerAiManager p_settler);
        void RemoveSettler(ISettlerAiManager p_settler);
    }

    /// <summary>
    /// Keeps the living settlers in the order they came.
    /// </summary>
    public class SettlersSceneManager : LogicManager<ISceneContainer>, ISettlersSceneManager
    {
        private readonly List<ISettlerAiManager> _settlers = new();

        public IReadOnlyList<ISettlerAiManager> AliveSettlers => _settlers;
        public SettlersSceneConfigSO Config { get; }

        public SettlersSceneManager(ISceneContainer p_container, SettlersSceneConfigSO p_config) : base(p_container)
        {
            Config = p_config;
        }

        public void AddSettler(ISettlerAiManager p_settler)
        {
            if (!_settlers.Contains(p_settler))
                _settlers.Add(p_settler);
        }

        public void RemoveSettler(ISettlerAiManager p_settler) => _settlers.Remove(p_settler);
    }

    /// <summary>
    /// Binds the settlement configs and the settlers scene manager into the scene.
    /// </summary>
    [CreateAssetMenu(menuName = "Installer/Settlement/Settlement Scene Installer")]
    public class SettlementSceneInstaller : ScriptableObjectInstaller
    {
        [SerializeField] private SettlersSceneConfigSO _settlersConfig;
        [SerializeField] private WorkSceneConfigSO _workConfig;

        public override void InstallBindings()
        {
            Container.Bind<SettlersSceneConfigSO>().FromInstance(_settlersConfig);
            Container.Bind<WorkSceneConfigSO>().FromInstance(_workConfig);
            Container.Bind<ISettlersSceneManager>().To<SettlersSceneManager>().AsSingle().NonLazy();
        }
    }
}
