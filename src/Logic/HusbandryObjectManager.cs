/*
 * Manages the animals kept by a husbandry building. Each animal is placed on a free spawn slot,
 * and the building subscribes to the animal's events so it can answer requests for feed, male
 * counts, work efficiency and room to reproduce. Renewable and slaughter resources go into the
 * building's chest. Slots come from the data's spawn transforms at initialization, and more are
 * added whenever an animal-slot upgrade is built; the slot count is the animal limit. Game-time
 * events build up a timer that pays husbandry experience to settlers. Feeder and plate objects are
 * taken from the site's functional objects. Animals are saved as scheme IDs, creation flags and
 * per-animal runtime registers, and CreateAnimal rebuilds them on load.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Functions.Save.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.Helpers;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.DateTime.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Logic;
using ElleLia.VF.Save.Logic;
using ElleLia.VF.Settlement.Logic;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Analytics;

namespace ElleLia.VF.Breeding.Logic
{
    public class HusbandryObjectManager : ProductionBuildingManager, IHusbandryObjectManager
    {
        /// <summary>
        /// Pairs one spawn transform with the animal standing on it. A slot holds at most one
        /// animal and counts as free while Animal is null.
        /// </summary>
        private class SpawnerController
        {
            public readonly Transform Transform;
            public IAnimalObjectManager Animal;

            public bool IsFree => Animal == null;


            public SpawnerController(Transform p_transform)
            {
                Transform = p_transform;
            }
        }


        public event Action<IAnimalObjectManager, AnimalCreateFlag> OnAnimalCreated;

        public event Action<IAnimalObjectManager, AnimalRemoveFlag> OnAnimalRemoved;

        /// <summary>
        /// Listeners supply modifiers that GetAnimalResourcesRenewalTimerMultiplier adds on top of
        /// a base of 1.
        /// </summary>
        public event FloatDelegate OnGetAnimalResourceRenewalTimeModifier;

        private readonly HusbandryObjectData _data;
        private readonly HusbandryConfigSO _config;
        private readonly IDateTimeSceneManager _dateTimeSceneManager;
        private readonly List<IAnimalObjectManager> _animals = new();
        private readonly List<SpawnerController> _spawnerControllers = new();

        private IHusbandryFeederObjectManager _feederManager;
        private IHusbandryPlateObjectManager _plateManager;
        /// <summary>
        /// Game minutes counted toward the next experience payout. Leftover minutes carry over
        /// between intervals, and the value is saved in register slot 3.
        /// </summary>
        private ulong _experienceTimer;


        public HusbandryConfigSO Config => _config;
        public IReadOnlyList<IAnimalObjectManager> Animals => _animals;
        public IHusbandryFeederObjectManager Feeder => _feederManager;
        /// <summary>
        /// The limit is the number of spawn slots, so every slot added by an upgrade raises it by
        /// one.
        /// </summary>
        public int AnimalsLimit => _spawnerControllers.Count;


        /// <summary>
        /// Subscribes to the time-lapse and per-minute day events here. DisposeElement unsubscribes
        /// from both, so the two methods must stay paired.
        /// </summary>
        public HusbandryObjectManager(IObjectContainer p_container, HusbandryConfigSO p_config, HusbandryObjectData p_data) : base(p_container, p_config)
        {
            _data = p_data;
            _config = p_config;
            // The date-time scene manager is requested as required (true).
            _dateTimeSceneManager = p_container.Scene.GetElement<IDateTimeSceneManager>(true);
            _dateTimeSceneManager.OnTimeLapse += TimeLapseHandler;
            _dateTimeSceneManager.Day.OnMinutesAdded += TimeMinutesHandler;
        }


        public override void InitializeElement()
        {
            base.InitializeElement();
            // Spawn slots must exist before any animal is created, because CreateAnimal and
            // HasFreeSpaceForAnimal both depend on them.
            CreateSpawners();
            Construction.AddBuiltUpgradeListener<AnimalSlotUpgradeDefinitionSO>(OnAnimalSlotUpgradeBuilt);
        }

        public override void DisposeElement()
        {
            base.DisposeElement();
            _dateTimeSceneManager.OnTimeLapse -= TimeLapseHandler;
            _dateTimeSceneManager.Day.OnMinutesAdded -= TimeMinutesHandler;

            // Loops over a copy so the list can be cleared afterwards. This path skips
            // DestroyAnimal, so no removal events fire and no slots are released.
            foreach (var animal in _animals.ToList())
                UnityEngine.Object.Destroy(animal.Container.GameObject);
            _animals.Clear();
        }

        public void EnableElement()
        {
            // Registers this building with the breeding scene manager. DisableElement undoes the
            // registration.
            Container.Scene.GetElement<IBreedingSceneManager>(true).AddHusbandry(this);
        }

        public void DisableElement()
        {
            Container.Scene.GetElement<IBreedingSceneManager>(true).RemoveHusbandry(this);
        }


        private void CreateSpawners()
        {
            foreach (var spawner in _data.SpawnTransforms)
            {
                CreateSpawner(spawner);
            }
        }

        private SpawnerController CreateSpawner(Transform p_transform)
        {
            var controller = new SpawnerController(p_transform);
            _spawnerControllers.Add(controller);
            return controller;
        }

        /// <summary>
        /// Returns the first free slot in creation order, or null when every slot is taken.
        /// </summary>
        private SpawnerController GetFreeSpawner()
        {
            foreach (var spawnerController in _spawnerControllers)
            {
                if (spawnerController.IsFree)
                    return spawnerController;
            }
            return null;
        }

        /// <summary>
        /// Clears only the first slot holding this animal. If no slot holds it, nothing changes.
        /// </summary>
        private void RemoveAnimalsFromSpawner(IAnimalObjectManager p_animalManager)
        {
            foreach (var spawnerController in _spawnerControllers)
            {
                if (spawnerController.Animal == p_animalManager)
                {
                    spawnerController.Animal = null;
                    return;
                }
            }
        }

        /// <summary>
        /// Splits a long time lapse into chunks that fit in a byte, because the minute handler
        /// takes a byte. For example, 600 minutes arrives as 255, 255 and then 90.
        /// </summary>
        private void TimeLapseHandler(ulong p_deltaMinutes)
        {
            while (p_deltaMinutes > byte.MaxValue)
            {
                p_deltaMinutes -= byte.MaxValue;
                TimeMinutesHandler(byte.MaxValue);
            }
            if (p_deltaMinutes > 0)
                TimeMinutesHandler((byte)p_deltaMinutes);
        }

        /// <summary>
        /// Pays experience only while the building has animals. Each full HusbandryExpInterval of
        /// gathered minutes pays one round, and any leftover minutes stay in the timer.
        /// </summary>
        private void TimeMinutesHandler(byte p_minutes)
        {
            if (_animals.Count == 0)
                return;

            _experienceTimer += p_minutes;
            // Computed once per call: the experience per interval times the multiplier for this
            // construction.
            var experience = _workSceneConfig.HusbandryExpPerInterval * _workSceneConfig.GetExpMultiplierForHusbandry(_construction);
            while (_experienceTimer >= _workSceneConfig.HusbandryExpInterval.TotalMinutes)
            {
                _experienceTimer -= _workSceneConfig.HusbandryExpInterval.TotalMinutes;
                foreach (var settler in SettlersController.Settlers)
                {
                    // Scales the payout by how long the settler has been an employee compared with
                    // one interval, capped at 1. With a 60-minute interval, a settler hired 30
                    // game minutes ago gets half.
                    var factor = (float)(_dateTimeSceneManager.Day.TotalGameMinutes - settler.BecomingEmployeeMinute) / _workSceneConfig.HusbandryExpInterval.TotalMinutes;
                    factor = Mathf.Min(factor, 1f);
                    settler.Settler.Attributes.AddAttributePoint(SettlersProfession.Attribiute, experience * factor);
                }
            }
        }

        /// <summary>
        /// After the base handling, looks in the newly built object's container for a feeder or a
        /// plate.
        /// </summary>
        protected override void FunctionalObjectBuilt(FunctionalObject p_fo, ObjectInstaller p_objInstaller)
        {
            base.FunctionalObjectBuilt(p_fo, p_objInstaller);
            AssignFunctionalObject(p_objInstaller.ObjectContainer);
        }

        /// <summary>
        /// Keeps the first feeder and the first plate it finds and ignores any found later. The
        /// plate gets a callback that returns this building, and it is enabled or disabled to match
        /// whether construction is Built.
        /// </summary>
        private void AssignFunctionalObject(IObjectContainer p_container)
        {
            var feederManager = p_container.GetElement<IHusbandryFeederObjectManager>(false);
            if (_feederManager == null && feederManager != null)
                _feederManager = feederManager;

            var plateManager = p_container.GetElement<IHusbandryPlateObjectManager>(false);
            if (_plateManager == null && plateManager != null)
            {
                _plateManager = plateManager;
                _plateManager.OnGetHusbandry += () => this;
                if (Construction.State == ConstructionState.Built)
                    _plateManager.Enable();
                else
                    _plateManager.Disable();
            }
        }

        /// <summary>
        /// On every state change, scans the interactables of every functional object on the site
        /// for a feeder or a plate. It then enables the plate once construction is Built.
        /// </summary>
        protected override void StateChangedHandler(IConstruction p_construction)
        {
            base.StateChangedHandler(p_construction);
            foreach (var functionalObject in p_construction.Site.FunctionalObjects)
            {
                foreach (var interactable in functionalObject.Interactables)
                {
                    AssignFunctionalObject(interactable.Container);
                }
            }
            if (_plateManager != null && p_construction.State == ConstructionState.Built)
                _plateManager.Enable();
        }

        /// <summary>
        /// Builds a new list on each call, holding the animals whose scheme equals the given one.
        /// </summary>
        public IReadOnlyList<IAnimalObjectManager> GetAnimals(AnimalSchemeSO p_scheme)
        {
            var animals = new List<IAnimalObjectManager>();
            foreach (var animal in _animals)
            {
                if (animal.Data.Scheme == p_scheme)
                    animals.Add(animal);
            }
            return animals;
        }

        public int GetAnimalsCount(AnimalSchemeSO p_scheme)
        {
            int count = 0;
            foreach (var animal in _animals)
            {
                if (animal.Data.Scheme == p_scheme)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Adds FeedAmount once per animal, so two animals of the same scheme count it twice.
        /// </summary>
        public int GetRequiredFeedAmount()
        {
            int amount = 0;
            foreach (var animal in _animals)
            {
                amount += animal.Data.Scheme.FeedAmount;
            }
            return amount;
        }

        /// <summary>
        /// Maps each item to a [min, max] pair summed over all animals. A ranged resource adds
        /// AmountRange.x and AmountRange.y; a fixed one adds GetAmount() to both. For example, two
        /// animals that each yield 1 to 3 of an item give [2, 6].
        /// </summary>
        public Dictionary<ItemSchemeSO, int[]> GetRenewableResources()
        {
            var resources = new Dictionary<ItemSchemeSO, int[]>();
            foreach (var animal in _animals)
            {
                foreach (var resource in animal.Data.Scheme.RenewableResources)
                {
                    var scheme = resource.ItemScheme;
                    if (resources.ContainsKey(scheme))
                    {
                        resources[scheme][0] += resource.RandomRange ? resource.AmountRange.x : resource.GetAmount();
                        resources[scheme][1] += resource.RandomRange ? resource.AmountRange.y : resource.GetAmount();
                    }
                    else
                    {
                        resources.Add(scheme, new int[2]
                        {
                            resource.RandomRange ? resource.AmountRange.x : resource.GetAmount(),
                            resource.RandomRange ? resource.AmountRange.y : resource.GetAmount()
                        });
                    }
                }
            }
            return resources;
        }

        /// <summary>
        /// Every bonus slot uses the building's own transform as its spawn point, not one of the
        /// data's spawn transforms.
        /// </summary>
        private void OnAnimalSlotUpgradeBuilt(AnimalSlotUpgradeDefinitionSO p_definition)
        {
            for (int i = 0; i < p_definition.BonusSlots; i++)
            {
                CreateSpawner(Transform);
            }
        }

        /// <summary>
        /// Returns null when no slot is free. Otherwise it instantiates the scheme's prefab, turns
        /// off any NavMeshAgent, and sets the object's position and rotation from the free slot.
        /// </summary>
        public IAnimalObjectManager CreateAnimal(AnimalSchemeSO p_scheme, AnimalCreateFlag p_flag = AnimalCreateFlag.None)
        {
            if (!HasFreeSpaceForAnimal())
                return null;
            var animal = Container.Scene.InstantiatePrefabForManager<IAnimalObjectManager>(p_scheme.Prefab);
            var spawner = GetFreeSpawner();


            var go = animal.Container.GameObject;
            var agent = go.GetComponent<NavMeshAgent>();
            if (agent)
                agent.enabled = false;
            go.transform.SetPositionAndRotation(spawner.Transform.position, spawner.Transform.rotation);


            // The stored flag is what SaveChild writes and LoadChild passes back in.
            animal.SetCreationFlag(p_flag);

            // Registers the animal, which subscribes the building's handlers and raises
            // OnAnimalCreated, before the slot is marked as taken.
            AddAnimal(animal, p_flag);
            spawner.Animal = animal;

            if (p_flag == AnimalCreateFlag.Bought)
                CreateAnimalByBought(animal);
            else if (p_flag == AnimalCreateFlag.Born)
                CreateAnimalByBorn(animal);

            // Sets the animal's save object to block saving. SaveChild still calls its SaveObject
            // through a runtime register.
            animal.Container.GetElement<ISaveObjectManager>(false)?.SetBlockSave(true);


            return animal;
        }

        /// <summary>
        /// Removal events and the flag-specific step run only if the animal was in the list. The
        /// slot is released and the GameObject destroyed either way. Of the flags, only Slaught has
        /// an effect here: it puts the scheme's non-renewable resources in the chest.
        /// </summary>
        public void DestroyAnimal(IAnimalObjectManager p_animalManager, AnimalRemoveFlag p_flag = AnimalRemoveFlag.None)
        {
            if (RemoveAnimal(p_animalManager, p_flag))
            {
                if (p_flag == AnimalRemoveFlag.Slaught)
                    DestroyAnimalBySlaught(p_animalManager);
                else if (p_flag == AnimalRemoveFlag.Sold)
                    DestroyAnimalBySold(p_animalManager);
                else if (p_flag == AnimalRemoveFlag.Died)
                    DestroyAnimalByDie(p_animalManager);
            }
            RemoveAnimalsFromSpawner(p_animalManager);
            UnityEngine.Object.Destroy(p_animalManager.Container.GameObject);
        }

        /// <summary>
        /// Tells every current animal to recompute its renewal timer multiplier, for example after
        /// the modifier listeners change.
        /// </summary>
        public void RefreshAnimalsRenewalResourcesTimers()
        {
            foreach (var animal in _animals)
            {
                animal.RefreshRenewalTimerMultiplier();
            }
        }

        /// <summary>
        /// Returns early when no slot is free or the animal is already listed, so handlers are
        /// never subscribed twice. OnAnimalCreated fires only for a newly added animal.
        /// </summary>
        private void AddAnimal(IAnimalObjectManager p_animalManager, AnimalCreateFlag p_flag = AnimalCreateFlag.None)
        {
            if (!HasFreeSpaceForAnimal())
                return;
            if (_animals.Contains(p_animalManager))
                return;
            _animals.Add(p_animalManager);
            // Through these subscriptions the building answers the animal's requests: feed comes
            // from the feeder, reproduction needs a free slot, and the male count, efficiency and
            // renewal multiplier come from this building.
            p_animalManager.OnDied += AnimalDiedHandler;
            p_animalManager.OnResourcesRenewal += AnimalResourcesRenewalHandler;
            p_animalManager.OnRequireFeed += AnimalFeedHandler;
            p_animalManager.OnCanReproduce += CanAnimalReproduceHandler;
            p_animalManager.OnGetMalesInBuildingCount += GetMaleAnimalsCount;
            p_animalManager.OnGetWorkEfficiencyInBuilding += GetWorkEfficiency;
            p_animalManager.OnReproduced += OnAnimalReproduced;
            p_animalManager.OnGetResourcesRenewalTimerMultiplier += GetAnimalResourcesRenewalTimerMultiplier;
            OnAnimalCreated?.Invoke(p_animalManager, p_flag);
        }

        /// <summary>
        /// Raises OnAnimalRemoved only when the animal was actually in the list, and returns
        /// whether it was.
        /// </summary>
        private bool RemoveAnimal(IAnimalObjectManager p_animalManager, AnimalRemoveFlag p_flag = AnimalRemoveFlag.None)
        {
            var status = _animals.Remove(p_animalManager);
            if (status)
                OnAnimalRemoved?.Invoke(p_animalManager, p_flag);
            return status;
        }


        private bool AnimalFeedHandler(IAnimalObjectManager p_animalManager)
        {
            // Asks the feeder to remove this animal's FeedAmount and returns the feeder's answer
            // to the animal.
            return _feederManager.RemoveFeed(p_animalManager.Data.Scheme.FeedAmount);
        }

        /// <summary>
        /// A death goes through DestroyAnimal with the Died flag, which releases the slot and
        /// destroys the GameObject.
        /// </summary>
        private void AnimalDiedHandler(IAnimalObjectManager p_animalManager)
        {
            DestroyAnimal(p_animalManager, AnimalRemoveFlag.Died);
        }

        /// <summary>
        /// Adds each of the scheme's renewable resource entries to the building's chest inventory.
        /// </summary>
        private void AnimalResourcesRenewalHandler(IAnimalObjectManager p_animalManager)
        {
            foreach (var resource in p_animalManager.Data.Scheme.RenewableResources)
            {
                Chest.Inventory.Add(resource);
            }
        }

        /// <summary>
        /// An animal may reproduce only while the building has a free slot for the offspring.
        /// </summary>
        private bool CanAnimalReproduceHandler()
        {
            return HasFreeSpaceForAnimal();
        }

        private int GetMaleAnimalsCount()
        {
            // Counts only males whose current age allows reproduction.
            return _animals.Count(x => x.CurrentAge.CanReproduce && x.Data.Scheme.Gender == Gender.Male);
        }

        private float GetWorkEfficiency()
        {
            return EfficiencyController.Efficiency;
        }

        /// <summary>
        /// Starts at 1 and adds what InvokeAllMembers returns for the modifier listeners, or 0 when
        /// no listener is subscribed.
        /// </summary>
        private float GetAnimalResourcesRenewalTimerMultiplier()
        {
            float multi = 1f;
            multi += OnGetAnimalResourceRenewalTimeModifier?.InvokeAllMembers() ?? 0;

            return multi;
        }

        /// <summary>
        /// Offspring is created with the Born flag. CreateAnimal returns null without adding it if
        /// every slot is taken.
        /// </summary>
        private void OnAnimalReproduced(AnimalSchemeSO p_scheme)
        {
            CreateAnimal(p_scheme, AnimalCreateFlag.Born);
        }


        private void CreateAnimalByBought(IAnimalObjectManager p_animalManager)
        {
        }

        private void CreateAnimalByBorn(IAnimalObjectManager p_animalManager)
        {
        }

        /// <summary>
        /// Slaughter puts each of the scheme's non-renewable resources into the chest.
        /// </summary>
        private void DestroyAnimalBySlaught(IAnimalObjectManager p_animalManager)
        {
            foreach (var resource in p_animalManager.Data.Scheme.NonRenewableResources)
            {
                Chest.Inventory.Add(resource);
            }
        }

        private void DestroyAnimalBySold(IAnimalObjectManager p_animalManager)
        {

        }

        private void DestroyAnimalByDie(IAnimalObjectManager p_animalManager)
        {

        }

        /// <summary>
        /// True while there are fewer animals than spawn slots.
        /// </summary>
        public bool HasFreeSpaceForAnimal()
        {
            return _animals.Count < AnimalsLimit;
        }


        /// <summary>
        /// This ID identifies the building's child save data, so the same value has to be used when
        /// saving and when loading.
        /// </summary>
        protected override string GetChildSaveRegisterID()
        {
            return "2d205fd4-6a3c-496e-b428-bafe8498300a";
        }

        /// <summary>
        /// Writes three parallel arrays with one entry per animal that has a save object: scheme
        /// ID, creation flag and runtime-register GUID. The experience timer goes in slot 3.
        /// Animals without a save object are left out of all three arrays, which keeps the indices
        /// lined up.
        /// </summary>
        protected override void SaveChild(ISaveRegisterController p_register)
        {
            var ids = new List<UintID>();
            var flags = new List<int>();
            var guids = new List<Guid>();
            foreach (var animal in _animals)
            {
                var saveManager = animal.Container.GetElement<ISaveObjectManager>(false);
                if (saveManager == null)
                    continue;
                var runtimeRegister = p_register.CreateRuntimeRegister("d1fd362d-c2f2-4d09-a873-d55c55b34f03");
                // Each animal's own state is written by its save object when this runtime register
                // is saved.
                p_register.SubscribeRuntimeRegisterSaveCallback(runtimeRegister, register => saveManager.SaveObject(register));
                ids.Add(animal.Data.Scheme.ElementID);
                flags.Add((int)animal.CreationFlag);
                guids.Add(runtimeRegister);
            }
            p_register.SetValue(0, ids.ToArray());
            p_register.SetValue(1, flags.ToArray());
            p_register.SetValue(2, guids.ToArray());
            p_register.SetValue(3, _experienceTimer);
        }

        /// <summary>
        /// Recreates the animals in saved order through CreateAnimal, which fills slots in that
        /// order and restores each creation flag. Index i links ids, flags and guids.
        /// </summary>
        protected override void LoadChild(ILoadRegisterController p_register)
        {
            var ids = p_register.GetValue<UintID[]>(0);
            var flags = p_register.GetValue<int[]>(1);
            var guids = p_register.GetValue<Guid[]>(2);
            _experienceTimer = p_register.GetValue<ulong>(3);

            for (int i = 0; i < ids.Length; i++)
            {
                var scheme = _config.GetElementByID(ids[i]);
                var animal = CreateAnimal(scheme, (AnimalCreateFlag)flags[i]);

                var saveManager = animal.Container.GetElement<ISaveObjectManager>(false);
                if (saveManager == null)
                    continue;
                // Each animal's saved state is loaded into its new save object through the runtime
                // register with the matching GUID.
                p_register.SubscribeRuntimeRegisterLoadCallback(guids[i], register => saveManager.LoadObject(register));
            }
        }
    }
}
