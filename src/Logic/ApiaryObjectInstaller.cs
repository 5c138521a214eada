/*
 * Scene installer that creates an ApiaryObjectManager for its container, passing the serialized
 * husbandry config and object data unchanged.
 */
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Breeding.Data;
using UnityEngine;

namespace ElleLia.VF.Breeding.Logic
{
    public class ApiaryObjectInstaller : ObjectContainerInstaller
    {
        [SerializeField] 
        private HusbandryConfigSO _config;
        
        [SerializeField] 
        private HusbandryObjectData _data;

        public override void Install()
        {
            new ApiaryObjectManager(Container, _config, _data);
        }
    }
}
