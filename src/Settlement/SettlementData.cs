// Game module Settlement: settler attributes, professions and the work configs of buildings.
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.DateTime.Data;
using System;
using System.Linq;
using UnityEngine;

namespace ElleLia.VF.Settlement.Data
{
    [Flags]
    public enum SettlerFlags
    {
        None = 0,
        IsWarrior = 1 << 0,
        IsChild = 1 << 1
    }

    /// <summary>
    /// A skill of settlers: level 1 at no points, one more per _pointsPerLevel points, up to _maxLevel.
    /// </summary>
    [CreateAssetMenu(menuName = "Definitions/Settlement/Settler Attribute")]
    public class SettlerAttributeDefinitionSO : DatabaseElementSO
    {
        [SerializeField] private string _name;
        [SerializeField] private float _pointsPerLevel = 100f;
        [SerializeField] private int _maxLevel = 10;

        public string Name => _name;

        public int GetLevel(float p_points) => Math.Clamp(1 + (int)Math.Floor(p_points / Math.Max(_pointsPerLevel, 0.0001f)), 1, Math.Max(1, _maxLevel));
    }

    /// <summary>
    /// A job and the attribute it trains.
    /// </summary>
    [CreateAssetMenu(menuName = "Definitions/Settlement/Settler Profession")]
    public class SettlerProfessionDefinitionSO : DatabaseElementSO
    {
        [SerializeField] private string _name;
        [SerializeField] private SettlerAttributeDefinitionSO _attribute;

        public string Name => _name;
        public SettlerAttributeDefinitionSO Attribiute => _attribute;
    }

    /// <summary>
    /// A building that employs settlers: how many and in which profession.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/Construction/Buildings/Production Config")]
    public class ProductionObjectConfigSO : ScriptableObject
    {
        [SerializeField] private int _settlersMaxAmount = 3;
        [SerializeField] private SettlerProfessionDefinitionSO _profession;

        public int SettlersMaxAmount => _settlersMaxAmount;
        public SettlerProfessionDefinitionSO Profession => _profession;
    }

    /// <summary>
    /// Settlement-wide settings.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/Settlement/Settlers Scene Config")]
    public class SettlersSceneConfigSO : ScriptableObject
    {
        [SerializeField] private SettlerProfessionDefinitionSO _warriorProfessionDefinition;

        public SettlerProfessionDefinitionSO WarriorProfessionDefinition => _warriorProfessionDefinition;
    }

    /// <summary>
    /// Experience rules of work; each built upgrade of a husbandry raises its experience by the bonus.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/Settlement/Work Scene Config")]
    public class WorkSceneConfigSO : ScriptableObject
    {
        [SerializeField] private float _husbandryExpPerInterval = 10f;
        [SerializeField] private TimeReference _husbandryExpInterval = new(0, 1, 0);
        [SerializeField] private float _husbandryExpBonusPerUpgrade = 0.1f;

        public float HusbandryExpPerInterval => _husbandryExpPerInterval;
        public TimeReference HusbandryExpInterval => _husbandryExpInterval;

        public float GetExpMultiplierForHusbandry(IConstruction p_construction)
        {
            int built = p_construction?.Site.GetUpgradesElements().Count(x => x.IsBuilt) ?? 0;
            return 1f + _husbandryExpBonusPerUpgrade * built;
        }
    }
}
