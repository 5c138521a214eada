/*
 * A feeding panel that opens when the player starts an interaction with a husbandry feeder and
 * lets them choose how much of that feeder's feed item to move from their inventory into it.
 * OnStart hooks the player's interaction event, and InteractionStartedHandler stores the feeder
 * and shows the panel. Activation then turns on the cursor, wires the buttons and close input, and
 * fills the icon, the amounts and a slider that runs from zero to the total feed the player holds.
 * Submitting adds the chosen amount to the feeder, takes it from the inventory on success and
 * closes the panel. Deactivation ends the interaction and clears the feeder.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Audio.Logic;
using ElleLia.Core.Input.Logic;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Breeding.Logic;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Logic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Breeding.Presentation
{
    public partial class HusbandryFeederUIController : PanelController
    {
        // Scene managers, taken in the constructor; player managers, taken in OnStart.
        private readonly IInputSceneManager _inputSceneManager;
        private readonly ISceneAudioManager _audioManager;
        private IInventoryObjectManager _inventoryPlayerManager;
        private IInteractionPlayerManager _interactionPlayerManager;

        // View references (PanelElements 1 to 4).
        private readonly Image _itemIconImage;
        private readonly TextMeshProUGUI _finalAmountText;
        private readonly TextMeshProUGUI _itemAmountText;
        private readonly Slider _amountSlider;
        private readonly Button _increaseArrow;
        private readonly Button _decreaseArrow;
        private readonly TextMeshProUGUI _minSliderText;
        private readonly TextMeshProUGUI _maxSliderText;
        private readonly Button _submitButton;

        private readonly HusbandryFeederUIPanelSFXCollection _sfxCollection;

        // The feeder whose interaction opened the panel (null while closed) and the feed the
        // inventory held when the panel was set up.
        private IHusbandryFeederObjectManager _feederObjectManager;
        /// <summary>
        /// Bounds the increase arrow and sets the slider's maximum. SetupElements recounts it on
        /// activation and whenever the feeder reports a feed change.
        /// </summary>
        private int _inventoryFodderAmount;

        public HusbandryFeederUIController(ref PanelControllerBaseData p_baseData,
            HusbandryFeederUIPanelSFXCollection p_sfxCollection) : base(ref p_baseData)
        {
            _inputSceneManager = SceneContainer.GetElement<IInputSceneManager>(true);
            // Adds a delegate returning this panel's IsActive to the scene input manager's
            // EnableUiInput, so the panel's open state feeds into that check.
            _inputSceneManager.EnableUiInput += () => IsActive;

            _audioManager = SceneContainer.GetElement<ISceneAudioManager>(true);

            _itemIconImage = PanelReferences.PanelElements[1].GetReference<Image>("Icon_Image");
            _finalAmountText = PanelReferences.PanelElements[1].GetReference<TextMeshProUGUI>("Final_Amount_Text");
            _itemAmountText = PanelReferences.PanelElements[1].GetReference<TextMeshProUGUI>("Amount_Text");

            _amountSlider = PanelReferences.PanelElements[2].GetReference<Slider>("Slider");
            _increaseArrow = PanelReferences.PanelElements[2].GetReference<Button>("Increase_Arrow");
            _decreaseArrow = PanelReferences.PanelElements[2].GetReference<Button>("Decrease_Arrow");

            _minSliderText = PanelReferences.PanelElements[3].GetReference<TextMeshProUGUI>("Min_Text");
            _maxSliderText = PanelReferences.PanelElements[3].GetReference<TextMeshProUGUI>("Max_Text");

            _submitButton = PanelReferences.PanelElements[4].GetReference<Button>("Submit_Button");

            _sfxCollection = p_sfxCollection;
        }

        public override void OnStart()
        {
            _inventoryPlayerManager =
                SceneContainer.Project.Player.GetElement<IInventoryObjectManager>(true);
            _interactionPlayerManager =
                SceneContainer.Project.Player.GetElement<IInteractionPlayerManager>(true);

            // This subscription is the only path in this class that opens the panel. OnDispose
            // removes it.
            _interactionPlayerManager.OnStartInteraction += InteractionStartedHandler;
        }

        public override void OnDispose()
        {
            _interactionPlayerManager.OnStartInteraction -= InteractionStartedHandler;
        }

        public override void ActivationLogic()
        {
            base.ActivationLogic();

            ActivateCursorAndInputScheme();

            SubscribeEvents();

            // Requires _feederObjectManager to be set already, which InteractionStartedHandler
            // does before calling ShowHidePanel.
            SetupElements();
        }

        private void ActivateCursorAndInputScheme()
        {
            SetCursorAvailability(true);
        }

        private void SubscribeEvents()
        {
            _submitButton.onClick.AddListener(SubmitButtonClickedHandler);
            _increaseArrow.onClick.AddListener(TryIncreaseSliderValue);
            _decreaseArrow.onClick.AddListener(TryDecreaseSliderValue);

            _inputSceneManager.UiInputLayout.ClosePanel.OnPerformed += EscapeButtonClickedHandler;
        }

        public override void DeactivationLogic()
        {
            base.DeactivationLogic();

            DeactivateCursorAndInputScheme();

            UnsubscribeEvents();

            // A panel closed without a stored feeder skips the interaction and feeder cleanup.
            if (_feederObjectManager == null)
                return;

            // Ends the player's interaction, then drops the feed-change subscription and the
            // reference. A later feeder interaction then starts fresh, and changes on this feeder
            // no longer rebuild the panel.
            _interactionPlayerManager.CurrentInteraction.FinishInteraction();
            _feederObjectManager.OnFeedValueChanged -= FeedValueChangedHandler;
            _feederObjectManager = null;
        }

        private void DeactivateCursorAndInputScheme()
        {
            SetCursorAvailability(false);
        }

        private void UnsubscribeEvents()
        {
            _amountSlider.onValueChanged.RemoveListener(SliderValueChangedHandler);
            _submitButton.onClick.RemoveListener(SubmitButtonClickedHandler);
            // RemoveAllListeners clears every runtime listener on the arrows, not only the two
            // added in SubscribeEvents.
            _increaseArrow.onClick.RemoveAllListeners();
            _decreaseArrow.onClick.RemoveAllListeners();

            _inputSceneManager.UiInputLayout.ClosePanel.OnPerformed -= EscapeButtonClickedHandler;
        }

        private void SetupElements()
        {
            // Removed before the slider is reset so that setting its range and value does not fire
            // the handler; the handler is added back before SetupSlider, which refreshes the final
            // amount text itself.
            _amountSlider.onValueChanged.RemoveListener(SliderValueChangedHandler);

            ItemSchemeSO requiredItemScheme = _feederObjectManager.Data.FeedItem.ItemReference.ItemScheme;

            // Adds up every stack of the feeder's item. For example, stacks of 5 and 3 give 8. An
            // empty inventory gives 0, so the slider range is 0 to 0 and only 0 can be submitted.
            _inventoryFodderAmount = _inventoryPlayerManager.GetStacks(requiredItemScheme).Sum(x => x.Amount);
            SetupRequiredItem(requiredItemScheme);

            _amountSlider.onValueChanged.AddListener(SliderValueChangedHandler);
            SetupSlider(_inventoryFodderAmount);
        }

        private void SetupRequiredItem(ItemSchemeSO p_itemScheme)
        {
            _itemIconImage.sprite = p_itemScheme.Data.Icon;
            // Shows what the feeder holds now, before any amount is added.
            _itemAmountText.text = _feederObjectManager.CurrentAmount.ToString();
        }

        private void SetupSlider(int p_amount)
        {
            _amountSlider.minValue = 0;
            _amountSlider.maxValue = p_amount;
            _amountSlider.value = 0;
            // A slider already at 0 raises no change, so the final amount text is refreshed here.
            SliderValueChangedHandler(_amountSlider.value);

            _maxSliderText.text = p_amount.ToString();
        }

        private void TryIncreaseSliderValue()
        {
            _audioManager.Post(_sfxCollection.SelectButtonSFX, _inventoryPlayerManager.Container.GameObject);
            // With 8 held and the slider at 8, 9 exceeds 8 and the value stays put. The click
            // sound plays whether or not the value moves.
            if (_amountSlider.value + 1 <= _inventoryFodderAmount)
                _amountSlider.value++;
        }

        private void TryDecreaseSliderValue()
        {
            _audioManager.Post(_sfxCollection.SelectButtonSFX, _inventoryPlayerManager.Container.GameObject);
            // Stops at zero. The sound still plays on a click at the minimum.
            if (_amountSlider.value - 1 >= 0)
                _amountSlider.value--;
        }

        private void SubmitButtonClickedHandler()
        {
            // The slider value is a float, so it is rounded to a whole count. For example, 2.6
            // becomes 3.
            int value = Mathf.RoundToInt(_amountSlider.value);
            // Items leave the inventory and the feed sound plays only when the feeder accepts the
            // amount. The panel closes in either case.
            if (_feederObjectManager.AddFeed(value))
            {
                RemoveFeedItemsFromInventory(value);
                _audioManager.Post(_sfxCollection.FeedButtonSFX, _inventoryPlayerManager.Container.GameObject);
            }

            ShowHidePanel(false, false);
        }

        private void EscapeButtonClickedHandler()
        {
            ShowHidePanel(false, false);
        }

        private void SliderValueChangedHandler(float p_value)
        {
            int value = Mathf.RoundToInt(p_value);
            // With 10 in the feeder and the slider at 3, this shows "13 (+3)". At 0 it shows just
            // "10".
            _finalAmountText.text = $"{_feederObjectManager.CurrentAmount + value}" + (value > 0 ? $" (+{value})" : "");
        }

        private void InteractionStartedHandler(IInteractableObjectManager p_interactableManager, RaycastHit p_raycastHit)
        {
            // Interactions with anything that is not a feeder are ignored, so this panel stays
            // closed for them.
            if (p_interactableManager is not IHusbandryFeederObjectManager feederObjectManager)
                return;

            _feederObjectManager = feederObjectManager;
            // While the panel is open, a feed change on this feeder, such as one caused by AddFeed
            // on submit, rebuilds the panel. DeactivationLogic removes this subscription.
            _feederObjectManager.OnFeedValueChanged += FeedValueChangedHandler;

            ShowHidePanel(true, false);
        }

        private void RemoveFeedItemsFromInventory(int p_amount)
        {
            ItemSchemeSO requiredItemScheme = _feederObjectManager.Data.FeedItem.ItemReference.ItemScheme;
            // Reads the feed item from the feeder again instead of caching it, so it matches the
            // item AddFeed just accepted.
            _inventoryPlayerManager.Remove(requiredItemScheme, "", p_amount);
        }

        private void FeedValueChangedHandler()
        {
            // A full rebuild recounts the inventory and resets the slider to 0, so any amount the
            // player had picked is discarded.
            SetupElements();
        }
    }
}
