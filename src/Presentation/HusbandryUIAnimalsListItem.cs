/*
 * One row in the owned-animals list. UpdateValues stores the animal's manager and scheme, fills in
 * the icon, the name, the age in days and a fixed "-" status, and shows the slaughter button only
 * when the animal's current age allows slaughter. The sorting controller orders rows by the stored
 * scheme's name and the manager's age.
 */
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Breeding.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Breeding.Presentation
{
	internal class HusbandryUIAnimalsListItem : MonoBehaviour
	{
		// Properties

		internal IAnimalObjectManager AnimalObjectManager { get; private set; }
		public Button SellButton => _sellBtn;
		public Button SlaughterButton => _slaughterBtn;
		public AnimalSchemeSO CurrentScheme => _currentScheme;
		/// <summary>
		/// Both pointer-element properties call GetComponent on every access instead of caching the
		/// result.
		/// </summary>
		public PointerElement SellPointerElement => _sellBtn.gameObject.GetComponent<PointerElement>();
		public PointerElement SlaughterPointerElement => _slaughterBtn.gameObject.GetComponent<PointerElement>();

		[SerializeField] private Image _iconImage;
		[SerializeField] private TextMeshProUGUI _nameText;
		[SerializeField] private TextMeshProUGUI _ageText;
		[SerializeField] private TextMeshProUGUI _statusText;
		[SerializeField] private Button _sellBtn;
		[SerializeField] private Button _slaughterBtn;

		private AnimalSchemeSO _currentScheme;

		private void Awake()
		{
		}

		public void UpdateValues(IAnimalObjectManager p_animalObjectManager)
		{
			AnimalObjectManager = p_animalObjectManager;
			_currentScheme = p_animalObjectManager.Data.Scheme;

			_iconImage.sprite = _currentScheme.Icon;
			_nameText.text = _currentScheme.Name;
			_ageText.text = p_animalObjectManager.AgeInDays.ToString();
			_statusText.text = "-";

			_slaughterBtn.gameObject.SetActive(p_animalObjectManager.CurrentAge.CanSlaughter);
		}
	}
}
