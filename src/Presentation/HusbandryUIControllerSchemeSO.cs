/*
 * Asset for the main husbandry panel. It holds the audio set and the localized labels, and passes
 * them in a fixed argument order into a new HusbandryUIController when a panel controller is
 * requested. HusbandryUIAudio groups the panel's Wwise events into one field.
 */
using ElleLia.Core.UI.Logic;
using System;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Breeding.Presentation
{
    [CreateAssetMenu(menuName = "UI/Gameplay/Breeding/Husbandry Controller Scheme")]
    public class HusbandryUIControllerSchemeSO : PanelControllerSchemeSO
    {
        /// <summary>
        /// Set in the inspector and passed as the fifth constructor argument, after the building
        /// tab label.
        /// </summary>
        [SerializeField]
        private LocalizedString _workEfficiencyLabel;
        public HusbandryUIAudio AudioData;
        public LocalizedString BreedingTabLabel;
        public LocalizedString BuildingTabLabel;
        
        public LocalizedString FeedLabel;
        public LocalizedString ProductionLabel;

        public override PanelController CreatePanelController(ref PanelControllerBaseData p_baseData)
        {
            return new HusbandryUIController(ref p_baseData, AudioData, BreedingTabLabel, BuildingTabLabel, _workEfficiencyLabel, 
                FeedLabel, ProductionLabel);
        }
    }
    
    /// <summary>
    /// Marked serializable so that Unity shows and saves it inline as part of the scheme asset.
    /// </summary>
    [Serializable]
    public class HusbandryUIAudio
    {
        public AK.Wwise.Event BuyEvent;
        public AK.Wwise.Event SellEvent;
        public AK.Wwise.Event SlaughterEvent;
        public AK.Wwise.Event SelectButtonSFX;
        public AK.Wwise.Event TabButtonSFX;
        /// <summary>
        /// The sorting controller posts this event on the main camera's object whenever a sort
        /// label is used with sound on.
        /// </summary>
        public AK.Wwise.Event SortButtonSFX;
        public AK.Wwise.Event ToggleListButtonSFX;
        public AK.Wwise.Event WorkerButtonSFX;
        public AK.Wwise.Event ScrollbarButtonSFX;
    }
}
