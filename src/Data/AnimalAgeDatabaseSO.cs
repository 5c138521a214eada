/*
 * Editor-creatable asset that stores the list of animal age definitions and exposes them as the
 * Elements array the DatabaseSO base works on.
 */
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Breeding.Data
{
    [CreateAssetMenu(menuName = "Databases/Breeding/Animal Age Database", fileName = "Animal_Age_Database")]
    public class AnimalAgeDatabaseSO : DatabaseSO<AnimalAgeSO>
    {
        [field: SerializeField]
        public override AnimalAgeSO[] Elements {get; set;}
    }
}
