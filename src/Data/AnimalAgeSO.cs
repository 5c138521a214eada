/*
 * Describes one life stage of an animal as an asset. It holds a localized name, the age in days
 * the stage starts from, a time setting, the actions the stage allows as bit flags, and a link to
 * the following stage, so stages can be chained through NextAge.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.DateTime.Data;
using ElleLia.VF.Items.Data;
using System;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Breeding.Data
{
    /// <summary>
    /// Bit flags that can be combined: CanSlaughter | CanReproduce is 3. There is no named zero
    /// member, so a value of 0 means the stage allows none of them.
    /// </summary>
    [Flags]
    public enum AnimalAgeFlags
{
	CanSlaughter = 1 << 0,
	CanReproduce = 1 << 1,
	NaturalDeath = 1 << 2

	}
    [CreateAssetMenu(menuName = "Definitions/Breeding/Animal Age Definition", fileName = "Animal_Age_Definition")]
    public class AnimalAgeSO : DatabaseElementSO
    {
        [SerializeField]
        private LocalizedString _name;
        [SerializeField]
        private int _spawnAgeInDays;
        [SerializeField]
        private bool _useAgeModifier;
        [SerializeField]
        private TimeReference _time;
        [SerializeField]
        private AnimalAgeFlags _ageFlags;
        [SerializeField]
        private AnimalAgeSO _nextAgeDefinition;

        /// <summary>
        /// Removes every "SO" and turns underscores into spaces, so an asset named "Adult_SO" is
        /// listed as "Adult ".
        /// </summary>
        public override string ElementName => name.Replace("SO", "").Replace("_", " ");

        public string Name => _name.GetLocalizedString();
        public bool UseAgeModifier => _useAgeModifier;
        public int SpawnAgeInDays => _spawnAgeInDays;
        public TimeReference Time => _time;
        public AnimalAgeFlags Flags => _ageFlags;
        public AnimalAgeSO NextAge => _nextAgeDefinition;

        public bool CanSlaughter => (_ageFlags & AnimalAgeFlags.CanSlaughter) != 0;
        public bool CanReproduce => (_ageFlags & AnimalAgeFlags.CanReproduce) != 0;
        public bool NaturalDeath => (_ageFlags & AnimalAgeFlags.NaturalDeath) != 0;

    }
}
