/*
 * Plays the husbandry panel through the text host, which takes commands such as use, click, hover
 * and show and writes the panel's state as text lines. The output is checked against the scene:
 * silver, the cowshed's animals, its chest and the open panel. One scene, host and writer belong
 * to each test instance, and Run clears the writer first, so each call returns the text of all its
 * own commands. The theory builds the production circle layout directly and checks where the
 * layout pass puts the items after a frame.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Breeding.Example;
using ElleLia.VF.Breeding.Logic;
using ElleLia.VF.Breeding.Presentation;
using ElleLia.VF.Construction.Logic;
using UnityEngine;
using Xunit;

namespace ElleLia.VF.Breeding.Tests
{
    /// <summary>
    /// The husbandry panel's breeding tab, played through the host as the player would.
    /// </summary>
    public class BreedingTabTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts from a fresh scene
        /// holding 500 silver.
        /// </summary>
        private readonly FarmScene _scene = FarmScene.Build();
        private readonly StringWriter _output = new();
        private readonly Host _host;

        public BreedingTabTests()
        {
            _host = new Host(_output, _scene);
        }

        private int Silver => _scene.Inventory.GetCurrencyAmount();

        [Fact]
        public void Plate_OpensOnlyOnceBuilt_BuyChargesAndCreatesBoughtAnimal_EscapeEndsInteraction()
        {
            // With the building under construction and its plate disabled, use is refused.
            _scene.Cowshed.Construction.SetState(ConstructionState.UnderConstruction);
            _scene.CowshedPlate.Disable();
            Assert.Contains("Can't use plate.", Run("use plate"));
            // Once the state is Built the plate can be used, as the next Run shows.
            _scene.Cowshed.Construction.SetState(ConstructionState.Built);

            // Buy row 3 in the default order is the cow, and it costs 100 of the 500 silver.
            string shown = Run("use plate", "click Purchase_Animals_Button", "click Buy_Button 3", "show");

            Assert.Equal(400, Silver);
            IAnimalObjectManager cow = Assert.Single(_scene.Cowshed.Animals);
            Assert.Same(_scene.Schemes["Cow"], cow.Data.Scheme);
            Assert.Equal(AnimalCreateFlag.Bought, cow.CreationFlag);
            // 1/3 means one animal against a pen limit of three.
            Assert.Contains("Animals_Amount_Text: 1/3", shown);
            Assert.Contains("Silver_Amount_Text: 400", shown);
            // Escape closes the panel and also ends the interaction.
            Run("escape");
            Assert.Null(_scene.OpenPanel);
            Assert.Null(_scene.Interaction.CurrentInteraction);
        }

        [Fact]
        public void Buy_TooPoorOrPenFull_ChargesNothingAndMakesNoAnimal()
        {
            // 500 - 470 leaves 30 silver, too little for the row-2 animal.
            _scene.Inventory.RemoveCurrencyAmount(470);
            Run("use plate", "click Purchase_Animals_Button", "click Buy_Button 2");
            Assert.Equal(30, Silver);
            Assert.Empty(_scene.Cowshed.Animals);

            _scene.Inventory.AddCurrencyAmount(470);
            // Three bull calves fill all three places, so the next purchase is refused even though
            // there is money for it.
            for (int i = 0; i < 3; i++)
            {
                _scene.Cowshed.CreateAnimal(_scene.Schemes["Bull Calf"]);
            }

            Run("click Buy_Button 2");
            Assert.Equal(500, Silver);
            Assert.Equal(3, _scene.Cowshed.Animals.Count);
        }

        [Fact]
        public void SellPays_SlaughterFillsChest_OnlyForAgesThatAllowIt_AndPanelRefreshes()
        {
            var removed = new List<AnimalRemoveFlag>();
            _scene.Cowshed.OnAnimalRemoved += (_, p_flag) => removed.Add(p_flag);
            _scene.Cowshed.CreateAnimal(_scene.Schemes["Bull"]);
            _scene.Cowshed.CreateAnimal(_scene.Schemes["Bull Calf"]);
            _scene.RunFrame();

            Run("use plate");
            Assert.Contains("Text: 25", Run("hover Sell_Button 2"));
            string yields = Run("hover Slaughter_Button 1");
            Assert.Contains("Amount_Text: 20", yields);
            Assert.Contains("Name_Text: Meat", yields);
            // Row 2's animal may not be slaughtered at its age, so the click is refused and
            // nothing is removed.
            Assert.Contains("Can't do", Run("click Slaughter_Button 2"));

            // Selling row 2 first leaves the row-1 animal in place for the slaughter click; the
            // other order could shift the rows.
            Run("click Sell_Button 2", "click Slaughter_Button 1");
            // Feed is added while the panel is open, and the show below must reflect it, so the
            // panel refreshes on feeder changes.
            _scene.Feeder.AddFeed(5);

            // 500 + 25 from the sale.
            Assert.Equal(525, Silver);
            Assert.Equal(new[] { AnimalRemoveFlag.Sold, AnimalRemoveFlag.Slaught }, removed);
            Assert.Equal(20, _scene.Cowshed.Chest.Inventory.GetItemAmount(_scene.Items["Meat"]));
            string shown = Run("show");
            Assert.DoesNotContain("Animal_Row", shown);
            Assert.Contains("Animals_Amount_Text: 0/3", shown);
            Assert.Contains("Silver_Amount_Text: 525", shown);
            Assert.Contains("Summary_Item 6: Icon: <Meat>, Amount_Text: 20", shown);
            Assert.Contains("Header_Item 1: Icon: <Hay>, Amount_Text: 5 (0)", shown);
        }

        [Fact]
        public void Sorting_LabelSortsRows_ClickingItAgainFlipsOrderAndArrow()
        {
            // The first click on Cost_Label sorts the buy rows by cost and shows the arrow; a
            // second click reverses both.
            string sorted = Run("use plate", "click Purchase_Animals_Button", "click Cost_Label", "show");
            Assert.Equal(new[] { "Bull", "Cow", "Heifer Calf", "Bull Calf" }, BuyRowNames(sorted));
            Assert.Contains("Cost_Arrow: shown", sorted);

            string flipped = Run("click Cost_Label", "show");
            Assert.Equal(new[] { "Bull Calf", "Heifer Calf", "Cow", "Bull" }, BuyRowNames(flipped));
            Assert.Contains("Cost_Arrow: flipped", flipped);
        }

        [Fact]
        public void Apiary_OneProductionRowWithBeesAndHoney_NoFeederHeader()
        {
            _scene.Apiary.CreateAnimal(_scene.Schemes["Bees"]);
            _scene.Apiary.CreateAnimal(_scene.Schemes["Bees"]);
            _scene.RunFrame();

            string shown = Run("use apiary", "show");

            // Two bees give one production row with their count and the honey range; the apiary
            // has no feeder, so no header items appear.
            Assert.Contains("Production_Row 1: Icon: <Bees>, Amount_Text: 2, Icon: <Honey>, Amount_Text: 2-6 (green)", shown);
            Assert.DoesNotContain("Production_Row 2", shown);
            Assert.DoesNotContain("Header_Item", shown);
        }

        [Theory]
        [InlineData(3, 67.5f, 0.875f)]
        [InlineData(4, 75f, 0.75f)]
        public void ProductionLayout_PlacesActiveItemsEvenlyOnCircle_WhenLayoutPassRuns(int p_active, float p_radius, float p_scale)
        {
            var layout = new GameObject("Circle", typeof(RectTransform), typeof(HusbandryUIAnimalProductionLayout));
            // The distance curve runs from 60 at two items to 90 at six, and the scale curve from
            // 1 to 0.5; the expected values are the straight-line points between those keys, so
            // three items give 67.5 and 0.875 and four give 75 and 0.75. The angle curve puts the
            // start at 90 degrees.
            layout.GetComponent<HusbandryUIAnimalProductionLayout>()
                .Set("_distanceCurve", new AnimationCurve(new Keyframe(2f, 60f), new Keyframe(6f, 90f)))
                .Set("_scaleCurve", new AnimationCurve(new Keyframe(2f, 1f), new Keyframe(6f, 0.5f)))
                .Set("_angleCurve", new AnimationCurve(new Keyframe(1f, 90f)));
            // One extra item is made so that, once one is disabled, exactly p_active remain.
            Transform[] items = Enumerable.Range(0, p_active + 1)
                .Select(x => new GameObject($"Item_{x}", typeof(RectTransform)).transform).ToArray();
            foreach (Transform item in items)
            {
                item.SetParent(layout.transform, false);
            }

            // An inactive item takes no place on the circle.
            items[1].gameObject.SetActive(false);
            // The layout is attached to the live scene root only when it is complete, and the
            // frame that follows runs the layout pass.
            layout.transform.SetParent(_scene.Root.transform, false);
            _scene.RunFrame();

            Transform[] active = items.Where(x => x.gameObject.activeSelf).ToArray();
            for (int i = 0; i < active.Length; i++)
            {
                // Active item i sits at 90 degrees plus i equal steps; with three items that is
                // 90, 210 and 330 degrees, so the first is straight up at (0, 67.5).
                float angle = (90f + i * 360f / p_active) * Mathf.Deg2Rad;
                Assert.Equal(p_radius * Mathf.Cos(angle), active[i].localPosition.x, 0.01f);
                Assert.Equal(p_radius * Mathf.Sin(angle), active[i].localPosition.y, 0.01f);
                Assert.Equal(p_scale, active[i].localScale.x, 0.001f);
            }
        }

        private string Run(params string[] p_commands)
        {
            _output.GetStringBuilder().Clear();
            foreach (string command in p_commands)
            {
                _host.Execute(command);
            }

            return _output.ToString();
        }

        /// <summary>
        /// Picks the Name_Text of every Buy_Row in output order, skipping the icon.
        /// </summary>
        private static string[] BuyRowNames(string p_shown) =>
            Regex.Matches(p_shown, @"Buy_Row \d+: Icon: <[^>]*>, Name_Text: ([^,]+)").Select(x => x.Groups[1].Value).ToArray();
    }
}
