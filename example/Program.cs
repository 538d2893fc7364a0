using System;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.Example
{
    /// <summary>
    /// Does a calling program's part: sets the connection on Current, opens a unit of work and
    /// reads the database's version rows. Arguments: server database login password.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: IS.DaldeNia.Example.exe <server> <database> <login> <password>");
                return 2;
            }
            Current.ServerName = args[0];
            Current.DatabaseName = args[1];
            Current.DbAdminLogin = args[2];
            Current.DbAdminPassword = args[3];
            try
            {
                using (var unitOfWork = new UnitOfWorkPlatform())
                {
                    foreach (var row in new DbVersionDAO(unitOfWork).GetAll())
                    {
                        Console.WriteLine($"region {row.RegionCode}, inspectorate {row.InspectorateCode}, workplace {row.WorkplaceCode}, version {row.Version}");
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("No rows: " + ex.GetBaseException().Message);
                return 1;
            }
        }
    }
}
