/*
 * Construction upgrade asset that adds a number of extra animal slots, read through BonusSlots, to
 * what UpgradeDefinitionSO defines.
 */
using ElleLia.VF.Construction.Data;
using UnityEngine;

namespace ElleLia.VF.Breeding.Data
{
    [CreateAssetMenu(menuName = "Definitions/Construction/Upgrades/Animal Slot Upgrade")]
    public class AnimalSlotUpgradeDefinitionSO : UpgradeDefinitionSO
    {
        [SerializeField]
        private int _bonusSlots;
        public int BonusSlots => _bonusSlots;
    }
}
