// Game module Save: saving objects' managers, and the scene's save file.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Functions.Save.Logic;
using ElleLia.Core.Save.Logic;

namespace ElleLia.VF.Save.Logic
{
    /// <summary>
    /// A manager whose state is saved under its SaveRegisterID.
    /// </summary>
    public interface ISavableObjectManager
    {
        string SaveRegisterID { get; }
        bool CanSaveObject { get; }
        void Save(ISaveRegisterController p_register);
        void Load(ILoadRegisterController p_register);
    }

    /// <summary>
    /// Saves every savable manager of its object into a child register by SaveRegisterID, and
    /// registers the object with the scene save manager while enabled.
    /// </summary>
    public class SaveObjectManager : LogicManager<IObjectContainer>, ISaveObjectManager, IEnableElement, IDisposeElement
    {
        public bool IsSaveBlocked { get; private set; }

        public SaveObjectManager(IObjectContainer p_container) : base(p_container)
        {
        }

        public void EnableElement()
        {
            Container.Scene.GetElement<ISaveSceneManager>(false)?.AddObject(this);
        }

        public void DisposeElement()
        {
            Container.Scene.GetElement<ISaveSceneManager>(false)?.RemoveObject(this);
        }

        public void SetBlockSave(bool p_block)
        {
            IsSaveBlocked = p_block;
        }

        public void SaveObject(ISaveRegisterController p_register)
        {
            foreach (ISavableObjectManager manager in Container.GetElements<ISavableObjectManager>())
            {
                if (manager.CanSaveObject)
                {
                    manager.Save(p_register.CreateChildRegister(manager.SaveRegisterID));
                }
            }
        }

        public void LoadObject(ILoadRegisterController p_register)
        {
            foreach (ISavableObjectManager manager in Container.GetElements<ISavableObjectManager>())
            {
                ILoadRegisterController register = p_register.GetChildRegister(manager.SaveRegisterID);
                if (manager.CanSaveObject && register != null)
                {
                    manager.Load(register);
                }
            }
        }
    }

    /// <summary>
    /// Adds a SaveObjectManager to the object.
    /// </summary>
    public class SaveObjectInstaller : ObjectContainerInstaller
    {
        public override void Install()
        {
            new SaveObjectManager(Container);
        }
    }
}
