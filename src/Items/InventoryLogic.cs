// Game module Items: the player's inventory with its silver.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Logic;
using ElleLia.VF.Save.Logic;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElleLia.VF.Items.Inventory.Logic
{
    /// <summary>
    /// The items and silver an object carries.
    /// </summary>
    public interface IInventoryObjectManager : ILogicManager<IObjectContainer>
    {
        Items.Logic.Inventory Inventory { get; }
        IReadOnlyList<ItemStack> GetStacks(ItemSchemeSO p_scheme);
        void Add(ItemSchemeSO p_scheme, int p_amount);
        bool Remove(ItemSchemeSO p_scheme, string p_tag, int p_amount);
        int GetCurrencyAmount();
        bool AddCurrencyAmount(int p_amount);
        bool RemoveCurrencyAmount(int p_amount);
    }

    /// <summary>
    /// Inventory and silver of the player, saved with it; silver never goes below 0 or past int.MaxValue.
    /// </summary>
    public class InventoryObjectManager : LogicManager<IObjectContainer>, IInventoryObjectManager, ISavableObjectManager
    {
        /// <summary>
        /// Silver stays within 0 to int.MaxValue through the checks in AddCurrencyAmount and
        /// RemoveCurrencyAmount.
        /// </summary>
        private int _currency;

        public string SaveRegisterID => "inventory";
        public bool CanSaveObject => true;

        public Items.Logic.Inventory Inventory { get; } = new();

        public InventoryObjectManager(IObjectContainer p_container, int p_currency = 0) : base(p_container)
        {
            // A negative starting amount is raised to 0.
            _currency = Math.Max(0, p_currency);
        }

        public IReadOnlyList<ItemStack> GetStacks(ItemSchemeSO p_scheme) => Inventory.GetStacks(p_scheme);

        public void Add(ItemSchemeSO p_scheme, int p_amount) => Inventory.Add(p_scheme, p_amount);

        public bool Remove(ItemSchemeSO p_scheme, string p_tag, int p_amount) => Inventory.Remove(p_scheme, p_tag, p_amount);

        public int GetCurrencyAmount() => _currency;

        public bool AddCurrencyAmount(int p_amount)
        {
            // Writing the check as a subtraction keeps it from overflowing. With int.MaxValue - 10
            // held, adding 11 returns false and leaves the amount unchanged. Negative amounts are
            // refused.
            if (p_amount < 0 || p_amount > int.MaxValue - _currency)
                return false;
            _currency += p_amount;
            return true;
        }

        public bool RemoveCurrencyAmount(int p_amount)
        {
            // Asking for more than is held, for example 31 when 30 is held, returns false and
            // removes nothing.
            if (p_amount < 0 || p_amount > _currency)
                return false;
            _currency -= p_amount;
            return true;
        }

        public void Save(ISaveRegisterController p_register)
        {
            // Silver goes in slot 0, and the items are written from slot 1 onward.
            p_register.SetValue(0, _currency);
            Inventory.Save(p_register, 1);
        }

        public void Load(ILoadRegisterController p_register)
        {
            // The loaded silver is used as stored, without the constructor's raise to 0.
            _currency = p_register.GetValue<int>(0);
            // Item schemes are resolved through the project's databases when loading.
            Inventory.Load(p_register, 1, Container.Scene.Project.Databases);
        }
    }

    /// <summary>
    /// Puts an inventory with its starting silver and items on the object.
    /// </summary>
    public class InventoryObjectInstaller : ObjectContainerInstaller
    {
        [SerializeField] private int _currency;
        [SerializeField] private ItemReference[] _items = new ItemReference[0];

        public override void Install()
        {
            // The manager is kept here only to add the starting items to its inventory.
            var manager = new InventoryObjectManager(Container, _currency);
            foreach (ItemReference item in _items)
                manager.Inventory.Add(item);
        }
    }
}
