/*
 * Contract for one animal instance, exposing its age in days, current age stage, scheme data and
 * how it was created. The animal obtains the male count, work efficiency and renewal timer
 * multiplier through Func events that its owner answers. When several handlers are attached, C#
 * returns the value of the last one.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Breeding.Data;
using System;
using ElleLia.VF.Save.Logic;

namespace ElleLia.VF.Breeding.Logic
{
    public interface IAnimalObjectManager : ILogicManager<IObjectContainer>, IContainerElement<IObjectContainer>, IContainerElement, IInitializeElement, IDisposeElement,ISavableObjectManager
    {
        int AgeInDays { get; }
        AnimalAgeSO CurrentAge { get; }
        AnimalObjectData Data { get; }
        AnimalCreateFlag CreationFlag { get; }
        event Action<IAnimalObjectManager> OnDied;
        event Action<IAnimalObjectManager> OnResourcesRenewal;
        event BoolDelegate<IAnimalObjectManager> OnRequireFeed;
        event BoolDelegate OnCanReproduce;
        event Action<AnimalSchemeSO> OnReproduced;
        event Func<int> OnGetMalesInBuildingCount;
        event Func<float> OnGetWorkEfficiencyInBuilding;
        event Func<float> OnGetResourcesRenewalTimerMultiplier;
        void SetCreationFlag(AnimalCreateFlag p_flag);
        void RefreshRenewalTimerMultiplier();
    }
}
