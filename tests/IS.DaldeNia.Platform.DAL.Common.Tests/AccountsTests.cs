/*
 * Tests account, workstation, region, option, notification, SMEV log and register DAOs as a
 * calling program uses them, through small caller-style subclasses declared first. Most tests call
 * NoServer.Set before opening a UnitOfWorkPlatform and then expect the call to reach SQL Server
 * and fail there. The others pass the unreachable server name "nowhere" and only inspect SQL text
 * or in-memory results. QuerySpy, put in place by SignInDAO, records the LINQ built on the
 * inspectors' set so the sign-in filter can be compiled and run in memory. All tests write the
 * static Current settings, so they share one xUnit collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.Core.Data.Interface;
using IS.DaldeNia.Platform.DAL.Common.DAL.Abstract;
using IS.DaldeNia.Platform.DAL.SMEV;
using Xunit;

namespace IS.DaldeNia.Platform.DAL.Common.Tests
{
    /// <summary>A row of a register view, as a calling program declares it.</summary>
    public class CarRegisterRow : DomainObject, IRegisterViewDomainObject
    {
        /// <summary>
        /// IsChecked is filled by the register view's computed CAST(... AS BIT) AS IsChecked
        /// column. OperationDate and Inspectorate_Id are the columns the register queries below
        /// filter on.
        /// </summary>
        public bool IsChecked { get; set; }
        public string Number { get; set; }
        public DateTime OperationDate { get; set; }
        public long Inspectorate_Id { get; set; }
    }

    /// <summary>A register view DAO as a calling program derives it.</summary>
    public class CarRegisterViewDAO : AbstractViewRegisterDAO<CarRegisterRow>
    {
        public CarRegisterViewDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
        protected override string viewName => "vwCarRegister";
        /// <summary>
        /// Page and Count make the base class's protected SQL builders public, so the test can read
        /// the SQL text without running it.
        /// </summary>
        public string Page(BaseQueryParam param) => GetPageString(param);
        public string Count(BaseQueryParam param) => GetCountString(param);
    }

    /// <summary>A register DAO as a calling program derives it; it counts the rows its own way.</summary>
    public class CarRegisterDAO : AbstractRegisterDAO<CarRegisterRow>
    {
        /// <summary>
        /// CountQuery and CountParameters keep what the base class passed to GetCount. PageQuery
        /// keeps the SQL that GetPagingWithIndex returned, for the test to compare.
        /// </summary>
        public string CountQuery;
        public object[] CountParameters;
        public string PageQuery;

        public CarRegisterDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
        protected override string registerName => "Реестр машин";
        protected override string viewName => "vwCarRegister";
        /// <summary>
        /// orderBy is used when the caller gives no sort; it appears both inside row_number()
        /// over(order by ...) and in the final order by.
        /// </summary>
        protected override string orderBy => "OperationDate DESC";

        /// <summary>
        /// Records the count query and its parameters instead of running them, and reports one row.
        /// GetWithPaging therefore goes on to build the page SQL, and the connection failure the
        /// test expects comes only after that.
        /// </summary>
        protected override ITotalCounter GetCount(string query, object[] param)
        {
            CountQuery = query;
            CountParameters = param;
            return new TotalCounterBase { Count = 1 };
        }

        /// <summary>
        /// Calls the base builder unchanged and keeps its result, so the base class gets the same
        /// string the test checks.
        /// </summary>
        public override string GetPagingWithIndex(string s, int start, int limit, string sort)
        {
            return PageQuery = base.GetPagingWithIndex(s, start, limit, sort);
        }
    }

    /// <summary>Hands the inspectors' set on and keeps each query built on it.</summary>
    public class QuerySpy<T> : DbSet<T>, IQueryable<T>, IQueryProvider where T : class
    {
        private readonly IQueryable<T> _set;
        /// <summary>
        /// Expressions and Queries are parallel lists: each CreateQuery call adds the expression it
        /// got and the real query made from it.
        /// </summary>
        public readonly List<Expression> Expressions = new List<Expression>();
        public readonly List<IQueryable> Queries = new List<IQueryable>();

        public QuerySpy(IQueryable<T> set) { _set = set; }

        Type IQueryable.ElementType => _set.ElementType;
        Expression IQueryable.Expression => _set.Expression;
        /// <summary>
        /// Answering itself as provider is what routes Queryable operators applied to the spy
        /// through CreateQuery below. The expression stays the wrapped set's, so the generated SQL
        /// is the real one.
        /// </summary>
        IQueryProvider IQueryable.Provider => this;
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => _set.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _set.GetEnumerator();

        public IQueryable CreateQuery(Expression expression) => CreateQuery<T>(expression);
        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            // Only operators applied directly to the spy are recorded. The query handed back
            // belongs to the real provider, so any operator chained onto it goes there and leaves
            // no entry.
            Expressions.Add(expression);
            var query = _set.Provider.CreateQuery<TElement>(expression);
            Queries.Add(query);
            return query;
        }
        /// <summary>
        /// Execution, as for Single or Count on the spy itself, is passed to the real provider and
        /// not recorded.
        /// </summary>
        public object Execute(Expression expression) => _set.Provider.Execute(expression);
        public TResult Execute<TResult>(Expression expression) => _set.Provider.Execute<TResult>(expression);
    }

    public class DelegationsDAO : DelegatedRightsDAO
    {
        public DelegationsDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
        /// <summary>
        /// Exposes the protected DbSetView so the test can read the delegations query's SQL through
        /// ToString.
        /// </summary>
        public IQueryable<DelegatedRights> View => DbSetView;
    }

    public class SignInDAO : InspectorDAO
    {
        public QuerySpy<Inspector> Spy;
        public SignInDAO(UnitOfWorkBase unitOfWork) : base(unitOfWork) { }
        /// <summary>
        /// Wraps base.DbSet in one QuerySpy on first access and returns that same spy afterwards.
        /// Spy stays null until the DAO first reads DbSet.
        /// </summary>
        protected override DbSet<Inspector> DbSet => Spy ?? (Spy = new QuerySpy<Inspector>(base.DbSet));
    }

    /// <summary>
    /// Tests in one xUnit collection run one at a time, which these need because each writes the
    /// static Current settings.
    /// </summary>
    [Collection("Current")]
    public class AccountsTests
    {
        [Fact]
        public void SignInLooksForTheLoginWithTheEncryptedPassword()
        {
            NoServer.Set();
            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                var dao = new SignInDAO(unitOfWork);
                // Get builds its Where on the set before opening the connection, so the filter is
                // recorded although the call fails.
                NoServer.AssertFailsAtConnection(() => dao.Get("ivanov", "Пароль1"));

                // Single asserts that exactly one operator was applied to the set: the
                // Queryable.Where call. Its second argument is the quoted lambda, hence the cast
                // through UnaryExpression.Operand.
                var where = (MethodCallExpression)dao.Spy.Expressions.Single();
                var filter = ((Expression<Func<Inspector, bool>>)((UnaryExpression)where.Arguments[1]).Operand).Compile();
                // DESEncrypt must change the text and give the same result on each call, or
                // matching the stored password against the encrypted input could not work. The
                // three cases below show that both the login and the encrypted password must
                // match.
                string encrypted = Encoder.DESEncrypt("Пароль1");
                Assert.NotEqual("Пароль1", encrypted);
                Assert.Equal(encrypted, Encoder.DESEncrypt("Пароль1"));
                Assert.True(filter(new Inspector { Login = "ivanov", Password = encrypted }));
                Assert.False(filter(new Inspector { Login = "ivanov", Password = "Пароль1" }));
                Assert.False(filter(new Inspector { Login = "petrov", Password = encrypted }));

                // ToString on an Entity Framework query gives its SQL without running it. Only the
                // start of each condition is pinned, since the OR after each equality begins the
                // branch Entity Framework adds for null values.
                string sql = dao.Spy.Queries.Single().ToString();
                Assert.Contains("FROM [dbo].[InspectorSet] AS [Extent1]", sql);
                Assert.Contains("WHERE (([Extent1].[Login] = @p__linq__0) OR", sql);
                Assert.Contains("AND (([Extent1].[Password] = @p__linq__1) OR", sql);
            }
        }

        [Fact]
        public void RolesWithDelegatedRightsAreReadFromTheServer()
        {
            NoServer.Set();
            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                // Each lookup must run as far as opening the connection. A LINQ construct Entity
                // Framework cannot translate would fail earlier with NotSupportedException and
                // fail the assertion.
                NoServer.AssertFailsAtConnection(() => new RoleDAO(unitOfWork).GetWithDelegated("ivanov"));
                NoServer.AssertFailsAtConnection(() => new InspectorRoleDAO(unitOfWork).GetRoleWithDelegated(5));
                NoServer.AssertFailsAtConnection(() => new DelegatedRightsDAO(unitOfWork).GetDelegatedInspectorIdsForInspector(5));

                // The delegations in force are read with their owner and recipients.
                string sql = new DelegationsDAO(unitOfWork).View.ToString();
                // The expected fragments copy Entity Framework's own spacing, such as the several
                // spaces after FROM, so these asserts depend on whitespace.
                Assert.Contains("FROM    [dbo].[DelegatedRightsSet] AS [Extent1]", sql);
                // Inspector_Id is joined with an inner join, so each delegation needs one, while
                // InspectorOwner_Id is a left join and may be null. Recipients come through the
                // link table DelegatedRightsInspector.
                Assert.Contains("INNER JOIN [dbo].[InspectorSet] AS [Extent2] ON [Extent1].[Inspector_Id] = [Extent2].[Id]", sql);
                Assert.Contains("LEFT OUTER JOIN [dbo].[InspectorSet] AS [Extent3] ON [Extent1].[InspectorOwner_Id] = [Extent3].[Id]", sql);
                Assert.Contains("FROM  [dbo].[DelegatedRightsInspector] AS [Extent4]", sql);
                Assert.Contains("ON [Extent4].[InspectorRecipient_Id] = [Extent5].[Id] ) AS [Join3] ON [Extent1].[Id] = [Join3].[DelegatedRights_Id]", sql);
            }
        }

        [Fact]
        public void WorkstationIsRegisteredOnTheServer()
        {
            NoServer.Set();
            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                NoServer.AssertFailsAtConnection(() => new NetMachineDAO(unitOfWork).CheckMachineName(3, 7, true, 5));
                NoServer.AssertFailsAtConnection(() => new NetMachineDAO(unitOfWork).NumberExists(3, 7));
                NoServer.AssertFailsAtConnection(() => new NetMachineWebDAO(unitOfWork).CheckMachineName(3, 7, "session"));
            }
        }

        [Fact]
        public void InspectoratesAreFoundByCode()
        {
            NoServer.Set();
            Current.RegionCode = 78;
            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                NoServer.AssertFailsAtConnection(() => new InspectorateDAO(unitOfWork).GetByCode(5));
                NoServer.AssertFailsAtConnection(() => new InspectorateDAO(unitOfWork).Get(78, 5));
                NoServer.AssertFailsAtConnection(() => new InspectorDAO(unitOfWork).GetByInspectorateCode(5));
            }
        }

        [Fact]
        public void RegionIsLookedUpByCodeAndName()
        {
            NoServer.Set();
            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                NoServer.AssertFailsAtConnection(() => new RegionDAO(unitOfWork).Get(78));
                NoServer.AssertFailsAtConnection(() => new RegionDAO(unitOfWork).GetByName("Ленинградская область"));
            }
        }

        [Fact]
        public void WebOptionReadsAsBoolIntAndDate()
        {
            NoServer.Set();
            // Both codes are saved first and put back in finally, because Current is static and
            // shared with the other tests of the collection.
            int inspectorateCode = Current.InspectorateCode;
            int? dbInspectorateCode = Current.DbInspectorateCode;
            // A workplace of an inspectorate reads region options from the loaded list.
            Current.InspectorateCode = 5;
            Current.DbInspectorateCode = 5;
            // _list is a static field of the closed type AbstractDAO<RegionOption>. The three
            // reads below succeed under NoServer, so they take their values from this list.
            AbstractDAO<RegionOption>._list = new List<RegionOption>
            {
                new RegionOption { OptionType_Id = 300, ValueData = "True", OptionType = new OptionType { DataType = "bool" } },
                new RegionOption { OptionType_Id = 301, ValueData = "45", OptionType = new OptionType { DataType = "Int" } },
                new RegionOption { OptionType_Id = 302, ValueData = "15.03.2024 10:30:00", OptionType = new OptionType { DataType = "datetime" } },
            };
            try
            {
                using (var unitOfWork = new UnitOfWorkPlatform())
                {
                    var dao = new RegionOptionWebDAO(unitOfWork);
                    // Each value is parsed by the DataType of its option type, and the date text
                    // is read day first: 15.03.2024 gives 15 March 2024.
                    Assert.True(dao.GetBool(300));
                    Assert.Equal(45, dao.GetInt(301));
                    Assert.Equal(new DateTime(2024, 3, 15, 10, 30, 0), dao.GetDateTime(302));

                    // An option read as another type than its own is refused, naming both.
                    var wrongType = Assert.Throws<Exception>(() => dao.GetInt(300));
                    // The outer message names the option id 300, and the inner exception names the
                    // type it is stored as, bool.
                    Assert.Contains("300", wrongType.Message);
                    Assert.Contains("bool", wrongType.InnerException.Message);

                    // An inspectorate's option is read from the server.
                    NoServer.AssertFailsAtConnection(() => new OptionWebDAO(unitOfWork).GetBool(7, 300));
                }
            }
            finally
            {
                // Cleared so the list set here is not seen by later tests.
                AbstractDAO<RegionOption>._list = null;
                Current.InspectorateCode = inspectorateCode;
                Current.DbInspectorateCode = dbInspectorateCode;
            }
        }

        [Fact]
        public void NotificationIsAddedAndOldOnesAreCleaned()
        {
            NoServer.Set();
            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                var dao = new NotificationDAO(unitOfWork);
                var created = new DateTime(2024, 3, 1, 10, 0, 0);
                // AddNotification adds the entity and then fails on saving. The asserts below map
                // its arguments: inspectorate 7, the text, type 2, the group "Заявки", the
                // creation date and inspector 3.
                NoServer.AssertFailsAtConnection(() => dao.AddNotification(7L, "Новая заявка", 2, "Заявки", created, 3));

                // After the failed save, the new notification is still tracked in Local, unread,
                // which lets the test check how each argument was stored.
                var notification = unitOfWork.DbSet<Notification>().Local.Single();
                Assert.Equal("Новая заявка", notification.Text);
                Assert.Equal(2, notification.NotificationType_Id);
                Assert.Equal(7, notification.Inspectorate_Id);
                Assert.Equal(3, notification.Inspector_Id);
                Assert.Equal("Заявки", notification.Type);
                Assert.Equal(created, notification.CreationDate);
                Assert.False(notification.IsRead);

                // Without an inspectorate nothing is looked up.
                var noInspectorate = Assert.Throws<ApplicationException>(() => dao.AddNotificationForInspectorate(null, "x", 2, "g"));
                // A null inspectorate gives an ApplicationException wrapping another
                // ApplicationException, not a connection failure.
                Assert.IsType<ApplicationException>(noInspectorate.InnerException);
                NoServer.AssertFailsAtConnection(() => dao.AddNotificationForInspectorate(7, "x", 2, "g"));

                NoServer.AssertFailsAtConnection(() => dao.DeleteOutdatedEntities(30));
            }
        }

        [Fact]
        public void SmevLogStatisticIsReadFromTheServer()
        {
            NoServer.Set();
            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                NoServer.AssertFailsAtConnection(() => new SMEVLogDAO(unitOfWork).GetStatistic(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31)));
            }
        }

        [Fact]
        public void ViewDaoPagesAndSearchesItsView()
        {
            // There is no NoServer here, since the view DAO only builds SQL text and the
            // unreachable server name is never needed.
            using (var unitOfWork = new UnitOfWorkPlatform("nowhere", "db", "sa", "pw"))
            {
                var dao = new CarRegisterViewDAO(unitOfWork);
                // start is the first row number, so start 11 and limit 10 give rows 11 to 20.
                // "Number:true" sorts Number descending, and search is JSON naming each field and
                // the value to look for.
                var param = new RegisterQueryParam
                {
                    start = 11,
                    limit = 10,
                    sort = "Number:true",
                    search = "{\"Number\":{\"Value\":\"А1\"}}",
                    inspectorate_Id = 5,
                    StartDate = new DateTime(2024, 1, 1, 10, 0, 0),
                    EndDate = new DateTime(2024, 1, 31, 8, 0, 0),
                    selectedItemsId = new List<long> { 4, 9 },
                };

                // The date range keeps only the day: StartDate 10:00 on 1 January becomes
                // '20240101', and EndDate 08:00 on 31 January becomes '20240131 23:59:59'.
                // selectedItemsId 4 and 9 give the flag through IN (4,9).
                string view = "SELECT CAST(CASE WHEN t.Id IN (4,9) THEN 1 ELSE 0 END AS BIT) AS IsChecked,* FROM ( "
                    + "SELECT * FROM vwCarRegister WHERE Inspectorate_Id = 5 AND OperationDate >= '20240101' AND OperationDate <= '20240131 23:59:59') t ";
                string filtered = "SELECT * FROM (" + view + ") t WHERE 1=1 AND CAST(Number as varchar(MAX)) like '%А1%'";
                // Id is added to the row_number order as a tie-break, but the outer ORDER BY uses
                // only Number DESC. The count below wraps the same filtered query without paging.
                Assert.Equal("select * from (select row_number() over( ORDER BY Number DESC, Id) as rownumber, t.* from (" + filtered
                    + ") t) q where rownumber between 11 and 20 ORDER BY Number DESC", dao.Page(param));
                Assert.Equal("SELECT COUNT(*) FROM (" + filtered + ") t ", dao.Count(param));

                // Only the ids: the whole filtered set, without the flag column, paging or order.
                param.isOnlyId = true;
                // With isOnlyId, the query selects Id from the dated view with the search applied
                // and has no IsChecked column.
                Assert.Equal("SELECT Id FROM (SELECT * FROM vwCarRegister WHERE Inspectorate_Id = 5 AND OperationDate >= '20240101' "
                    + "AND OperationDate <= '20240131 23:59:59') t WHERE 1=1 AND CAST(Number as varchar(MAX)) like '%А1%'", dao.Page(param));

                // A page needs a sort, and a register view needs its own parameters.
                Assert.Throws<Exception>(() => dao.Page(new RegisterQueryParam { start = 1, limit = 10 }));
                // SelectedItemQueryParam, though it has a sort, is not a RegisterQueryParam, and
                // Page refuses it.
                Assert.Throws<Exception>(() => dao.Page(new SelectedItemQueryParam { start = 1, limit = 10, sort = "Number" }));
            }
        }

        [Fact]
        public void RegisterDaoPagesItsViewInDefaultOrder()
        {
            NoServer.Set();
            using (var unitOfWork = new UnitOfWorkPlatform())
            {
                var dao = new CarRegisterDAO(unitOfWork);
                ITotalCounter count = null;
                // The arguments are inspectorate 5, the start and end dates, start 20, limit 10, a
                // null sort, and a text appended as it is to the WHERE clause.
                NoServer.AssertFailsAtConnection(() => dao.GetWithPaging(5, new DateTime(2024, 1, 1, 10, 0, 0), new DateTime(2024, 1, 31, 8, 0, 0),
                    20, 10, null, " AND Number LIKE '%А1%'", out count));

                // {0}, {1} and {2} match CountParameters in order, so {1}, the upper bound on
                // OperationDate, is the end date and {2} the start date. A null value turns its
                // condition off.
                string query = "SELECT * FROM vwCarRegister WHERE ({0} IS NULL OR Inspectorate_Id={0}) AND ({1} IS NULL OR OperationDate<={1}) "
                    + "AND ({2} IS NULL OR OperationDate>={2}) AND Number LIKE '%А1%'";
                Assert.Equal(query, dao.CountQuery);
                // The inspectorate comes as a long, and the start date drops its time to midnight.
                // The end date moves to 23:59:59.997, the last SQL Server datetime value before
                // midnight.
                Assert.Equal(new object[] { 5L, new DateTime(2024, 1, 31, 23, 59, 59, 997), new DateTime(2024, 1, 1) }, dao.CountParameters);
                Assert.Equal(1, count.Count);
                // Here start is an offset: start 20 and limit 10 give page numbers 21 to 30, and
                // the null sort falls back to orderBy.
                Assert.Equal("select * from (select row_number() over(order by OperationDate DESC, Id) as _pagenumber, t.* from (" + query
                    + ") t) q where _pagenumber between 21 and 30 order by OperationDate DESC", dao.PageQuery);
            }
        }
    }
}
