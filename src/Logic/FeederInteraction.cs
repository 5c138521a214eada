/*
 * Interaction type that feeders create when selected. It adds no behaviour of its own and passes
 * the instigator and the interactable straight to the base Interaction constructor.
 */
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using UnityEngine;

namespace ElleLia.VF.Breeding.Logic
{
    public class FeederInteraction: Interaction.Logic.Interaction
    {
        public FeederInteraction(IInteractionObjectManager p_instigator, IInteractableObjectManager p_interactable) : base(p_instigator, p_interactable)
        {
        }
    }
}
