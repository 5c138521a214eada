/*
 * Apiary building manager that adds no members of its own; its constructor passes container,
 * config and data straight to HusbandryObjectManager.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Extensions;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.DateTime.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.LargeResources.Logic;

namespace ElleLia.VF.Breeding.Logic
{
    public class ApiaryObjectManager : HusbandryObjectManager
    {
        public ApiaryObjectManager(IObjectContainer p_container, HusbandryConfigSO p_config, HusbandryObjectData p_data) : base(p_container, p_config, p_data)
        {
        }
    }
}
