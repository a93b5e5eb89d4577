/*
 * A console tool that starts a RemoteManager, opens a session with the agent and calls one
 * IRemoteManager method chosen by name through reflection. It prints every confirmation, data
 * reply, update and error through the four callbacks. Fixed sleeps give the replies time to arrive
 * before the session ends and the manager stops.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Threading;
using TFTPServer.Foundation.Definitions;
using TFTPServer.NetworkOperationsManager;
using TFTPServer.RemoteAgent;

namespace RemoteControl
{
    /// <summary>
    /// Sends one remote command to a server's agent and prints what comes back.
    /// Usage: RemoteControl.exe agent-address agent-port local-port Command [value]
    /// where Command is an IRemoteManager method, e.g. GetConfiguration, SetPort 6969,
    /// SetAllowDirTxt true or AddIPPermissions 10.0.0.1-10.0.0.9.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // args[0] and args[1] give the agent's address and port; args[2] is the local port,
            // bound on every interface.
            var manager = new RemoteManager(IPAddress.Any, int.Parse(args[2]), IPAddress.Parse(args[0]), int.Parse(args[1]),
                command => Console.WriteLine("confirmed: {0}", command),
                (command, data) => Console.WriteLine("data for {0}: {1}", command, Describe(data)),
                (update, data) => Console.WriteLine("update {0}: {1}", update, Describe(data)),
                (error, command) => Console.WriteLine("error {0} for {1}", error, command),
                new UdpSocketFactory());
            manager.Start();
            manager.StartSession();
            Thread.Sleep(500);

            var method = typeof(IRemoteManager).GetMethod(args[3]);
            // Every parameter is converted from the same args[4]; a method without parameters
            // never reads it.
            var parameters = method.GetParameters().Select(p => Convert(p.ParameterType, args[4])).ToArray();
            method.Invoke(manager, parameters);
            // Update subscriptions listen for 30 seconds; other commands wait 2 seconds.
            Thread.Sleep(args[3] == "StartWaitForServerUpdates" ? 30000 : 2000);

            manager.EndSession();
            Thread.Sleep(500);
            manager.Stop();
        }

        private static object Convert(Type type, string value)
        {
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(string)) return value;
            if (type.IsPrimitive) return System.Convert.ChangeType(value, type);
            var range = value.Split('-');
            return new[] { new IPPermission { StartAddress = IPAddress.Parse(range[0]), EndAddress = IPAddress.Parse(range[1]), IsDownloadsAllowed = true, IsUploadsAllowed = true } };
        }

        private static string Describe(object data)
        {
            var list = data as IEnumerable;
            if (list != null) return string.Join("; ", list.Cast<object>().Select(Describe));
            if (data == null) return "-";
            // Only value-type, string and address properties are printed; others are left out.
            var fields = data.GetType().GetProperties().Where(p => p.PropertyType.IsValueType || p.PropertyType == typeof(string) || p.PropertyType == typeof(IPAddress));
            return data.GetType().IsValueType ? data.ToString() : string.Join(", ", fields.Select(p => p.Name + "=" + p.GetValue(data)));
        }
    }
}
