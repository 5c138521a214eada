// Game module Construction: the row of a building upgrade with its cost and build button.
using ElleLia.VF.Breeding.Presentation;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.LargeResources.Data;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Construction.Presentation
{
    /// <summary>
    /// Shows one upgrade: name, cost (or the built text) and a build button usable while unbuilt and affordable, with its state images.
    /// </summary>
    public class ConstructionUpgradeUiController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _nameText;
        [SerializeField] private TextMeshProUGUI _costText;
        [SerializeField] private Button _buildButton;
        [SerializeField] private string _builtText = "Built";
        // Optional: the button's state images (available, bought, or unavailable while unaffordable).
        [SerializeField] private HusbandryUIUpgradeButtonController _upgradeButton;

        private ConstructionStageElement _element;
        private LargeResourcesDatabaseSO _resources;
        private IConstructionSceneManager _sceneManager;

        public ConstructionStageElement Element => _element;

        public void Initialize(ConstructionStageElement p_element, LargeResourcesDatabaseSO p_resources, IConstructionSceneManager p_sceneManager)
        {
            _element = p_element;
            _resources = p_resources;
            _sceneManager = p_sceneManager;
            _buildButton.onClick.AddListener(BuildClickedHandler);
            Refresh();
        }

        public void Dispose()
        {
            _buildButton.onClick.RemoveListener(BuildClickedHandler);
        }

        public void Refresh()
        {
            _nameText.text = _element.Definition.Name;
            // Cost as "Logs 5, Stone 2"; a resource missing from the database shows its ID.
            _costText.text = _element.IsBuilt
                ? _builtText
                : string.Join(", ", _element.Definition.Cost.Select(x =>
                    $"{(_resources != null ? _resources.GetElementByID(x.ResourceID.Value)?.Name : null) ?? x.ResourceID.Value.ToString()} {x.Amount}"));
            _buildButton.interactable = !_element.IsBuilt && _sceneManager != null && _sceneManager.CanAfford(_element);
            if (_upgradeButton == null)
                return;
            if (_element.IsBuilt)
                _upgradeButton.SetAsBought();
            else if (_buildButton.interactable)
                _upgradeButton.SetAsAvailable();
            else
                _upgradeButton.SetAsUnavailable();
        }

        private void BuildClickedHandler()
        {
            _sceneManager?.TryBuildUpgrade(_element);
            Refresh();
        }
    }
}
