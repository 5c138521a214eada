/*
 * Holds a plate's localized name. Name resolves it to the current locale's text each time it is
 * read.
 */
using System;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Breeding.Data
{
    [Serializable]
    public class HusbandryPlateObjectData
    {
        [SerializeField]
        private LocalizedString _name;

        public string Name => _name.GetLocalizedString();
    }
}
