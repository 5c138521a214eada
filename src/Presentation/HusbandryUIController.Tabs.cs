/*
 * Drives the husbandry panel, which opens when the player interacts with a husbandry plate. The
 * panel has a breeding tab (owned animals, buyable animals, stock summary, feed and production
 * figures) and a building tab (worker lists and upgrades). OnStart resolves the player and scene
 * managers and listens for interactions. InteractionStartedHandler stores the plate's husbandry in
 * _husbandryObjectManager, and every later method reads that field. Activation subscribes to
 * animal, inventory, feeder and button events and opens the breeding tab; deactivation undoes
 * those subscriptions. Animal, feed and inventory events rebuild or refresh the rows in place, so
 * the panel tracks changes while it is open.
 */
using ElleLia.Utility;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Breeding.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Construction.Logic;
using ElleLia.VF.Construction.Presentation;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Logic;
using ElleLia.VF.Items.Presentation;
using ElleLia.VF.LargeResources.Data;
using ElleLia.VF.Settlement.Logic;
using ElleLia.VF.Settlement.Presentation;
using ElleLia.VF.Settlement.Data;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Logic;
using UnityEngine.UI;
using UnityEngine.Localization;

namespace ElleLia.VF.Breeding.Presentation
{
    public partial class HusbandryUIController : PanelController
    {
        #region Lifecycle Logic
        /// <summary>
        /// Subscriptions made here last for the whole life of the panel, not one activation, so a
        /// plate interaction can open the panel while it is hidden; OnDispose removes them.
        /// </summary>
        public override void OnStart()
        {
            _inventoryPlayerManager =
                SceneContainer.Project.Player.GetElement<IInventoryObjectManager>();
            _interactionPlayerManager =
                SceneContainer.Project.Player.GetElement<IInteractionPlayerManager>();
            _settlersSceneManager = SceneContainer.GetElement<ISettlersSceneManager>();

            _interactionPlayerManager.OnStartInteraction += InteractionStartedHandler;

            // These listeners are method groups, so OnDispose can remove each one by itself with
            // RemoveListener, unlike the lambdas added in SubscribeEvents.
            _workersUpNavigationArrow.onClick.AddListener(ScrollUpWorkers);
            _workersDownNavigationArrow.onClick.AddListener(ScrollDownWorkers);
        }

        public override void OnDispose()
        {
            _interactionPlayerManager.OnStartInteraction -= InteractionStartedHandler;

            _workersUpNavigationArrow.onClick.RemoveListener(ScrollUpWorkers);
            _workersDownNavigationArrow.onClick.RemoveListener(ScrollDownWorkers);
        }

        /// <summary>
        /// Efficiency is written before activation so the building-tab label already shows the
        /// current husbandry's value when the panel appears.
        /// </summary>
        public override void PreActivationLogic()
        {
            base.PreActivationLogic();

            RefreshWorkerEfficiency();
        }

        /// <summary>
        /// The order matters: upgrades and subscriptions must be set up before SelectBreedingTab
        /// builds the rows. The breeding tab opens without its click sound because no button was
        /// pressed.
        /// </summary>
        public override void ActivationLogic()
        {
            base.ActivationLogic();

            ActivateCursorAndInputScheme();
            SetupUpgrades();
            SubscribeEvents();
            SelectBreedingTab(false);
        }

        private void ActivateCursorAndInputScheme()
        {
            SetCursorAvailability(true);
        }

        /// <summary>
        /// Every subscription here needs a matching removal in UnsubscribeEvents. Otherwise each
        /// reopening adds another handler and clicks fire more than once.
        /// </summary>
        private void SubscribeEvents()
        {
            _inputSceneManager.UiInputLayout.ClosePanel.OnPerformed += EscapeButtonClickedHandler;

            _husbandryObjectManager.OnAnimalCreated += AnimalCreatedHandler;
            _husbandryObjectManager.OnAnimalRemoved += AnimalRemovedHandler;
            _husbandryObjectManager.Chest.Inventory.OnInventoryUpdate += UpdateSummary;

            // These listeners are anonymous lambdas. No delegate reference is kept to remove them
            // one by one, so UnsubscribeEvents clears these buttons with RemoveAllListeners.
            _tabBreedingBtn.Button.onClick.AddListener(() => SelectBreedingTab(true));
            _tabBuildingBtn.Button.onClick.AddListener(SelectBuildingTab);

            _availableAnimalsButton.onClick.AddListener(() => ActivateAnimalsList(true));
            _purchaseAnimalsButton.onClick.AddListener(() => ActivateBuyList(true));

            _unemployedListUIController.ToggleArrow.onClick.AddListener(() =>
            {
                _unemployedListUIController.ToggleContent();
                PlayListToggleSFX();
            });

            _employedElsewhereListUIController.ToggleArrow.onClick.AddListener(() =>
            {
                _employedElsewhereListUIController.ToggleContent();
                PlayListToggleSFX();
            });

            _employedHereListUIController.ToggleArrow.onClick.AddListener(() =>
            {
                _employedHereListUIController.ToggleContent();
                PlayListToggleSFX();
            });

            // Apiaries can have no feeder, so the feed event is only hooked when one exists;
            // UnsubscribeEvents applies the same check.
            if (_husbandryObjectManager.Feeder != null)
            {
                _husbandryObjectManager.Feeder.OnFeedValueChanged += FeedValueChangedHandler;
            }
        }

        private void PlayListToggleSFX()
        {
            _audioData.ToggleListButtonSFX?.Post(_currentCamera.gameObject);
        }

        /// <summary>
        /// Input and button listeners are removed first. The husbandry-specific steps are skipped
        /// when no husbandry has been set, because they would dereference a null manager.
        /// </summary>
        public override void DeactivationLogic()
        {
            base.DeactivationLogic();

            DeactivateCursorAndInputScheme();
            UnsubscribeEvents();

            if (_husbandryObjectManager == null)
            {
                return;
            }

            // Ends the plate interaction that opened the panel, if one is still running, so
            // closing the panel also ends that interaction.
            _interactionPlayerManager.CurrentInteraction?.FinishInteraction();
        }

        private void DeactivateCursorAndInputScheme()
        {
            SetCursorAvailability(false);
        }

        /// <summary>
        /// Removes the lambdas added in SubscribeEvents by clearing each button's whole listener
        /// list. Any other listener on these buttons is dropped too.
        /// </summary>
        private void UnsubscribeEvents()
        {
            _inputSceneManager.UiInputLayout.ClosePanel.OnPerformed -= EscapeButtonClickedHandler;

            _tabBreedingBtn.Button.onClick.RemoveAllListeners();
            _tabBuildingBtn.Button.onClick.RemoveAllListeners();

            _availableAnimalsButton.onClick.RemoveAllListeners();
            _purchaseAnimalsButton.onClick.RemoveAllListeners();

            _unemployedListUIController.ToggleArrow.onClick.RemoveAllListeners();
            _employedElsewhereListUIController.ToggleArrow.onClick.RemoveAllListeners();
            _employedHereListUIController.ToggleArrow.onClick.RemoveAllListeners();

            // The manager events are only detached when a husbandry exists; the button listeners
            // above are cleared either way.
            if (_husbandryObjectManager == null)
            {
                return;
            }

            _husbandryObjectManager.OnAnimalCreated -= AnimalCreatedHandler;
            _husbandryObjectManager.OnAnimalRemoved -= AnimalRemovedHandler;
            _husbandryObjectManager.Chest.Inventory.OnInventoryUpdate -= UpdateSummary;

            if (_husbandryObjectManager.Feeder != null)
            {
                _husbandryObjectManager.Feeder.OnFeedValueChanged -= FeedValueChangedHandler;
            }
        }

        #endregion

        #region Tabs

        /// <summary>
        /// Always plays the tab sound because this is only reached from the tab button click. Alpha
        /// and blocksRaycasts are switched together so the hidden tab is invisible and also cannot
        /// receive clicks.
        /// </summary>
        private void SelectBuildingTab()
        {
            _audioData.TabButtonSFX?.Post(_currentCamera.gameObject);

            _breedingTab.alpha = 0;
            _breedingTab.blocksRaycasts = false;
            _buildingTab.alpha = 1;
            _buildingTab.blocksRaycasts = true;

            _husbandryTabText.text = _buildingLocalizedLabel.GetLocalizedString();
            ToggleButtonSelection(_tabBuildingBtn);

            LoadBuildingTab();
        }

        /// <summary>
        /// p_playSFX is false when activation opens this tab and true when the tab button is
        /// clicked. After the switch the breeding content is rebuilt, not just shown again.
        /// </summary>
        private void SelectBreedingTab(bool p_playSFX)
        {
            if (p_playSFX)
            {
                _audioData.TabButtonSFX?.Post(_currentCamera.gameObject);
            }

            _breedingTab.alpha = 1;
            _breedingTab.blocksRaycasts = true;
            _buildingTab.alpha = 0;
            _buildingTab.blocksRaycasts = false;

            _husbandryTabText.text = _breedingLocalizedLabel.GetLocalizedString();
            ToggleButtonSelection(_tabBreedingBtn);

            LoadBreedingTab(false);
        }

        /// <summary>
        /// Both tab buttons get the chosen button, so each one can decide whether it is the
        /// selected one; the other is shown as unselected.
        /// </summary>
        private void ToggleButtonSelection(WorkerBoardTabButtonController p_buttonController)
        {
            _tabBuildingBtn.SelectButton(p_buttonController);
            _tabBreedingBtn.SelectButton(p_buttonController);
        }

        #endregion

        #region Breeding Tab

        /// <summary>
        /// The cast of Config requires a HusbandryConfigSO; any other config type throws
        /// InvalidCastException.
        /// </summary>
        private void LoadBreedingTab(bool p_playSFX)
        {
            _husbandryNameText.text = _husbandryObjectManager.Construction.Blueprint.Name;

            _animalsAmountIcon.sprite = ((HusbandryConfigSO) _husbandryObjectManager.Config).AmountIcon;
            UpdateAnimalsAmount();

            // Both lists are rebuilt, and because ActivateAnimalsList runs last, the owned-animals
            // group is the one left visible. The buy list's sound flag is passed on, while the
            // animals list never plays one here.
            ActivateBuyList(p_playSFX);
            ActivateAnimalsList(false);

            ActivateProductionHeader();
            ActivateProductions();
        }

        /// <summary>
        /// Updates counts, currency and production figures and re-sorts the existing rows. It does
        /// not rebuild the animal or buy rows, so a row's own values stay as they were when it was
        /// created.
        /// </summary>
        private void RefreshElements()
        {
            UpdateAnimalsAmount();
            UpdateSilverAmountText();
            ActivateProductionHeader();
            ActivateProductions();
            _animalListSortingController.UpdateSlotsWithCurrentSorting();
            _buyListSortingController.UpdateSlotsWithCurrentSorting();
        }

        /// <summary>
        /// The new value is clamped to 0–1, the scrollbar's value range, so repeated clicks at an
        /// end leave the value at that end.
        /// </summary>
        private void ScrollUpWorkers()
        {
            _audioData.ScrollbarButtonSFX?.Post(_currentCamera.gameObject);

            _workersScrollbar.value = Mathf.Clamp(
                _workersScrollbar.value + SCROLLBAR_ARROW_RANGE, 
                0f, 
                1f);
        }

        private void ScrollDownWorkers()
        {
            _audioData.ScrollbarButtonSFX?.Post(_currentCamera.gameObject);

            _workersScrollbar.value = Mathf.Clamp(
                _workersScrollbar.value - SCROLLBAR_ARROW_RANGE, 
                0f, 
                1f);
        }

        #region Available Animals List

        /// <summary>
        /// Shows the owned-animals group and its scroll area and hides the purchase ones; alpha and
        /// blocksRaycasts move together. The text colours are set the opposite way to
        /// ActivateBuyList.
        /// </summary>
        private void ActivateAnimalsList(bool p_playSFX)
        {
            if (p_playSFX)
            {
                _audioData.SelectButtonSFX?.Post(_currentCamera.gameObject);
            }

            _availableGroup.alpha = 1;
            _purchaseGroup.alpha = 0;
            _availableGroup.blocksRaycasts = true;
            _purchaseGroup.blocksRaycasts = false;
            _availableGroupScroll.alpha = 1;
            _purchaseGroupScroll.alpha = 0;
            _availableGroupScroll.blocksRaycasts = true;
            _purchaseGroupScroll.blocksRaycasts = false;
            _purchaseText.color = Color.white;
            _availableText.color = _unselectedColor;

            // Old rows are destroyed before rebuilding, so calling this again does not duplicate
            // animals. Sorting is then reset to ascending by name.
            _animalListContainer.DestroyAllRuntimeElements();

            foreach (IAnimalObjectManager animalManager in _husbandryObjectManager.Animals)
            {
                AddElementToAnimalsList(animalManager);
            }

            _animalListSortingController.InitializeSortingLabels(_animalListContainer, _audioData);
            _animalListSortingController.SetSorting(AnimalSortingType.Name, true, false);

            UpdateSilverAmountText();
            UpdateSummary();
        }

        /// <summary>
        /// Each row's sell and slaughter listeners capture the animal they were built for. That
        /// lets the clicks act on the right animal even after the list is re-sorted.
        /// </summary>
        private void AddElementToAnimalsList(IAnimalObjectManager p_animalObjectManager)
        {
            HusbandryUIAnimalsListItem component = _animalListContainer
                .AddRuntimeElement().GetComponent<HusbandryUIAnimalsListItem>();

            component.UpdateValues(p_animalObjectManager);
            component.SellButton.onClick.AddListener(() => ClickedSellButtonHandler(p_animalObjectManager));
            component.SlaughterButton.onClick.AddListener(() => ClickedSlaughterButtonHandler(p_animalObjectManager));

            SetupElementSilverTooltip(component, p_animalObjectManager);
            SetupElementResourcesTooltip(component, p_animalObjectManager);
        }

        /// <summary>
        /// The sell value is read when the pointer enters, not when the row is built, so the
        /// tooltip shows the scheme's value at hover time.
        /// </summary>
        private void SetupElementSilverTooltip(HusbandryUIAnimalsListItem p_component, IAnimalObjectManager p_animalManager)
        {
            TooltipController tooltip = Tooltips["Text (Tooltip)"];

            p_component.SellPointerElement.OnEntered += _ =>
            {
                tooltip.TooltipReferences.Texts["Text"].text = $"{p_animalManager.Data.Scheme.SellValue}";
                tooltip.ShowTooltipAndSnapToMouse();
            };

            p_component.SellPointerElement.OnExited += _ =>
            {
                tooltip.HideTooltip();
            };
        }

        /// <summary>
        /// The item list is cleared and refilled on every hover, so each row's tooltip lists only
        /// its own animal's non-renewable resources with amount, icon and name.
        /// </summary>
        private void SetupElementResourcesTooltip(HusbandryUIAnimalsListItem p_component, IAnimalObjectManager p_animalManager)
        {
            TooltipController tooltip = Tooltips["Items_List (Tooltip)"];
            ItemsListTooltip itemsTooltip = tooltip.TooltipReferences.Transform.GetComponent<ItemsListTooltip>();

            p_component.SlaughterPointerElement.OnEntered += _ =>
            {
                itemsTooltip.RemoveElements();
                foreach (ItemReference resource in p_animalManager.Data.Scheme.NonRenewableResources)
                {
                    ItemSchemeSO itemScheme = resource.ItemScheme;
                    itemsTooltip.CreateElement().SetTexts(
                        $"{resource.GetAmount()}",
                        itemScheme.Data.Icon,
                        itemScheme.Data.Name);
                }

                tooltip.ShowTooltipAndSnapToMouse();
            };

            p_component.SlaughterPointerElement.OnExited += _ =>
            {
                tooltip.HideTooltip();
            };
        }

        /// <summary>
        /// Finds the row by comparing each row's AnimalObjectManager reference. It stops at the
        /// first match, so at most one row is removed and the loop does not go on over
        /// RuntimeElements after the destroy. No match leaves the list as it was.
        /// </summary>
        private void RemoveElementFromAnimalsList(IAnimalObjectManager p_animalObjectManager)
        {
            foreach (RectTransform element 
                     in _animalListContainer.RuntimeElements)
            {
                if (element.GetComponent<HusbandryUIAnimalsListItem>()
                        .AnimalObjectManager != p_animalObjectManager)
                {
                    continue;
                }

                _animalListContainer.DestroyRuntimeElement(element);
                return;
            }
        }

        #endregion

        #region Buy Animals List

        /// <summary>
        /// Shows owned count over limit, e.g. 4 animals with a limit of 10 gives "4/10".
        /// </summary>
        private void UpdateAnimalsAmount()
        {
            _animalsAmountText.text =
                $"{_husbandryObjectManager.Animals.Count}/{_husbandryObjectManager.AnimalsLimit}";
        }

        /// <summary>
        /// The as-cast requires the current husbandry to be a HusbandryObjectManager; any other
        /// implementation leaves a null reference, and reading Config then throws.
        /// </summary>
        private void ActivateBuyList(bool p_playSFX)
        {
            if (p_playSFX)
            {
                _audioData.SelectButtonSFX?.Post(_currentCamera.gameObject);
            }

            _availableGroup.alpha = 0;
            _purchaseGroup.alpha = 1;
            _availableGroup.blocksRaycasts = false;
            _purchaseGroup.blocksRaycasts = true;
            _availableGroupScroll.alpha = 0;
            _purchaseGroupScroll.alpha = 1;
            _availableGroupScroll.blocksRaycasts = false;
            _purchaseGroupScroll.blocksRaycasts = true;
            _purchaseText.color = _unselectedColor;
            _availableText.color = Color.white;
            
            _buyListContainer.DestroyAllRuntimeElements();

            AnimalSchemeSO[] purchasableAnimals =
                (_husbandryObjectManager as HusbandryObjectManager).Config.PurcharseAnimals;
            // One buy row is built for each entry in the config's purchasable list, in array
            // order, before sorting by name.
            for (int index = 0; index < purchasableAnimals.Length; index++)
            {
                AnimalSchemeSO scheme = purchasableAnimals[index];
                HusbandryUIBuyListItem component = _buyListContainer
                    .AddRuntimeElement().GetComponent<HusbandryUIBuyListItem>();

                component.UpdateValues(scheme);
                // scheme is declared inside the loop body, so each button's lambda captures its
                // own entry, not the last one.
                component.BuyButton.onClick.AddListener(() => ClickedBuyButtonHandler(scheme));
            }

            _buyListSortingController.InitializeSortingLabels(_buyListContainer, _audioData);
            _buyListSortingController.SetSorting(AnimalSortingType.Name, true, false);

            UpdateSilverAmountText();
            UpdateSummary();
        }

        /// <summary>
        /// Reads the player's currency fresh each time, so it is called again after anything that
        /// can change it.
        /// </summary>
        private void UpdateSilverAmountText()
        {
            _silverAmountText.text = _inventoryPlayerManager.GetCurrencyAmount().ToString();
        }

        #endregion

        #region Summary

        /// <summary>
        /// The summary is rebuilt completely on each call. It is hooked to the chest's
        /// OnInventoryUpdate, so chest changes rebuild it while the panel is open. It first lists
        /// each purchasable animal with its owned count, then each configured summary item.
        /// </summary>
        private void UpdateSummary()
        {
            _summaryContainer.DestroyAllRuntimeElements();

            HusbandryObjectManager manager = _husbandryObjectManager as HusbandryObjectManager;
            AnimalSchemeSO[] purchasableAnimals = manager.Config.PurcharseAnimals;
            for (int index = 0; index < purchasableAnimals.Length; index++)
            {
                AnimalSchemeSO scheme = purchasableAnimals[index];
                HusbandryUISummaryItemController item = _summaryContainer
                    .AddRuntimeElement().GetComponent<HusbandryUISummaryItemController>();

                item.UpdateValues(scheme.Icon, _husbandryObjectManager.GetAnimalsCount(scheme));
                item.PointerElement.OnEntered += _ =>
                {
                    _tooltip.TooltipReferences.Texts["Text"].text = scheme.Name ?? "";
                    _tooltip.ShowTooltipAndSnapToMouse();
                };
                item.PointerElement.OnExited += PointerElementExitedHandler;
            }

            ItemSchemeSO[] summaryItems = manager.Config.SummaryItems;
            for (int index = 0; index < summaryItems.Length; index++)
            {
                ItemSchemeSO item = summaryItems[index];
                HusbandryUISummaryItemController itemElement = _summaryContainer
                    .AddRuntimeElement().GetComponent<HusbandryUISummaryItemController>();

                // An item's total is its storage stack plus its amount in the husbandry chest. A
                // missing stack counts as zero: e.g. stack 12 and chest 5 show 17, and no stack
                // with chest 5 shows 5.
                ItemStack stack = _storagesManager.GetStack(item);
                int chestAmount = _husbandryObjectManager.Chest.Inventory.GetItemAmount(item);
                itemElement.UpdateValues(item.Data.Icon, (stack?.Amount ?? 0) + chestAmount);
                itemElement.PointerElement.OnEntered += _ =>
                {
                    _tooltip.TooltipReferences.Texts["Text"].text = item.Data.Name ?? "";
                    _tooltip.ShowTooltipAndSnapToMouse();
                };
                itemElement.PointerElement.OnExited += PointerElementExitedHandler;
            }
        }

        #endregion
        #region Production

        /// <summary>
        /// Apiaries get an empty header. Every other husbandry must have a feeder, because its feed
        /// item and amounts are read here without a null check.
        /// </summary>
        private void ActivateProductionHeader()
        {
            _productionHeaderContainer.DestroyAllRuntimeElements();

            if (_husbandryObjectManager is ApiaryObjectManager)
            {
                return;
            }

            Sprite feedIcon = _husbandryObjectManager.Feeder.Data.FeedItem
                .ItemReference.ItemScheme.Data.Icon;
            ItemStack stack = _husbandryObjectManager.Chest.Inventory.GetStack(
                _husbandryObjectManager.Feeder.Data.FeedItem.ItemReference);
            int feederAmount = _husbandryObjectManager.Feeder.CurrentAmount;
            int chestAmount = stack == null ? 0 : stack.Amount;
            int feedAmountNeeded = _husbandryObjectManager.GetRequiredFeedAmount();
            // The first feed entry is the stored form, feeder amount then chest amount. For
            // example, 12 in the feeder and 30 in the chest shows "12 (30)" in white.
            AddElementToHeaderContainer(
                feedIcon, 
                new[] { feederAmount, chestAmount },
                Color.white,
                true);
            // Passing the required amount twice makes AddElementToHeaderContainer print a single
            // red number, e.g. {8, 8} gives "8".
            AddElementToHeaderContainer(
                feedIcon, 
                new[] { feedAmountNeeded, feedAmountNeeded },
                Color.red,
                false);

            // Each renewable resource gets a green entry, and its int[] is shown as a two-value
            // range.
            foreach (KeyValuePair<ItemSchemeSO, int[]> element in _husbandryObjectManager.GetRenewableResources())
            {
                AddElementToHeaderContainer(
                    element.Key.Data.Icon,
                    element.Value,
                    Color.green,
                    false);
            }

            // Only marks the production group for rebuild, while each entry above is rebuilt at
            // once. The outer layout catches up when Unity next processes layout.
            LayoutRebuilder.MarkLayoutForRebuild(_productionGroup.transform as RectTransform);
        }

        /// <summary>
        /// p_amountRange needs at least two values. Stored amounts print as "first (second)".
        /// Otherwise equal values print once and unequal ones as "first-second", e.g. {3, 5} gives
        /// "3-5" and {4, 4} gives "4".
        /// </summary>
        private void AddElementToHeaderContainer(
            Sprite p_icon, 
            int[] p_amountRange, 
            Color p_color,
            bool p_isStoredAmount)
        {
            RectTransform rect = _productionHeaderContainer
                .AddRuntimeElement();
            rect.GetComponentInChildren<Image>().sprite = p_icon;
            rect.GetComponentInChildren<TextMeshProUGUI>().color = p_color;
            if (!p_isStoredAmount)
            {
                rect.GetComponentInChildren<TextMeshProUGUI>().text = p_amountRange[0] == p_amountRange[1]
                    ? $"{p_amountRange[0]}"
                    : $"{p_amountRange[0]}-{p_amountRange[1]}";
            }
            else
            {
                rect.GetComponentInChildren<TextMeshProUGUI>().text = $"{p_amountRange[0]} ({p_amountRange[1]})";
            }
            LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        }


        /// <summary>
        /// Apiaries get a single summary row. Other husbandries get two rows, male then female,
        /// each pairing the young and adult scheme.
        /// </summary>
        private void ActivateProductions()
        {
            _productionsContainer.DestroyAllRuntimeElements();

            HusbandryObjectManager manager = _husbandryObjectManager as HusbandryObjectManager;
            if (manager is ApiaryObjectManager)
            {
                AddApiaryElementToProductionsContainers();
                return;
            }

            HusbandryProductionScheme male = manager.Config.MaleProductionScheme;
            AddElementToProductionsContainer(male.YoungScheme, male.AdultScheme);

            HusbandryProductionScheme female = manager.Config.FemaleProductionScheme;
            AddElementToProductionsContainer(female.YoungScheme, female.AdultScheme);
        }

        /// <summary>
        /// Feed shown is the per-animal FeedAmount times the head count. For example, FeedAmount 2
        /// with 5 young animals shows 10.
        /// </summary>
        private void AddElementToProductionsContainer(
            AnimalSchemeSO p_youngScheme,
            AnimalSchemeSO p_adultScheme)
        {
            HusbandryUIAnimalProduction component = _productionsContainer
                .AddRuntimeElement().GetComponent<HusbandryUIAnimalProduction>();

            InspectorItem feedItem = _husbandryObjectManager.Feeder.Data.FeedItem;
            int youngCount = _husbandryObjectManager.GetAnimalsCount(p_youngScheme);
            component.UpdateYoungValues(
                p_youngScheme.Icon, 
                youngCount, 
                feedItem.ItemReference.ItemScheme.Data.Icon,
                p_youngScheme.FeedAmount * youngCount);

            int adultCount = _husbandryObjectManager.GetAnimalsCount(p_adultScheme);
            component.UpdateAdultValues(
                p_adultScheme.Icon, 
                adultCount,
                feedItem.ItemReference.ItemScheme.Data.Icon,
                p_adultScheme.FeedAmount * adultCount);

            component.UpdateResourcesValues(p_adultScheme.RenewableResources, adultCount);

            TextMeshProUGUI tooltipLabel = _tooltip.TooltipReferences.Texts["Text"];
            component.YoungFeedItem.PointerElement.OnEntered += _ =>
            {
                tooltipLabel.text = $"{_feedLocalizedLabel.GetLocalizedString()}: {feedItem.ItemReference.ItemScheme.Data.Name}";
                _tooltip.ShowTooltipAndSnapToMouse();
            };
            component.AdultFeedItem.PointerElement.OnEntered += _ =>
            {
                tooltipLabel.text = $"{_feedLocalizedLabel.GetLocalizedString()}: {feedItem.ItemReference.ItemScheme.Data.Name}";
                _tooltip.ShowTooltipAndSnapToMouse();
            };

            component.YoungItem.PointerElement.OnEntered += _ =>
            {
                tooltipLabel.text = p_youngScheme.Name ?? "";
                _tooltip.ShowTooltipAndSnapToMouse();
            };
            component.AdultItem.PointerElement.OnEntered += _ =>
            {
                tooltipLabel.text = p_adultScheme.Name ?? "";
                _tooltip.ShowTooltipAndSnapToMouse();
            };
            // ResourcesItems is indexed in step with RenewableResources, so the component must
            // hold at least as many items as the adult scheme has renewable resources. resource is
            // declared per iteration, so each tooltip names its own item.
            for (int i = 0; i < p_adultScheme.RenewableResources.Length; i++)
            {
                ItemReference resource = p_adultScheme.RenewableResources[i];
                HusbandryUIAnimalProductionItem item = component.ResourcesItems[i];
                item.PointerElement.OnEntered += _ =>
                {
                    tooltipLabel.text = $"{_productionLocalizedLabel.GetLocalizedString()}: {resource.ItemScheme.Data.Name}";
                    _tooltip.ShowTooltipAndSnapToMouse();
                };
                item.PointerElement.OnExited += PointerElementExitedHandler;
            }

            component.YoungFeedItem.PointerElement.OnExited += PointerElementExitedHandler;
            component.AdultFeedItem.PointerElement.OnExited += PointerElementExitedHandler;
        
            component.YoungItem.PointerElement.OnExited += PointerElementExitedHandler;
            component.AdultItem.PointerElement.OnExited += PointerElementExitedHandler;
        }

        /// <summary>
        /// One shared exit handler hides the single tooltip, whichever element the pointer left.
        /// </summary>
        private void PointerElementExitedHandler(PointerElement _)
        {
            _tooltip.HideTooltip();
        }

        private void EscapeButtonClickedHandler()
        {
            ShowHidePanel(false);
        }

        #endregion


        #region Animals Event Handlers

        /// <summary>
        /// Interactions with anything other than a husbandry plate are ignored.
        /// </summary>
        private void InteractionStartedHandler(
            IInteractableObjectManager p_interactableManager,
            RaycastHit p_raycastHit)
        {
            IHusbandryPlateObjectManager plate = 
                p_interactableManager as IHusbandryPlateObjectManager;
            if (plate == null)
                return;

            // The husbandry is assigned before ShowHidePanel. The activation steps read
            // _husbandryObjectManager throughout, so they see this plate's husbandry.
            _husbandryObjectManager = plate.GetHusbandry();
            ShowHidePanel();
        }

        private void AnimalCreatedHandler(
            IAnimalObjectManager p_animalObjectManager, 
            AnimalCreateFlag p_createFlag)
        {
            AddElementToAnimalsList(p_animalObjectManager);
            RefreshElements();
            UpdateSummary();
        }

        private void AnimalRemovedHandler(
            IAnimalObjectManager p_animalObjectManager, 
            AnimalRemoveFlag p_removeFlag)
        {
            RemoveElementFromAnimalsList(p_animalObjectManager);
            RefreshElements();
            UpdateSummary();
        }

        /// <summary>
        /// The currency is added first, and the animal is only destroyed when AddCurrencyAmount
        /// returns true. A refused payout leaves the animal in place. The row and counts update
        /// through AnimalRemovedHandler when the manager raises OnAnimalRemoved.
        /// </summary>
        private void ClickedSellButtonHandler(IAnimalObjectManager p_animalObjectManager)
        {
            if (_inventoryPlayerManager.AddCurrencyAmount(p_animalObjectManager.Data.Scheme.SellValue))
            {
                _husbandryObjectManager.DestroyAnimal(p_animalObjectManager, AnimalRemoveFlag.Sold);
                _audioData.SellEvent?.Post(_currentCamera.gameObject);
            }
        }

        /// <summary>
        /// Slaughter has no currency or capacity check; the animal is destroyed with the Slaught
        /// flag straight away.
        /// </summary>
        private void ClickedSlaughterButtonHandler(IAnimalObjectManager p_animalObjectManager)
        {
            _husbandryObjectManager.DestroyAnimal(p_animalObjectManager, AnimalRemoveFlag.Slaught);
            _audioData.SlaughterEvent?.Post(_currentCamera.gameObject);
        }

        /// <summary>
        /// The &amp;&amp; short-circuits: with no free space the currency is never removed. The
        /// animal is only created when both the space check and the payment succeed.
        /// </summary>
        private void ClickedBuyButtonHandler(AnimalSchemeSO p_animalScheme)
        {
            if (_husbandryObjectManager.HasFreeSpaceForAnimal()
                && _inventoryPlayerManager.RemoveCurrencyAmount(p_animalScheme.PurchaseValue))
            {
                _husbandryObjectManager.CreateAnimal(p_animalScheme, AnimalCreateFlag.Bought);
                _audioData.BuyEvent?.Post(_currentCamera.gameObject);
            }
        }

        /// <summary>
        /// A feeder change alters the header and production figures, so the same refresh used for
        /// animal changes is reused.
        /// </summary>
        private void FeedValueChangedHandler()
        {
            RefreshElements();
        }

        #endregion

        #region Building Tab

        /// <summary>
        /// Efficiency is shown as a percentage with one decimal, e.g. 0.8234 becomes 82.34 and then
        /// "82.3%".
        /// </summary>
        private void RefreshWorkerEfficiency()
        {
            _workEfficiencyText.text =
                $"{_workEfficiencyLocalizedLabel.GetLocalizedString()}: {Math.Round(_husbandryObjectManager.EfficiencyController.Efficiency * 100, 1)}%";
        }

        /// <summary>
        /// The three worker lists are cleared and rebuilt from scratch each time the building tab
        /// is selected.
        /// </summary>
        private void LoadBuildingTab()
        {
            _unemployedWorkersList.DestroyAllRuntimeElements();
            _employedElsewhereWorkersList.DestroyAllRuntimeElements();
            _employedHereWorkersList.DestroyAllRuntimeElements();

            foreach (ISettlerAiManager settlerAiManager in _settlersSceneManager.AliveSettlers)
            {
                WorkplaceAiManager manager = settlerAiManager
                    .Container.GetElement<IWorkplaceAiManager>() as WorkplaceAiManager;
                // Settlers without a WorkplaceAiManager, warriors and settlers that cannot be
                // hired are left out of the unemployed and elsewhere lists.
                if (manager == null
                    || manager.Settler.Flags.HasFlag(SettlerFlags.IsWarrior)
                    || !manager.Settler.CanBeHired())
                    continue;

                // Settlers already working here fall through both branches. They are listed only
                // by the loop below, which reads this husbandry's own settler collection.
                if (manager.Workplace == null)
                {
                    AddSettlerElement(
                        manager, 
                        _unemployedWorkersList,
                        _unemployedListUIController, 
                        true);
                }
                else if (manager.Workplace != _husbandryObjectManager)
                {
                    AddSettlerElement(
                        manager, 
                        _employedElsewhereWorkersList,
                        _employedElsewhereListUIController, 
                        true);
                }
            }

            // This loop does not apply the warrior or hire filters, so every settler registered
            // here is shown.
            foreach (WorkplaceAiManager settlerManager in _husbandryObjectManager.SettlersController.Settlers)
            {
                AddSettlerElement(
                    settlerManager, 
                    _employedHereWorkersList,
                    _employedHereListUIController, 
                    false);
            }

            _unemployedListUIController.InitializeSortingLabels(_unemployedWorkersList);
            _employedHereListUIController.InitializeSortingLabels(_employedHereWorkersList);
            _employedElsewhereListUIController.InitializeSortingLabels(_employedElsewhereWorkersList);

            _unemployedListUIController.SetDefaultSorting();
            _employedHereListUIController.SetDefaultSorting();
            _employedElsewhereListUIController.SetDefaultSorting();
        }

        /// <summary>
        /// When p_isAssigned is true the row's button calls AssignWorker; otherwise it calls
        /// UnassignWorker. Each call also refreshes the employed count label.
        /// </summary>
        private void AddSettlerElement(
            WorkplaceAiManager p_settlerManager, 
            UiElement p_list,
            WorkerBoardListUIController p_listController,
            bool p_isAssigned)
        {
            WorkerBoardSettlerReferences worker = p_list
                .AddRuntimeElement().GetComponent<WorkerBoardSettlerReferences>();
            worker.Name.text = p_settlerManager.Settler.BaseInfo.Name;
            if (p_settlerManager.Settler.IsWarrior())
            {
                worker.Profession.text = _settlersSceneManager.Config.WarriorProfessionDefinition.Name;
            }
            else
            {
                worker.Profession.text = p_settlerManager.Workplace?.SettlersProfession.Name ?? "";
            }

            // A mismatch between the row's attribute slots and the list's sort attributes is
            // logged, not thrown. Only the shorter count is filled: e.g. 4 sort attributes and 3
            // slots fill 3.
            if (worker.Attributes.Length != p_listController.SortAttributeOrder.Count)
            {
                Debug.LogError($"[{PanelReferences.PanelTransform.gameObject.GetPathOnScene()}]\n" +
                                $"Worker label attributes count ({worker.Attributes.Length}) " +
                                $"doesnt equal those set in list \"{p_listController.gameObject.name}\" controller " +
                                $"({p_listController.SortAttributeOrder.Count})! ");
            }
            for (int i = 0; i < Math.Min(p_listController.SortAttributeOrder.Count, worker.Attributes.Length); i++)
            {
                SettlerAttributeDefinitionSO attributeDefinition = p_listController.SortAttributeOrder[i];
                worker.Attributes[i].Level.text = p_settlerManager.Settler.Attributes
                    .GetAttributeLevel(attributeDefinition).ToString();
                // The focus marker shows only on the attribute that matches this husbandry's
                // profession attribute.
                worker.Attributes[i].Focus.SetActive(
                    attributeDefinition == _husbandryObjectManager.SettlersProfession.Attribiute);
            }

            if (p_isAssigned)
            {
                worker.Button.onClick.AddListener(() =>
                {
                    _audioData.WorkerButtonSFX?.Post(_currentCamera.gameObject);
                    AssignWorker(p_settlerManager, worker.transform as RectTransform);
                });
            }
            else
            {
                worker.Button.onClick.AddListener(() =>
                {
                    _audioData.WorkerButtonSFX?.Post(_currentCamera.gameObject);
                    UnassignWorker(p_settlerManager, worker.transform as RectTransform);
                });
            }

            UpdateWorkerAmount();
        }

        /// <summary>
        /// Capacity is judged from the number of rows in the employed-here list. With
        /// SettlersMaxAmount 3 and three rows, a click does nothing.
        /// </summary>
        private void AssignWorker(WorkplaceAiManager p_settlerManager, RectTransform p_element)
        {
            if (_employedHereWorkersList.RuntimeElements.Count >= _husbandryObjectManager.Config.SettlersMaxAmount)
            {
                return;
            }

            // A worker employed elsewhere is first removed from that workplace's controller, and
            // its row is taken from the matching list, chosen by whether it had a workplace.
            if (p_settlerManager.Workplace != null)
            {
                p_settlerManager.Workplace.SettlersController.RemoveSettler(p_settlerManager);
                _employedElsewhereWorkersList.DestroyRuntimeElement(p_element);
            }
            else
            {
                _unemployedWorkersList.DestroyRuntimeElement(p_element);
            }

            // The new row is built with p_isAssigned false, so clicking it again unassigns the
            // worker.
            _husbandryObjectManager.SettlersController.AddSettler(p_settlerManager);
            AddSettlerElement(p_settlerManager, _employedHereWorkersList, _employedHereListUIController, false);

            RefreshWorkerData();
        }

        /// <summary>
        /// An unassigned worker always moves to the unemployed list, with a button that assigns it
        /// again.
        /// </summary>
        private void UnassignWorker(WorkplaceAiManager p_settlerManager, RectTransform p_element)
        {
            _husbandryObjectManager.SettlersController.RemoveSettler(p_settlerManager);
            _employedHereWorkersList.DestroyRuntimeElement(p_element);
            AddSettlerElement(p_settlerManager, _unemployedWorkersList, _unemployedListUIController, true);

            RefreshWorkerData();
        }

        /// <summary>
        /// Shows employed rows over the configured maximum, e.g. "2/3".
        /// </summary>
        private void UpdateWorkerAmount()
        {
            _employedWorkersAmount.text = $"{_employedHereWorkersList.RuntimeElements.Count}/" +
                                         $"{_husbandryObjectManager.Config.SettlersMaxAmount}";
        }

        /// <summary>
        /// Recomputes efficiency after a staffing change and re-applies each list's current sorting
        /// to its changed rows.
        /// </summary>
        private void RefreshWorkerData()
        {
            RefreshWorkerEfficiency();
            _unemployedListUIController.UpdateSlotsWithCurrentSorting();
            _employedElsewhereListUIController.UpdateSlotsWithCurrentSorting();
            _employedHereListUIController.UpdateSlotsWithCurrentSorting();
        }

        #endregion

        #region Setup

        /// <summary>
        /// The info label is shown only when there are no upgrade elements.
        /// </summary>
        private void SetupUpgrades()
        {
            ConstructionStageElement[] upgradeElements = 
                _husbandryObjectManager.Construction.Site.GetUpgradesElements();
            _emptyUpgradeListInfo.enabled = upgradeElements.Length == 0;

            // Each existing upgrade controller is disposed before its row is destroyed. Any
            // resources it holds are released before the rows are rebuilt for this husbandry.
            foreach (RectTransform element in _upgradesElement.RuntimeElements)
            {
                element.GetComponent<ConstructionUpgradeUiController>().Dispose();
            }

            _upgradesElement.DestroyAllRuntimeElements();

            LargeResourcesDatabaseSO resources =
                SceneContainer.Project.Databases.GetElement<LargeResourcesDatabaseSO>();
            IConstructionSceneManager constructionSceneManager = SceneContainer.GetElement<IConstructionSceneManager>();

            for (int index = 0; index < upgradeElements.Length; index++)
            {
                ConstructionStageElement upgradeElement = upgradeElements[index];
                ConstructionUpgradeUiController component = _upgradesElement
                    .AddRuntimeElement().GetComponent<ConstructionUpgradeUiController>();
                component.Initialize(upgradeElement, resources, constructionSceneManager);
            }
        }

        /// <summary>
        /// Apiaries show one production row built from the male adult scheme.
        /// </summary>
        private void AddApiaryElementToProductionsContainers()
        {
            HusbandryUIAnimalProduction component = _productionsContainer
                .AddRuntimeElement().GetComponent<HusbandryUIAnimalProduction>();

            ApiaryObjectManager apiaryObjectManager = _husbandryObjectManager as ApiaryObjectManager;
            AnimalSchemeSO bee = apiaryObjectManager.Config.MaleProductionScheme.AdultScheme;
            // The count is every animal in the husbandry, with no filter by scheme.
            int beeCount = _husbandryObjectManager.Animals.Count;
            component.UpdateApiaryValues(bee.Icon, beeCount);
            component.UpdateResourcesValues(bee.RenewableResources, beeCount);
        }

        #endregion

        #endregion
    }
}
