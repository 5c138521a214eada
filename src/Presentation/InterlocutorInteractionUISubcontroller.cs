/*
 * Fills the interaction prompt shown for a talkable object. Initialize must run first: it looks up
 * interaction definition 458781 in the project's interactions database, gets the scene's
 * interaction manager, and finds three text fields by reference name. Setup then writes the
 * object's name, the input binding string for the definition's input, and the definition's
 * interaction text at index 0. Disable does nothing.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Interaction.Presentation;
using TMPro;
using UnityEngine;

namespace ElleLia.VF.Breeding.Presentation
{
	public class InterlocutorInteractionUISubcontroller : IInteractionSubcontroller
	{
		public uint InteractionUIPanelIndex => 0;
		public uint InteractionDefinitionID => 458781;

		private InteractionDefinitionSO _interactionDefinition;
		private IInteractionSceneManager _interactionSceneManager;
		
		private TextMeshProUGUI _objectNameText;
		private TextMeshProUGUI _inputText;
		private TextMeshProUGUI _actionText;
		
		public void Initialize(UiElement p_uiElement, ISceneContainer p_container)
		{
			var interactionsDatabase = p_container.Project.Databases.GetElement<InteractionsDatabaseSO>();
			_interactionDefinition = interactionsDatabase.GetElementByID(InteractionDefinitionID);
			_interactionSceneManager = p_container.GetElement<IInteractionSceneManager>();
			
			// These names must match the references registered on the UI element for the lookup to
			// find them.
			_objectNameText = p_uiElement.GetReference<TextMeshProUGUI>("Object Name");
			_inputText = p_uiElement.GetReference<TextMeshProUGUI>("Input Text");
			_actionText = p_uiElement.GetReference<TextMeshProUGUI>("Action Text");
		}

		public void Setup(IInteractableObjectManager p_interactable, RaycastHit p_raycastHit)
		{
			_objectNameText.text = p_interactable.InteractableName;
			// The binding string comes from the scene manager, so the prompt shows whatever input
			// is currently bound to the definition's input.
			_inputText.text = _interactionSceneManager.GetInputBindingString(_interactionDefinition.Input);
			_actionText.text = _interactionDefinition.GetInteractionText(0);
		}

		public void Disable() { }
	}
}
