// Stand-in for the maker's UI framework: panels run by controllers, named view references, list rows, pointer elements and tooltips.
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.UI.Data;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace ElleLia.Core.UI.Data
{
    /// <summary>
    /// One named reference of a view element.
    /// </summary>
    [Serializable]
    public class UiReference
    {
        public string Name;
        public Object Target;
    }

    /// <summary>
    /// A part of a view: named references to its objects, and runtime rows copied from a template under
    /// a content parent.
    /// </summary>
    public class UiElement : MonoBehaviour
    {
        [SerializeField] private List<UiReference> _references = new List<UiReference>();
        [SerializeField] private RectTransform _rowTemplate;
        [SerializeField] private Transform _rowsParent;

        private readonly List<RectTransform> _runtimeElements = new List<RectTransform>();

        public Transform Transform => transform;
        public IReadOnlyList<UiReference> References => _references;
        public IReadOnlyList<RectTransform> RuntimeElements => _runtimeElements;

        /// <summary>
        /// Host side: names an object (a game object or a component) of the view.
        /// </summary>
        public UiElement AddReference(string p_name, Object p_target)
        {
            _references.Add(new UiReference { Name = p_name, Target = p_target });
            return this;
        }

        /// <summary>
        /// Host side: the row template (made inactive) and the parent rows go under (by default the
        /// template's parent).
        /// </summary>
        public UiElement SetRowTemplate(RectTransform p_template, Transform p_parent = null)
        {
            _rowTemplate = p_template;
            _rowsParent = p_parent ?? p_template.parent;
            p_template.gameObject.SetActive(false);
            return this;
        }

        /// <summary>
        /// The named reference as T: the object itself, or its component T (or its game object); null
        /// with an error logged when missing.
        /// </summary>
        public T GetReference<T>(string p_name) where T : class
        {
            foreach (UiReference reference in _references)
            {
                if (reference.Name != p_name)
                {
                    continue;
                }

                switch (reference.Target)
                {
                    case T target:
                        return target;
                    case GameObject gameObject:
                        return gameObject.GetComponent<T>();
                    case Component component:
                        return component.gameObject as T ?? component.GetComponent<T>();
                }
            }

            Debug.LogError($"UiElement \"{gameObject.name}\" has no reference \"{p_name}\" of type {typeof(T).Name}.");
            return null;
        }

        public RectTransform AddRuntimeElement()
        {
            RectTransform element = Instantiate(_rowTemplate, _rowsParent);
            element.gameObject.SetActive(true);
            _runtimeElements.Add(element);
            return element;
        }

        /// <summary>
        /// Forgets the row and destroys it (at the end of the frame, as Destroy does).
        /// </summary>
        public void DestroyRuntimeElement(RectTransform p_element)
        {
            if (_runtimeElements.Remove(p_element))
            {
                Destroy(p_element.gameObject);
            }
        }

        public void DestroyAllRuntimeElements()
        {
            foreach (RectTransform element in _runtimeElements.ToArray())
            {
                DestroyRuntimeElement(element);
            }
        }
    }

    /// <summary>
    /// What a panel controller finds in its view: the root transform and the elements by index.
    /// </summary>
    public class PanelReferences
    {
        public PanelReferences(Transform p_panelTransform, IReadOnlyList<UiElement> p_panelElements)
        {
            PanelTransform = p_panelTransform;
            PanelElements = p_panelElements;
        }

        public Transform PanelTransform { get; }
        public IReadOnlyList<UiElement> PanelElements { get; }
    }

    /// <summary>
    /// A tooltip's root transform and its texts by reference name.
    /// </summary>
    public class TooltipReferences
    {
        public TooltipReferences(UiElement p_element)
        {
            Transform = p_element.Transform;
            foreach (UiReference reference in p_element.References)
            {
                TextMeshProUGUI text = reference.Target as TextMeshProUGUI ?? (reference.Target as GameObject)?.GetComponent<TextMeshProUGUI>();
                if (text != null)
                {
                    Texts[reference.Name] = text;
                }
            }
        }

        public Transform Transform { get; }
        public Dictionary<string, TextMeshProUGUI> Texts { get; } = new Dictionary<string, TextMeshProUGUI>();
    }
}

namespace ElleLia.Core.UI.Logic
{
    /// <summary>
    /// Raises OnEntered and OnExited when the pointer enters or leaves its object.
    /// </summary>
    public class PointerElement : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public event Action<PointerElement> OnEntered;
        public event Action<PointerElement> OnExited;

        public void OnPointerEnter(PointerEventData eventData) => OnEntered?.Invoke(this);
        public void OnPointerExit(PointerEventData eventData) => OnExited?.Invoke(this);
    }

    /// <summary>
    /// Shows and hides one tooltip view; it starts hidden.
    /// </summary>
    public class TooltipController
    {
        public TooltipController(UiElement p_element)
        {
            TooltipReferences = new TooltipReferences(p_element);
            HideTooltip();
        }

        public TooltipReferences TooltipReferences { get; }

        /// <summary>
        /// There is no mouse here, so the tooltip shows where it stands.
        /// </summary>
        public void ShowTooltipAndSnapToMouse() => TooltipReferences.Transform.gameObject.SetActive(true);

        public void HideTooltip() => TooltipReferences.Transform.gameObject.SetActive(false);
    }

    /// <summary>
    /// What a scheme passes to the controller it creates.
    /// </summary>
    public struct PanelControllerBaseData
    {
        public ISceneContainer SceneContainer;
        public PanelReferences PanelReferences;
        public IReadOnlyDictionary<string, TooltipController> Tooltips;
        public UIPanelsManager PanelsManager;
    }

    /// <summary>
    /// Asset that creates a panel's controller.
    /// </summary>
    public abstract class PanelControllerSchemeSO : ScriptableObject
    {
        public abstract PanelController CreatePanelController(ref PanelControllerBaseData p_baseData);
    }

    /// <summary>
    /// Runs a panel: showing calls PreActivationLogic, activates the view, then ActivationLogic; hiding
    /// calls DeactivationLogic, hides the tooltips and deactivates the view.
    /// </summary>
    public abstract class PanelController
    {
        private readonly UIPanelsManager _panelsManager;

        protected PanelController(ref PanelControllerBaseData p_baseData)
        {
            SceneContainer = p_baseData.SceneContainer;
            PanelReferences = p_baseData.PanelReferences;
            Tooltips = p_baseData.Tooltips ?? new Dictionary<string, TooltipController>();
            _panelsManager = p_baseData.PanelsManager;
        }

        public ISceneContainer SceneContainer { get; }
        public PanelReferences PanelReferences { get; }
        public IReadOnlyDictionary<string, TooltipController> Tooltips { get; }
        public bool IsActive { get; private set; }

        public virtual void OnStart() { }
        public virtual void OnDispose() { }
        public virtual void PreActivationLogic() { }
        public virtual void ActivationLogic() { }
        public virtual void DeactivationLogic() { }

        /// <summary>
        /// Toggles the panel.
        /// </summary>
        public void ShowHidePanel() => ShowHidePanel(!IsActive);

        /// <summary>
        /// Nothing happens when the panel already is in that state; there are no transitions to play
        /// here, so p_animate changes nothing.
        /// </summary>
        public void ShowHidePanel(bool p_show, bool p_animate = true)
        {
            if (p_show == IsActive)
            {
                return;
            }

            IsActive = p_show;
            if (p_show)
            {
                PreActivationLogic();
                PanelReferences.PanelTransform.gameObject.SetActive(true);
                ActivationLogic();
            }
            else
            {
                DeactivationLogic();
                foreach (TooltipController tooltip in Tooltips.Values)
                {
                    tooltip.HideTooltip();
                }

                PanelReferences.PanelTransform.gameObject.SetActive(false);
            }

            _panelsManager?.PanelToggled(this);
        }

        protected void SetCursorAvailability(bool p_available)
        {
            if (_panelsManager != null)
            {
                _panelsManager.IsCursorAvailable = p_available;
            }
        }
    }

    /// <summary>
    /// Scene manager of the panels: creates each from its scheme and view, starts them when the scene
    /// initializes, disposes them on teardown and knows which one is open.
    /// </summary>
    public class UIPanelsManager : LogicManager<ISceneContainer>, IInitializeElement, IDisposeElement
    {
        private readonly List<PanelController> _panels = new List<PanelController>();
        private bool _started;

        public UIPanelsManager(ISceneContainer p_container) : base(p_container)
        {
        }

        public IReadOnlyList<PanelController> Panels => _panels;
        public PanelController OpenPanel { get; private set; }
        public bool IsCursorAvailable { get; internal set; }

        /// <summary>
        /// Builds the panel on a hidden view; tooltips are keyed by their game object's name. A panel
        /// made after the scene started is started at once.
        /// </summary>
        public PanelController CreatePanel(PanelControllerSchemeSO p_scheme, GameObject p_view, IReadOnlyList<UiElement> p_elements, params UiElement[] p_tooltips)
        {
            var data = new PanelControllerBaseData
            {
                SceneContainer = Container,
                PanelReferences = new PanelReferences(p_view.transform, p_elements),
                Tooltips = p_tooltips.ToDictionary(x => x.gameObject.name, x => new TooltipController(x)),
                PanelsManager = this
            };
            p_view.SetActive(false);
            PanelController panel = p_scheme.CreatePanelController(ref data);
            _panels.Add(panel);
            if (_started)
            {
                panel.OnStart();
            }

            return panel;
        }

        public void InitializeElement()
        {
            if (_started)
            {
                return;
            }

            _started = true;
            foreach (PanelController panel in _panels.ToArray())
            {
                panel.OnStart();
            }
        }

        public void DisposeElement()
        {
            if (_started)
            {
                foreach (PanelController panel in _panels)
                {
                    panel.OnDispose();
                }
            }

            _started = false;
            _panels.Clear();
            OpenPanel = null;
        }

        internal void PanelToggled(PanelController p_panel)
        {
            OpenPanel = p_panel.IsActive ? p_panel : _panels.LastOrDefault(x => x.IsActive);
        }
    }
}
