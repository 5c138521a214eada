// Game module Items: the tooltip that lists items with icon, amount and name.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Items.Presentation
{
    /// <summary>
    /// Tooltip body with one row per item, made from a row template.
    /// </summary>
    public class ItemsListTooltip : MonoBehaviour
    {
        [SerializeField] private ItemsListTooltipElement _elementTemplate;
        [SerializeField] private Transform _content;

        private readonly List<ItemsListTooltipElement> _elements = new();

        public IReadOnlyList<ItemsListTooltipElement> Elements => _elements;

        public ItemsListTooltipElement CreateElement()
        {
            ItemsListTooltipElement element = Instantiate(_elementTemplate, _content);
            element.gameObject.SetActive(true);
            _elements.Add(element);
            return element;
        }

        // Rows are hidden at once, as the destroy only happens on the next frame.
        public void RemoveElements()
        {
            foreach (ItemsListTooltipElement element in _elements)
            {
                element.gameObject.SetActive(false);
                Destroy(element.gameObject);
            }
            _elements.Clear();
        }
    }

    /// <summary>
    /// One row of the items tooltip.
    /// </summary>
    public class ItemsListTooltipElement : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _amountText;
        [SerializeField] private Image _iconImage;
        [SerializeField] private TextMeshProUGUI _nameText;

        public void SetTexts(string p_amount, Sprite p_icon, string p_name)
        {
            _amountText.text = p_amount;
            _iconImage.sprite = p_icon;
            _nameText.text = p_name;
        }
    }
}
