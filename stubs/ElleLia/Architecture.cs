// Stand-in for the maker's architecture framework: IDs, databases, containers and their managers' life cycle.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;
using Zenject;

namespace ElleLia.Core.Architecture.Data
{
    /// <summary>
    /// Numeric ID of a database element.
    /// </summary>
    [Serializable]
    public readonly struct UintID : IEquatable<UintID>
    {
        public uint Value { get; }

        [JsonConstructor]
        public UintID(uint value)
        {
            Value = value;
        }

        public static implicit operator UintID(uint p_value) => new(p_value);
        public static bool operator ==(UintID p_a, UintID p_b) => p_a.Value == p_b.Value;
        public static bool operator !=(UintID p_a, UintID p_b) => p_a.Value != p_b.Value;
        public bool Equals(UintID p_other) => Value == p_other.Value;
        public override bool Equals(object p_other) => p_other is UintID other && Equals(other);
        public override int GetHashCode() => (int)Value;
        public string ToHex() => Value.ToString("X8");
    }

    public interface IContainerElement
    {
    }

    public interface IContainerElement<out TContainer> : IContainerElement
    {
        TContainer Container { get; }
    }

    public interface IContainer<TElement>
    {
        T GetElement<T>(bool p_required = false) where T : class;
        IReadOnlyList<T> GetElements<T>();
        void AddElement(TElement p_element);
        void RemoveElement(TElement p_element);
    }

    public interface IObjectContainer : IContainer<IContainerElement<IObjectContainer>>
    {
        ISceneContainer Scene { get; }
        GameObject GameObject { get; }
    }

    public interface ISceneContainer : IContainer<IContainerElement<ISceneContainer>>
    {
        IProjectContainer Project { get; }
        T InstantiatePrefabForManager<T>(GameObject p_prefab) where T : class;
        T ResolveFromZenject<T>();
    }

    public interface IProjectContainer
    {
        IDatabasesContainer Databases { get; }
        IObjectContainer Player { get; }
    }

    public interface IDatabase
    {
        IEnumerable<DatabaseElementSO> GetElements();
    }

    public interface IDatabasesContainer : IContainer<IDatabase>
    {
        T GetDatabaseElement<T>(UintID p_id) where T : DatabaseElementSO;
    }

    /// <summary>
    /// An asset that a database holds under an ID.
    /// </summary>
    public class DatabaseElementSO : ScriptableObject
    {
        [SerializeField]
        private UintID _elementID;

        public UintID ElementID => _elementID;
        public virtual string ElementName => name;
    }

    /// <summary>
    /// An asset listing elements of one kind.
    /// </summary>
    public abstract class DatabaseSO<T> : ScriptableObject, IDatabase where T : DatabaseElementSO
    {
        public abstract T[] Elements { get; set; }

        public IEnumerable<DatabaseElementSO> GetElements() => Elements;

        public T GetElementByID(uint p_id, bool p_required = false)
        {
            T element = Elements.FirstOrDefault(x => x.ElementID.Value == p_id);
            if (element == null && p_required)
            {
                throw new KeyNotFoundException($"{name} has no element {p_id}");
            }

            return element;
        }
    }

    /// <summary>
    /// A list of elements looked up by type.
    /// </summary>
    public class ElementsContainer<TElement> : IContainer<TElement>
    {
        protected readonly List<TElement> _elements = new();

        public T GetElement<T>(bool p_required = false) where T : class
        {
            T element = _elements.OfType<T>().FirstOrDefault();
            if (element == null && p_required)
            {
                throw new KeyNotFoundException($"{GetType().Name} has no {typeof(T).Name}");
            }

            return element;
        }

        public IReadOnlyList<T> GetElements<T>() => _elements.OfType<T>().ToList();

        public void AddElement(TElement p_element) => _elements.Add(p_element);

        public void RemoveElement(TElement p_element) => _elements.Remove(p_element);
    }

    /// <summary>
    /// The project's databases.
    /// </summary>
    public class DatabasesContainer : ElementsContainer<IDatabase>, IDatabasesContainer
    {
        public T GetDatabaseElement<T>(UintID p_id) where T : DatabaseElementSO
        {
            return _elements.SelectMany(x => x.GetElements()).OfType<T>().FirstOrDefault(x => x.ElementID == p_id);
        }
    }

    /// <summary>
    /// What lives as long as the game: databases and the player.
    /// </summary>
    public class ProjectContainer : IProjectContainer
    {
        public IDatabasesContainer Databases { get; } = new DatabasesContainer();
        public IObjectContainer Player { get; set; }
    }

    /// <summary>
    /// The loaded scene's managers; it binds itself into Zenject for constructor injection.
    /// </summary>
    public class GameSceneContainer : ElementsContainer<IContainerElement<ISceneContainer>>, ISceneContainer
    {
        private readonly DiContainer _zenject = new();

        public static GameSceneContainer Current { get; private set; }

        public IProjectContainer Project { get; }

        public GameSceneContainer(IProjectContainer p_project)
        {
            Project = p_project;
            Current = this;
            _zenject.Bind<ISceneContainer>().FromInstance(this);
        }

        public void Install(params ScriptableObjectInstaller[] p_installers)
        {
            foreach (ScriptableObjectInstaller installer in p_installers)
            {
                installer.Container = _zenject;
                installer.InstallBindings();
            }

            _zenject.ResolveNonLazy();
        }

        public void Initialize()
        {
            foreach (IInitializeElement element in GetElements<IInitializeElement>())
            {
                element.InitializeElement();
            }

            foreach (IEnableElement element in GetElements<IEnableElement>())
            {
                element.EnableElement();
            }
        }

        public void Dispose()
        {
            foreach (IDisableElement element in GetElements<IDisableElement>())
            {
                element.DisableElement();
            }

            foreach (IDisposeElement element in GetElements<IDisposeElement>())
            {
                element.DisposeElement();
            }
        }

        public T InstantiatePrefabForManager<T>(GameObject p_prefab) where T : class
        {
            GameObject instance = UnityEngine.Object.Instantiate(p_prefab);
            return instance.GetComponent<ObjectContainer>().GetElement<T>(true);
        }

        public T ResolveFromZenject<T>() => _zenject.Resolve<T>();
    }
}

namespace ElleLia.Core.Architecture.Logic
{
    using ElleLia.Core.Architecture.Data;

    public interface IInitializeElement
    {
        void InitializeElement();
    }

    public interface IEnableElement
    {
        void EnableElement();
    }

    public interface IDisableElement
    {
        void DisableElement();
    }

    public interface IDisposeElement
    {
        void DisposeElement();
    }

    public interface ILogicManager<out T> : IContainerElement<T>
    {
    }

    /// <summary>
    /// A manager that registers itself into its container when made.
    /// </summary>
    public abstract class LogicManager<T> : ILogicManager<T> where T : class
    {
        public T Container { get; }

        protected LogicManager(T p_container)
        {
            Container = p_container;
            ((IContainer<IContainerElement<T>>)p_container).AddElement(this);
        }
    }

    /// <summary>
    /// Builds managers into an object container when the object wakes.
    /// </summary>
    public abstract class ObjectContainerInstaller : MonoBehaviour
    {
        public IObjectContainer Container { get; internal set; }

        public abstract void Install();
    }

    /// <summary>
    /// One scene object's managers: installed on Awake, initialized and enabled on Start, disabled and
    /// disposed when destroyed.
    /// </summary>
    public class ObjectContainer : MonoBehaviour, IObjectContainer
    {
        private readonly ElementsContainer<IContainerElement<IObjectContainer>> _elements = new();

        public ISceneContainer Scene { get; private set; }
        public GameObject GameObject => gameObject;

        public T GetElement<T>(bool p_required = false) where T : class => _elements.GetElement<T>(p_required);
        public IReadOnlyList<T> GetElements<T>() => _elements.GetElements<T>();
        public void AddElement(IContainerElement<IObjectContainer> p_element) => _elements.AddElement(p_element);
        public void RemoveElement(IContainerElement<IObjectContainer> p_element) => _elements.RemoveElement(p_element);

        private void Awake()
        {
            Scene = GameSceneContainer.Current;
            foreach (ObjectContainerInstaller installer in GetComponents<ObjectContainerInstaller>())
            {
                installer.Container = this;
                installer.Install();
            }
        }

        private void Start()
        {
            foreach (IInitializeElement element in GetElements<IInitializeElement>())
            {
                element.InitializeElement();
            }

            foreach (IEnableElement element in GetElements<IEnableElement>())
            {
                element.EnableElement();
            }
        }

        private void OnDestroy()
        {
            foreach (IDisableElement element in GetElements<IDisableElement>())
            {
                element.DisableElement();
            }

            foreach (IDisposeElement element in GetElements<IDisposeElement>())
            {
                element.DisposeElement();
            }
        }
    }
}

namespace ElleLia.Helpers
{
    public delegate bool BoolDelegate();

    public delegate bool BoolDelegate<in T>(T p_value);

    public delegate float FloatDelegate();

    public enum BoolDelegateOperation
    {
        And,
        Or
    }

    public enum MathDelegateOperation
    {
        Add,
        Multiply
    }

    /// <summary>
    /// Calls every subscriber of a multicast delegate and combines the answers.
    /// </summary>
    public static class DelegateExtensions
    {
        public static bool InvokeAllMembers(this BoolDelegate p_delegate, BoolDelegateOperation p_operation = BoolDelegateOperation.And)
        {
            return Combine(p_delegate?.GetInvocationList().Select(x => ((BoolDelegate)x)()), p_operation);
        }

        public static bool InvokeAllMembers<T>(this BoolDelegate<T> p_delegate, BoolDelegateOperation p_operation, T p_value)
        {
            return Combine(p_delegate?.GetInvocationList().Select(x => ((BoolDelegate<T>)x)(p_value)), p_operation);
        }

        public static float InvokeAllMembers(this FloatDelegate p_delegate, MathDelegateOperation p_operation = MathDelegateOperation.Add)
        {
            float result = p_operation == MathDelegateOperation.Add ? 0f : 1f;
            foreach (FloatDelegate member in p_delegate?.GetInvocationList().Cast<FloatDelegate>() ?? Enumerable.Empty<FloatDelegate>())
            {
                result = p_operation == MathDelegateOperation.Add ? result + member() : result * member();
            }

            return result;
        }

        private static bool Combine(IEnumerable<bool> p_answers, BoolDelegateOperation p_operation)
        {
            // ToList calls every member, as the name says, before combining.
            List<bool> answers = p_answers?.ToList() ?? new List<bool>();
            return p_operation == BoolDelegateOperation.And ? answers.All(x => x) : answers.Any(x => x);
        }
    }
}

namespace ElleLia.Core.Extensions
{
    /// <summary>
    /// Collection helpers.
    /// </summary>
    public static class CollectionExtensions
    {
        public static T GetRandom<T>(this IList<T> p_list) => p_list[UnityEngine.Random.Range(0, p_list.Count)];
    }
}
