/*
 * Scene installer that resolves the breeding scene config from Zenject and creates an
 * AnimalObjectManager for its container from the serialized animal data.
 */
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Breeding.Data;
using UnityEngine;

namespace ElleLia.VF.Breeding.Logic
{
    public class AnimalObjectInstaller : ObjectContainerInstaller
    {
        [SerializeField] 
        private AnimalObjectData _data;
        
        public override void Install()
        {
            BreedingSceneConfigSO sceneConfig = Container.Scene.ResolveFromZenject<BreedingSceneConfigSO>();
            
            new AnimalObjectManager(Container, _data, sceneConfig);
        }
    }
}
