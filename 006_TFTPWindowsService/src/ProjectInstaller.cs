/*
 * Supplies the installer that registers the service to run as LocalSystem and start automatically,
 * under the name ServiceManager uses, so the installed service and the code that controls it
 * agree.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;
using TFTPServer.InfrastructureServices;

namespace TFTPWindowsService
{
    /// <summary>
    /// Describes the service that ServiceManager.InstallService installs through InstallHelper.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller { ServiceName = ServiceManager.ServiceName, StartType = ServiceStartMode.Automatic });
        }
    }
}
