/*
 * Runs USMT data access the way callers use it, without a reachable database. It covers queuing a
 * deleted-record message in a unit of work, the T-SQL built for register views, the
 * deleted-records monitor page and the exchange function's read confirmation. The class belongs to
 * the "Current" xUnit collection, so its tests do not run in parallel with other classes in that
 * collection.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using IS.DaldeNia.Platform.Core.Data;
using Xunit;

namespace IS.DaldeNia.Platform.DAL.Common.Tests
{
    /// <summary>
    /// The USMT message queue and the exchange function, the register views' T-SQL and the
    /// deleted-records monitor, each run as a caller runs it.
    /// </summary>
    [Collection("Current")]
    public class USMTQueueTests
    {
        /// <summary>A caller's exchange function: it only sets the public fields.</summary>
        private class Exchange : AbstractUSMTFunction
        {
        }

        [Fact]
        public void DeletedRecordMessage_IsQueuedWithItsXmlAndSummary_AndSavedUpToTheConnection()
        {
            // Set runs before the parameterless UnitOfWorkPlatform is built. The inspector and
            // inspectorate are set because the queued message copies their Ids, 3 and 4.
            NoServer.Set();
            Current.Inspector = new Inspector { Id = 3 };
            Current.Inspectorate = new Inspectorate { Id = 4 };
            var record = new USMTDeletedRecords
            {
                Id = 9, NumDocRegional = 1001, NumDocAdditional = "A-7", NumRegion = 45,
                DeletionDate = new DateTime(2020, 2, 3), DeletionCause = "Ошибка ввода"
            };
            using (var uow = new UnitOfWorkPlatform())
            {
                // Even though the save fails, the new message stays in the context's Local set,
                // and the assertions below read it from there.
                NoServer.AssertFailsAtConnection(() => new PlatformUSMTInformationMessageDAO(uow).CreateDeletedRecord(record));

                var queued = Assert.Single(uow.DbSet<USMTInformationMessage>().Local);
                Assert.Equal(11L, queued.EventType_Id);
                Assert.False(queued.IsSent);
                Assert.Equal(3L, queued.Inspector_Id);
                Assert.Equal(4L, queued.Inspectorate_Id);
                Assert.Same(record, queued.USMTDeletedRecords);
                Assert.Equal(9L, queued.USMTDeletedRecords_Id);
                Assert.Contains("<NUM_DOC_REGIONAL>1001</NUM_DOC_REGIONAL>", queued.Content);
                // The summary joins its lines with a literal "\r\n", shows region 45 as given, and
                // formats the date as dd.MM.yyyy.
                Assert.Equal("Номер заголовка документа региональный: 1001\r\nНомер заголовка документа дополнительный: A-7\r\n" +
                    "Номер региона: 45\r\nДата удаления: 03.02.2020\r\nПричина удаления: Ошибка ввода", queued.QueryText);
            }
        }

        [Fact]
        public void RegisterViews_BoundTheDaysAndMatchEveryInspectorateOnNull()
        {
            using (var uow = new UnitOfWorkPlatform("nowhere", "db", "sa", "pw"))
            {
                // The start is cut to midnight and the end is pushed to 23:59:59.997, the last SQL
                // datetime value of that day, so 5 Jan 10:30 to 31 Jan 08:00 covers both whole
                // days. A null inspectorate is written as NULL, and "NULL IS NULL" then matches
                // every row. The strings are compared exactly, including the trailing space.
                Assert.Equal(
                    "select * from vwUSMTCarRestrictionAboutRegistration WHERE  (CreateDate between '20240105 00:00:00.000' and '20240131 23:59:59.997') AND (NULL IS NULL OR Inspectorate_Id = NULL) ",
                    new USMTCarRestrictionAboutRegistrationViewDAO(uow).GetQueryByDate(null, new DateTime(2024, 1, 5, 10, 30, 0), new DateTime(2024, 1, 31, 8, 0, 0)));
                // The optional last argument adds a Type filter. An Id of 7 is written both in the
                // IS NULL test and in the equality.
                Assert.Equal(
                    "select * from vwUSMTExcludeDateFromTheRegistry WHERE  (CreateDate between '20240105 00:00:00.000' and '20240131 23:59:59.997') AND (7 IS NULL OR Inspectorate_Id = 7) AND Type = 2",
                    new USMTExcludeDateFromTheRegistryViewDAO(uow).GetQueryByDate(7, new DateTime(2024, 1, 5), new DateTime(2024, 1, 31), 2));
            }
        }

        [Fact]
        public void DeletedRecordsMonitorPage_RunsUpToTheConnection()
        {
            NoServer.AssertFailsAtConnection(() =>
            {
                using (var uow = new UnitOfWorkPlatform())
                {
                    int count;
                    // The count comes back through the out parameter; the call is only driven to
                    // the point where it reaches the server.
                    new USMTDeletedRecordsViewWebDAO(uow).GetWithFilterWithPagging(false, null, true, false, false, false, false, false,
                        true, false, false, false, "45", 1, 25, "Id", null, null, out count, new List<long> { 1001 });
                }
            });
        }

        [Fact]
        public void ExchangeFunction_ReadConfirmation_FailsAtTheExchangeServersConnection()
        {
            // The exchange function takes its server, database and credentials from these public
            // fields, not from Current.
            var exchange = new Exchange
            {
                usmtServerName = NoServer.Address,
                usmtDatabaseName = "USMT",
                usmtDbAdminLogin = "admin",
                usmtDbAdminPassword = "secret"
            };

            // The database error is wrapped: the outer exception is ApplicationException with a
            // Russian message prefix, and the SqlException is kept as the inner exception.
            var ex = Assert.Throws<ApplicationException>(() => exchange.ReadMessageConfirm(new List<Guid> { Guid.NewGuid() }));

            Assert.StartsWith("Возникла ошибка при подтверждение прочтения входящего сообщения МСХ.", ex.Message);
            Assert.IsAssignableFrom<SqlException>(ex.InnerException);
        }
    }
}
