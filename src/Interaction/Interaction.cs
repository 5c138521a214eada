// Game module Interaction: interactions between the player and interactable objects.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Detection.Data;
using ElleLia.VF.Interaction.Data;
using System;
using UnityEngine;

namespace ElleLia.VF.Interaction.Logic
{
    /// <summary>
    /// A running interaction of an instigator with an interactable, until FinishInteraction.
    /// </summary>
    public abstract class Interaction
    {
        public IInteractionObjectManager Instigator { get; }
        public IInteractableObjectManager Interactable { get; }
        public bool IsFinished { get; private set; }

        public event Action<Interaction> OnFinished;

        protected Interaction(IInteractionObjectManager p_instigator, IInteractableObjectManager p_interactable)
        {
            Instigator = p_instigator;
            Interactable = p_interactable;
        }

        public void FinishInteraction()
        {
            if (IsFinished)
            {
                return;
            }
            IsFinished = true;
            OnFinished?.Invoke(this);
        }
    }

    /// <summary>
    /// Something that starts interactions.
    /// </summary>
    public interface IInteractionObjectManager : IContainerElement<IObjectContainer>
    {
        Interaction CurrentInteraction { get; }
    }

    /// <summary>
    /// An object that can be looked at and interacted with while it can be selected.
    /// </summary>
    public interface IInteractableObjectManager : IContainerElement<IObjectContainer>, IDetectable
    {
        InteractionDefinitionSO InteractionDefinition { get; }
        string InteractableName { get; }
        bool CanBeSelected { get; }
        event Action OnInteractableUpdate;
        void AssignToInteraction();
        bool TryCreateInteraction(IInteractionObjectManager p_instigator, RaycastHit p_hitData, out Interaction p_interaction);
    }

    /// <summary>
    /// The player's side: what it looks at and the interaction it runs.
    /// </summary>
    public interface IInteractionPlayerManager : IInteractionObjectManager
    {
        event Action<IInteractableObjectManager, RaycastHit> OnStartInteraction;
        event Action<IInteractableObjectManager, RaycastHit> OnLookAt;
        void LookAt(IInteractableObjectManager p_interactable, RaycastHit p_hit = default);
        bool TryInteract(IInteractableObjectManager p_interactable, RaycastHit p_hit = default);
    }

    /// <summary>
    /// The player looks only at selectable interactables and starts one interaction at a time;
    /// finishing it frees the player.
    /// </summary>
    public class InteractionPlayerManager : LogicManager<IObjectContainer>, IInteractionPlayerManager
    {
        public event Action<IInteractableObjectManager, RaycastHit> OnStartInteraction;
        public event Action<IInteractableObjectManager, RaycastHit> OnLookAt;

        public Interaction CurrentInteraction { get; private set; }

        public InteractionPlayerManager(IObjectContainer p_container) : base(p_container)
        {
        }

        /// <summary>
        /// Null or an unselectable object clears what is looked at.
        /// </summary>
        public void LookAt(IInteractableObjectManager p_interactable, RaycastHit p_hit = default)
        {
            OnLookAt?.Invoke(p_interactable != null && p_interactable.CanBeSelected ? p_interactable : null, p_hit);
        }

        public bool TryInteract(IInteractableObjectManager p_interactable, RaycastHit p_hit = default)
        {
            if (CurrentInteraction != null || p_interactable == null || !p_interactable.CanBeSelected)
            {
                return false;
            }
            if (!p_interactable.TryCreateInteraction(this, p_hit, out Interaction interaction))
            {
                return false;
            }
            CurrentInteraction = interaction;
            interaction.OnFinished += InteractionFinishedHandler;
            p_interactable.AssignToInteraction();
            OnStartInteraction?.Invoke(p_interactable, p_hit);
            return true;
        }

        private void InteractionFinishedHandler(Interaction p_interaction)
        {
            p_interaction.OnFinished -= InteractionFinishedHandler;
            if (CurrentInteraction == p_interaction)
            {
                CurrentInteraction = null;
            }
        }
    }

    /// <summary>
    /// Adds the InteractionPlayerManager to the player object.
    /// </summary>
    public class InteractionPlayerInstaller : ObjectContainerInstaller
    {
        public override void Install()
        {
            new InteractionPlayerManager(Container);
        }
    }
}
