/*
 * Serializable list of the transforms that mark spawn spots in a husbandry building.
 */
using System;
using UnityEngine;

namespace ElleLia.VF.Breeding.Data
{
    [Serializable]
    public class HusbandryObjectData
    {
        [SerializeField]
        private Transform[] _spawnTransforms;

        public Transform[] SpawnTransforms => _spawnTransforms;
    }
}
