/*
 * Object-container installer that, on Install, constructs a feeder manager from its container and
 * the serialized feeder data, without keeping a reference to it here.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Breeding.Data;
using UnityEngine;

namespace ElleLia.VF.Breeding.Logic
{
    internal class HusbandryFeederObjectInstaller : ObjectContainerInstaller
    {
        [SerializeField] private HusbandryFeederData _data;
        
        public override void Install()
        {
            new HusbandryFeederObjectManager(Container, _data);
        }
    }
}
