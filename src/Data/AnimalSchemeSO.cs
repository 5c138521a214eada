/*
 * Defines one kind of animal as an asset: display data, gender, starting age stage, prefab, the
 * items it yields, prices, feeding rules and reproduction settings. Feed and renewal intervals are
 * read out as minute counts through TotalMinutes. The reproduction interval is handed over as the
 * TimeReference itself. ChildAnimals holds a list of further schemes.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.DateTime.Data;
using ElleLia.VF.Items.Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Localization;

namespace ElleLia.VF.Breeding.Data
{
    [CreateAssetMenu(menuName = "Schemes/Breeding/Animal Scheme", fileName = "Animal_Scheme")]
    public class AnimalSchemeSO :DatabaseElementSO
    {
        [SerializeField]
        private LocalizedString _name;
        [SerializeField]
        private Sprite _icon;
        [SerializeField]
        private Gender _gender;
        [SerializeField]
        private AnimalAgeSO _ageDefinition;
        [SerializeField]
        private GameObject _prefab;
        [SerializeField]
        private ItemReference[] _renewableResources;
        [SerializeField]
        private TimeReference _renewableInterval;
        [SerializeField]
        private ItemReference[] _nonrenewableResources;
        [SerializeField]
        private int _purchaseValue;
        [SerializeField]
        private int _sellValue;
        [SerializeField]
        private int _feedAmount;
        /// <summary>
        /// Defaults to true, so a newly created scheme requires feeding until the flag is cleared
        /// in the inspector.
        /// </summary>
        [SerializeField]
        private bool _requiresFeeding = true;
        [SerializeField]
        private int _hungryDaysBeforeDie;
        [SerializeField]
        private TimeReference _feedInterval;
        [SerializeField]
        private bool _canBePregnant;
        [SerializeField]
        private TimeReference _reproductionInterval;
        [SerializeField]
        private float _baseReproductionChance;
        [SerializeField]
        private float _minReproductionChance;
        [SerializeField]
        private List<AnimalSchemeSO> _childAnimals;

        /// <summary>
        /// Name parts are replaced in order. "Animal_Cow_Scheme" first becomes "Animal Cow Scheme".
        /// Because "Animal" turns into a space, it then becomes "  Cow Scheme", and finally "  Cow
        /// ". The surrounding spaces are kept.
        /// </summary>
        public override string ElementName => name.Replace("_", " ").Replace("Animal", " ").Replace("Scheme", string.Empty).Replace("Definition", string.Empty);

        public string Name => _name.GetLocalizedString();
        public Sprite Icon => _icon;
        public Gender Gender => _gender;
        public AnimalAgeSO Age => _ageDefinition;
        public GameObject Prefab => _prefab;
        public ItemReference[] RenewableResources => _renewableResources;
        public ItemReference[] NonRenewableResources => _nonrenewableResources;
        public int PurchaseValue => _purchaseValue;
        public int SellValue => _sellValue;
        public bool RequiresFeeding => _requiresFeeding;
        public int FeedAmount => _feedAmount;
        /// <summary>
        /// Converted on every read, so callers get a plain minute count to compare against rather
        /// than a TimeReference.
        /// </summary>
        public ulong FeedInterval => _feedInterval.TotalMinutes;
        public ulong RenewableInterval => _renewableInterval.TotalMinutes;
        public int HungryDaysBeforeDie => _hungryDaysBeforeDie;
        public bool CanBePregnant => _canBePregnant; 
        /// <summary>
        /// Unlike FeedInterval and RenewableInterval, this interval is exposed unconverted.
        /// </summary>
        public TimeReference ReproductionInterval => _reproductionInterval; 
        public float BaseReproductionChance => _baseReproductionChance; 
        public float MinReproductionChance => _minReproductionChance; 
        public List<AnimalSchemeSO> ChildAnimals => _childAnimals; 
    }
}
