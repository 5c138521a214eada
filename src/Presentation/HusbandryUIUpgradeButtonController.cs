/*
 * Upgrade button view with three states, each shown by one of three canvas groups at full alpha:
 * unavailable, available and bought. Only the available state is interactable. Hovering an
 * available button swaps in the bought image, and leaving restores the available one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ElleLia.VF.Breeding.Presentation
{
    public class HusbandryUIUpgradeButtonController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] 
        private Button _button;
        public Button Button => _button;
        
        [SerializeField] 
        private CanvasGroup _disabledImage;

        [SerializeField] 
        private CanvasGroup _availableImage;
        
        [SerializeField] 
        private CanvasGroup _boughtImage;
        
        [SerializeField] 
        private Image _upgradeIcon;
        
        [SerializeField] 
        private List<Sprite> _upgradeIcons = new List<Sprite>();

        [SerializeField] 
        private Color _selectionColor;
        
        private bool _isBought;
        
        public void OnPointerEnter(PointerEventData eventData) => ToggleSelection(true);
        public void OnPointerExit(PointerEventData eventData) => ToggleSelection(false);

        /// <summary>
        /// Argument order is interactable, bought, then the alphas of the disabled, available and
        /// bought images.
        /// </summary>
        public void SetAsUnavailable() => SetState(false, false, 1f, 0f, 0f);
        public void SetAsAvailable() => SetState(true, false, 0f, 1f, 0f);
        public void SetAsBought() => SetState(false, true, 0f, 0f, 1f);

        private void SetState(bool p_interactable, bool p_isBought, float p_disabled, float p_available, float p_bought)
        {
            _button.interactable = p_interactable;
            _isBought = p_isBought;
            _disabledImage.alpha = p_disabled;
            _availableImage.alpha = p_available;
            _boughtImage.alpha = p_bought;
        }

        /// <summary>
        /// Does nothing for bought or non-interactable buttons, so hovering can't change the
        /// unavailable or bought look.
        /// </summary>
        private void ToggleSelection(bool p_flag)
        {
            if (_isBought || !_button.interactable)
            {
                return;
            }
            
            _availableImage.alpha = p_flag ? 0f : 1f;
            _boughtImage.alpha = p_flag ? 1f : 0f;
        }
    }
}
