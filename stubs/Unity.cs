// Stand-in for Unity 3's Microsoft.Practices.Unity (not served here): hands on to Unity 5.11.10,
// and adapts it to CommonServiceLocator 2.0.5.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Unity
{
    public interface IUnityContainer
    {
        IUnityContainer RegisterInstance(Type t, string name, object instance);

        IUnityContainer RegisterType(Type from, Type to, string name);

        object Resolve(Type t, string name);
    }

    /// <summary>
    /// Registers itself, so that resolving IUnityContainer gives this wrapper. Instances are held
    /// strongly; a named resolve does not fall back to the unnamed registration.
    /// </summary>
    public class UnityContainer : IUnityContainer
    {
        public UnityContainer()
        {
            Inner = new global::Unity.UnityContainer();
            RegisterInstance(typeof(IUnityContainer), null, this);
        }

        public global::Unity.IUnityContainer Inner { get; }

        public IUnityContainer RegisterInstance(Type t, string name, object instance)
        {
            Inner.RegisterInstance(t, name, instance, new global::Unity.Lifetime.ContainerControlledLifetimeManager());
            return this;
        }

        public IUnityContainer RegisterType(Type from, Type to, string name)
        {
            Inner.RegisterType(from, to, name, null);
            return this;
        }

        public object Resolve(Type t, string name)
        {
            return Inner.Resolve(t, name);
        }
    }

    public static class UnityContainerExtensions
    {
        public static IUnityContainer RegisterInstance<TInterface>(this IUnityContainer container, TInterface instance)
        {
            return container.RegisterInstance(typeof(TInterface), null, instance);
        }

        public static IUnityContainer RegisterInstance(this IUnityContainer container, Type t, object instance)
        {
            return container.RegisterInstance(t, null, instance);
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, string name) where TTo : TFrom
        {
            return container.RegisterType(typeof(TFrom), typeof(TTo), name);
        }

        public static T Resolve<T>(this IUnityContainer container)
        {
            return (T)container.Resolve(typeof(T), null);
        }
    }

    public class UnityServiceLocator : global::CommonServiceLocator.ServiceLocatorImplBase
    {
        private readonly global::Unity.IUnityContainer container;

        /// <summary>
        /// Only stores the container, unlike Unity's own UnityServiceLocator, which also registers
        /// itself in the container as IServiceLocator and disposes the container when it is
        /// disposed.
        /// </summary>
        public UnityServiceLocator(global::Unity.IUnityContainer container)
        {
            this.container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return container.Resolve(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return global::Unity.UnityContainerExtensions.ResolveAll(container, serviceType);
        }
    }
}
