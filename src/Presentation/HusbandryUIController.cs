/*
 * Builds the husbandry panel controller. After the base constructor has run, the constructor keeps
 * the audio data and localized labels it was given, and hooks the panel into the input manager. It
 * then resolves every view reference from the panel's element list. PanelReferences.PanelElements
 * is read by fixed index from 0 to 11, so it needs at least twelve elements in that order. Each
 * reference is looked up by its exact name, and the sorting and worker list controllers are taken
 * from their own list elements.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Extensions;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Breeding.Logic;
using ElleLia.VF.DateTime.Logic;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Logic;
using ElleLia.VF.Items.Presentation;
using ElleLia.VF.Settlement.Logic;
using System;
using TMPro;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Construction.Presentation;
using ElleLia.VF.Save.Logic;
using ElleLia.VF.Settlement.Presentation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.UI;
using Zenject;

namespace ElleLia.VF.Breeding.Presentation
{
    /// <summary>
    /// The husbandry panel's state: the managers it works with, its view references (looked up by
    /// element index and name) and the building it shows.
    /// </summary>
    public partial class HusbandryUIController
    {
        /// <summary>
        /// Scrollbar distance of one worker arrow click (the bar runs from 0 to 1).
        /// </summary>
        private const float SCROLLBAR_ARROW_RANGE = 0.1f;

        private readonly HusbandryUIAudio _audioData;
        /// <summary>
        /// Localized strings passed to the constructor, one for each tab or section label named by
        /// its parameter; they are only stored here.
        /// </summary>
        private readonly LocalizedString _breedingLocalizedLabel;
        private readonly LocalizedString _buildingLocalizedLabel;
        private readonly LocalizedString _workEfficiencyLocalizedLabel;
        private readonly LocalizedString _feedLocalizedLabel;
        private readonly LocalizedString _productionLocalizedLabel;
        /// <summary>
        /// Color of the list switch label that is not selected.
        /// </summary>
        private readonly Color _unselectedColor = Color.gray;
        private readonly Camera _currentCamera;
        /// <summary>
        /// Looked up once, by the key "Text (Tooltip)" in Tooltips.
        /// </summary>
        private readonly TooltipController _tooltip;

        // Scene managers, taken in the constructor; player and settler managers, taken in OnStart.
        private readonly IInputSceneManager _inputSceneManager;
        /// <summary>
        /// Taken once in the constructor and readonly; the three fields below are assigned later
        /// and so are not readonly.
        /// </summary>
        private readonly IStoragesManager _storagesManager;
        private IInventoryObjectManager _inventoryPlayerManager;
        private IInteractionPlayerManager _interactionPlayerManager;
        private ISettlersSceneManager _settlersSceneManager;

        /// <summary>
        /// The building whose plate opened the panel.
        /// </summary>
        private IHusbandryObjectManager _husbandryObjectManager;

        // Element 0: tabs.
        private readonly TextMeshProUGUI _husbandryTabText;
        /// <summary>
        /// The tab buttons reuse the worker board's tab button controller.
        /// </summary>
        private readonly WorkerBoardTabButtonController _tabBreedingBtn;
        private readonly WorkerBoardTabButtonController _tabBuildingBtn;
        private readonly CanvasGroup _breedingTab;
        private readonly CanvasGroup _buildingTab;

        // Element 1: breeding tab header and the switch between the animals and buy lists.
        private readonly TextMeshProUGUI _husbandryNameText;
        private readonly Image _animalsAmountIcon;
        private readonly TextMeshProUGUI _animalsAmountText;
        private readonly TextMeshProUGUI _silverAmountText;
        private readonly Button _availableAnimalsButton;
        private readonly Button _purchaseAnimalsButton;
        private readonly TextMeshProUGUI _availableText;
        private readonly TextMeshProUGUI _purchaseText;
        private readonly CanvasGroup _availableGroup;
        private readonly CanvasGroup _purchaseGroup;
        private readonly CanvasGroup _availableGroupScroll;
        /// <summary>
        /// Each list has its own pair of canvas groups, one for the group and one for its scroll
        /// area.
        /// </summary>
        private readonly CanvasGroup _purchaseGroupScroll;

        // Elements 2 to 6: breeding tab lists.
        private readonly UiElement _animalListContainer;
        /// <summary>
        /// Each list's sorting controller sits on its container under the reference name
        /// "Sorting_Controller".
        /// </summary>
        private readonly HusbandryUIAnimalListSortingController _animalListSortingController;
        private readonly UiElement _buyListContainer;
        private readonly HusbandryUIBuyListSortingController _buyListSortingController;
        private readonly UiElement _summaryContainer;
        private readonly UiElement _productionHeaderContainer;
        /// <summary>
        /// Kept as a plain GameObject rather than a component, taken from the production header
        /// element.
        /// </summary>
        private readonly GameObject _productionGroup;
        private readonly UiElement _productionsContainer;

        // Element 7: building tab header; elements 8 to 11: worker lists and upgrades.
        private readonly TextMeshProUGUI _workEfficiencyText;
        private readonly TextMeshProUGUI _employedWorkersAmount;
        private readonly TextMeshProUGUI _emptyUpgradeListInfo;
        /// <summary>
        /// Scrollbar paired with the up and down arrow buttons below it.
        /// </summary>
        private readonly Scrollbar _workersScrollbar;
        private readonly Button _workersUpNavigationArrow;
        private readonly Button _workersDownNavigationArrow;
        private readonly UiElement _unemployedWorkersList;
        /// <summary>
        /// The three worker lists share one controller type, each found under "List_Controller" on
        /// its own list element.
        /// </summary>
        private readonly WorkerBoardListUIController _unemployedListUIController;
        private readonly UiElement _employedElsewhereWorkersList;
        private readonly WorkerBoardListUIController _employedElsewhereListUIController;
        private readonly UiElement _employedHereWorkersList;
        private readonly WorkerBoardListUIController _employedHereListUIController;
        /// <summary>
        /// Kept as the whole element rather than a single reference inside it.
        /// </summary>
        private readonly UiElement _upgradesElement;

        /// <summary>
        /// Tooltips, SceneContainer, PanelReferences and IsActive are used here once the base
        /// constructor has run with p_baseData, which is passed by reference.
        /// </summary>
        public HusbandryUIController(ref PanelControllerBaseData p_baseData, HusbandryUIAudio p_audioData,
            LocalizedString p_breedingTabLabel, LocalizedString p_buildingTabLabel, LocalizedString p_workEfficiencyLabel,
            LocalizedString p_feedLabel, LocalizedString p_productionLabel) : base(ref p_baseData)
        {
            _audioData = p_audioData;
            _breedingLocalizedLabel = p_breedingTabLabel;
            _buildingLocalizedLabel = p_buildingTabLabel;
            _workEfficiencyLocalizedLabel = p_workEfficiencyLabel;
            _feedLocalizedLabel = p_feedLabel;
            _productionLocalizedLabel = p_productionLabel;
            // Sounds are posted on the camera, so it must exist before the panel is created.
            _currentCamera = Camera.main;
            _tooltip = Tooltips["Text (Tooltip)"];

            _inputSceneManager = SceneContainer.GetElement<IInputSceneManager>(true);
            // The handler returns IsActive at each query, so the input manager sees the panel's
            // current state, not its state at construction.
            _inputSceneManager.EnableUiInput += () => IsActive;
            _storagesManager = SceneContainer.GetElement<IStoragesManager>(true);

            // Every GetReference call matches by exact name, so renaming a reference in the panel
            // requires changing its string here.
            UiElement tabs = PanelReferences.PanelElements[0];
            _husbandryTabText = tabs.GetReference<TextMeshProUGUI>("Tab_Text");
            _tabBreedingBtn = tabs.GetReference<WorkerBoardTabButtonController>("Breeding_Tab_Button");
            _tabBuildingBtn = tabs.GetReference<WorkerBoardTabButtonController>("Building_Tab_Button");
            _breedingTab = tabs.GetReference<CanvasGroup>("Breeding_Tab");
            _buildingTab = tabs.GetReference<CanvasGroup>("Building_Tab");

            UiElement breeding = PanelReferences.PanelElements[1];
            _husbandryNameText = breeding.GetReference<TextMeshProUGUI>("Husbandry_Name_Text");
            _animalsAmountIcon = breeding.GetReference<Image>("Animals_Amount_Icon");
            _animalsAmountText = breeding.GetReference<TextMeshProUGUI>("Animals_Amount_Text");
            _silverAmountText = breeding.GetReference<TextMeshProUGUI>("Silver_Amount_Text");
            _availableAnimalsButton = breeding.GetReference<Button>("Available_Animals_Button");
            _purchaseAnimalsButton = breeding.GetReference<Button>("Purchase_Animals_Button");
            _availableText = breeding.GetReference<TextMeshProUGUI>("Available_Text");
            _purchaseText = breeding.GetReference<TextMeshProUGUI>("Purchase_Text");
            _availableGroup = breeding.GetReference<CanvasGroup>("Available_Group");
            _purchaseGroup = breeding.GetReference<CanvasGroup>("Purchase_Group");
            _availableGroupScroll = breeding.GetReference<CanvasGroup>("Available_Group_Scroll");
            _purchaseGroupScroll = breeding.GetReference<CanvasGroup>("Purchase_Group_Scroll");

            // List containers are stored whole; only their sorting controllers are taken from them
            // by reference.
            _animalListContainer = PanelReferences.PanelElements[2];
            _animalListSortingController = _animalListContainer.GetReference<HusbandryUIAnimalListSortingController>("Sorting_Controller");
            _buyListContainer = PanelReferences.PanelElements[3];
            _buyListSortingController = _buyListContainer.GetReference<HusbandryUIBuyListSortingController>("Sorting_Controller");
            _summaryContainer = PanelReferences.PanelElements[4];
            _productionHeaderContainer = PanelReferences.PanelElements[5];
            _productionGroup = _productionHeaderContainer.GetReference<GameObject>("Production_Group");
            _productionsContainer = PanelReferences.PanelElements[6];

            UiElement building = PanelReferences.PanelElements[7];
            _workEfficiencyText = building.GetReference<TextMeshProUGUI>("Work_Efficiency_Text");
            _employedWorkersAmount = building.GetReference<TextMeshProUGUI>("Employed_Workers_Amount_Text");
            _emptyUpgradeListInfo = building.GetReference<TextMeshProUGUI>("Empty_Upgrade_List_Info");
            _workersScrollbar = building.GetReference<Scrollbar>("Workers_Scrollbar");
            _workersUpNavigationArrow = building.GetReference<Button>("Workers_Up_Arrow");
            _workersDownNavigationArrow = building.GetReference<Button>("Workers_Down_Arrow");

            _unemployedWorkersList = PanelReferences.PanelElements[8];
            _unemployedListUIController = _unemployedWorkersList.GetReference<WorkerBoardListUIController>("List_Controller");
            _employedElsewhereWorkersList = PanelReferences.PanelElements[9];
            _employedElsewhereListUIController = _employedElsewhereWorkersList.GetReference<WorkerBoardListUIController>("List_Controller");
            _employedHereWorkersList = PanelReferences.PanelElements[10];
            _employedHereListUIController = _employedHereWorkersList.GetReference<WorkerBoardListUIController>("List_Controller");
            _upgradesElement = PanelReferences.PanelElements[11];
        }
    }
}
