// Game module Items: item schemes, references to amounts of an item, and stacks.
using ElleLia.Core.Architecture.Data;
using System;
using UnityEngine;

namespace ElleLia.VF.Items.Data
{
    /// <summary>
    /// What an item looks like to the player.
    /// </summary>
    [Serializable]
    public class ItemData
    {
        [SerializeField] private string _name;
        [SerializeField] private Sprite _icon;

        public ItemData()
        {
        }

        public ItemData(string p_name, Sprite p_icon)
        {
            _name = p_name;
            _icon = p_icon;
        }

        public string Name => _name;
        public Sprite Icon => _icon;
    }

    /// <summary>
    /// One kind of item.
    /// </summary>
    [CreateAssetMenu(menuName = "Schemes/Items/Item Scheme", fileName = "Item_Scheme")]
    public class ItemSchemeSO : DatabaseElementSO
    {
        [SerializeField] private ItemData _data = new();

        public ItemData Data => _data;
    }

    /// <summary>
    /// Every item scheme, looked up by ID when a save is loaded.
    /// </summary>
    public class ItemsDatabaseSO : DatabaseSO<ItemSchemeSO>
    {
        [SerializeField] private ItemSchemeSO[] _elements = new ItemSchemeSO[0];

        public override ItemSchemeSO[] Elements { get => _elements; set => _elements = value; }
    }

    /// <summary>
    /// An amount of one item: fixed, or drawn from an inclusive range on each GetAmount.
    /// </summary>
    [Serializable]
    public class ItemReference
    {
        [SerializeField] private ItemSchemeSO _itemScheme;
        [SerializeField] private int _amount = 1;
        [SerializeField] private bool _randomRange;
        [SerializeField] private Vector2Int _amountRange;

        public ItemReference()
        {
        }

        public ItemReference(ItemSchemeSO p_scheme, int p_amount)
        {
            _itemScheme = p_scheme;
            _amount = p_amount;
        }

        public ItemReference(ItemSchemeSO p_scheme, Vector2Int p_range)
        {
            _itemScheme = p_scheme;
            _randomRange = true;
            _amountRange = p_range;
        }

        public ItemSchemeSO ItemScheme => _itemScheme;
        public bool RandomRange => _randomRange;
        public Vector2Int AmountRange => _amountRange;

        // A range 2-4 gives 2, 3 or 4.
        public int GetAmount() => _randomRange ? UnityEngine.Random.Range(_amountRange.x, _amountRange.y + 1) : _amount;
    }

    /// <summary>
    /// An item picked in the inspector.
    /// </summary>
    [Serializable]
    public class InspectorItem
    {
        [SerializeField] private ItemReference _itemReference;

        public InspectorItem()
        {
        }

        public InspectorItem(ItemReference p_reference)
        {
            _itemReference = p_reference;
        }

        public ItemReference ItemReference => _itemReference;
    }

    /// <summary>
    /// An amount of one item held together; the tag keeps stacks of one scheme apart ("" for plain stacks).
    /// </summary>
    public class ItemStack
    {
        public ItemSchemeSO Scheme { get; }
        public string Tag { get; }
        public int Amount { get; internal set; }

        public ItemStack(ItemSchemeSO p_scheme, int p_amount, string p_tag = "")
        {
            Scheme = p_scheme;
            Amount = p_amount;
            Tag = p_tag ?? "";
        }
    }
}
