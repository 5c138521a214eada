/*
 * Builds the husbandry feeder panel's controller from this asset. The three Wwise events set in
 * the inspector are packed into a HusbandryFeederUIPanelSFXCollection, which is handed to a new
 * HusbandryFeederUIController together with the base data it receives by reference.
 */
using AK.Wwise;
using ElleLia.Core.UI.Logic;
using UnityEngine;
using Event = AK.Wwise.Event;

namespace ElleLia.VF.Breeding.Presentation
{
	[CreateAssetMenu(menuName = "UI/Gameplay/Breeding/Husbandry Feeder Controller Scheme")]
	public class HusbandryFeederUIControllerSchemeSO : PanelControllerSchemeSO
	{
		[SerializeField] private Event _feedEvent;
		[SerializeField] private Event _selectButtonSFX;
		[SerializeField] private Event _changeValueButtonSFX;
		
		public override PanelController CreatePanelController(ref PanelControllerBaseData p_baseData)
		{
			var husbandryUISFXCollection = new HusbandryFeederUIPanelSFXCollection(_feedEvent, _selectButtonSFX, _changeValueButtonSFX);
			return new HusbandryFeederUIController(ref p_baseData, husbandryUISFXCollection);
		}
	}

	/// <summary>
	/// Plain holder that carries the feeder panel's three sound events from the scheme asset into
	/// its controller. It keeps the references exactly as they are passed in.
	/// </summary>
	public class HusbandryFeederUIPanelSFXCollection
	{
		public Event FeedButtonSFX;
		public Event SelectButtonSFX;
		public Event ChangeValueButtonSFX;

		public HusbandryFeederUIPanelSFXCollection(Event p_feedButtonSFX, Event p_selectButtonSFX, Event p_changeValueButtonSFX)
		{
			FeedButtonSFX = p_feedButtonSFX;
			SelectButtonSFX = p_selectButtonSFX;
			ChangeValueButtonSFX = p_changeValueButtonSFX;
		}
	}
}
