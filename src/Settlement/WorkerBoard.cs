// Game module Settlement: the worker board views (tab buttons, worker lists and worker rows).
using ElleLia.Core.UI.Data;
using ElleLia.VF.Settlement.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Settlement.Presentation
{
    /// <summary>
    /// A tab button that shows its selected mark while it is the selected one.
    /// </summary>
    public class WorkerBoardTabButtonController : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private GameObject _selectedMark;

        public Button Button => _button;
        public bool IsSelected { get; private set; }

        public void SelectButton(WorkerBoardTabButtonController p_selected)
        {
            IsSelected = p_selected == this;
            if (_selectedMark != null)
                _selectedMark.SetActive(IsSelected);
        }
    }

    /// <summary>
    /// Level text and focus mark of one attribute in a worker row.
    /// </summary>
    [Serializable]
    public class WorkerBoardAttributeReferences
    {
        [SerializeField] private TextMeshProUGUI _level;
        [SerializeField] private GameObject _focus;

        public TextMeshProUGUI Level => _level;
        public GameObject Focus => _focus;
    }

    /// <summary>
    /// One worker row: name, profession, attribute levels and the button that moves the worker.
    /// </summary>
    public class WorkerBoardSettlerReferences : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _name;
        [SerializeField] private TextMeshProUGUI _profession;
        [SerializeField] private WorkerBoardAttributeReferences[] _attributes = new WorkerBoardAttributeReferences[0];
        [SerializeField] private Button _button;

        public TextMeshProUGUI Name => _name;
        public TextMeshProUGUI Profession => _profession;
        public WorkerBoardAttributeReferences[] Attributes => _attributes;
        public Button Button => _button;
    }

    /// <summary>
    /// A foldable worker list sorted by name or by one attribute's level; clicking the active label again flips the order.
    /// </summary>
    public class WorkerBoardListUIController : MonoBehaviour
    {
        private const int NAME_SORTING = -1;

        [SerializeField] private Button _toggleArrow;
        [SerializeField] private GameObject _content;
        [SerializeField] private Button _nameLabel;
        // One label per attribute, in the order of _sortAttributeOrder.
        [SerializeField] private Button[] _attributeLabels = new Button[0];
        [SerializeField] private List<SettlerAttributeDefinitionSO> _sortAttributeOrder = new();

        private UiElement _list;
        private int _sorting = NAME_SORTING;
        private bool _descending;

        public Button ToggleArrow => _toggleArrow;
        public IReadOnlyList<SettlerAttributeDefinitionSO> SortAttributeOrder => _sortAttributeOrder;

        public void ToggleContent()
        {
            if (_content != null)
                _content.SetActive(!_content.activeSelf);
        }

        public void InitializeSortingLabels(UiElement p_list)
        {
            _list = p_list;
            if (_nameLabel != null)
            {
                _nameLabel.onClick.RemoveAllListeners();
                _nameLabel.onClick.AddListener(() => SetSorting(NAME_SORTING));
            }
            for (int i = 0; i < _attributeLabels.Length; i++)
            {
                int index = i;
                _attributeLabels[i].onClick.RemoveAllListeners();
                _attributeLabels[i].onClick.AddListener(() => SetSorting(index));
            }
        }

        // Names A to Z.
        public void SetDefaultSorting()
        {
            _sorting = NAME_SORTING;
            _descending = false;
            UpdateSlotsWithCurrentSorting();
        }

        // A new label sorts names A to Z and levels highest first; the same label again flips it.
        public void SetSorting(int p_sorting)
        {
            _descending = p_sorting == _sorting ? !_descending : p_sorting != NAME_SORTING;
            _sorting = p_sorting;
            UpdateSlotsWithCurrentSorting();
        }

        // Reorders the rows among the places they already hold.
        public void UpdateSlotsWithCurrentSorting()
        {
            if (_list == null)
                return;
            List<WorkerBoardSettlerReferences> rows = _list.RuntimeElements
                .Select(x => x.GetComponent<WorkerBoardSettlerReferences>()).Where(x => x != null).ToList();
            List<int> places = rows.Select(x => x.transform.GetSiblingIndex()).OrderBy(x => x).ToList();
            IOrderedEnumerable<WorkerBoardSettlerReferences> sorted = _sorting == NAME_SORTING
                ? (_descending ? rows.OrderByDescending(x => x.Name.text) : rows.OrderBy(x => x.Name.text))
                : (_descending ? rows.OrderByDescending(GetLevel) : rows.OrderBy(GetLevel));
            int place = 0;
            foreach (WorkerBoardSettlerReferences row in sorted.ThenBy(x => x.Name.text).ToList())
                row.transform.SetSiblingIndex(places[place++]);
        }

        private int GetLevel(WorkerBoardSettlerReferences p_row) =>
            _sorting < p_row.Attributes.Length && int.TryParse(p_row.Attributes[_sorting].Level.text, out int level) ? level : 0;
    }
}
