namespace TFTPServer.InfrastructureServices
{
    using System;

    using TFTPServer.Foundation.Definitions;

    using Unity;

    ///<summary>
    /// The one container of the process, over Unity.
    ///</summary>
    public class IoCContainer : IIoCContainer
    {
        private static readonly IoCContainer _instance = new IoCContainer();

        private readonly IUnityContainer _container = new UnityContainer();

        public static IoCContainer Instance
        {
            get { return _instance; }
        }

        public T Resolve<T>()
        {
            return _container.Resolve<T>();
        }

        /// <summary>
        /// The implementor is the singleton and the interface maps to it, so resolving either
        /// gives the same instance.
        /// </summary>
        public void RegisterAsSingleton<TInterface, TImplementor>() where TImplementor : TInterface
        {
            _container.RegisterSingleton<TImplementor>();
            _container.RegisterType<TInterface, TImplementor>();
        }

        public void RegisterInstance(Type type, object instance)
        {
            _container.RegisterInstance(type, instance);
        }
    }
}
