/*
 * Checks the Entity Framework model and connection set-up of UnitOfWorkPlatform. It also covers
 * the T-SQL that AbstractDAO paging and search filters produce, the literals BuildQueryString
 * writes, and the static Current and Options settings. Most tests pass explicit server arguments
 * and only turn queries into text with ToString rather than running them. The three small DAO
 * subclasses give the tests public wrappers around GetAllQueryWithPagging and GetAllQuery.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Data.SqlClient;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using Xunit;

namespace IS.DaldeNia.Platform.DAL.Common.Tests
{
    public class InspectorateQueryDAO : AbstractDAO<Inspectorate>
    {
        public InspectorateQueryDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        public IQueryable<Inspectorate> Page(BaseQueryParam param) => GetAllQueryWithPagging(param);
    }

    public class NotificationQueryDAO : NotificationDAO
    {
        public NotificationQueryDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        public IQueryable<Notification> Query(BaseQueryParam param) => GetAllQuery(param);
    }

    public class PaidActionQueryDAO : PaidActionDAO
    {
        public PaidActionQueryDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }

        public IQueryable<PaidAction> Query(BaseQueryParam param) => GetAllQuery(param);
    }

    public class UnitOfWorkTests
    {
        [Fact]
        public void ModelLoadsAndEveryEntitySetMaps()
        {
            using (var unitOfWork = new UnitOfWorkPlatform("nowhere", "db", "sa", "pw"))
            {
                // _context is the DbContext; the adapter exposes its ObjectContext, which holds
                // the metadata workspace the mapping checks need.
                var objectContext = ((IObjectContextAdapter)unitOfWork._context).ObjectContext;
                var workspace = objectContext.MetadataWorkspace;
                var mappings = (StorageMappingItemCollection)workspace.GetItemCollection(DataSpace.CSSpace);
                var errors = new List<EdmSchemaError>();
                // GenerateViews compiles the mapping views and collects problems in the list
                // rather than throwing, so an empty list means every mapping compiled.
                var views = mappings.GenerateViews(errors);

                Assert.Empty(errors);
                var sets = workspace.GetEntityContainer("MainContextPlatform", DataSpace.CSpace).EntitySets;
                // Every entity set of the model has its mapping view generated.
                Assert.All(sets, set => Assert.Contains(views.Keys, key => key.Name == set.Name));
                // Every DbSet of the context reads its own table.
                foreach (var dbSet in typeof(MainContextPlatform).GetProperties().Where(p => p.PropertyType.IsGenericType))
                {
                    var type = dbSet.PropertyType.GetGenericArguments()[0];
                    // Table naming rule: the entity type name plus "Set", unless the name already
                    // ends in "Set". For example, Inspectorate becomes InspectorateSet.
                    var table = type.Name.EndsWith("Set") ? type.Name : type.Name + "Set";
                    // The ToString of a DbSet is its SELECT text, so the table name can be checked
                    // without a query reaching the server.
                    Assert.Contains("[dbo].[" + table + "]", unitOfWork._context.Set(type).ToString());
                }
                // The CLR classes of the IS.DaldeNia.Core.Data assembly are joined to the model.
                Assert.Equal("InspectorateSet", objectContext.CreateObjectSet<Inspectorate>().EntitySet.Name);
            }
        }

        [Fact]
        public void ConnectionCarriesCurrentSettings()
        {
            NoServer.Set();
            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                var entityConnection = (EntityConnection)((IObjectContextAdapter)unitOfWork._context).ObjectContext.Connection;
                // The EntityConnection wraps a store connection, and its plain SQL connection
                // string is what carries the Current settings.
                var store = new SqlConnectionStringBuilder(entityConnection.StoreConnection.ConnectionString);
                Assert.Equal(NoServer.Address, store.DataSource);
                Assert.Equal("Register", store.InitialCatalog);
                Assert.Equal("admin", store.UserID);
                Assert.False(store.IntegratedSecurity);
                Assert.Equal(30, store.ConnectTimeout);
                Assert.Equal("System.Data.SqlClient", ((System.Data.Common.DbConnection)entityConnection.StoreConnection).GetType().Namespace);
            }

            // The admin string carries the admin password "secret" and the same 30-second timeout.
            var admin = new SqlConnectionStringBuilder(UnitOfWorkBase.BuildAdminConnectionString());
            Assert.Equal(NoServer.Address, admin.DataSource);
            Assert.Equal("secret", admin.Password);
            Assert.Equal(30, admin.ConnectTimeout);
            // The master string points at "master" whatever DatabaseName is given.
            Assert.Equal("master", new SqlConnectionStringBuilder(UnitOfWorkBase.BuildMasterConnectionString(
                new SqlConnectionParameters { ServerName = "s", DatabaseName = "Register", DbAdminLogin = "a", DbAdminPassword = "p" })).InitialCatalog);
        }

        [Fact]
        public void DaoQueryBecomesTSqlOverItsTable()
        {
            using (var unitOfWork = new UnitOfWorkPlatform("nowhere", "db", "sa", "pw"))
            {
                // The search is JSON, keyed by property name with a Value. In sortDefault,
                // "Code:true" sorts descending, as the ORDER BY DESC below shows. start is the
                // number of rows skipped and limit the page size.
                var param = new BaseQueryParam
                {
                    search = "{\"Name\":{\"Value\":\"север\"}}",
                    sortDefault = "Code:true",
                    start = 20,
                    limit = 10
                };
                var sql = new InspectorateQueryDAO(unitOfWork).Page(param).ToString();

                Assert.Contains("FROM [dbo].[InspectorateSet]", sql);
                // The name filter is a case-insensitive contains: the column is upper-cased and
                // "север" becomes '%СЕВЕР%'.
                Assert.Contains("UPPER([Extent1].[Name])", sql);
                Assert.Contains("N'%СЕВЕР%'", sql);
                // A null code sorts as 0; the page is rows 21 to 30 (SQL Server 2008 has no OFFSET).
                Assert.Contains("CASE WHEN ([Extent1].[Code] IS NOT NULL) THEN [Extent1].[Code] ELSE 0 END AS [C1]", sql);
                Assert.Contains("ORDER BY [Project1].[C1] DESC", sql);
                Assert.StartsWith("SELECT TOP (10)", sql);
                Assert.Contains("WHERE [Project1].[row_number] > 20", sql);
            }
        }

        [Fact]
        public void NeverNullDateAndAmountFiltersAreMatchedAsText()
        {
            using (var unitOfWork = new UnitOfWorkPlatform("nowhere", "db", "sa", "pw"))
            {
                var dates = new NotificationQueryDAO(unitOfWork).Query(new BaseQueryParam { search = "{\"CreationDate\":{\"Value\":\"2024\"}}" }).ToString();
                // A date is cast to text and matched with LIKE, so "2024" matches any date whose
                // text contains it.
                Assert.Contains("CAST( [Extent1].[CreationDate] AS datetime2) AS nvarchar(max)) END LIKE N'%2024%'", dates);

                // Rest is worked out from the payments, not read from a column, so only the filter
                // the paging builds can be seen here: the amount is converted to text both ways.
                var amounts = new PaidActionQueryDAO(unitOfWork).Query(new BaseQueryParam { search = "{\"Rest\":{\"Value\":\"5,5\"}}" }).Expression.ToString();
                Assert.Contains("StringConvert(Convert(x.Rest", amounts);
                // A decimal comma in the search is turned into a point, so "5,5" is matched as
                // "5.5".
                Assert.Contains(".Contains(\"5.5\")", amounts);
            }
        }

        [Fact]
        public void QueryStringLiteralForEachKindOfParameter()
        {
            using (var unitOfWork = new UnitOfWorkPlatform("nowhere", "db", "sa", "pw"))
            {
                // Literal rules, by argument: null gives NULL, true and false give 1 and 0, a
                // string is quoted with its single quotes doubled, a decimal is quoted with a
                // point, a DateTime becomes 'yyyyMMdd HH:mm:ss.fff', and a long is left unquoted.
                // Both {n} and @pn are filled by the argument at index n. @p7 has no argument
                // (indices run 0 to 6), so it stays as written.
                Assert.Equal(
                    "SELECT NULL, 1, 0, 'O''Neil', '12.5', '20240131 13:45:00.000', 42 WHERE x = @p7",
                    unitOfWork.BuildQueryString("SELECT {0}, {1}, {2}, {3}, {4}, {5}, @p6 WHERE x = @p7",
                        null, true, false, "O'Neil", 12.5m, new DateTime(2024, 1, 31, 13, 45, 0), 42L));
            }
        }

        [Fact]
        public void CurrentWithoutWebSessionKeepsWhatIsSetAndAnswersRights()
        {
            // These static values are set directly and read back.
            Current.RegionCode = 45;
            Current.InspectorateCode = 0;
            Current.WorkplaceCode = 0;
            Current.UserRights = new List<UserRights> { new UserRights { TableName = "[dbo].[KBKSet]", Rights = "UP" } };

            Assert.Equal(45, Current.RegionCode);
            // Under these settings, IsMain is true and IsMobile false.
            Assert.True(Current.IsMain);
            Assert.False(Current.IsMobile);
            // A right needs both the table name and the right code to match: "UP" is held on
            // KBKSet, "DL" is not, and no right is held on PersonSet.
            Assert.True(Current.UserHasRights("[dbo].[KBKSet]", "UP"));
            Assert.False(Current.UserHasRights("[dbo].[KBKSet]", "DL"));
            Assert.False(Current.UserHasRights("[dbo].[PersonSet]", "UP"));
        }

        [Fact]
        public void ColourOptionsFallBackToTheirDefaults()
        {
            // The first assertion relies on no earlier code in the same process having set
            // StealingColor. Setting Color.Empty afterwards brings the default Red back.
            Assert.Equal(System.Drawing.Color.Red, Options.StealingColor);
            Options.StealingColor = System.Drawing.Color.Blue;
            Assert.Equal(System.Drawing.Color.Blue, Options.StealingColor);
            Options.StealingColor = System.Drawing.Color.Empty;
            Assert.Equal(System.Drawing.Color.Red, Options.StealingColor);
            Assert.Equal(System.Drawing.Color.LightGreen, Options.FullPaidColor);
        }

        [Fact]
        public void UserRightsAreReadFromTheServer()
        {
            NoServer.AssertFailsAtConnection(() => AdministrationDAO.GetUserRights("inspector"));
        }

        [Fact]
        public void InspectorateOptionIsReadFromTheServer()
        {
            Current.Inspectorate = new Inspectorate { Id = 45000 };
            // A bare property read is not a statement, so the value is assigned to a discard-like
            // local inside the lambda.
            NoServer.AssertFailsAtConnection(() => { var bank = Options.Bank; });
        }
    }
}
