/*
 * Serializable holder for the animal scheme an animal instance was created from.
 */
using System;
using UnityEngine;


namespace ElleLia.VF.Breeding.Data
{
    [Serializable]
    public class AnimalObjectData
    {
        [SerializeField]
        private AnimalSchemeSO _scheme;

        public AnimalSchemeSO Scheme => _scheme;
    }
}
