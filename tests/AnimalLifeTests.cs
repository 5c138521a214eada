/*
 * Buys animals into the example farm's cowshed and advances the clock a set number of minutes,
 * then checks the feeder stock, the pen's animals, their ages, the milk in the cowshed chest and
 * any births. Each test builds its own scene and tunes scheme or age assets through Set before
 * buying. It fixes the cowshed's efficiency by hiring none or both free settlers. Waits are split
 * one minute short of each expected event and then one more, so every assert pins an event to its
 * exact minute.
 */
using System.Collections.Generic;
using System.Linq;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Breeding.Example;
using ElleLia.VF.Breeding.Logic;
using ElleLia.VF.DateTime.Data;
using ElleLia.VF.Settlement.Logic;
using UnityEngine;
using Xunit;

namespace ElleLia.VF.Breeding.Tests
{
    /// <summary>
    /// An animal's life in the example's cowshed as the clock runs: feeding, hunger, ageing, produce and births.
    /// </summary>
    public class AnimalLifeTests
    {
        /// <summary>
        /// Creates the animal with the Bought flag and runs one scene frame before returning, so
        /// the clock waits that follow always start after that frame.
        /// </summary>
        private static IAnimalObjectManager Buy(FarmScene p_scene, string p_scheme)
        {
            IAnimalObjectManager animal = p_scene.Cowshed.CreateAnimal(p_scene.Schemes[p_scheme], AnimalCreateFlag.Bought);
            p_scene.RunFrame();
            return animal;
        }

        // Both free settlers work in the cowshed: efficiency 1.
        private static void HireTwo(FarmScene p_scene)
        {
            foreach (ISettlerAiManager settler in p_scene.Settlers.AliveSettlers.Take(2))
            {
                p_scene.Cowshed.SettlersController.AddSettler(settler.Container.GetElement<WorkplaceAiManager>(true));
            }
        }

        /// <summary>
        /// The cowshed transform's children serve as spawn points, so comparing a new animal's
        /// position with child i shows which slot it took.
        /// </summary>
        private static Vector3 Spawn(FarmScene p_scene, int p_index) => p_scene.Cowshed.Transform.GetChild(p_index).position;

        private static int Milk(FarmScene p_scene) => p_scene.Cowshed.Chest.Inventory.GetItemAmount(p_scene.Items["Milk"]);

        [Fact]
        public void Feeding_TakesFeedEachInterval_UnfedAnimalDiesAfterSetMisses_AndLeavesItsSlotAndTimers()
        {
            FarmScene scene = FarmScene.Build();
            var removed = new List<(IAnimalObjectManager, AnimalRemoveFlag)>();
            scene.Breeding.OnAnimalRemoved += (p_animal, p_flag) => removed.Add((p_animal, p_flag));
            HireTwo(scene);
            // Each meal takes two units, so the two added below cover exactly one meal.
            scene.Schemes["Cow"].Set("_feedAmount", 2).Set("_feedInterval", new TimeReference(0, 6, 0));
            IAnimalObjectManager cow = Buy(scene, "Cow");
            scene.Feeder.AddFeed(2);

            // Six hours x (1 + efficiency 1): the feed is taken at 12 hours.
            scene.Clock.Wait(719);
            Assert.Equal(2, scene.Feeder.CurrentAmount);
            scene.Clock.Wait(1);
            Assert.Equal(0, scene.Feeder.CurrentAmount);

            // Misses at 24 h (hungry), 36 h and 48 h: the second further miss kills it.
            scene.Clock.Wait(2159);
            Assert.Same(cow, Assert.Single(scene.Cowshed.Animals));
            scene.Clock.Wait(1);
            // At minute 2880 the third miss removes the cow and raises OnAnimalRemoved exactly
            // once, with Died.
            Assert.Empty(scene.Cowshed.Animals);
            Assert.Equal((cow, AnimalRemoveFlag.Died), Assert.Single(removed));

            scene.RunFrame();
            IAnimalObjectManager bull = Buy(scene, "Bull");
            // The bull stands on spawn point 0, so the dead cow's slot was freed.
            Assert.Equal(Spawn(scene, 0), bull.Container.GameObject.transform.position);
            int milk = Milk(scene);
            int days = cow.AgeInDays;
            // A full day after its death the cow's milk and age stay the same, so removal stopped
            // its produce and ageing timers.
            scene.Clock.Wait(1440);
            Assert.Equal(milk, Milk(scene));
            Assert.Equal(days, cow.AgeInDays);
        }

        [Fact]
        public void Feeding_AMealEndsHunger_SoMissesCountAgainFromTheStart()
        {
            FarmScene scene = FarmScene.Build();
            // No one is hired here, so with efficiency 0 the interval stays at 360 minutes rather
            // than the 720 of the test above.
            scene.Schemes["Cow"].Set("_feedAmount", 2).Set("_feedInterval", new TimeReference(0, 6, 0));
            Buy(scene, "Cow");

            // Missed at 14:00, fed at 20:00, missed at 02:00 and 08:00: one further miss so far.
            scene.Clock.Wait(360);
            // The feed arrives after the first miss and is there for the next check, six hours
            // later.
            scene.Feeder.AddFeed(2);
            scene.Clock.Wait(1080);
            Assert.Equal(0, scene.Feeder.CurrentAmount);
            // Without the reset, the miss at 14:00 and the two after the meal would already have
            // killed it.
            Assert.Single(scene.Cowshed.Animals);
            scene.Clock.Wait(360);
            // The third miss since the meal is the second further one, and it ends the cow.
            Assert.Empty(scene.Cowshed.Animals);
        }

        [Fact]
        public void Ageing_TakesNextAgeAfterItsTime_CountsDays_AndDiesAtNaturalDeathAge()
        {
            FarmScene scene = FarmScene.Build();
            // Adult now lasts one day, 1440 minutes; plenty of feed keeps misses out of the count.
            scene.Ages["Adult"].Set("_time", new TimeReference(1, 0, 0));
            scene.Feeder.AddFeed(1000);
            IAnimalObjectManager cow = Buy(scene, "Cow");

            scene.Clock.Wait(1439);
            Assert.Same(scene.Ages["Adult"], cow.CurrentAge);
            Assert.Equal(701, cow.AgeInDays);
            scene.Clock.Wait(1);
            Assert.Same(scene.Ages["Old"], cow.CurrentAge);

            // Old lasts two days, then ends the animal.
            scene.Clock.Wait(2879);
            Assert.Single(scene.Cowshed.Animals);
            // After 1440 + 2879 minutes two whole days have passed since the 701 above, giving
            // 703; Old's two days end at minute 4320, when the animal is removed.
            Assert.Equal(703, cow.AgeInDays);
            scene.Clock.Wait(1);
            Assert.Empty(scene.Cowshed.Animals);
        }

        [Fact]
        public void AgeTimer_WithModifierIsSlowedByEfficiency_WithoutItRunsSixtyMinutesAnHour()
        {
            FarmScene scene = FarmScene.Build();
            scene.Ages["Adult"].Set("_time", new TimeReference(1, 0, 0));
            scene.Feeder.AddFeed(1000);
            // Workers are hired before the purchases, so both animals' age timers start at
            // efficiency 1.
            HireTwo(scene);
            IAnimalObjectManager calf = Buy(scene, "Heifer Calf");
            IAnimalObjectManager cow = Buy(scene, "Cow");

            // Young (2 days, no modifier) keeps its time; Adult (1 day, modifier) takes twice as long.
            scene.Clock.Wait(2879);
            Assert.Same(scene.Ages["Young"], calf.CurrentAge);
            Assert.Same(scene.Ages["Adult"], cow.CurrentAge);
            scene.Clock.Wait(1);
            Assert.Same(scene.Ages["Adult"], calf.CurrentAge);
            Assert.Same(scene.Ages["Old"], cow.CurrentAge);
        }

        [Fact]
        public void Produce_ReachesChestEachInterval_SoonerWithEfficiencyAndModifiers()
        {
            FarmScene scene = FarmScene.Build();
            scene.Feeder.AddFeed(1000);
            Buy(scene, "Cow");
            // The hire comes after the cow, so its first produce interval started at efficiency 0
            // and still takes the full 480 minutes.
            HireTwo(scene);

            scene.Clock.Wait(479);
            Assert.Equal(0, Milk(scene));
            scene.Clock.Wait(1);
            int first = Milk(scene);
            // Each produce adds 2 to 4 milk.
            Assert.InRange(first, 2, 4);

            // The next interval takes efficiency 1 x production modifier 0.5: 480 / 1.5 = 320 minutes.
            scene.Clock.Wait(319);
            Assert.Equal(first, Milk(scene));
            // Both modifiers are added one minute before the second produce, which still arrives
            // on time, so they only shape the interval that starts next.
            scene.Breeding.OnGetAnimalsResourcesTimeModifier += () => 1f;
            scene.Cowshed.OnGetAnimalResourceRenewalTimeModifier += () => 1f;
            scene.Clock.Wait(1);
            int second = Milk(scene);
            Assert.InRange(second - first, 2, 4);

            // Building x2 and scene x2: the third interval runs four times as fast.
            scene.Clock.Wait(79);
            Assert.Equal(second, Milk(scene));
            scene.Clock.Wait(1);
            Assert.InRange(Milk(scene) - second, 2, 4);
        }

        [Fact]
        public void Breeding_NoBirthWithoutMale_ChildBornIntoFreeSlotWithMale()
        {
            FarmScene scene = FarmScene.Build();
            var created = new List<(IAnimalObjectManager, AnimalCreateFlag)>();
            scene.Breeding.OnAnimalCreated += (p_animal, p_flag) => created.Add((p_animal, p_flag));
            // Adult lasts 30 days here, so no age change interferes.
            scene.Ages["Adult"].Set("_time", new TimeReference(30, 0, 0));
            scene.Feeder.AddFeed(1000);
            Buy(scene, "Cow");

            // Two days alone: without a male the cow bears nothing.
            scene.Clock.Wait(2880);
            Assert.Single(scene.Cowshed.Animals);

            Buy(scene, "Bull");
            // 2879 minutes after the bull arrives, the pen still holds only the two adults.
            scene.Clock.Wait(2879);
            Assert.Equal(2, scene.Cowshed.Animals.Count);
            scene.Clock.Wait(1);
            // The child is the third animal, taken from the cow scheme's ChildAnimals with the
            // Born flag, and stands on spawn point 2, the first free slot.
            IAnimalObjectManager child = scene.Cowshed.Animals[2];
            Assert.Contains(child.Data.Scheme, scene.Schemes["Cow"].ChildAnimals);
            Assert.Equal(AnimalCreateFlag.Born, child.CreationFlag);
            Assert.Equal((child, AnimalCreateFlag.Born), created.Last());
            Assert.Equal(Spawn(scene, 2), child.Container.GameObject.transform.position);
        }

        [Fact]
        public void Breeding_StopsOnceTheAgeCanNoLongerReproduce()
        {
            FarmScene scene = FarmScene.Build();
            // The bull gets its own copy of Adult, made before the change below, so it keeps
            // Adult's original time and stays in a reproducing age while the cow does not.
            scene.Schemes["Bull"].Set("_ageDefinition", Object.Instantiate(scene.Ages["Adult"]));
            scene.Ages["Adult"].Set("_time", new TimeReference(1, 0, 0));
            scene.Feeder.AddFeed(1000);
            Buy(scene, "Cow");
            Buy(scene, "Bull");

            // Minute 2881 is past the two-day breeding point, but the cow has been Old since
            // minute 1440, so no child comes.
            scene.Clock.Wait(2881);

            Assert.Equal("Old", scene.Cowshed.Animals[0].CurrentAge.Name);
            Assert.Equal(2, scene.Cowshed.Animals.Count);
        }

        [Fact]
        public void Breeding_AMaleGrowingIntoAReproducingAgeBearsNoChild()
        {
            FarmScene scene = FarmScene.Build();
            // The calf always reproduces and can bear its own kind, so only its being male can
            // prevent a birth.
            scene.Schemes["Bull Calf"].Set("_baseReproductionChance", 1f).Set("_minReproductionChance", 1f).ChildAnimals.Add(scene.Schemes["Bull Calf"]);
            scene.Feeder.AddFeed(1000);
            Buy(scene, "Bull Calf");

            // Adult after two days, and two days more would be its reproduction interval.
            scene.Clock.Wait(2 * 2880);

            Assert.Same(scene.Ages["Adult"], Assert.Single(scene.Cowshed.Animals).CurrentAge);
        }
    }
}
