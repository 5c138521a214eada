/*
 * Inspector-set references for one sorting column header: its button, its direction arrow and the
 * sort type it applies. The sorting controller reads them when it builds its labels.
 */
using ElleLia.VF.Breeding.Data;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Breeding.Presentation
{
	public class HusbandryUIAnimalSortingLabelRef : MonoBehaviour
	{
		[SerializeField] private Button _button;
		[SerializeField] private Transform _arrow;
		[SerializeField] private AnimalSortingType _sorting;

		public Button Button => _button;
		public Transform Arrow => _arrow;
		public AnimalSortingType Sorting => _sorting;
	}
}
