// Game module LargeResources: the settlement's bulk building materials and their stock.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElleLia.VF.LargeResources.Data
{
    /// <summary>
    /// One kind of bulk material (logs, stone...).
    /// </summary>
    [CreateAssetMenu(menuName = "Schemes/Large Resources/Large Resource Scheme")]
    public class LargeResourceSchemeSO : DatabaseElementSO
    {
        [SerializeField] private string _name;
        [SerializeField] private Sprite _icon;

        public string Name => _name;
        public Sprite Icon => _icon;
    }

    /// <summary>
    /// All kinds of bulk material, looked up by ID.
    /// </summary>
    [CreateAssetMenu(menuName = "Databases/Large Resources Database")]
    public class LargeResourcesDatabaseSO : DatabaseSO<LargeResourceSchemeSO>
    {
        [SerializeField] private LargeResourceSchemeSO[] _elements = new LargeResourceSchemeSO[0];

        public override LargeResourceSchemeSO[] Elements { get => _elements; set => _elements = value; }
    }

    /// <summary>
    /// An amount of one material, named by its ID.
    /// </summary>
    [Serializable]
    public class LargeResourceAmount
    {
        [SerializeField] private uint _resourceID;
        [SerializeField] private int _amount;

        public LargeResourceAmount()
        {
        }

        public LargeResourceAmount(uint p_resourceID, int p_amount)
        {
            _resourceID = p_resourceID;
            _amount = p_amount;
        }

        public UintID ResourceID => _resourceID;
        public int Amount => _amount;
    }
}

namespace ElleLia.VF.LargeResources.Logic
{
    /// <summary>
    /// The settlement's stock of bulk materials.
    /// </summary>
    public interface ILargeResourcesSceneManager : ILogicManager<ISceneContainer>
    {
        int GetAmount(UintID p_resourceID);
        void Add(UintID p_resourceID, int p_amount);
        bool Remove(UintID p_resourceID, int p_amount);
    }

    /// <summary>
    /// Stock per material ID; a removal larger than the stock takes nothing.
    /// </summary>
    public class LargeResourcesSceneManager : LogicManager<ISceneContainer>, ILargeResourcesSceneManager
    {
        private readonly Dictionary<uint, int> _amounts = new();

        public LargeResourcesSceneManager(ISceneContainer p_container) : base(p_container)
        {
        }

        public int GetAmount(UintID p_resourceID) => _amounts.TryGetValue(p_resourceID.Value, out int amount) ? amount : 0;

        public void Add(UintID p_resourceID, int p_amount)
        {
            if (p_amount > 0)
                _amounts[p_resourceID.Value] = GetAmount(p_resourceID) + p_amount;
        }

        public bool Remove(UintID p_resourceID, int p_amount)
        {
            if (p_amount < 0 || GetAmount(p_resourceID) < p_amount)
                return false;
            _amounts[p_resourceID.Value] = GetAmount(p_resourceID) - p_amount;
            return true;
        }
    }
}
