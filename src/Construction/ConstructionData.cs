// Game module Construction: blueprints and upgrade definitions of buildings.
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.LargeResources.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Data
{
    /// <summary>
    /// What a building is, by name.
    /// </summary>
    [CreateAssetMenu(menuName = "Definitions/Construction/Blueprint")]
    public class ConstructionBlueprintSO : DatabaseElementSO
    {
        [SerializeField] private string _name;

        public string Name => _name;
    }

    /// <summary>
    /// An upgrade a building can get, with its cost in bulk materials; subclasses say what it does.
    /// </summary>
    [CreateAssetMenu(menuName = "Definitions/Construction/Upgrades/Upgrade")]
    public class UpgradeDefinitionSO : DatabaseElementSO
    {
        [SerializeField] private string _name;
        [SerializeField] private LargeResourceAmount[] _cost = new LargeResourceAmount[0];

        public string Name => _name;
        public LargeResourceAmount[] Cost => _cost;
    }
}
