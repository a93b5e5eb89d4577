/*
 * Minimal container contract: resolve by type, register an implementation as a singleton, or
 * register an existing instance for a type.
 */
using System;

namespace TFTPServer.Foundation.Definitions
{
    public interface IIoCContainer
    {
        T Resolve<T>();
        void RegisterAsSingleton<TInterface, TImplementor>()
            where TImplementor : TInterface;
        void RegisterInstance(Type type, object instance);
    }
}
