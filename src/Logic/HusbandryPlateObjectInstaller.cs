/*
 * Creates a husbandry plate manager on this installer's container, using the plate data set in the
 * inspector.
 */
using UnityEngine;
using ElleLia.VF.Breeding.Data;
using ElleLia.Core.Architecture.Logic;

namespace ElleLia.VF.Breeding.Logic
{
    internal class HusbandryPlateObjectInstaller : ObjectContainerInstaller
    {
        [SerializeField]
        private HusbandryPlateObjectData _data;

        public override void Install()
        {
            new HusbandryPlateObjectManager(Container, _data);
        }
    }
}
