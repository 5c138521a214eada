/*
 * One production slot made of a frame, an icon and an amount label. Hide switches off all three
 * parts. The int overload of UpdateValues switches them back on before it sets the sprite, the
 * number and the text color.
 */
using ElleLia.Core.UI.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Breeding.Presentation
{
	internal class HusbandryUIAnimalProductionItem : MonoBehaviour
	{
		// Properties

		public PointerElement PointerElement => _pointerElement;

		[SerializeField] private Image _iconFrame;
		[SerializeField] private Image _iconImage;
		[SerializeField] private TextMeshProUGUI _amountText;
		[SerializeField] private PointerElement _pointerElement;

		public void Hide()
		{
			_iconFrame.gameObject.SetActive(false);
			_iconImage.gameObject.SetActive(false);
			_amountText.gameObject.SetActive(false);
		}

		internal void UpdateValues(Sprite p_icon, int p_amount, Color p_color)
		{
			// Undoes Hide, so an item hidden for an apiary shows again.
			_iconFrame.gameObject.SetActive(true);
			_iconImage.gameObject.SetActive(true);
			_amountText.gameObject.SetActive(true);
			_iconImage.sprite = p_icon;
			_amountText.text = p_amount.ToString();
			_amountText.color = p_color;
		}

		/// <summary>
		/// Writes the range as "x-y", so (2, 4) shows "2-4". Unlike the int overload, it does not
		/// switch the parts back on, so a slot hidden by Hide stays hidden after this call.
		/// </summary>
		internal void UpdateValues(Sprite p_icon, Vector2Int p_amountRange, Color p_color)
		{
			_iconImage.sprite = p_icon;
			_amountText.text = $"{p_amountRange.x}-{p_amountRange.y}";
			_amountText.color = p_color;
		}
	}
}
