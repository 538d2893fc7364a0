/*
 * Carries SQL Server connection settings as four settable properties, filled directly or parsed
 * from a connection string. It can also copy them into an independent instance.
 */
using System.Data.SqlClient;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class SqlConnectionParameters
    {
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string DbAdminLogin { get; set; }
        public string DbAdminPassword { get; set; }

        /// <summary>
        /// Copies the four strings into a new object, so later assignments on either instance do
        /// not affect the other.
        /// </summary>
        public SqlConnectionParameters Clone()
        {
            return new SqlConnectionParameters()
                       {
                           ServerName = ServerName,
                           DatabaseName = DatabaseName,
                           DbAdminLogin = DbAdminLogin,
                           DbAdminPassword = DbAdminPassword
                       };
        }

        public SqlConnectionParameters()
        {
        }

        /// <summary>
        /// SqlConnectionStringBuilder throws on a malformed string. Keys that are absent leave the
        /// matching properties as empty strings.
        /// </summary>
        public SqlConnectionParameters(string connectionString)
        {
            SqlConnectionStringBuilder s = new SqlConnectionStringBuilder(connectionString);
            ServerName = s.DataSource;
            DatabaseName = s.InitialCatalog;
            DbAdminLogin = s.UserID;
            DbAdminPassword = s.Password;
        }
    }
}
