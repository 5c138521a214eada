/*
 * Zenject scriptable-object installer that binds the serialized breeding scene config as a ready
 * instance and registers the breeding scene manager as the single implementation of its interface.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.DateTime.Logic;
using UnityEngine;
using Zenject;

namespace ElleLia.VF.Breeding.Logic
{
    [CreateAssetMenu(menuName = "Installer/Breeding/Breeding Scene Installer", fileName = "Breeding_Scene_Installer")]
    public class BreedingSceneInstaller: ScriptableObjectInstaller
    {
        [SerializeField] private BreedingSceneConfigSO _config;
        
        public override void InstallBindings()
        {
            Container.Bind<BreedingSceneConfigSO>().FromInstance(_config);
            // NonLazy makes Zenject build the manager when the container is set up, not on first
            // injection, so it exists even if nothing asks for it.
            Container.Bind<IBreedingSceneManager>().To<BreedingSceneManager>().AsSingle().NonLazy();
        }
    }
}
