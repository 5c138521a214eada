/*
 * Asset holding the breeding definitions, each a pool of animal schemes, exposed through the
 * Elements array of the DatabaseSO base.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Breeding.Data
{
    [CreateAssetMenu(menuName = "Databases/Breeding/Breeding Database", fileName = "Breeding_Database")]
    public class BreedingDatabaseSO : DatabaseSO<BreedingDefinitionSO>
    {
        [field: SerializeField]
        public override BreedingDefinitionSO[] Elements { get; set; }
    }
}
