/*
 * Checks two scene services on their own: the feeder refuses to give out more than it holds, and
 * the breeding manager, resolved through Zenject, sums its subscribers into the resource-time
 * modifier.
 */
using ElleLia.VF.Breeding.Example;
using ElleLia.VF.Breeding.Logic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElleLia.VF.Breeding.Tests
{
    public class SceneTests
    {
        [Fact]
        public void Feeder_TakesFeed_AndRefusesToGiveMoreThanItHolds()
        {
            FarmScene scene = FarmScene.Build();

            Assert.True(scene.Feeder.AddFeed(5));
            // Asking for 6 when only 5 are held fails and leaves the amount unchanged.
            Assert.False(scene.Feeder.RemoveFeed(6));
            Assert.Equal(5, scene.Feeder.CurrentAmount);
            Assert.True(scene.Feeder.RemoveFeed(5));
            Assert.Equal(0, scene.Feeder.CurrentAmount);
        }

        [Fact]
        public void BreedingManager_FromZenject_ModifierIsOnePlusSubscribersSum()
        {
            FarmScene scene = FarmScene.Build();
            var manager = scene.Scene.ResolveFromZenject<IBreedingSceneManager>();

            Assert.Same(scene.Breeding, manager);
            Assert.Equal(1f, manager.GetAnimalsResourcesTimeModifier());
            manager.OnGetAnimalsResourcesTimeModifier += () => 0.25f;
            manager.OnGetAnimalsResourcesTimeModifier += () => -0.1f;
            // 1 + 0.25 - 0.1 = 1.15, compared to 4 decimal places because of float rounding.
            Assert.Equal(1.15f, manager.GetAnimalsResourcesTimeModifier(), 4);
        }
    }
}
