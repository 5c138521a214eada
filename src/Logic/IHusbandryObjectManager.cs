/*
 * Contract for a husbandry building that owns its animals and a feeder and caps their number at
 * AnimalsLimit. Animals are created or destroyed with a flag recording the reason, which the
 * building reports through its own created and removed events. It also answers per-scheme queries,
 * the amount of feed needed, and the renewable resources per item.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Settlement.Data;
using ElleLia.VF.Settlement.Logic;
using System;
using System.Collections.Generic;
using ElleLia.VF.Save.Logic;

namespace ElleLia.VF.Breeding.Logic
{
    public interface IHusbandryObjectManager : IProductionBuildingManager, IBuildingObjectManager<ProductionObjectConfigSO>, IConstructionImplementer
    {
        IReadOnlyList<IAnimalObjectManager> Animals { get; }
        IHusbandryFeederObjectManager Feeder { get; }
        int AnimalsLimit { get; }
        event Action<IAnimalObjectManager, AnimalCreateFlag> OnAnimalCreated;
        event Action<IAnimalObjectManager, AnimalRemoveFlag> OnAnimalRemoved;
        event FloatDelegate OnGetAnimalResourceRenewalTimeModifier;
        /// <summary>
        /// The flag defaults to None. Animals created without it are not counted by
        /// BuyAnimalQuestNode, which only counts Bought.
        /// </summary>
        IAnimalObjectManager CreateAnimal(AnimalSchemeSO p_scheme, AnimalCreateFlag p_flag = AnimalCreateFlag.None);
        void DestroyAnimal(IAnimalObjectManager p_animalManager, AnimalRemoveFlag p_flag = AnimalRemoveFlag.None);
        IReadOnlyList<IAnimalObjectManager> GetAnimals(AnimalSchemeSO p_scheme);
        int GetAnimalsCount(AnimalSchemeSO p_scheme);
        bool HasFreeSpaceForAnimal();
        void RefreshAnimalsRenewalResourcesTimers();
        int GetRequiredFeedAmount();
        Dictionary<ItemSchemeSO, int[]> GetRenewableResources();
    }
}

namespace ElleLia.VF.Breeding.Data
{
    public enum AnimalCreateFlag
	{
        None = 0,
        Bought = 1,
        Born = 2
	}

    /// <summary>
    /// Slaught is the only value SlaughtAnimalQuestNode counts.
    /// </summary>
    public enum AnimalRemoveFlag
	{
        None = 0,
        Slaught = 1,
        Died = 2,
        Sold = 3,
	}
}
