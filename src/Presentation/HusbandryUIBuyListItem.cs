/*
 * A row in the animal shop list. It shows an animal scheme's icon, name, spawn age in days and
 * purchase value, and keeps that scheme available as CurrentScheme next to the BuyButton.
 */
using ElleLia.VF.Breeding.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Breeding.Presentation
{
	internal class HusbandryUIBuyListItem : MonoBehaviour
	{
		[SerializeField] private Image _iconImage;
		[SerializeField] private TextMeshProUGUI _nameText;
		[SerializeField] private TextMeshProUGUI _ageText;
		[SerializeField] private TextMeshProUGUI _valueText;
		[SerializeField] private Button _buyBtn;

		private AnimalSchemeSO _currentScheme;

		public Button BuyButton => _buyBtn;
		public AnimalSchemeSO CurrentScheme => _currentScheme;

		public void UpdateValues(AnimalSchemeSO p_scheme)
		{
			_currentScheme = p_scheme;

			_iconImage.sprite = p_scheme.Icon;
			_nameText.text = p_scheme.Name;
			_ageText.text = p_scheme.Age.SpawnAgeInDays.ToString();
			_valueText.text = p_scheme.PurchaseValue.ToString();
		}
	}
}
