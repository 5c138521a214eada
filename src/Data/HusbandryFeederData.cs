/*
 * Serializable settings of a feeder: the item it takes as feed and a localized name, which is
 * resolved to a string on every Name read.
 */
using ElleLia.VF.Items.Data;
using System;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Breeding.Data
{
    [Serializable]
    public class HusbandryFeederData
    {
        [SerializeField]
        private InspectorItem _feedItem;
        [SerializeField]
        private LocalizedString _name;

        public InspectorItem FeedItem => _feedItem;
        public string Name => _name.GetLocalizedString();
    }
}
