/*
 * Scene-level contract that keeps the list of husbandry buildings, changed through AddHusbandry
 * and RemoveHusbandry. It raises created and removed events for animals, with a flag telling how,
 * and the quest nodes subscribe to these. It also supplies a float modifier for the time of animal
 * resources.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Breeding.Data;
using System;
using System.Collections.Generic;

namespace ElleLia.VF.Breeding.Logic
{
    public interface IBreedingSceneManager : ILogicManager<ISceneContainer>, IContainerElement<ISceneContainer>, IContainerElement, IInitializeElement, IDisposeElement
    {
        IReadOnlyList<IHusbandryObjectManager> Husbandries { get; }
        event Action<IAnimalObjectManager, AnimalCreateFlag> OnAnimalCreated;
        event Action<IAnimalObjectManager, AnimalRemoveFlag> OnAnimalRemoved;
        event FloatDelegate OnGetAnimalsResourcesTimeModifier;
        void AddHusbandry(IHusbandryObjectManager p_husbandryManager);
        void RemoveHusbandry(IHusbandryObjectManager p_husbandryManager);
        float GetAnimalsResourcesTimeModifier();
    }
}

namespace ElleLia.VF.Breeding.Data
{
    /// <summary>
    /// Orders by which a list of animals can be sorted.
    /// </summary>
    public enum AnimalSortingType
	{
        Name,
        Age,
        Status,
        Cost,
    }
}
