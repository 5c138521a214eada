/*
 * Checks the feeder panel, the look prompts and the buy, slaughter and feed quest nodes against
 * one farm scene per test. Run gives each call a new host and writer, so the returned text is that
 * call's alone, while the scene, its open panel and the current interaction carry over between
 * calls. Hay sums the hay stacks in the inventory, which start at twelve, and Node picks the
 * single quest node of a type. The quest tests count OnUpdate calls and read IsProcessed and the
 * objective text.
 */
using System.IO;
using System.Linq;
using ElleLia.Core.Quests.Logic;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Breeding.Example;
using ElleLia.VF.Breeding.Logic;
using Xunit;

namespace ElleLia.VF.Breeding.Tests
{
    /// <summary>
    /// The feeder panel, the interaction prompts and the three quest nodes, through the farm scene.
    /// </summary>
    public class FeederPromptQuestTests
    {
        private readonly FarmScene _scene = FarmScene.Build();

        private string Run(params string[] p_commands)
        {
            var writer = new StringWriter();
            var host = new Host(writer, _scene);
            foreach (string command in p_commands)
            {
                host.Execute(command);
            }

            return writer.ToString();
        }

        private int Hay() => _scene.Inventory.GetStacks(_scene.Items["Hay"]).Sum(x => x.Amount);

        private QuestNode Node<T>() where T : QuestNode => _scene.Quests.Nodes.OfType<T>().Single();

        [Fact]
        public void FeederPanel_Submit_MovesChosenFeedFromInventoryIntoFeeder_AndFinishesInteraction()
        {
            // The slider picks how much hay to move; Max_Text is the 12 hay held, and
            // Final_Amount_Text gives the feeder's amount after submitting, with the addition in
            // brackets.
            string output = Run("use feeder", "slider 5", "show");

            Assert.Contains("Icon_Image: <Hay>", output);
            Assert.Contains("Final_Amount_Text: 5 (+5)", output);
            Assert.Contains("Max_Text: 12", output);

            Run("click Submit_Button");

            // Submit moved the 5 hay: the feeder goes from 0 to 5 and the inventory from 12 to 7.
            Assert.Equal(5, _scene.Feeder.CurrentAmount);
            Assert.Equal(7, Hay());
            Assert.Null(_scene.OpenPanel);
            Assert.Null(_scene.Interaction.CurrentInteraction);
        }

        [Fact]
        public void FeederPanel_ArrowsStayInSliderRange_FeederChangeRebuilds_EscapeClosesWithoutFeeding()
        {
            // The arrows step the slider by one and stop at its ends: decrease at 0 stays 0, and
            // increase at 12 stays 12.
            string atMin = Run("use feeder", "click Decrease_Arrow", "show");
            string atMax = Run("slider 12", "click Increase_Arrow", "show");
            string stepped = Run("click Decrease_Arrow", "show");

            Assert.Contains("Slider: 0 of 0..12", atMin);
            // When nothing is added the final amount has no bracketed part; the line end is
            // checked after carriage returns are removed.
            Assert.Contains("Final_Amount_Text: 0\n", atMin.Replace("\r", ""));
            Assert.Contains("Slider: 12 of 0..12", atMax);
            Assert.Contains("Final_Amount_Text: 12 (+12)", atMax);
            Assert.Contains("Final_Amount_Text: 11 (+11)", stepped);

            // A feeder change while the panel is open rebuilds it: the amount shows 3, the slider
            // goes back to 0, and the final amount is just 3.
            _scene.Feeder.AddFeed(3);
            string rebuilt = Run("show");

            Assert.Contains("Amount_Text: 3", rebuilt);
            Assert.Contains("Final_Amount_Text: 3\n", rebuilt.Replace("\r", ""));
            Assert.Contains("Slider: 0 of 0..12", rebuilt);

            Run("escape");

            Assert.Null(_scene.OpenPanel);
            Assert.Null(_scene.Interaction.CurrentInteraction);
            // Escape moves no hay, so the inventory keeps 12 and the feeder 3.
            Assert.Equal(12, Hay());
            Assert.Equal(3, _scene.Feeder.CurrentAmount);
        }

        [Fact]
        public void Prompts_ShowNameBindingAndFirstTextOfTheObjectsDefinition()
        {
            string output = Run("look feeder", "look plate");

            // Each look prints the object's name, the key bound to interaction and the first
            // action text of its definition.
            Assert.Contains("Object Name: Feeder\nInput Text: E\nAction Text: Fill the feeder", output.Replace("\r", ""));
            Assert.Contains("Object Name: Cowshed sign\nInput Text: E\nAction Text: Manage husbandry", output.Replace("\r", ""));
        }

        [Fact]
        public void BuyQuest_CountsOnlyBoughtAnimalsOfItsScheme_AndCompletesAtTarget()
        {
            QuestNode node = Node<BuyAnimalQuestNode>();
            int updates = 0;
            node.OnUpdate += _ => updates++;

            // None of these counts: one has no flag, one is born, and the bought one is a bull.
            var others = new[]
            {
                _scene.Cowshed.CreateAnimal(_scene.Schemes["Cow"]),
                _scene.Cowshed.CreateAnimal(_scene.Schemes["Cow"], AnimalCreateFlag.Born),
                _scene.Cowshed.CreateAnimal(_scene.Schemes["Bull"], AnimalCreateFlag.Bought)
            };
            _scene.RunFrame();
            // They are destroyed so that the pen's three places are free for the two cows bought
            // below.
            foreach (IAnimalObjectManager animal in others)
            {
                _scene.Cowshed.DestroyAnimal(animal);
            }

            Assert.Equal(0, updates);
            Assert.Equal("Buy Cow: 0/2", node.GetObjectiveText());

            _scene.Cowshed.CreateAnimal(_scene.Schemes["Cow"], AnimalCreateFlag.Bought);
            // Each bought cow raises OnUpdate once at creation, and the second completes the node.
            Assert.Equal((1, false), (updates, node.IsProcessed));
            Assert.Equal("Buy Cow: 1/2", node.GetObjectiveText());

            _scene.Cowshed.CreateAnimal(_scene.Schemes["Cow"], AnimalCreateFlag.Bought);
            Assert.Equal((2, true), (updates, node.IsProcessed));
            Assert.Equal("Buy Cow: 2/2", node.GetObjectiveText());
        }

        [Fact]
        public void SlaughterQuest_IgnoresSoldAndDeadAnimalsAndOtherSchemes_CountsSlaughter()
        {
            QuestNode node = Node<SlaughtAnimalQuestNode>();
            int updates = 0;
            node.OnUpdate += _ => updates++;
            var sold = _scene.Cowshed.CreateAnimal(_scene.Schemes["Bull"], AnimalCreateFlag.Bought);
            var dead = _scene.Cowshed.CreateAnimal(_scene.Schemes["Bull"], AnimalCreateFlag.Bought);
            var cow = _scene.Cowshed.CreateAnimal(_scene.Schemes["Cow"], AnimalCreateFlag.Bought);
            _scene.RunFrame();

            _scene.Cowshed.DestroyAnimal(sold, AnimalRemoveFlag.Sold);
            _scene.Cowshed.DestroyAnimal(dead, AnimalRemoveFlag.Died);
            _scene.Cowshed.DestroyAnimal(cow, AnimalRemoveFlag.Slaught);

            // A sold bull, a dead bull and a slaughtered cow: none is a slaughtered bull, so there
            // is no update.
            Assert.Equal((0, false), (updates, node.IsProcessed));

            var bull = _scene.Cowshed.CreateAnimal(_scene.Schemes["Bull"], AnimalCreateFlag.Bought);
            _scene.RunFrame();
            _scene.Cowshed.DestroyAnimal(bull, AnimalRemoveFlag.Slaught);

            // The slaughtered bull meets the target of one.
            Assert.Equal((1, true), (updates, node.IsProcessed));
            Assert.Equal("Slaughter Bull: 1/1", node.GetObjectiveText());
        }

        [Fact]
        public void FeedQuest_CompletesOnFeederChangeAfterFeederInteraction_NotAfterAnotherInteraction()
        {
            QuestNode node = Node<FeedAnimalsQuestNode>();

            Run("use plate", "escape");
            // A feeder change after a plate interaction doesn't complete the node.
            _scene.Feeder.AddFeed(2);

            Assert.False(node.IsProcessed);

            Run("use feeder", "escape");

            // A feeder interaction without a later feeder change doesn't complete it either.
            Assert.False(node.IsProcessed);

            // Two feeder interactions, then the node is disabled: no subscription is left behind.
            Run("use feeder", "escape", "use feeder", "escape");
            node.Disable();
            _scene.Feeder.AddFeed(2);

            // Even after several feeder interactions, a change made while the node is disabled
            // completes nothing.
            Assert.False(node.IsProcessed);

            node.Enable();
            Run("use feeder", "escape");
            _scene.Feeder.AddFeed(2);

            // After Enable, a feeder interaction followed by a feeder change completes the node,
            // even though the change comes after the interaction has closed.
            Assert.True(node.IsProcessed);
            Assert.Equal("Feed the animals", node.GetObjectiveText());
        }
    }
}
