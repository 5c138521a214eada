/*
 * Quest step that completes on a feeder's feed change. It listens for the player starting
 * interactions. When a started interaction has the expected definition ID and its object is a
 * feeder, the step subscribes to that feeder's feed changes. The next change then calls
 * PublishOnProcess. Nothing is counted, so no progress is saved.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Quests.Logic;
using ElleLia.VF.Interaction.Logic;
using UnityEngine;

namespace ElleLia.VF.Breeding.Logic
{
    [NodeGroup("Husbandry")]
    public class FeedAnimalsQuestNode : QuestNode
    {
        /// <summary>
        /// Definition ID an interaction must carry before its object is checked as a feeder for
        /// this step.
        /// </summary>
        private static uint _interactionId = 458781;
        private static readonly string _key = "feed_animals";

        private IInteractionPlayerManager _interactionPlayerManager;
        private IHusbandryFeederObjectManager _feederObjectManager;

        protected override void OnInitialize(IObjectContainer p_playerContainer)
        {
            _interactionPlayerManager = p_playerContainer.GetElement<IInteractionPlayerManager>(true);
        }

        protected override void OnEnabled(IObjectContainer p_playerContainer)
        {
            _interactionPlayerManager.OnStartInteraction += InteractionStartedHandler;
        }

        /// <summary>
        /// Removes both subscriptions. _feederObjectManager keeps its reference, so a later
        /// interaction unsubscribes from that feeder again before switching.
        /// </summary>
        protected override void OnDisabled(IObjectContainer p_playerContainer)
        {
            _interactionPlayerManager.OnStartInteraction -= InteractionStartedHandler;

            if (_feederObjectManager != null)
            {
                _feederObjectManager.OnFeedValueChanged -= FeedValueChangedHandler;
            }
        }

        public override string GetObjectiveText()
        {
            return LocalizationManager.GetLocalizedText("Quests", _key);
        }

        /// <summary>
        /// The ID test runs before the type test, so interactions with other definitions never
        /// reach the feeder cast.
        /// </summary>
        private void InteractionStartedHandler(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit)
        {
            if (p_interactable.InteractionDefinition.ElementID.Value != _interactionId)
                return;

            if (p_interactable is not IHusbandryFeederObjectManager feeder)
                return;

            // Only the last feeder stays subscribed, so disable removes the one subscription left.
            if (_feederObjectManager != null)
            {
                _feederObjectManager.OnFeedValueChanged -= FeedValueChangedHandler;
            }

            _feederObjectManager = feeder;
            _feederObjectManager.OnFeedValueChanged += FeedValueChangedHandler;
        }

        /// <summary>
        /// Every raised feed change calls PublishOnProcess; the feeder's amount is not checked.
        /// </summary>
        private void FeedValueChangedHandler()
        {
            PublishOnProcess();
        }

        #region Save

        /// <summary>
        /// Returns null because the step holds no counter or other progress to store.
        /// </summary>
        protected override string SaveRegisterGuid()
        {
            return null;
        }

        #endregion
    }
}
