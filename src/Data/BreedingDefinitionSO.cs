/*
 * Asset naming a pool of animal schemes from which one scheme can be drawn at random.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.DateTime.Data;
using ElleLia.VF.Items.Data;
using UnityEngine;

namespace ElleLia.VF.Breeding.Data
{
    [CreateAssetMenu(menuName = "Definitions/Breeding/Breeding Element Definition", fileName = "Breeding_Element_Definition")]
    public class BreedingDefinitionSO : DatabaseElementSO
    {
        [SerializeField]
        private AnimalSchemeSO[] _possibleSchemes;

        public override string ElementName => name.Replace("_", " ").Replace("Definition", string.Empty);

        public AnimalSchemeSO[] PossibleSchemes => _possibleSchemes;

        /// <summary>
        /// The integer overload of Random.Range excludes the upper bound. With three schemes it
        /// picks index 0, 1 or 2 with equal chance. The array must hold at least one scheme for the
        /// index to be valid.
        /// </summary>
        public AnimalSchemeSO GetRandomScheme() => _possibleSchemes[Random.Range(0, _possibleSchemes.Length)];
    }
}
