// Game module Interaction: the prompt shown for the interactable the player looks at.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Interaction.Logic;
using System.Collections.Generic;
using UnityEngine;

namespace ElleLia.VF.Interaction.Presentation
{
    /// <summary>
    /// Fills one prompt panel for interactables of one interaction definition.
    /// </summary>
    public interface IInteractionSubcontroller
    {
        uint InteractionUIPanelIndex { get; }
        uint InteractionDefinitionID { get; }
        void Initialize(UiElement p_uiElement, ISceneContainer p_container);
        void Setup(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit);
        void Disable();
    }

    /// <summary>
    /// On each look of the player, picks the subcontroller whose definition ID is the looked-at
    /// object's, initializes it on first use with its panel and sets it up; looking away hides it.
    /// </summary>
    public class InteractionPromptController
    {
        private readonly ISceneContainer _scene;
        private readonly UiElement[] _panels;
        private readonly IInteractionSubcontroller[] _subcontrollers;
        private readonly HashSet<IInteractionSubcontroller> _initialized = new();

        public IInteractionSubcontroller Active { get; private set; }
        public UiElement ActivePanel => Active == null ? null : _panels[Active.InteractionUIPanelIndex];

        public InteractionPromptController(ISceneContainer p_scene, IInteractionPlayerManager p_player, UiElement[] p_panels, params IInteractionSubcontroller[] p_subcontrollers)
        {
            _scene = p_scene;
            _panels = p_panels;
            _subcontrollers = p_subcontrollers;
            p_player.OnLookAt += Show;
        }

        public void Show(IInteractableObjectManager p_interactable, RaycastHit p_hit)
        {
            Active?.Disable();
            ActivePanel?.gameObject.SetActive(false);
            Active = null;
            if (p_interactable?.InteractionDefinition == null || !p_interactable.CanBeSelected)
            {
                return;
            }
            foreach (IInteractionSubcontroller subcontroller in _subcontrollers)
            {
                if (subcontroller.InteractionDefinitionID == p_interactable.InteractionDefinition.ElementID.Value)
                {
                    Active = subcontroller;
                    break;
                }
            }
            if (Active == null)
            {
                return;
            }
            if (_initialized.Add(Active))
            {
                Active.Initialize(ActivePanel, _scene);
            }
            Active.Setup(p_interactable, p_hit);
            ActivePanel.gameObject.SetActive(true);
        }
    }
}
