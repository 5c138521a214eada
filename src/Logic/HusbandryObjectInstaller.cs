/*
 * Object-container installer that, when Install runs, builds a husbandry manager for its container
 * from a serialized shared husbandry config asset and this object's own husbandry data.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Breeding.Data;
using UnityEngine;

namespace ElleLia.VF.Breeding.Logic
{
    public class HusbandryObjectInstaller: ObjectContainerInstaller
    {
        [SerializeField] private HusbandryConfigSO _config;
        [SerializeField] private HusbandryObjectData _data;
        
        public override void Install()
        {
            new HusbandryObjectManager(Container, _config, _data);
        }
    }
}
