/*
 * Checks that a farm scene written to a temporary JSON file and read back restores the clock,
 * animals, feeder, inventories, quest progress and running timers. The first test saves and loads
 * through the host's text commands, which replace host.Scene with a new scene. The second test
 * calls the scene's saving service directly, unloads the old scene, and then loads into a freshly
 * built one.
 */
using System.IO;
using System.Linq;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Breeding.Example;
using ElleLia.VF.Breeding.Logic;
using ElleLia.VF.DateTime.Data;
using UnityEngine;
using Xunit;

namespace ElleLia.VF.Breeding.Tests
{
    public class SaveLoadTests
    {
        /// <summary>
        /// The "N" GUID format gives each test its own file name under the system temp folder, so
        /// runs never share a save.
        /// </summary>
        private static string TempFile() => Path.Combine(Path.GetTempPath(), $"save-{System.Guid.NewGuid():N}.json");

        [Fact]
        public void SaveThenLoad_InFreshScene_GivesBackAnimalsFeederQuestsAndTime()
        {
            // TextWriter.Null discards whatever the host's commands print.
            var host = new Host(TextWriter.Null);
            FarmScene scene = host.Scene;
            // Set returns the scheme, so calls chain; both animals get a 6-hour feeding interval,
            // set before they are created.
            scene.Schemes["Cow"].Set("_feedAmount", 2).Set("_feedInterval", new TimeReference(0, 6, 0));
            scene.Schemes["Bull"].Set("_feedAmount", 3).Set("_feedInterval", new TimeReference(0, 6, 0));
            IAnimalObjectManager bull = scene.Cowshed.CreateAnimal(scene.Schemes["Bull"], AnimalCreateFlag.Bought);
            scene.Cowshed.CreateAnimal(scene.Schemes["Cow"], AnimalCreateFlag.Bought);
            scene.RunFrame();
            scene.Feeder.AddFeed(3);
            // 14:00: the bull eats the 3 hay, the cow goes hungry; 20:00 she misses again.
            scene.Clock.Wait(360);
            scene.Cowshed.DestroyAnimal(bull, AnimalRemoveFlag.Slaught);
            // With the scene starting at 08:00 (480 minutes), 480 + 360 + 660 = 1500 game minutes,
            // which is 01:00 on the next day, as asserted below.
            scene.Clock.Wait(660);
            scene.Inventory.RemoveCurrencyAmount(120);
            string path = TempFile();
            host.Execute($"save {path}");
            // Loading builds a new scene behind host.Scene, and the assertions below read only
            // that new scene.
            host.Execute($"load {path}");
            File.Delete(path);

            FarmScene loaded = host.Scene;
            Assert.NotSame(scene, loaded);
            Assert.Equal(1500UL, loaded.Clock.Day.TotalGameMinutes);
            IAnimalObjectManager cow = Assert.Single(loaded.Cowshed.Animals);
            Assert.Same(loaded.Schemes["Cow"], cow.Data.Scheme);
            Assert.Equal(AnimalCreateFlag.Bought, cow.CreationFlag);
            Assert.Same(loaded.Ages["Adult"], cow.CurrentAge);
            Assert.Equal(701, cow.AgeInDays);
            // Zero, because the bull ate all 3 hay at 14:00.
            Assert.Equal(0, loaded.Feeder.CurrentAmount);
            Assert.Equal(380, loaded.Inventory.GetCurrencyAmount());
            Assert.Equal(12, loaded.Inventory.Inventory.GetItemAmount(loaded.Items["Hay"]));
            Assert.Equal(20, loaded.Cowshed.Chest.Inventory.GetItemAmount(loaded.Items["Meat"]));
            // Quest counters come back from the file: one of two cows bought and the one bull
            // slaughtered.
            Assert.Equal(new[] { "Buy Cow: 1/2", "Slaughter Bull: 1/1" }, loaded.Quests.Nodes.Take(2).Select(x => x.GetObjectiveText()));
            // Hungry with one missed day, her next feed stays at 02:00, where the third miss ends her.
            loaded.Clock.Wait(59);
            Assert.Single(loaded.Cowshed.Animals);
            loaded.Clock.Wait(1);
            Assert.Empty(loaded.Cowshed.Animals);
        }

        [Fact]
        public void AfterLoad_ProduceKeepsItsProgress_AndBreedingGoesOn()
        {
            FarmScene scene = FarmScene.Build();
            scene.Cowshed.CreateAnimal(scene.Schemes["Cow"], AnimalCreateFlag.Bought);
            scene.Cowshed.CreateAnimal(scene.Schemes["Bull"], AnimalCreateFlag.Bought);
            scene.RunFrame();
            scene.Feeder.AddFeed(100);
            scene.Clock.Wait(100);
            string path = TempFile();
            scene.Saving.Save(path);
            scene.Unload();

            FarmScene loaded = FarmScene.Build();
            // The scheme is changed on the new scene before loading, so after the load a birth is
            // certain.
            loaded.Schemes["Cow"].Set("_baseReproductionChance", 1f);
            loaded.Saving.Load(path);
            File.Delete(path);
            var milk = loaded.Items["Milk"];

            // The milk timer, 100 of 480 minutes done at the save, ends at 16:00 as before.
            loaded.Clock.Wait(379);
            Assert.Equal(0, loaded.Cowshed.Chest.Inventory.GetItemAmount(milk));
            loaded.Clock.Wait(1);
            Assert.InRange(loaded.Cowshed.Chest.Inventory.GetItemAmount(milk), 2, 4);
            loaded.Clock.Wait(480);
            Assert.InRange(loaded.Cowshed.Chest.Inventory.GetItemAmount(milk), 4, 8);
            // The cow breeds again two days after the load.
            loaded.Clock.Wait(2880 - 860);
            Assert.Equal(3, loaded.Cowshed.Animals.Count);
            Assert.Equal(AnimalCreateFlag.Born, loaded.Cowshed.Animals[2].CreationFlag);
        }
    }
}
