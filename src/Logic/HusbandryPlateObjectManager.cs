/*
 * Turns a husbandry plate into an interactable object. The constructor loads the plate's
 * interaction definition from the interactions database. The plate creates a plain plate
 * interaction whenever asked and reports whether it can be selected through CanBeSelected, which
 * the husbandry building switches with Enable and Disable. The plate finds its building only
 * through the OnGetHusbandry callback, which the building sets when it picks up the plate.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Detection.Data;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Interaction.Data;
using ElleLia.VF.Interaction.Logic;
using System;
using UnityEngine;

namespace ElleLia.VF.Breeding.Logic
{
    /// <summary>
    /// Adds nothing to the base interaction beyond its instigator and interactable.
    /// </summary>
    internal class PlateInteraction : VF.Interaction.Logic.Interaction
    {
        internal PlateInteraction(IInteractionObjectManager p_instigator, IInteractableObjectManager p_interactable) : base(p_instigator, p_interactable)
        {
        }
    }

    internal class HusbandryPlateObjectManager : LogicManager<IObjectContainer>, IHusbandryPlateObjectManager
    {
        public InteractionDefinitionSO InteractionDefinition { get; set; }

        public event Action OnInteractableUpdate;

        public Transform DetectableTransform => Container.GameObject.transform;

        public string InteractableName => _data.Name;

        /// <summary>
        /// False until Enable is called; the owning building sets it from its construction state.
        /// </summary>
        public bool CanBeSelected { get; private set; }

        public event Func<IHusbandryObjectManager> OnGetHusbandry;

        public HusbandryPlateObjectData Data => _data;


        private readonly HusbandryPlateObjectData _data;
        private VF.Interaction.Logic.Interaction _interaction;


        public HusbandryPlateObjectManager(IObjectContainer p_container, HusbandryPlateObjectData p_data) : base(p_container)
        {
            _data = p_data;
            SetupInteractionDefinition();
        }

        public void Enable()
        {
            CanBeSelected = true;
        }

        public void Disable()
        {
            CanBeSelected = false;
        }

        /// <summary>
        /// Returns null while no building has subscribed to OnGetHusbandry.
        /// </summary>
        public IHusbandryObjectManager GetHusbandry()
        {
            return OnGetHusbandry?.Invoke();
        }

        public void AssignToInteraction()
        {
        }

        /// <summary>
        /// Always succeeds and replaces any interaction kept from an earlier call; the hit data is
        /// not used.
        /// </summary>
        public bool TryCreateInteraction(IInteractionObjectManager p_instigator, RaycastHit p_hitData, out VF.Interaction.Logic.Interaction p_interaction)
        {
            _interaction = new PlateInteraction(p_instigator, this);
            p_interaction = _interaction;
            return true;
        }


        private void SetupInteractionDefinition()
        {
            // Both the database and the definition are requested as required (true).
            var database = Container.Scene.Project.Databases.GetElement<InteractionsDatabaseSO>(true);
            InteractionDefinition = database.GetElementByID(458782u, true);
        }
    }
}
