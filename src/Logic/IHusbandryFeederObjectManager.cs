/*
 * Contract for an interactable, detectable feeder. It holds a feed amount that AddFeed and
 * RemoveFeed change, each returning a bool, and it raises OnFeedValueChanged, which
 * FeedAnimalsQuestNode listens to.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;

using System;
using ElleLia.Core.Detection.Data;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Save.Logic;

namespace ElleLia.VF.Breeding.Logic
{
    public interface IHusbandryFeederObjectManager : ILogicManager<IObjectContainer>, IContainerElement<IObjectContainer>, IContainerElement, IInteractableObjectManager, IDetectable, IDisposeElement, ISavableObjectManager
    {
        HusbandryFeederData Data { get; }
        int CurrentAmount { get; }
        event Action OnFeedValueChanged;
        bool AddFeed(int p_amount);
        bool RemoveFeed(int p_amount);
    }
}
