/*
 * Fills an interaction prompt for an interactable object with its name, the input binding text and
 * the action text. Initialize finds the interaction definition by its fixed ID, takes the scene's
 * interaction manager and finds the three text fields. Setup needs all of these and rewrites the
 * prompt each time it is called.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Interaction.Presentation;
using TMPro;
using UnityEngine;

namespace ElleLia.VF.Breeding.Presentation
{
    public class HusbandryUISubcontroller : IInteractionSubcontroller
    {
        private IInteractionSceneManager _interactionSceneManager;
        private InteractionDefinitionSO _interactionDefinition;
        
        private TextMeshProUGUI _objectNameText;
        private TextMeshProUGUI _inputText;
        private TextMeshProUGUI _actionText;

        public HusbandryUISubcontroller() { }

        public uint InteractionUIPanelIndex => 0;
        public uint InteractionDefinitionID => 458782;
        
        public void Initialize(UiElement p_uiElement, ISceneContainer p_container)
        {
            InteractionsDatabaseSO interactionsDatabaseSO = p_container.Project.Databases.GetElement<InteractionsDatabaseSO>(true);
            _interactionDefinition = interactionsDatabaseSO.GetElementByID(InteractionDefinitionID, true);
            
            _interactionSceneManager = p_container.GetElement<IInteractionSceneManager>(true);
            
            _objectNameText = p_uiElement.GetReference<TextMeshProUGUI>("Object Name");
            _inputText = p_uiElement.GetReference<TextMeshProUGUI>("Input Text");
            _actionText = p_uiElement.GetReference<TextMeshProUGUI>("Action Text");
        }
        
        /// <summary>
        /// Uses only the interactable's name and ignores the raycast hit; the action text is the
        /// definition's first interaction text.
        /// </summary>
        public void Setup(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit)
        {
            _objectNameText.text = p_interactable.InteractableName;
            _inputText.text = _interactionSceneManager.GetInputBindingString(_interactionDefinition.Input);
            _actionText.text = _interactionDefinition.GetInteractionText(0);
        }
        
        /// <summary>
        /// Nothing to undo, since this subcontroller holds no subscriptions or timers.
        /// </summary>
        public void Disable() { } 
    }
}
