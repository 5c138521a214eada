/*
 * Pairs the young and the adult animal scheme that a husbandry config uses for one gender.
 */
using System;
using UnityEngine;

namespace ElleLia.VF.Breeding.Data
{
	[Serializable]
	public class HusbandryProductionScheme
	{
		public AnimalSchemeSO YoungScheme;
		public AnimalSchemeSO AdultScheme;
	}
}
