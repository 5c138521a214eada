// The example scene, built in code as the engine would load it: assets, the farm's objects, the scene's managers,
// the two panels, the interaction prompt and the quests. The tests build their scene here too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Audio.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.Quests.Logic;
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Breeding.Logic;
using ElleLia.VF.Breeding.Presentation;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Construction.Presentation;
using ElleLia.VF.DateTime.Data;
using ElleLia.VF.DateTime.Logic;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Interaction.Presentation;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Items.Logic;
using ElleLia.VF.Items.Presentation;
using ElleLia.VF.LargeResources.Data;
using ElleLia.VF.Save.Logic;
using ElleLia.VF.Settlement.Data;
using ElleLia.VF.Settlement.Logic;
using ElleLia.VF.Settlement.Presentation;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Localization;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ElleLia.VF.Breeding.Example
{
    /// <summary>
    /// The farm: a built cowshed with feeder, plate, spawn points and a slot upgrade, a built apiary, settlers,
    /// the player, the panels and the quests.
    /// </summary>
    public class FarmScene
    {
        /// <summary>
        /// Parent of everything EngineLoop.Load receives. Unload destroys it, so the player,
        /// buildings, settlers and UI go with it. The animal prefabs are created under a separate
        /// "Prefabs" object and lie outside it.
        /// </summary>
        public GameObject Root { get; private set; }
        /// <summary>
        /// Built on the project's databases in Create. Every scene manager takes it in its
        /// constructor, and Initialize runs only once all of them exist. Unload disposes it after
        /// the objects are gone.
        /// </summary>
        public GameSceneContainer Scene { get; private set; }
        public DateTimeSceneManager Clock { get; private set; }
        public SaveSceneManager Saving { get; private set; }
        public InputSceneManager Input { get; private set; }
        public UIPanelsManager Panels { get; private set; }
        /// <summary>
        /// Assigned only after Load and the first frame. It is also stored on the project
        /// container, so the project's player and this property are the same object.
        /// </summary>
        public IObjectContainer Player { get; private set; }
        public InteractionPlayerManager Interaction { get; private set; }
        public InteractionPromptController Prompt { get; private set; }
        public QuestsManager Quests { get; private set; }
        /// <summary>
        /// Cowshed, Apiary, Feeder and both plates are looked up on the loaded buildings near the
        /// end of Create. They stay null until then.
        /// </summary>
        public HusbandryObjectManager Cowshed { get; private set; }
        public HusbandryObjectManager Apiary { get; private set; }
        public IHusbandryFeederObjectManager Feeder { get; private set; }
        public IHusbandryPlateObjectManager CowshedPlate { get; private set; }
        public IHusbandryPlateObjectManager ApiaryPlate { get; private set; }
        /// <summary>
        /// Breeding and Settlers are not constructed here. Both are fetched from the scene after
        /// Initialize; the breeding and settlement installers were passed to Install before that.
        /// </summary>
        public IBreedingSceneManager Breeding { get; private set; }
        public ISettlersSceneManager Settlers { get; private set; }
        public IInventoryObjectManager Inventory { get; private set; }
        public ProductionBuildingManager Mill { get; private set; }
        /// <summary>
        /// Keyed by display name, so "Bull Calf" and "Heifer Calf" keep their spaces here even
        /// though their element names use underscores.
        /// </summary>
        public Dictionary<string, AnimalSchemeSO> Schemes { get; } = new();
        /// <summary>
        /// Keyed by the bare age name, e.g. "Adult", without the "_SO" suffix the asset name
        /// carries.
        /// </summary>
        public Dictionary<string, AnimalAgeSO> Ages { get; } = new();
        public Dictionary<string, ItemSchemeSO> Items { get; } = new();
        /// <summary>
        /// Holds a production work efficiency modifier of 0.5 and a death time work modifier of 1.
        /// The same instance is given to the breeding installer.
        /// </summary>
        public BreedingSceneConfigSO SceneConfig { get; private set; }

        /// <summary>
        /// Kept from the casts after CreatePanel; Panels itself holds the panels.
        /// </summary>
        private HusbandryFeederUIController _feederPanel;
        private HusbandryUIController _husbandryPanel;
        /// <summary>
        /// Counter for Element IDs when none is given. The first automatic ID is 1000, and each
        /// call without an explicit ID takes the next one.
        /// </summary>
        private uint _nextID = 1000;

        /// <summary>
        /// Reads through to Panels on every access, so it reflects whichever panel is open at that
        /// moment.
        /// </summary>
        public PanelController OpenPanel => Panels.OpenPanel;

        /// <summary>
        /// Builds, loads and starts the scene; with a file, the saved game is loaded into it.
        /// </summary>
        public static FarmScene Build(int p_seed = 7)
        {
            // Seeded before anything is created. The same seed therefore gives the same sequence
            // of Unity random draws on every run, 7 unless the caller passes another.
            UnityEngine.Random.InitState(p_seed);
            var scene = new FarmScene();
            scene.Create();
            return scene;
        }

        /// <summary>
        /// Tears the scene down as unloading it would.
        /// </summary>
        public void Unload()
        {
            // Object.Destroy takes effect at the end of a frame. One frame is run so the farm
            // objects are really gone before the scene container is disposed.
            Object.Destroy(Root);
            EngineLoop.RunFrame();
            Scene.Dispose();
        }

        /// <summary>
        /// Advances EngineLoop by one frame, the same step Create and Unload use between their
        /// phases.
        /// </summary>
        public void RunFrame() => EngineLoop.RunFrame();

        /// <summary>
        /// Order matters throughout: assets and databases first, then the scene container and its
        /// managers, then the objects, Load and one frame, then lookups, UI and quests, and a final
        /// frame.
        /// </summary>
        private void Create()
        {
            // Assets.
            Sprite Icon(string p_name) => new(p_name);
            // Element hands out automatic IDs in call order, so Hay gets 1000, Milk 1001, Meat
            // 1002 and Honey 1003. The item's icon sprite uses the same name.
            ItemSchemeSO Item(string p_name) => Items[p_name] = Element<ItemSchemeSO>(p_name).Set("_data", new ItemData(p_name, Icon(p_name)));
            ItemSchemeSO hay = Item("Hay");
            ItemSchemeSO milk = Item("Milk");
            ItemSchemeSO meat = Item("Meat");
            ItemSchemeSO honey = Item("Honey");

            // Each age stores its successor, so the chain is built from the end: Old first, then
            // Adult pointing at Old, then Young pointing at Adult. The four ages take the
            // automatic IDs 1004 to 1007.
            AnimalAgeSO Age(string p_name, int p_spawnDays, int p_days, AnimalAgeFlags p_flags, AnimalAgeSO p_next, bool p_modifier = false) =>
                Ages[p_name] = Element<AnimalAgeSO>($"{p_name}_SO").Set("_name", Text(p_name)).Set("_spawnAgeInDays", p_spawnDays)
                    .Set("_time", new TimeReference(p_days, 0, 0)).Set("_ageFlags", p_flags).Set("_nextAgeDefinition", p_next).Set("_useAgeModifier", p_modifier);
            // Old has no next age and is the only one flagged NaturalDeath. Its spawn age is 3000
            // days and its span 2 days.
            AnimalAgeSO old = Age("Old", 3000, 2, AnimalAgeFlags.CanSlaughter | AnimalAgeFlags.NaturalDeath, null);
            // Adult is the only age with the age modifier switched on and the only one flagged
            // CanReproduce.
            AnimalAgeSO adult = Age("Adult", 700, 3, AnimalAgeFlags.CanSlaughter | AnimalAgeFlags.CanReproduce, old, true);
            // Young passes 0, so none of the age flags are set for calves.
            AnimalAgeSO young = Age("Young", 20, 2, 0, adult);
            // Swarm has no next age, no flags, and a span of 1000 days.
            AnimalAgeSO swarm = Age("Swarm", 1, 1000, 0, null);

            SceneConfig = ScriptableObject.CreateInstance<BreedingSceneConfigSO>()
                .Set("_animalsProductionWorkEfficiencyModifier", 0.5f).Set("_animalsDeathTimeWorkModifier", 1f);

            // The element name replaces spaces with underscores, so "Bull Calf" becomes
            // "Animal_Bull_Calf_Scheme". Feeding is required only when the feed amount is above
            // zero. Every scheme gets its own empty child list and a 2-day reproduction interval.
            AnimalSchemeSO Scheme(string p_name, Gender p_gender, AnimalAgeSO p_age, int p_price, int p_sell, int p_feed, ItemReference[] p_produce, ItemReference[] p_yield) =>
                Schemes[p_name] = Element<AnimalSchemeSO>($"Animal_{p_name.Replace(' ', '_')}_Scheme").Set("_name", Text(p_name)).Set("_icon", Icon(p_name))
                    .Set("_gender", p_gender).Set("_ageDefinition", p_age).Set("_purchaseValue", p_price).Set("_sellValue", p_sell)
                    .Set("_feedAmount", p_feed).Set("_requiresFeeding", p_feed > 0).Set("_hungryDaysBeforeDie", 2)
                    .Set("_feedInterval", new TimeReference(0, 12, 0)).Set("_renewableResources", p_produce).Set("_renewableInterval", new TimeReference(0, 8, 0))
                    .Set("_nonrenewableResources", p_yield).Set("_reproductionInterval", new TimeReference(2, 0, 0)).Set("_childAnimals", new List<AnimalSchemeSO>());
            // Cow: milk is a renewable resource given as a range of 2 to 4, and meat is a fixed
            // nonrenewable 12. Bull, Bull Calf and Heifer Calf renew nothing.
            AnimalSchemeSO cow = Scheme("Cow", Gender.Female, adult, 100, 60, 1, new[] { new ItemReference(milk, new Vector2Int(2, 4)) }, new[] { new ItemReference(meat, 12) });
            AnimalSchemeSO bull = Scheme("Bull", Gender.Male, adult, 150, 90, 1, new ItemReference[0], new[] { new ItemReference(meat, 20) });
            AnimalSchemeSO calfMale = Scheme("Bull Calf", Gender.Male, young, 40, 25, 1, new ItemReference[0], new[] { new ItemReference(meat, 4) });
            AnimalSchemeSO calfFemale = Scheme("Heifer Calf", Gender.Female, young, 45, 25, 1, new ItemReference[0], new[] { new ItemReference(meat, 4) });
            // Bees pass a feed amount of 0, so _requiresFeeding is false for them. Their Male
            // gender matches the apiary's male production scheme, the only one it fills.
            AnimalSchemeSO bees = Scheme("Bees", Gender.Male, swarm, 80, 40, 0, new[] { new ItemReference(honey, new Vector2Int(1, 3)) }, new ItemReference[0]);
            // Only the cow can be pregnant. With base and minimum reproduction chance both 1, the
            // chance stays at 1.
            cow.Set("_canBePregnant", true).Set("_baseReproductionChance", 1f).Set("_minReproductionChance", 1f);
            // Both calf schemes must already exist before they can be appended as the cow's
            // children.
            cow.ChildAnimals.AddRange(new[] { calfMale, calfFemale });

            // Both interaction definitions take explicit IDs, so they don't advance the counter or
            // shift anything created later.
            InteractionDefinitionSO plateDefinition = Element<InteractionDefinitionSO>("Plate_Interaction", 458782).Set("_input", "Interact").Set("_interactionTexts", new[] { "Manage husbandry" });
            InteractionDefinitionSO feederDefinition = Element<InteractionDefinitionSO>("Feeder_Interaction", 458781).Set("_input", "Interact").Set("_interactionTexts", new[] { "Fill the feeder" });

            var project = new ProjectContainer();
            // Each database is filled from the dictionaries' values at this moment, so this must
            // follow every Item, Age and Scheme call; an asset added afterwards would be missing.
            // The large resources database is left empty.
            project.Databases.AddElement(ScriptableObject.CreateInstance<AnimalAgeDatabaseSO>().Set("Elements", Ages.Values.ToArray()));
            project.Databases.AddElement(ScriptableObject.CreateInstance<AnimalsDatabaseSO>().Set("Elements", Schemes.Values.ToArray()));
            project.Databases.AddElement(ScriptableObject.CreateInstance<InteractionsDatabaseSO>().Set("_elements", new[] { plateDefinition, feederDefinition }));
            project.Databases.AddElement(ScriptableObject.CreateInstance<LargeResourcesDatabaseSO>());
            project.Databases.AddElement(ScriptableObject.CreateInstance<ItemsDatabaseSO>().Set("_elements", Items.Values.ToArray()));

            // Scene managers.
            Scene = new GameSceneContainer(project);
            // Herder uses Husbandry, while Miller and Warrior both use Strength. Warrior is also
            // the profession the settlers config names as the warrior profession.
            SettlerAttributeDefinitionSO husbandry = Element<SettlerAttributeDefinitionSO>("Husbandry").Set("_name", "Husbandry");
            SettlerAttributeDefinitionSO strength = Element<SettlerAttributeDefinitionSO>("Strength").Set("_name", "Strength");
            SettlerProfessionDefinitionSO herder = Element<SettlerProfessionDefinitionSO>("Herder").Set("_name", "Herder").Set("_attribute", husbandry);
            SettlerProfessionDefinitionSO miller = Element<SettlerProfessionDefinitionSO>("Miller").Set("_name", "Miller").Set("_attribute", strength);
            SettlerProfessionDefinitionSO warrior = Element<SettlerProfessionDefinitionSO>("Warrior").Set("_name", "Warrior").Set("_attribute", strength);
            // The breeding and settlement installers go in before any manager is constructed and
            // before Initialize.
            Scene.Install(
                ScriptableObject.CreateInstance<BreedingSceneInstaller>().Set("_config", SceneConfig),
                ScriptableObject.CreateInstance<SettlementSceneInstaller>()
                    .Set("_settlersConfig", ScriptableObject.CreateInstance<SettlersSceneConfigSO>().Set("_warriorProfessionDefinition", warrior))
                    .Set("_workConfig", ScriptableObject.CreateInstance<WorkSceneConfigSO>()));
            Clock = new DateTimeSceneManager(Scene);
            // The clock starts at 8 * 60 = 480 game minutes.
            Clock.SetTotalGameMinutes(8 * 60);
            Saving = new SaveSceneManager(Scene);
            // Binds the "Interact" input, which both interaction definitions name, to the E key.
            new InteractionSceneManager(Scene).SetBinding("Interact", "E");
            // Nothing here keeps these three managers; constructing them with Scene is all this
            // code does with them.
            new ConstructionSceneManager(Scene);
            new StoragesManager(Scene);
            new SceneAudioManager(Scene);
            Input = new InputSceneManager(Scene);
            Panels = new UIPanelsManager(Scene);
            // Runs once every manager above has been constructed. Breeding and Settlers are
            // fetched only afterwards.
            Scene.Initialize();
            Breeding = Scene.GetElement<IBreedingSceneManager>(true);
            Settlers = Scene.GetElement<ISettlersSceneManager>(true);

            // Objects.
            Root = new GameObject("Farm");
            new GameObject("Main Camera", typeof(Camera)).transform.SetParent(Root.transform);

            // The player carries inventory, interaction and save installers. Its inventory starts
            // with 500 currency and 12 hay.
            GameObject player = Node("Player", Root.transform, typeof(ObjectContainer), typeof(InventoryObjectInstaller), typeof(InteractionPlayerInstaller), typeof(SaveObjectInstaller));
            player.GetComponent<InventoryObjectInstaller>().Set("_currency", 500).Set("_items", new[] { new ItemReference(hay, 12) });

            // Prefabs is never parented to Root, so the per-scheme prefabs are not part of what
            // Load and Unload handle. Each scheme is then pointed at its own prefab.
            GameObject prefabs = new("Prefabs");
            foreach (AnimalSchemeSO scheme in Schemes.Values)
            {
                GameObject prefab = Node(scheme.ElementName.Trim(), prefabs.transform, typeof(ObjectContainer), typeof(AnimalObjectInstaller), typeof(SaveObjectInstaller));
                prefab.GetComponent<AnimalObjectInstaller>().Set("_data", new AnimalObjectData().Set("_scheme", scheme));
                scheme.Set("_prefab", prefab);
            }

            // This upgrade grants 2 bonus slots. The same element object is listed in the cowshed
            // site's upgrades below.
            var slotUpgrade = new ConstructionStageElement().Set("_definition", Element<AnimalSlotUpgradeDefinitionSO>("Animal_Slot_Upgrade").Set("_name", "Animal Slot").Set("_bonusSlots", 2));
            // The cowshed sells all four cattle schemes and takes up to 2 herders. Male offspring
            // map to Bull Calf growing into Bull, and female to Heifer Calf growing into Cow.
            var cowshedConfig = ScriptableObject.CreateInstance<HusbandryConfigSO>().Set("_amountIcon", Icon("Animals")).Set("_profession", herder).Set("_settlersMaxAmount", 2)
                .Set("_purcharseAnimals", new[] { cow, bull, calfFemale, calfMale })
                .Set("_maleProductionScheme", new HusbandryProductionScheme { YoungScheme = calfMale, AdultScheme = bull })
                .Set("_femaleProductionScheme", new HusbandryProductionScheme { YoungScheme = calfFemale, AdultScheme = cow })
                .Set("_summaryItems", new[] { milk, meat }).Set("_possibleAnimals", new[] { cow, bull, calfMale, calfFemale });
            // Building returns the plate's place installer through the out parameter; the site
            // below lists it as the "Plate" functional object.
            GameObject cowshed = Building<HusbandryObjectInstaller>("Cowshed", cowshedConfig, new[] { slotUpgrade }, out ObjectInstaller plateInstaller);
            // The feeder gets its own ObjectInstaller place under the cowshed, and it is filled
            // with 1 hay per feed item.
            ObjectInstaller feederInstaller = Node("Feeder_Place", cowshed.transform, typeof(ObjectInstaller)).GetComponent<ObjectInstaller>();
            Node("Feeder", feederInstaller.transform, typeof(ObjectContainer), typeof(HusbandryFeederObjectInstaller), typeof(SaveObjectInstaller))
                .GetComponent<HusbandryFeederObjectInstaller>().Set("_data", new HusbandryFeederData().Set("_feedItem", new InspectorItem(new ItemReference(hay, 1))).Set("_name", Text("Feeder")));
            // The site lists feeder and plate as already built, next to the slot upgrade.
            cowshed.GetComponent<ConstructionObjectInstaller>().Set("_site", new ConstructionSite()
                .Set("_functionalObjects", new[] { Functional("Feeder", feederInstaller), Functional("Plate", plateInstaller) }).Set("_upgrades", new[] { slotUpgrade }));

            // The apiary takes only 1 settler. Its male scheme has Bees as the adult and no young,
            // and its female scheme is left empty.
            var apiaryConfig = ScriptableObject.CreateInstance<HusbandryConfigSO>().Set("_amountIcon", Icon("Hives")).Set("_profession", herder).Set("_settlersMaxAmount", 1)
                .Set("_purcharseAnimals", new[] { bees }).Set("_maleProductionScheme", new HusbandryProductionScheme { AdultScheme = bees })
                .Set("_femaleProductionScheme", new HusbandryProductionScheme()).Set("_summaryItems", new[] { honey }).Set("_possibleAnimals", new[] { bees });
            // The apiary uses ApiaryObjectInstaller and no upgrades, and its site lists only the
            // plate.
            GameObject apiary = Building<ApiaryObjectInstaller>("Apiary", apiaryConfig, new ConstructionStageElement[0], out ObjectInstaller apiaryPlate);
            apiary.GetComponent<ConstructionObjectInstaller>().Set("_site", new ConstructionSite().Set("_functionalObjects", new[] { Functional("Plate", apiaryPlate) }));

            // The mill carries no SaveObjectInstaller and uses the Miller profession. Like the
            // other two buildings, it is marked Built from the start.
            GameObject mill = Node("Mill", Root.transform, typeof(ObjectContainer), typeof(ConstructionObjectInstaller), typeof(ProductionBuildingInstaller));
            mill.GetComponent<ConstructionObjectInstaller>().Set("_blueprint", Element<ConstructionBlueprintSO>("Mill").Set("_name", "Mill")).Set("_state", ConstructionState.Built);
            mill.GetComponent<ProductionBuildingInstaller>().Set("_config", ScriptableObject.CreateInstance<ProductionObjectConfigSO>().Set("_profession", miller));

            var settlers = new List<GameObject>();
            // Four settlers, known later by index: 0 Anna, 1 Boris, 2 Clara and 3 Dmitri, the only
            // warrior.
            foreach ((string name, SettlerFlags flags) in new[] { ("Anna", SettlerFlags.None), ("Boris", SettlerFlags.None), ("Clara", SettlerFlags.None), ("Dmitri", SettlerFlags.IsWarrior) })
            {
                GameObject settler = Node(name, Root.transform, typeof(ObjectContainer), typeof(SettlerObjectInstaller));
                settler.GetComponent<SettlerObjectInstaller>().Set("_baseInfo", new SettlerBaseInfo(name)).Set("_flags", flags);
                settlers.Add(settler);
            }

            // Load receives only Root. One frame then runs before any manager is looked up on
            // these objects.
            EngineLoop.Load(Root);
            EngineLoop.RunFrame();

            Player = player.GetComponent<ObjectContainer>();
            ((ProjectContainer)project).Player = Player;
            Inventory = Player.GetElement<IInventoryObjectManager>(true);
            Interaction = (InteractionPlayerManager)Player.GetElement<IInteractionPlayerManager>(true);
            Cowshed = cowshed.GetComponent<ObjectContainer>().GetElement<HusbandryObjectManager>(true);
            Apiary = apiary.GetComponent<ObjectContainer>().GetElement<HusbandryObjectManager>(true);
            Mill = mill.GetComponent<ObjectContainer>().GetElement<ProductionBuildingManager>(true);
            // Feeder is taken from the cowshed manager, not from the feeder object's own
            // container.
            Feeder = Cowshed.Feeder;
            CowshedPlate = plateInstaller.ObjectContainer.GetElement<IHusbandryPlateObjectManager>(true);
            ApiaryPlate = apiaryPlate.ObjectContainer.GetElement<IHusbandryPlateObjectManager>(true);
            // Boris (index 1) gets 250 Strength points, and Clara (index 2) is added to the mill's
            // settlers.
            SettlerAttributes(settlers[1]).AddAttributePoint(strength, 250f);
            Mill.SettlersController.AddSettler(settlers[2].GetComponent<ObjectContainer>().GetElement<WorkplaceAiManager>(true));

            // UI.
            var ui = new FarmViews(Root.transform, new List<SettlerAttributeDefinitionSO> { husbandry, strength });
            // Each panel is created from a scheme, a view and its elements. The casts assume each
            // scheme produces that controller type.
            _husbandryPanel = (HusbandryUIController)Panels.CreatePanel(ScriptableObject.CreateInstance<HusbandryUIControllerSchemeSO>()
                .Set("_workEfficiencyLabel", Text("Work efficiency")).Set("BreedingTabLabel", Text("Breeding")).Set("BuildingTabLabel", Text("Building"))
                .Set("FeedLabel", Text("Feed")).Set("ProductionLabel", Text("Production")).Set("AudioData", new HusbandryUIAudio()),
                ui.HusbandryView, ui.HusbandryElements, ui.TextTooltip, ui.ItemsTooltip);
            _feederPanel = (HusbandryFeederUIController)Panels.CreatePanel(ScriptableObject.CreateInstance<HusbandryFeederUIControllerSchemeSO>(), ui.FeederView, ui.FeederElements);
            // Runs only after both panels have been created.
            Panels.InitializeElement();
            // The prompt uses the single prompt element built by FarmViews and two subcontrollers,
            // one for husbandry and one for interlocutors.
            Prompt = new InteractionPromptController(Scene, Interaction, new[] { ui.Prompt }, new HusbandryUISubcontroller(), new InterlocutorInteractionUISubcontroller());

            // Three quest nodes are added for the player: buy 2 cows, slaughter 1 bull, and feed
            // animals.
            Quests = new QuestsManager(Player);
            Quests.AddNode(ScriptableObject.CreateInstance<BuyAnimalQuestNode>().Set("_scheme", cow).Set("_amount", 2));
            Quests.AddNode(ScriptableObject.CreateInstance<SlaughtAnimalQuestNode>().Set("_scheme", bull).Set("_amount", 1));
            Quests.AddNode(ScriptableObject.CreateInstance<FeedAnimalsQuestNode>());
            // A last frame after the UI and quests are in place, so Build returns a scene that has
            // already run two frames.
            EngineLoop.RunFrame();
        }

        /// <summary>
        /// Reaches a settler's attributes through the AI manager on its container.
        /// </summary>
        private static SettlerAttributes SettlerAttributes(GameObject p_settler) => p_settler.GetComponent<ObjectContainer>().GetElement<ISettlerAiManager>(true).Attributes;

        /// <summary>
        /// Creates a building under Root that is already Built, with three spawn points and a
        /// plate. The plate's place installer comes back through p_plate. The building carries the
        /// given installer type and a SaveObjectInstaller.
        /// </summary>
        private GameObject Building<TInstaller>(string p_name, HusbandryConfigSO p_config, ConstructionStageElement[] p_upgrades, out ObjectInstaller p_plate) where TInstaller : ObjectContainerInstaller
        {
            GameObject building = Node(p_name, Root.transform, typeof(ObjectContainer), typeof(ConstructionObjectInstaller), typeof(TInstaller), typeof(SaveObjectInstaller));
            building.GetComponent<ConstructionObjectInstaller>().Set("_blueprint", Element<ConstructionBlueprintSO>(p_name).Set("_name", p_name)).Set("_state", ConstructionState.Built);
            // Spawn points are numbered from 1 and spaced 2 units apart along x: Spawn_1 at 0,
            // Spawn_2 at 2 and Spawn_3 at 4.
            Transform[] spawns = Enumerable.Range(1, 3).Select(x => Node($"Spawn_{x}", building.transform).transform).ToArray();
            for (int i = 0; i < spawns.Length; i++)
            {
                spawns[i].localPosition = new Vector3(i * 2f, 0f, 0f);
            }

            // The same spawn transforms become the husbandry data's spawn points, next to the
            // given config.
            building.GetComponent<TInstaller>().Set("_config", p_config).Set("_data", new HusbandryObjectData().Set("_spawnTransforms", spawns));
            // The plate sits under its own ObjectInstaller place. Its name text is the building
            // name plus " sign", e.g. "Cowshed sign".
            p_plate = Node("Plate_Place", building.transform, typeof(ObjectInstaller)).GetComponent<ObjectInstaller>();
            Node("Plate", p_plate.transform, typeof(ObjectContainer), typeof(HusbandryPlateObjectInstaller))
                .GetComponent<HusbandryPlateObjectInstaller>().Set("_data", new HusbandryPlateObjectData().Set("_name", Text($"{p_name} sign")));
            return building;
        }

        /// <summary>
        /// Every functional object made here is marked as built.
        /// </summary>
        private static FunctionalObject Functional(string p_name, ObjectInstaller p_installer) =>
            new FunctionalObject().Set("_name", p_name).Set("_installer", p_installer).Set("_isBuilt", true);

        /// <summary>
        /// An ID of 0 means "take the next counter value", so 0 itself can't be requested. An
        /// explicit ID leaves the counter unchanged.
        /// </summary>
        private T Element<T>(string p_name, uint p_id = 0) where T : DatabaseElementSO
        {
            T element = ScriptableObject.CreateInstance<T>();
            element.name = p_name;
            return element.Set("_elementID", new UintID(p_id == 0 ? _nextID++ : p_id));
        }

        /// <summary>
        /// Uses the "Farm" localization table, with the given text as the entry key.
        /// </summary>
        internal static LocalizedString Text(string p_text) => new("Farm", p_text);

        internal static GameObject Node(string p_name, Transform p_parent, params Type[] p_components)
        {
            var node = new GameObject(p_name, p_components);
            // worldPositionStays is false, so the node keeps its local position under the parent.
            node.transform.SetParent(p_parent, false);
            return node;
        }
    }
}
