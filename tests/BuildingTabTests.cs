/*
 * Plays the husbandry panel's building tab through the text host and checks the cowshed behind it:
 * which settlers work there, its work efficiency, the animal-slot upgrade and the experience
 * workers gain. Because the writer is cleared per command, a hover followed by show is compared on
 * the show text alone. Settler finds one alive settler by name and takes its workplace manager.
 * Points reads that settler's points in the cowshed profession's Attribiute, which grow at the end
 * of each full experience interval while animals are in the pen.
 */
using System.IO;
using System.Linq;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Breeding.Example;
using ElleLia.VF.LargeResources.Data;
using ElleLia.VF.Settlement.Data;
using ElleLia.VF.Settlement.Logic;
using UnityEngine;
using Xunit;

namespace ElleLia.VF.Breeding.Tests
{
    public class BuildingTabTests
    {
        private readonly FarmScene _scene = FarmScene.Build();
        private readonly StringWriter _output = new();
        private readonly Host _host;

        public BuildingTabTests()
        {
            _host = new Host(_output, _scene);
        }

        // The output of the last command.
        private string Run(params string[] p_lines)
        {
            foreach (string line in p_lines)
            {
                _output.GetStringBuilder().Clear();
                _host.Execute(line);
            }

            return _output.ToString();
        }

        /// <summary>
        /// Single throws unless exactly one alive settler has the name.
        /// </summary>
        private WorkplaceAiManager Settler(string p_name) => _scene.Settlers.AliveSettlers
            .Single(x => x.BaseInfo.Name == p_name).Container.GetElement<IWorkplaceAiManager>() as WorkplaceAiManager;

        private float Points(string p_name) =>
            Settler(p_name).Settler.Attributes.GetAttributePoints(_scene.Cowshed.SettlersProfession.Attribiute);

        [Fact]
        public void Workers_AssignedUpToMax_FromElsewhere_Unassigned_EfficiencyFollows()
        {
            // 0/2 means no workers against a maximum of two; Dmitri is not offered at all.
            string shown = Run("use plate", "click Building_Tab_Button", "show");
            Assert.Contains("0/2", shown);
            Assert.Contains("Work efficiency: 0%", shown);
            Assert.DoesNotContain("Dmitri", shown);

            // Rows in screen order: without work (Anna, Boris), elsewhere (Clara), here.
            Run("click Worker_Row 1", "click Worker_Row 2");
            // Row 1 took Anna, and the rows then reordered, so row 2 was Clara, not Boris; taking
            // her left the mill empty.
            Assert.Empty(_scene.Mill.SettlersController.Settlers);
            Assert.Equal(new[] { "Anna", "Clara" }, _scene.Cowshed.SettlersController.Settlers.Select(x => x.Settler.BaseInfo.Name));
            shown = Run("show");
            Assert.Contains("2/2", shown);
            // Efficiency is workers over the maximum: 2/2 gives 100% here, and 1/2 gives 50%
            // below.
            Assert.Contains("Work efficiency: 100%", shown);
            Assert.Contains("Name_Text: Clara, Profession_Text: Herder", shown);

            // Boris is refused past the maximum.
            Run("click Worker_Row 1");
            // Row 1 is now Boris; the refused click leaves him without a workplace and the count
            // at two.
            Assert.Null(Settler("Boris").Workplace);
            Assert.Equal(2, _scene.Cowshed.SettlersController.Settlers.Count);

            // Rows: Boris, then here Anna, Clara; Anna goes back to the list without work.
            shown = Run("click Worker_Row 2", "show");
            Assert.Null(Settler("Anna").Workplace);
            Assert.Contains("1/2", shown);
            Assert.Contains("Work efficiency: 50%", shown);
            Assert.Equal(0.5f, _scene.Cowshed.EfficiencyController.Efficiency);
        }

        [Fact]
        public void SlotUpgrade_BuiltFromRow_RaisesLimit_ButtonAvailableThenBought()
        {
            Run("use plate", "click Building_Tab_Button");
            // The pen starts with three places.
            Assert.Equal(3, _scene.Cowshed.AnimalsLimit);
            Assert.Contains("[Build_Button], Available_Image: <Upgrade_Available>,", Run("show"));
            // Hover highlights an available button.
            Assert.Contains("[Build_Button], Bought_Image: <Upgrade_Bought>,", Run("hover Build_Button", "show"));

            string shown = Run("click Build_Button", "show");
            // Building the upgrade raises the limit from 3 to 5 and leaves the button disabled,
            // showing Built.
            Assert.Equal(5, _scene.Cowshed.AnimalsLimit);
            Assert.Contains("[Build_Button (disabled)], Bought_Image: <Upgrade_Bought>, Name_Text: Animal Slot, Cost_Text: Built", shown);
            // Reopening the plate shows the new limit on the animals tab.
            Run("escape", "use plate");
            Assert.Contains("Animals_Amount_Text: 0/5", Run("show"));
        }

        [Fact]
        public void UpgradeButton_Unaffordable_IsUnavailable_AndHoverLeavesIt()
        {
            // Gives the first upgrade a cost the scene can't pay.
            _scene.Cowshed.Construction.Site.GetUpgradesElements()[0].Definition.Set("_cost", new[] { new LargeResourceAmount(1, 5) });

            Run("use plate", "click Building_Tab_Button");
            string unhovered = Run("show");
            Assert.Contains("[Build_Button (disabled)], Disabled_Image: <Upgrade_Disabled>,", unhovered);
            // Hovering changes nothing on an unavailable button.
            Assert.Equal(unhovered, Run("hover Build_Button", "show"));
            Run("click Build_Button");
            // The click buys nothing, so the limit stays at 3.
            Assert.Equal(3, _scene.Cowshed.AnimalsLimit);
        }

        [Fact]
        public void Experience_EachFullIntervalByWaitOrSleep_ShareForRecentHire_RowShowsLevel()
        {
            // Experience per interval is raised to 100 so that the shares read as round numbers.
            _scene.Scene.ResolveFromZenject<WorkSceneConfigSO>().Set("_husbandryExpPerInterval", 100f);
            _scene.Cowshed.CreateAnimal(_scene.Schemes["Cow"], AnimalCreateFlag.Bought);
            _scene.RunFrame();
            _scene.Cowshed.SettlersController.AddSettler(Settler("Anna"));

            // Anna works from minute 0 and Boris from minute 30.
            Run("wait 30");
            _scene.Cowshed.SettlersController.AddSettler(Settler("Boris"));
            Run("sleep 29");
            // At minute 59 no interval has ended yet.
            Assert.Equal(0f, Points("Anna"));

            // The interval ends: Anna a full share, Boris hired 30 minutes ago half of it.
            Run("sleep 1");
            // Wait and sleep both advance the interval: 30 minutes waiting plus 30 asleep end the
            // first 60-minute interval.
            Assert.Equal(100f, Points("Anna"));
            Assert.Equal(50f, Points("Boris"));
            Assert.Equal(0f, Points("Clara"));
            // A second interval, all of it worked, gives Anna another 100.
            Run("wait 60");
            Assert.Equal(200f, Points("Anna"));

            string shown = Run("use plate", "click Building_Tab_Button", "show");
            Assert.Contains("Husbandry_Level: 3, Husbandry_Focus: *, Strength_Level: 1, Name_Text: Anna", shown);
        }

        [Fact]
        public void Experience_NoneWhileThePenIsEmpty_NorDoesTheIntervalRun()
        {
            _scene.Cowshed.SettlersController.AddSettler(Settler("Anna"));
            // Three hours pass with Anna hired but no animal in the pen, and she gains nothing.
            Run("wait 90", "sleep 90");
            Assert.Equal(0f, Points("Anna"));

            _scene.Cowshed.CreateAnimal(_scene.Schemes["Cow"], AnimalCreateFlag.Bought);
            _scene.RunFrame();
            Run("wait 59");
            Assert.Equal(0f, Points("Anna"));
            Run("wait 1");
            // Sixty minutes after the cow arrives the first interval ends; this test keeps the
            // scene's own experience amount, and that gives 10 points.
            Assert.Equal(10f, Points("Anna"));
        }
    }
}
