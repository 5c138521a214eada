/*
 * Sorts the buy list's runtime item views by name, age or cost and reorders them in the hierarchy
 * to match. InitializeSortingLabels must run first: it stores the list element, audio and camera,
 * and wires each child sorting label's button to SetSorting. The active label shows an arrow whose
 * vertical scale flips with the direction.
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
    public class HusbandryUIBuyListSortingController : MonoBehaviour
    {
        private SortingLabel[] _labels;

        private AnimalSortingType _currentSortingType;
        private bool _ascendingSorting;

        private UiElement _currentElement;
        private HusbandryUIAudio _husbandryAudio;
        private Camera _currentCamera;
        
        /// <summary>
        /// Labels are taken in child order and later indexed by enum value, so their order must
        /// match AnimalSortingType. Listeners are removed first, so repeated calls don't stack
        /// click handlers.
        /// </summary>
        public void InitializeSortingLabels(UiElement p_labelsGroup, HusbandryUIAudio p_husbandryAudio)
        {
            _currentElement = p_labelsGroup;
            _husbandryAudio = p_husbandryAudio;
            
            _currentCamera = Camera.main;
            
            RefreshElements();
            
            HusbandryUIAnimalSortingLabelRef[] labelsArray = p_labelsGroup.Transform.GetComponentsInChildren<HusbandryUIAnimalSortingLabelRef>();
            _labels = new SortingLabel[labelsArray.Length];

            for (int i = 0; i < _labels.Length; i++)
            {
                _labels[i] = new SortingLabel
                {
                    SortingType = labelsArray[i].Sorting,
                    Button = labelsArray[i].Button,
                    Arrow = labelsArray[i].Arrow
                };

                _labels[i].Arrow.gameObject.SetActive(false);

                // Copied to a local so each click handler keeps its own label's type instead of
                // reading the shared loop index.
                AnimalSortingType sortingType = _labels[i].SortingType;
                
                _labels[i].Button.onClick.RemoveAllListeners();
                _labels[i].Button.onClick.AddListener(() =>
                {
                    SetSorting(sortingType, false, true);
                });
            }
        }

        /// <summary>
        /// A click on the active label toggles the direction and flips its arrow. Any other label,
        /// or a forced call, resets the direction flag, hides the old arrow and shows the new one
        /// upright. Indices are clamped into the label array's range.
        /// </summary>
        public void SetSorting(AnimalSortingType p_sortingType, bool p_force = false, bool p_playSFX = true)
        {
            if (p_playSFX)
            {
                _husbandryAudio.SortButtonSFX?.Post(_currentCamera.gameObject);
            }
            
            if (_currentSortingType == p_sortingType && !p_force)
            {
                _ascendingSorting = !_ascendingSorting;
                
                ReverseSortingArrow();
                UpdateSlotsWithCurrentSorting();
                return;
            }

            // With the flag false, names sort A to Z while age and cost sort largest first; true
            // reverses each of them.
            _ascendingSorting = false;
            
            int clampedIndex = Mathf.Clamp((int)_currentSortingType, 0, _labels.Length - 1);
            _labels[clampedIndex].Arrow.gameObject.SetActive(false);

            _currentSortingType = p_sortingType;
            clampedIndex = Mathf.Clamp((int)_currentSortingType, 0, _labels.Length - 1);
            
            Vector3 arrowScale = _labels[clampedIndex].Arrow.transform.localScale;
            _labels[clampedIndex].Arrow.transform.localScale = new Vector3(arrowScale.x, 1f, arrowScale.z);
            _labels[clampedIndex].Arrow.gameObject.SetActive(true);

            UpdateSlotsWithCurrentSorting();
        }
        
        /// <summary>
        /// Rebuilds the item list from the live elements each time, so added or removed items are
        /// included. It then moves each item to its sorted sibling index so the layout shows that
        /// order. An unknown sorting type throws.
        /// </summary>
        public void UpdateSlotsWithCurrentSorting()
        {
            RefreshElements();
            
            switch (_currentSortingType)
            {
                case AnimalSortingType.Name:
                    SortByName();
                    break;
                case AnimalSortingType.Age:
                    SortByAge();
                    break;
                case AnimalSortingType.Cost:
                    SortByCost();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            int index = 0;
            foreach (HusbandryUIBuyListItem listItem in _listItems)
            {
                listItem.transform.SetSiblingIndex(index);
                index++;
            }
        }

        /// <summary>
        /// Negates the y scale. SetSorting puts it back to 1, so a newly chosen label always starts
        /// with the same arrow orientation.
        /// </summary>
        private void ReverseSortingArrow()
        {
            int clampedIndex = Mathf.Clamp((int)_currentSortingType, 0, _labels.Length - 1);
            
            Vector3 arrowScale = _labels[clampedIndex].Arrow.transform.localScale;
            _labels[clampedIndex].Arrow.transform.localScale = new Vector3(arrowScale.x, -arrowScale.y, arrowScale.z);
        }

        private struct SortingLabel
        {
            public AnimalSortingType SortingType;
            public Button Button;
            public Transform Arrow;
        }

        /// <summary>
        /// Working list of item components, replaced by a new sorted list on every sort.
        /// </summary>
        private List<HusbandryUIBuyListItem> _listItems = new List<HusbandryUIBuyListItem>();
        
        private void SortByName()
        {
            _listItems = _ascendingSorting
                    ? _listItems.OrderByDescending(x => x.CurrentScheme.Name).ToList()
                    : _listItems.OrderBy(x => x.CurrentScheme.Name).ToList()
                ;
        }

        private void SortByAge()
        {
            _listItems = _ascendingSorting
                    ? _listItems.OrderBy(x => x.CurrentScheme.Age.SpawnAgeInDays).ToList()
                    : _listItems.OrderByDescending(x => x.CurrentScheme.Age.SpawnAgeInDays).ToList()
                ;
        }

        private void SortByCost()
        {
            _listItems = _ascendingSorting
                    ? _listItems.OrderBy(x => x.CurrentScheme.PurchaseValue).ToList()
                    : _listItems.OrderByDescending(x => x.CurrentScheme.PurchaseValue).ToList()
                ;
        }

        /// <summary>
        /// Takes the HusbandryUIBuyListItem component from each runtime element of the list element
        /// stored at initialization, in their stored order.
        /// </summary>
        private void RefreshElements()
        {
            _listItems.Clear();
            
            foreach (RectTransform runtimeElement in _currentElement.RuntimeElements)
            {
                _listItems.Add(runtimeElement.GetComponent<HusbandryUIBuyListItem>());
            }
        }
    }
}
