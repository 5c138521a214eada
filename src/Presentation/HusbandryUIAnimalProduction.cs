/*
 * Shows an animal building's production: how many young and adult animals it has, what they eat,
 * and the resources they yield. Awake caches the production items under the resources group. The
 * update methods push an icon, an amount and a color into HusbandryUIAnimalProductionItem slots:
 * white for animals, red for feed and green for resources. Apiary mode reuses the young slot for
 * the bee count and hides the other three slots.
 */
using ElleLia.VF.Items.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ElleLia.VF.Breeding.Presentation
{
	internal class HusbandryUIAnimalProduction : MonoBehaviour
	{
		// Properties

		public HusbandryUIAnimalProductionItem YoungItem => _youngItem;
		public HusbandryUIAnimalProductionItem YoungFeedItem => _youngFeedItem;
		public HusbandryUIAnimalProductionItem AdultItem => _adultItem;
		public HusbandryUIAnimalProductionItem AdultFeedItem => _adultFeedItem;
		public HusbandryUIAnimalProductionItem[] ResourcesItems => _resourcesItems;

		[SerializeField] private HusbandryUIAnimalProductionItem _youngItem;
		[SerializeField] private HusbandryUIAnimalProductionItem _youngFeedItem;
		[SerializeField] private HusbandryUIAnimalProductionItem _adultItem;
		[SerializeField] private HusbandryUIAnimalProductionItem _adultFeedItem;
		[SerializeField] private Transform _resourcesGroup;

		/// <summary>
		/// Filled in Awake and exposed through ResourcesItems. UpdateResourcesValues walks the
		/// group's children directly instead of using this array.
		/// </summary>
		private HusbandryUIAnimalProductionItem[] _resourcesItems;

		private void Awake()
		{
			_resourcesItems = _resourcesGroup.GetComponentsInChildren<HusbandryUIAnimalProductionItem>();
		}

		internal void UpdateYoungValues(Sprite p_youngIcon, int p_youthAmount, Sprite p_feedIcon, int p_feedAmount)
		{
			_youngItem.UpdateValues(p_youngIcon, p_youthAmount, Color.white);
			_youngFeedItem.UpdateValues(p_feedIcon, p_feedAmount, Color.red);
		}

		internal void UpdateAdultValues(Sprite p_adultIcon, int p_adultsAmount, Sprite p_feedIcon, int p_feedAmount)
		{
			_adultItem.UpdateValues(p_adultIcon, p_adultsAmount, Color.white);
			_adultFeedItem.UpdateValues(p_feedIcon, p_feedAmount, Color.red);
		}

		internal void UpdateApiaryValues(Sprite p_beesIcon, int p_beesAmount)
		{
			_youngItem.UpdateValues(p_beesIcon, p_beesAmount, Color.white);

			_youngFeedItem.Hide();
			_adultItem.Hide();
			_adultFeedItem.Hide();
		}

		internal void UpdateResourcesValues(ItemReference[] p_resourcesReferences, int p_adultsAmount)
		{
			// Child i shows reference i. With 4 children and 2 references, children 2 and 3 are
			// hidden.
			for (var i = 0; i < _resourcesGroup.childCount; i++)
			{
				var childGameObject = _resourcesGroup.GetChild(i).gameObject;

				if (i >= p_resourcesReferences.Length)
				{
					childGameObject.SetActive(false);
					continue;
				}

				var resource = p_resourcesReferences[i];
				var item = childGameObject.GetComponent<HusbandryUIAnimalProductionItem>();

				// A reference with no item scheme hides its slot instead of showing an empty icon.
				if (resource.ItemScheme == null)
				{
					childGameObject.SetActive(false);
					continue;
				}

				// A random-range reference shows its range multiplied by the adult count.
				// Otherwise the single amount is multiplied: an amount of 2 with 5 adults shows
				// 10.
				if (resource.RandomRange)
				{
					item.UpdateValues(resource.ItemScheme.Data.Icon, resource.AmountRange * p_adultsAmount, Color.green);
				}
				else
				{
					item.UpdateValues(resource.ItemScheme.Data.Icon, resource.GetAmount() * p_adultsAmount, Color.green);
				}

				// Reactivating here brings back a slot that an earlier call hid.
				childGameObject.SetActive(true);
			}
		}
	}
}
