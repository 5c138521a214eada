// Stand-in for Zenject: bindings, singletons and constructor injection, as the installers use them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Holds bindings from contract types to instances or implementations.
    /// </summary>
    public class DiContainer
    {
        private readonly Dictionary<Type, Func<object>> _bindings = new();
        private readonly List<Type> _nonLazy = new();

        public BindInfo<T> Bind<T>() => new(this);

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type p_type)
        {
            if (_bindings.TryGetValue(p_type, out Func<object> factory))
            {
                return factory();
            }

            if (p_type.IsAbstract || p_type.IsInterface)
            {
                throw new InvalidOperationException($"No binding for {p_type.Name}");
            }

            // An unbound concrete type is built here through its widest constructor; Zenject
            // itself throws when resolving a type that has no binding.
            return Instantiate(p_type);
        }

        internal object Instantiate(Type p_type)
        {
            ConstructorInfo constructor = p_type.GetConstructors().OrderByDescending(x => x.GetParameters().Length).First();
            return constructor.Invoke(constructor.GetParameters().Select(x => Resolve(x.ParameterType)).ToArray());
        }

        public void ResolveNonLazy()
        {
            foreach (Type type in _nonLazy)
            {
                Resolve(type);
            }

            _nonLazy.Clear();
        }

        internal void SetBinding(Type p_type, Func<object> p_factory) => _bindings[p_type] = p_factory;

        internal void AddNonLazy(Type p_type) => _nonLazy.Add(p_type);
    }

    /// <summary>
    /// The fluent binding of one contract.
    /// </summary>
    public class BindInfo<TContract>
    {
        private readonly DiContainer _container;
        private Type _implementation = typeof(TContract);

        public BindInfo(DiContainer p_container)
        {
            _container = p_container;
        }

        public BindInfo<TContract> FromInstance(TContract p_instance)
        {
            _container.SetBinding(typeof(TContract), () => p_instance);
            return this;
        }

        public BindInfo<TContract> To<TImplementation>() where TImplementation : TContract
        {
            _implementation = typeof(TImplementation);
            Type implementation = _implementation;
            _container.SetBinding(typeof(TContract), () => _container.Instantiate(implementation));
            return this;
        }

        public BindInfo<TContract> AsSingle()
        {
            object instance = null;
            Type implementation = _implementation;
            // This rebinds to a newly built implementation, so an instance given earlier through
            // FromInstance is dropped; in Zenject, FromInstance().AsSingle() keeps that instance.
            _container.SetBinding(typeof(TContract), () => instance ??= _container.Instantiate(implementation));
            return this;
        }

        public void NonLazy() => _container.AddNonLazy(typeof(TContract));
    }

    /// <summary>
    /// An asset that adds bindings to a scene context.
    /// </summary>
    public abstract class ScriptableObjectInstaller : ScriptableObject
    {
        public DiContainer Container { get; set; }

        public abstract void InstallBindings();
    }
}
