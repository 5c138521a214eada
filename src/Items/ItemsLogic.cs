// Game module Items: inventories, the building chest and the settlement's storages.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Items.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleLia.VF.Items.Logic
{
    /// <summary>
    /// Stacks of items, one per scheme and tag; empty stacks are dropped.
    /// </summary>
    public class Inventory
    {
        private readonly List<ItemStack> _stacks = new();

        public IReadOnlyList<ItemStack> Stacks => _stacks;

        public event Action OnInventoryUpdate;

        // Adds the reference's amount (drawn anew when it is a range) and returns it.
        public int Add(ItemReference p_reference)
        {
            int amount = p_reference.GetAmount();
            Add(p_reference.ItemScheme, amount);
            return amount;
        }

        public void Add(ItemSchemeSO p_scheme, int p_amount, string p_tag = "")
        {
            if (p_scheme == null || p_amount <= 0)
                return;
            ItemStack stack = _stacks.FirstOrDefault(x => x.Scheme == p_scheme && x.Tag == (p_tag ?? ""));
            if (stack == null)
                _stacks.Add(new ItemStack(p_scheme, p_amount, p_tag));
            else
                stack.Amount += p_amount;
            OnInventoryUpdate?.Invoke();
        }

        // All or nothing: with too little nothing is taken. An empty tag takes from any stack.
        public bool Remove(ItemSchemeSO p_scheme, string p_tag, int p_amount)
        {
            List<ItemStack> stacks = _stacks.Where(x => x.Scheme == p_scheme && (string.IsNullOrEmpty(p_tag) || x.Tag == p_tag)).ToList();
            if (p_amount < 0 || stacks.Sum(x => x.Amount) < p_amount)
                return false;
            for (int i = stacks.Count - 1; i >= 0 && p_amount > 0; i--)
            {
                int taken = Math.Min(p_amount, stacks[i].Amount);
                stacks[i].Amount -= taken;
                p_amount -= taken;
                if (stacks[i].Amount == 0)
                    _stacks.Remove(stacks[i]);
            }
            OnInventoryUpdate?.Invoke();
            return true;
        }

        public IReadOnlyList<ItemStack> GetStacks(ItemSchemeSO p_scheme) => _stacks.Where(x => x.Scheme == p_scheme).ToList();

        public int GetItemAmount(ItemSchemeSO p_scheme) => _stacks.Where(x => x.Scheme == p_scheme).Sum(x => x.Amount);

        // The first stack of the referenced item, or null.
        public ItemStack GetStack(ItemReference p_reference) => _stacks.FirstOrDefault(x => x.Scheme == p_reference.ItemScheme);

        // The stacks as item IDs and amounts under two keys; loading replaces the stacks.
        public void Save(ISaveRegisterController p_register, uint p_key)
        {
            p_register.SetValue(p_key, _stacks.Select(x => x.Scheme.ElementID).ToArray());
            p_register.SetValue(p_key + 1, _stacks.Select(x => x.Amount).ToArray());
        }

        public void Load(ILoadRegisterController p_register, uint p_key, IDatabasesContainer p_databases)
        {
            UintID[] ids = p_register.GetValue<UintID[]>(p_key);
            int[] amounts = p_register.GetValue<int[]>(p_key + 1);
            _stacks.Clear();
            for (int i = 0; i < ids.Length; i++)
                Add(p_databases.GetDatabaseElement<ItemSchemeSO>(ids[i]), amounts[i]);
            OnInventoryUpdate?.Invoke();
        }
    }

    /// <summary>
    /// A building's own chest, where its production goes.
    /// </summary>
    public class Chest
    {
        public Inventory Inventory { get; } = new();
    }

    /// <summary>
    /// The settlement's storages, counted together.
    /// </summary>
    public interface IStoragesManager : ILogicManager<ISceneContainer>
    {
        void AddStorage(Inventory p_storage);
        void RemoveStorage(Inventory p_storage);
        ItemStack GetStack(ItemSchemeSO p_scheme);
    }

    /// <summary>
    /// Keeps the storages of the scene and sums an item over them.
    /// </summary>
    public class StoragesManager : LogicManager<ISceneContainer>, IStoragesManager
    {
        private readonly List<Inventory> _storages = new();

        public StoragesManager(ISceneContainer p_container) : base(p_container)
        {
        }

        public void AddStorage(Inventory p_storage)
        {
            if (!_storages.Contains(p_storage))
                _storages.Add(p_storage);
        }

        public void RemoveStorage(Inventory p_storage) => _storages.Remove(p_storage);

        // A new stack holding the total over all storages, or null when none holds the item.
        public ItemStack GetStack(ItemSchemeSO p_scheme)
        {
            int amount = _storages.Sum(x => x.GetItemAmount(p_scheme));
            return amount > 0 ? new ItemStack(p_scheme, amount) : null;
        }
    }
}
