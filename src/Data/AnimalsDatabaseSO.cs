/*
 * Asset listing the animal schemes, exposed as the Elements array that the generic DatabaseSO base
 * works on.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Breeding.Data
{
    [CreateAssetMenu(menuName = "Databases/Breeding/Animals Database", fileName = "Animals_Database")]
    public class AnimalsDatabaseSO : DatabaseSO<AnimalSchemeSO>
    {
        [field: SerializeField]
        public override AnimalSchemeSO[] Elements { get; set; }
    }
}
