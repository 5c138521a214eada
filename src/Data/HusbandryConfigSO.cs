/*
 * Husbandry building config that extends ProductionObjectConfigSO. It adds an amount icon, the
 * animals offered for purchase, a young and an adult scheme for each gender, items for a summary,
 * and a pool of possible animals that is searched by ID.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Settlement.Data;
using System;
using UnityEngine;

namespace ElleLia.VF.Breeding.Data
{
	[Serializable]
	[CreateAssetMenu(menuName = "Configs/Construction/Buildings/Husbandry Config", fileName = "Husbandry_Config")]
	public class HusbandryConfigSO : ProductionObjectConfigSO
	{
		[SerializeField]
		private Sprite _amountIcon;
		[SerializeField]
		private AnimalSchemeSO[] _purcharseAnimals;
		[SerializeField]
		private HusbandryProductionScheme _maleProductionScheme;
		[SerializeField]
		private HusbandryProductionScheme _femaleProductionScheme;
		[SerializeField]
		private ItemSchemeSO[] _summaryItems;

		/// <summary>
		/// Has no public getter and is reached only through GetElementByID.
		/// </summary>
		[SerializeField] 
		private AnimalSchemeSO[] _possibleAnimals;

		public Sprite AmountIcon => _amountIcon;
		public AnimalSchemeSO[] PurcharseAnimals => _purcharseAnimals;
		public HusbandryProductionScheme MaleProductionScheme => _maleProductionScheme;
		public HusbandryProductionScheme FemaleProductionScheme => _femaleProductionScheme;
		public ItemSchemeSO[] SummaryItems => _summaryItems;

		/// <summary>
		/// Scans the pool in order, comparing each entry's ElementID. It returns the first match,
		/// or null when none matches.
		/// </summary>
		public AnimalSchemeSO GetElementByID(UintID p_elementID)
		{
			for (int x = 0; x < _possibleAnimals.Length; x++)
			{
				if (_possibleAnimals[x].ElementID == p_elementID)
				{
					return _possibleAnimals[x];
				}
			}

			return null;
		}
	}
}
