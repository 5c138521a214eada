// Game module Interaction: interaction definitions and their database.
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.VF.Interaction.Data
{
    /// <summary>
    /// One kind of interaction: the input action that starts it and its action texts.
    /// </summary>
    [CreateAssetMenu(menuName = "Interaction/Interaction Definition", fileName = "Interaction_Definition")]
    public class InteractionDefinitionSO : DatabaseElementSO
    {
        [SerializeField] private string _input;
        [SerializeField] private string[] _interactionTexts;

        public string Input => _input;

        public string GetInteractionText(int p_index)
        {
            return _interactionTexts != null && p_index >= 0 && p_index < _interactionTexts.Length ? _interactionTexts[p_index] : string.Empty;
        }
    }

    /// <summary>
    /// All interaction definitions by ID.
    /// </summary>
    [CreateAssetMenu(menuName = "Interaction/Interactions Database", fileName = "Interactions_Database")]
    public class InteractionsDatabaseSO : DatabaseSO<InteractionDefinitionSO>
    {
        [SerializeField] private InteractionDefinitionSO[] _elements;

        public override InteractionDefinitionSO[] Elements
        {
            get => _elements;
            set => _elements = value;
        }
    }
}
