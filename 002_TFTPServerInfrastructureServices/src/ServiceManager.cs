using System;
using System.Linq;
using System.ServiceProcess;
using System.Reflection;
using System.IO;
using System.Configuration.Install;
using System.ComponentModel;

using TFTPServer.InfrastructureServices.Properties;

namespace TFTPServer.InfrastructureServices
{
    /// <summary>
    /// Class provides interfaces for operations on windows service of TFTP server.
    /// </summary>
    /// <remarks>Provides interfaces for install/uninstall service and 
    /// check if installed and/or can it be installed/uninstalled.</remarks>
    [Localizable(false)]
    public class ServiceManager
    {
        /// <summary>
        /// Name of the service instance
        /// </summary>
        [Localizable(false)]
        private static string _serviceName = "TFTPService";

        /// <summary>
        /// Name of the service installation file
        /// </summary>
        [Localizable(false)]
        private static string _serviceInstallFile = "TFTPWindowsService.exe";

        /// <summary>
        /// Gets the name of the service instance
        /// </summary>
        public static string ServiceName
        {
            get
            {
                return _serviceName;
            }
        }

        /// <summary>
        /// Checks if the service can be installed.
        /// </summary>
        /// <returns>True - the service can be installed, otherwise - false.</returns>
        /// <remarks>Method is used prior to attempt in install service for
        /// avoid raising of exception that occured if operation can't be performed.</remarks>
        public static Boolean CanServiceBeInstalled()
        {
            //1. Check if service is installed
            Boolean canBeInstalled = false;
            // Installing requires the service to be absent; the file check runs only in that case.
            canBeInstalled = !IsServiceInstalled();

            //2. If not - check if it can be installed
            if (canBeInstalled)
            {
                //2.1  Get path of installation file.
                String installationFilePath = ServiceManager.GetInstallationFilePath();

                //2.2 Check if installation file is exists
                canBeInstalled = ServiceManager.IsInstallationFileExists(installationFilePath);
            }

            return canBeInstalled;
        }

        /// <summary>
        /// Checks if the service can be uninstalled.
        /// </summary>
        /// <returns>True - the service can be uninstalled, otherwise - false.</returns>
        /// <remarks>Method is used prior to attempt in uninstall service for
        /// avoid raising of exception that occured if operation can't be performed.</remarks>
        public static Boolean CanServiceBeUninstalled()
        {
            //1. Check if service is installed
            Boolean canBeUninstalled = false;
            // Uninstalling also needs the executable beside the tool, because InstallHelper loads
            // it to find the installers to remove.
            canBeUninstalled = IsServiceInstalled();

            //2. If so - check if it can be uninstalled
            if (canBeUninstalled)
            {
                //2.1  Get path of installation file.
                String installationFilePath = ServiceManager.GetInstallationFilePath();

                //2.2 Check if installation file is exists
                canBeUninstalled = ServiceManager.IsInstallationFileExists(installationFilePath);
            }

            return canBeUninstalled;
        }

        /// <summary>
        /// Install the service.
        /// </summary>
        public static void InstallService()
        {
            try
            {
                //Get path of installation file.
                String installationFilePath = ServiceManager.GetInstallationFilePath();

                //Install the service
                ManagedInstallerClass.InstallHelper(new String[] { installationFilePath });

                //Try to start already installed service
                ServiceManager.TryToStartServer();
            }
            catch (InvalidOperationException ex)
            {
                // A security failure wrapped in InvalidOperationException is rethrown as a bare
                // SecurityException carrying only the inner message, so callers can tell
                // permission problems from other failures; the original stack is not kept.
                if (ex.InnerException is System.Security.SecurityException)
                {
                    throw new System.Security.SecurityException(ex.InnerException.Message);
                }

                // Any other invalid-operation failure, including one raised while starting the
                // service after a successful install, keeps its type and is wrapped with the
                // original as inner exception.
                throw new InvalidOperationException(
                    String.Format(Resources.ServiceManager_InstallService_Exception_occured_on_install_service_attempt___0_, 
                                  ex.Message), ex);
            }
            catch (Exception ex)
            {
                throw new Exception(
                    String.Format(Resources.ServiceManager_InstallService_Exception_occured_on_install_service_attempt___0_, 
                                  ex.Message), ex);
            }
        }

        /// <summary>
        /// Uninstall the service.
        /// </summary>
        public static void UninstallService()
        {
            try
            {
                //Get path of installation file.
                String installationFilePath = ServiceManager.GetInstallationFilePath();

                //Uninstall the services
                ManagedInstallerClass.InstallHelper(new String[] { "/u", installationFilePath });
            }
            catch (System.Security.SecurityException ex)
            {
                // Rethrown as a new SecurityException with the same message, so callers see the
                // same exception type from every security path.
                throw new System.Security.SecurityException(ex.Message);
            }
            catch (InstallException ex)
            {
                String exceptionMessage;

                // Every InstallException becomes a SecurityException; only the message differs,
                // taken from an inner SecurityException or else the resource text.
                if (ex.InnerException is System.Security.SecurityException)
                {
                    exceptionMessage = ex.InnerException.Message;
                }
                else
                {
                    exceptionMessage = Resources.ServiceManager_UninstallService_Requested_operation_is_not_allowed;
                }

                throw new System.Security.SecurityException(exceptionMessage);
            }
            catch (InvalidOperationException ex)
            {
                if (ex.InnerException is System.Security.SecurityException)
                {
                    throw new System.Security.SecurityException(ex.InnerException.Message);
                }

                // Catch order matters: InstallException is handled first, and the generic
                // Exception clause catches only what no earlier clause took.
                throw new InvalidOperationException(
                    String.Format(Resources.ServiceManager_UninstallService_Invalid_operation_exception_occured_on_uninstall_service_attempt___0_,
                                  ex.Message), ex);
            }
            catch (Exception ex)
            {
                throw new Exception(
                    String.Format(Resources.ServiceManager_UninstallService_Generic_exception_occured_on_uninstall_service_attempt___0_,
                                  ex.Message), ex);
            }
        }

        /// <summary>
        /// Gets path to the service installation file.
        /// </summary>
        /// <returns>Path to the service installation file</returns>
        private static String GetInstallationFilePath()
        {
            //Get location of administration module.
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Location is the full path of this assembly file; stripping the manifest module name
            // leaves its directory, so the service executable is looked for beside the
            // administration tool.
            String assemblyPath = assembly.Location;
            String assemblyName = assembly.ManifestModule.Name;

            //Make path relative for windows service module
            String installationFilePath = assemblyPath.Replace(assemblyName, String.Empty);
            installationFilePath = Path.Combine(installationFilePath, _serviceInstallFile);

            return installationFilePath;
        }

        /// <summary>
        /// Check if the specified file is exists.
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns>True - file is existing, otherwise - false</returns>
        private static Boolean IsInstallationFileExists(String filePath)
        {
            return File.Exists(filePath);
        }

        /// <summary>
        /// Check if the service is already installed
        /// </summary>
        /// <returns>True - if service is installed, otherwise - false</returns>
        public static Boolean IsServiceInstalled()
        {
            // GetServices is called outside the try, so a failure to enumerate services propagates
            // instead of reading as "not installed".
            ServiceController[] controllers = ServiceController.GetServices();

            try
            {
                // First throws when no service has this name, and the catch turns that into false;
                // a found element is never null, so the comparison only makes the result boolean.
                // The name match is case-sensitive.
                return (from sc in controllers
                        where sc.ServiceName == _serviceName
                        select sc).First() != null;
            }
            catch 
            {
                return false;
            }
        }

        /// <summary>
        /// Attempts to run already installed service.
        /// </summary>
        /// <remarks>If attempt to start the service was failed than exception is raised.</remarks>
        private static void TryToStartServer()
        {
            using (ServiceController controller = new ServiceController(ServiceManager.ServiceName))
            {
                // Start throws InvalidOperationException if the service cannot be started; this
                // method does not wait for the service to reach the running state.
                controller.Start();
            }
        }
    }
}
