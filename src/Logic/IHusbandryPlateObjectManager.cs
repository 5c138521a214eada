/*
 * Contract for an interactable, detectable plate that can be enabled and disabled. GetHusbandry
 * returns the husbandry building the plate obtains through the OnGetHusbandry event.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Detection.Data;
using ElleLia.Helpers;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Interaction.Logic;
using ElleLia.VF.Settlement.Logic;
using System;

namespace ElleLia.VF.Breeding.Logic
{
    public interface IHusbandryPlateObjectManager : IInteractableObjectManager, IContainerElement<IObjectContainer>, IDetectable
    {
        HusbandryPlateObjectData Data {get;}
        event Func<IHusbandryObjectManager> OnGetHusbandry;
        void Enable();
        void Disable();
        IHusbandryObjectManager GetHusbandry();
    }
}
