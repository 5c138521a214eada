// Stand-in for the maker's input service: the UI action map, enabled while some panel asks for it.
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Helpers;

namespace ElleLia.Core.Input.Logic
{
    /// <summary>
    /// One input action; OnPerformed is raised when it is performed.
    /// </summary>
    public class InputActionEvent
    {
        public event Action OnPerformed;

        public void Perform() => OnPerformed?.Invoke();
    }

    /// <summary>
    /// The actions of the UI map.
    /// </summary>
    public class UiInputLayout
    {
        public InputActionEvent ClosePanel { get; } = new InputActionEvent();
    }

    /// <summary>
    /// Scene manager of the input maps; UI input is on while any EnableUiInput member returns true.
    /// </summary>
    public interface IInputSceneManager : ILogicManager<ISceneContainer>
    {
        event BoolDelegate EnableUiInput;
        UiInputLayout UiInputLayout { get; }
        bool IsUiInputEnabled { get; }
    }

    /// <summary>
    /// Holds the UI map and lets the host press its keys.
    /// </summary>
    public class InputSceneManager : LogicManager<ISceneContainer>, IInputSceneManager
    {
        public InputSceneManager(ISceneContainer p_container) : base(p_container)
        {
        }

        public event BoolDelegate EnableUiInput;
        public UiInputLayout UiInputLayout { get; } = new UiInputLayout();

        public bool IsUiInputEnabled => EnableUiInput.InvokeAllMembers(BoolDelegateOperation.Or);

        /// <summary>
        /// Escape: performs ClosePanel when UI input is on; returns whether it was performed.
        /// </summary>
        public bool PerformClosePanel()
        {
            if (!IsUiInputEnabled)
            {
                return false;
            }

            UiInputLayout.ClosePanel.Perform();
            return true;
        }
    }
}
