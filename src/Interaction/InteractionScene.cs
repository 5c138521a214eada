// Game module Interaction: the scene's input bindings shown in interaction prompts.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using System.Collections.Generic;

namespace ElleLia.VF.Interaction.Logic
{
    /// <summary>
    /// Scene-wide interaction services.
    /// </summary>
    public interface IInteractionSceneManager : ILogicManager<ISceneContainer>
    {
        string GetInputBindingString(string p_input);
    }

    /// <summary>
    /// Maps input action names to the key shown for them; an unbound action shows its own name.
    /// </summary>
    public class InteractionSceneManager : LogicManager<ISceneContainer>, IInteractionSceneManager
    {
        private readonly Dictionary<string, string> _bindings = new();

        public InteractionSceneManager(ISceneContainer p_container) : base(p_container)
        {
        }

        public void SetBinding(string p_input, string p_binding)
        {
            _bindings[p_input] = p_binding;
        }

        public string GetInputBindingString(string p_input)
        {
            return p_input != null && _bindings.TryGetValue(p_input, out string binding) ? binding : p_input ?? string.Empty;
        }
    }
}
