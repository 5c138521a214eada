/*
 * Sorts the rows of an animal list by rewriting their sibling order under the list group, driven
 * by clickable column labels. InitializeSortingLabels must run before SetSorting, because it
 * stores the label group, the audio data and the main camera, and builds one label entry per
 * HusbandryUIAnimalSortingLabelRef child with its button wired to SetSorting. Clicking the active
 * label flips the direction and mirrors its arrow. Clicking another label resets the direction and
 * moves the arrow to that label. Every sort first rebuilds the item list from the group's current
 * runtime elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.UI.Data;
using ElleLia.VF.Breeding.Data;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Breeding.Presentation
{
	public class HusbandryUIAnimalListSortingController : MonoBehaviour
	{
		//Inner Classes
		private struct SortingLabel
		{
			public AnimalSortingType SortingType;
			public Button Button;
			public Transform Arrow;
		}

		//Fields
		private List<HusbandryUIAnimalsListItem> _listItems = new List<HusbandryUIAnimalsListItem>();

		/// <summary>
		/// SetSorting reads this array by casting the sorting type to int, so it expects the label
		/// refs found among the children to appear in the enum's order.
		/// </summary>
		private SortingLabel[] _labels;
		private AnimalSortingType _currentSortingType;
		/// <summary>
		/// Toggled each time the already active label is clicked again, and reset to false whenever
		/// a different type is chosen.
		/// </summary>
		private bool _ascendingSorting;
		private UiElement _currentElement;
		private HusbandryUIAudio _husbandryAudio;
		
		private Camera _currentCamera;

		public void InitializeSortingLabels(UiElement p_labelsGroup, HusbandryUIAudio p_husbandryAudio)
		{
			_currentElement = p_labelsGroup;
			_husbandryAudio = p_husbandryAudio;
			_currentCamera = Camera.main;
			RefreshElements();

			var labelRefs = p_labelsGroup.Transform.GetComponentsInChildren<HusbandryUIAnimalSortingLabelRef>();

			_labels = new SortingLabel[labelRefs.Length];
			for (var index = 0; index < _labels.Length; index++)
			{
				_labels[index] = new SortingLabel
				{
					SortingType = labelRefs[index].Sorting,
					Button = labelRefs[index].Button,
					Arrow = labelRefs[index].Arrow
				};

				_labels[index].Arrow.gameObject.SetActive(false);

				// The type is copied into a per-iteration local so that each lambda captures its
				// own label's type; capturing the shared loop index would give every button the
				// value it holds after the loop ends.
				var sorting = _labels[index].SortingType;
				// Clearing first keeps listeners from piling up if the labels are initialized more
				// than once.
				_labels[index].Button.onClick.RemoveAllListeners();
				_labels[index].Button.onClick.AddListener(() => SetSorting(sorting));
			}
		}

		public void SetSorting(AnimalSortingType p_sortingType, bool p_force = false, bool p_playSFX = true)
		{
			if (p_playSFX)
			{
				_husbandryAudio.SortButtonSFX?.Post(_currentCamera.gameObject);
			}
			
			// Choosing the same type again, without force, only flips the direction and the arrow
			// and then re-sorts. Force skips this branch and applies the type afresh.
			if (_currentSortingType == p_sortingType && !p_force)
			{
				_ascendingSorting = !_ascendingSorting;
				ReverseSortingArrow();
				UpdateSlotsWithCurrentSorting();
				return;
			}

			_ascendingSorting = false;

			// Before the first call the current type holds the enum's default value, so label 0's
			// arrow is the one hidden here.
			_labels[(int)_currentSortingType].Arrow.gameObject.SetActive(false);

			_currentSortingType = p_sortingType;
			var scale = _labels[(int)_currentSortingType].Arrow.transform.localScale;
			// Setting y to 1 puts the arrow back in its unflipped orientation, which matches the
			// direction just reset to false.
			_labels[(int)_currentSortingType].Arrow.transform.localScale = new Vector3(scale.x, 1f, scale.z);
			_labels[(int)_currentSortingType].Arrow.gameObject.SetActive(true);
			UpdateSlotsWithCurrentSorting();
		}

		public void UpdateSlotsWithCurrentSorting()
		{
			// Rebuilding first lets rows that were added or removed since the last sort take part.
			RefreshElements();
			
			switch (_currentSortingType)
			{
				case AnimalSortingType.Name:
					SortByName();
					break;
				case AnimalSortingType.Age:
					SortByAge();
					break;
				case AnimalSortingType.Status:
					SortByStatus();
					break;
				default:
					// Any type without a case here throws rather than leaving the rows in their
					// old order.
					throw new ArgumentOutOfRangeException();
			}

			// The sorted position becomes the sibling index, so the first item in the list is
			// drawn as the first child of the group.
			var index = 0;
			foreach (var listItem in _listItems)
			{
				listItem.transform.SetSiblingIndex(index);
				index++;
			}
		}

		private void ReverseSortingArrow()
		{
			var scale = _labels[(int)_currentSortingType].Arrow.transform.localScale;
			// Negating y mirrors the arrow vertically. Two calls bring it back to where it
			// started.
			_labels[(int)_currentSortingType].Arrow.transform.localScale = new Vector3(scale.x, -scale.y, scale.z);
		}

		private void SortByName()
		{
			_listItems = _ascendingSorting
				? _listItems.OrderByDescending(x => x.CurrentScheme.Name).ToList()
				: _listItems.OrderBy(x => x.CurrentScheme.Name).ToList();
		}

		private void SortByAge()
		{
			_listItems = _ascendingSorting
				? _listItems.OrderBy(x => x.AnimalObjectManager.AgeInDays).ToList()
				: _listItems.OrderByDescending(x => x.AnimalObjectManager.AgeInDays).ToList();
		}

		private void SortByStatus()
		{
		}

		private void RefreshElements()
		{
			_listItems.Clear();

			foreach (var runtimeElement in _currentElement.RuntimeElements)
			{
				// Each runtime element of the group counts as one row.
				_listItems.Add(runtimeElement.GetComponent<HusbandryUIAnimalsListItem>());
			}
		}
	}
}
