// Game module Save: the scene's save file of objects, scene managers, quests and runtime registers.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Quests.Logic;
using ElleLia.Core.Save.Logic;
using System.Collections.Generic;
using UnityEngine;

namespace ElleLia.VF.Save.Logic
{
    /// <summary>
    /// Saves and loads the scene to and from a file.
    /// </summary>
    public interface ISaveSceneManager : ILogicManager<ISceneContainer>
    {
        void AddObject(SaveObjectManager p_object);
        void RemoveObject(SaveObjectManager p_object);
        void Save(string p_path);
        void Load(string p_path);
    }

    /// <summary>
    /// Writes every unblocked saving object by its path in the scene, the scene's savable
    /// managers (the clock), the player's quests and the runtime registers. Loads in order: scene
    /// managers (the clock, so end minutes hold), objects, then a frame so the objects made start
    /// before each batch of runtime register callbacks, quests last.
    /// </summary>
    public class SaveSceneManager : LogicManager<ISceneContainer>, ISaveSceneManager
    {
        private readonly List<SaveObjectManager> _objects = new();

        public SaveSceneManager(ISceneContainer p_container) : base(p_container)
        {
        }

        public void AddObject(SaveObjectManager p_object)
        {
            if (!_objects.Contains(p_object))
            {
                _objects.Add(p_object);
            }
        }

        public void RemoveObject(SaveObjectManager p_object)
        {
            _objects.Remove(p_object);
        }

        public void Save(string p_path)
        {
            var root = new SaveRegister();
            ISaveRegisterController scene = root.CreateChildRegister("scene");
            foreach (var manager in Container.GetElements<ISavableObjectManager>())
            {
                if (manager.CanSaveObject)
                {
                    manager.Save(scene.CreateChildRegister(manager.SaveRegisterID));
                }
            }
            ISaveRegisterController objects = root.CreateChildRegister("objects");
            foreach (var pair in GetObjectsByPath())
            {
                pair.Value.SaveObject(objects.CreateChildRegister(pair.Key));
            }
            Container.Project.Player?.GetElement<QuestsManager>()?.Save(root.CreateChildRegister("quests"));
            while (root.RunRuntimeCallbackBatch())
            {
            }
            root.WriteFile(p_path);
        }

        /// <summary>
        /// Loads into a freshly built scene whose objects have started.
        /// </summary>
        public void Load(string p_path)
        {
            SaveRegister root = SaveRegister.ReadFile(p_path);
            ILoadRegisterController scene = root.GetChildRegister("scene");
            foreach (var manager in Container.GetElements<ISavableObjectManager>())
            {
                ILoadRegisterController register = scene?.GetChildRegister(manager.SaveRegisterID);
                if (manager.CanSaveObject && register != null)
                {
                    manager.Load(register);
                }
            }
            ILoadRegisterController objects = root.GetChildRegister("objects");
            foreach (var pair in GetObjectsByPath())
            {
                ILoadRegisterController register = objects?.GetChildRegister(pair.Key);
                if (register != null)
                {
                    pair.Value.LoadObject(register);
                }
            }
            // Objects made by a batch start before the next batch loads them.
            do
            {
                EngineLoop.RunFrame();
            }
            while (root.RunRuntimeCallbackBatch());
            ILoadRegisterController quests = root.GetChildRegister("quests");
            if (quests != null)
            {
                Container.Project.Player?.GetElement<QuestsManager>()?.Load(quests);
            }
        }

        /// <summary>
        /// Unblocked objects by hierarchy path ("Farm/Cowshed/Feeder"); a repeated path gets "#2",
        /// "#3" in registration order.
        /// </summary>
        private List<KeyValuePair<string, SaveObjectManager>> GetObjectsByPath()
        {
            var result = new List<KeyValuePair<string, SaveObjectManager>>();
            var used = new HashSet<string>();
            foreach (SaveObjectManager manager in _objects.ToArray())
            {
                if (manager.IsSaveBlocked)
                {
                    continue;
                }
                string path = manager.Container.GameObject.name;
                for (Transform parent = manager.Container.GameObject.transform.parent; parent != null; parent = parent.parent)
                {
                    path = parent.name + "/" + path;
                }
                string key = path;
                for (int i = 2; !used.Add(key); i++)
                {
                    key = $"{path}#{i}";
                }
                result.Add(new KeyValuePair<string, SaveObjectManager>(key, manager));
            }
            return result;
        }
    }
}
