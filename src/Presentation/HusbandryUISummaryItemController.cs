/*
 * Summary item view that shows an icon and an amount. UpdateValues writes both, and the pointer
 * element is exposed through PointerElement for use by its owner.
 */
using ElleLia.Core.UI.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Breeding.Presentation
{
    public class HusbandryUISummaryItemController : MonoBehaviour
    {
        [SerializeField] 
        private TextMeshProUGUI _amountText;
        
        [SerializeField] 
        private Image _icon;
        
        [SerializeField]
        private PointerElement _pointerElement;
        public PointerElement PointerElement => _pointerElement;

        public void UpdateValues(Sprite p_icon, int p_amount)
        {
            _amountText.text = p_amount.ToString();
            _icon.sprite = p_icon;
        }
    }
}
