using System.ServiceProcess;

namespace TFTPWindowsService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Runs the single TFTPService instance; ServiceBase.Run blocks until the service
            // control manager stops it.
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new TFTPService() 
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
