using System;
using System.Data.SqlClient;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace IS.DaldeNia.Platform.DAL.Common.Tests
{
    /// <summary>
    /// Points Current's connection settings at a free port of this machine where nothing listens,
    /// so that a job runs up to its connection to SQL Server and fails there. Every test uses the
    /// same address: after its first failed connection the pool refuses later attempts at once
    /// instead of waiting out the connect timeout for each.
    /// </summary>
    public static class NoServer
    {
        public static readonly string Address = FreePort();

        static string FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "127.0.0.1," + port;
        }

        public static void Set()
        {
            Current.ServerName = Address;
            Current.DatabaseName = "Register";
            Current.DbAdminLogin = "admin";
            Current.DbAdminPassword = "secret";
        }

        /// <summary>
        /// Runs a job with no server and asserts that what stopped it is the connection to SQL Server.
        /// </summary>
        public static void AssertFailsAtConnection(Action job)
        {
            Set();
            AssertConnectionFailure(Record.Exception(job));
        }

        /// <summary>
        /// Asserts that the connection to SQL Server stands in the exception's chain, with no
        /// NotSupported, InvalidCast or NullReference failure before it.
        /// </summary>
        public static void AssertConnectionFailure(Exception ex)
        {
            Assert.NotNull(ex);
            for (var e = ex; e != null; e = e.InnerException)
            {
                if (e is SqlException || e is System.Data.Entity.Core.EntityException)
                    return;
                Assert.False(e is NotSupportedException || e is InvalidCastException || e is NullReferenceException, e.ToString());
            }
            Assert.True(false, "not a connection failure: " + ex);
        }
    }
}
