/*
 * Specializes the unit of work for the platform database. The base class is given the connection
 * choice and calls GetMainContext to build an Entity Framework context over the MainModel metadata
 * embedded as resources. AsAdmin builds an instance from the server, database and admin
 * credentials held in Current.
 */
using System.Data.Entity.Core.EntityClient;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class UnitOfWorkPlatform : UnitOfWorkBase
    {
        #region Overridden Methods

        /// <summary>
        /// Wraps the plain SQL connection string from the base in an entity connection string with
        /// the SqlClient provider. It also names the conceptual, storage and mapping model
        /// resources.
        /// </summary>
        protected override MainContextPlatform GetMainContext(string connectionString)
        {
            return new MainContextPlatform(new EntityConnectionStringBuilder
            {
                Provider = "System.Data.SqlClient",
                ProviderConnectionString = connectionString,
                Metadata = @"res://*/MainModel.csdl|res://*/MainModel.ssdl|res://*/MainModel.msl"
            }.ToString());
        }

        #endregion

        #region Constructors

        public UnitOfWorkPlatform()
            : base(false)
        {
        }

        public UnitOfWorkPlatform(string serverName, string dbName, string login, string password)
            : base(serverName, dbName, login, password, false)
        {
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Reads Current's static connection values at call time, so they must already be set.
        /// Those properties are plain auto-properties with no session lookup.
        /// </summary>
        public static UnitOfWorkPlatform AsAdmin()
        {
            return new UnitOfWorkPlatform(Current.ServerName, Current.DatabaseName, Current.DbAdminLogin, Current.DbAdminPassword);
        }

        #endregion
        public UnitOfWorkPlatform(int commandTimeout)
            : base(commandTimeout)
        {
        }
         
		public UnitOfWorkPlatform(SqlConnectionParameters connectionParams)
			: base(connectionParams)
		{
		}
    }
}
