using System.Net;
using System.Net.Sockets;

namespace IS.DaldeNia.Platform.DAL.Common.Tests
{
    /// <summary>
    /// Points Current's connection settings at a free port of this machine where nothing listens,
    /// so that a job runs up to its connection to SQL Server and fails there.
    /// </summary>
    public static class NoServer
    {
        public static string Address()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "127.0.0.1," + port;
        }

        public static void Set()
        {
            Current.ServerName = Address();
            Current.DatabaseName = "Register";
            Current.DbAdminLogin = "admin";
            Current.DbAdminPassword = "secret";
        }
    }
}
