/*
 * Contract for an agent that can be started and stopped, with enabled and running flags, a
 * listening port and interface, an any-IP flag, IP permissions and a configuration manager
 * reference.
 */
using System.Collections.Generic;
using System.Net;

namespace TFTPServer.Foundation.Definitions
{
    public interface IRemoteAgent
    {
        void Start();
        void Stop();
        bool IsEnabled { get; set; }
        bool IsRunning { get; }
        int Port { get; set; }
        IPAddress Interface { get; set; }
        bool CanConnectAnyIPAddress { get; set; }
        IEnumerable<RemoteAgentIPPermission> IPPermissions { get; set; }        
        IConfigurationManager ConfigurationManager { get; set; }
    }
}
