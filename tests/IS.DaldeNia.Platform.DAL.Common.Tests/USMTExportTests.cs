/*
 * Runs the USMT transfer loader on a BackgroundWorker against an address with no server, then
 * checks the loader's value-cleaning, id-prefixing and comparison helpers. It also checks the
 * paging T-SQL of the federal-report and web DAOs and the text of the car monitoring query.
 * Non-public loader members are reached through TestLoader.Call, which picks an overload by name
 * and argument types. The id prefix made by GetTypeId and the SUBSTRING in the monitoring join
 * must agree, so both are pinned here.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Threading;
using IS.DaldeNia.Platform.Core.Data;
using Xunit;

namespace IS.DaldeNia.Platform.DAL.Common.Tests
{
    /// <summary>
    /// The USMT export: the transfer loader run as a caller runs it, its rules, the paging T-SQL
    /// of the federal report and web DAOs, and the monitoring jobs joined up to SQL Server.
    /// </summary>
    [Collection("Current")]
    public class USMTExportTests
    {
        /// <summary>A caller's loader: it only supplies the backup step.</summary>
        private class TestLoader : AbstractUSMTLoader
        {
            /// <summary>
            /// Left empty so that a run performs no backup step.
            /// </summary>
            protected override void BackUp()
            {
            }

            /// <summary>
            /// Chooses the first non-public instance method of AbstractUSMTLoader with this name,
            /// the same number of parameters, and arguments that fit. A null argument fits any
            /// parameter, and a value whose type is a nullable parameter's underlying type also
            /// fits. If nothing matches, First throws InvalidOperationException; an exception
            /// inside the method comes back wrapped by Invoke, and a return value of another type
            /// fails at the cast.
            /// </summary>
            public T Call<T>(string name, params object[] args)
            {
                var method = typeof(AbstractUSMTLoader).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                    .First(m => m.Name == name && m.GetParameters().Length == args.Length
                        && m.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])
                            || Nullable.GetUnderlyingType(p.ParameterType) == args[i].GetType()).All(x => x));
                return (T)method.Invoke(this, args);
            }
        }

        [Fact]
        public void Loader_StartedOnAWorker_ReportsTheExchangeServersConnectionFailure_AndEnds()
        {
            var loader = new TestLoader
            {
                usmtServerName = NoServer.Address,
                usmtDatabaseName = "USMT",
                usmtDbAdminLogin = "admin",
                usmtDbAdminPassword = "secret"
            };
            // With no synchronization context, progress and completion events can arrive on pool
            // threads, so reports are queued concurrently and the end is signalled through an
            // event.
            var reports = new ConcurrentQueue<ProgressChangedEventArgs>();
            Exception error = null;
            var done = new ManualResetEventSlim();
            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += (s, e) => loader.Start(worker, e);
            worker.ProgressChanged += (s, e) => reports.Enqueue(e);
            // An exception thrown by Start inside DoWork reaches the caller only through e.Error.
            worker.RunWorkerCompleted += (s, e) => { error = e.Error; done.Set(); };

            worker.RunWorkerAsync();

            Assert.True(done.Wait(TimeSpan.FromSeconds(120)), "the run did not end");
            // The progress report may be delivered after the completion event, so the test waits
            // up to ten seconds for it before counting.
            SpinWait.SpinUntil(() => reports.Count > 0, TimeSpan.FromSeconds(10));
            // Exactly one report is expected, with percentage -1 marking an error and a log line
            // about the version check, followed by an ApplicationException that carries the
            // connection failure.
            var report = Assert.Single(reports);
            Assert.Equal(-1, report.ProgressPercentage);
            var state = Assert.IsType<AbstractUSMTLoader.USMTLoaderState>(report.UserState);
            Assert.StartsWith("Возникла ошибка при проверке версии модуля ФГИС УСМТ", state.log);
            Assert.IsType<ApplicationException>(error);
            NoServer.AssertConnectionFailure(error);
        }

        [Fact]
        public void SpecialDocumentTypeName_FollowsTypeAndSubtype()
        {
            // The name depends on both type and subtype: subtypes 54 and 1 give different names
            // under type 2, and type 7 gives different names for subtype 27 and for no subtype.
            Assert.Equal("Свидетельство о прохождении ТО", AbstractUSMTLoader.GetSpecType(2, 54, null));
            Assert.Equal("Талон-допуск ТО", AbstractUSMTLoader.GetSpecType(2, 1, null));
            Assert.Equal("Удостоверение тракториста-машиниста", AbstractUSMTLoader.GetSpecType(7, 27, null));
            Assert.Equal("Удостоверение тракториста-машиниста (обр. 2011 г.)", AbstractUSMTLoader.GetSpecType(7, null, null));
        }

        [Fact]
        public void ValuesAreTrimmedAndCutToTheirMaximumLength()
        {
            var loader = new TestLoader();
            // The value is trimmed before it is cut: "  12345 " becomes "12345", then "123", which
            // parses to 123. Text that isn't a number, or null, gives null.
            Assert.Equal(123, loader.GetNumericValue("  12345 ", 3));
            Assert.Null(loader.GetNumericValue("12a", 5));
            Assert.Null(loader.GetNumericValue(null, 5));
            Assert.Equal("Ива", loader.Call<string>("CheckString", "  Иванов ", 3));
            // Whitespace alone trims to "", not null; only a null input returns null.
            Assert.Equal("", loader.Call<string>("CheckString", "    ", 2));
            Assert.Null(loader.Call<string>("CheckString", null, 2));
        }

        [Fact]
        public void ExportedIds_CarryTheTypePrefix_TheMonitoringJoinsStrip()
        {
            // The monitoring DAOs join a car record to CarSet.Number by dropping the first digit
            // of its id, so a car's id must carry a prefix digit as every other type's does.
            var loader = new TestLoader();
            var usmtTable = typeof(AbstractUSMTLoader).GetNestedType("UsmtTable", BindingFlags.NonPublic);
            // The table's value becomes a leading digit: 123 with Car gives 1123, and 125 with 4
            // gives 4125. The join at 494 drops that first digit, turning 1123 back into 123.
            Assert.Equal(1123L, loader.Call<long>("GetTypeId", 123L, (int)Enum.Parse(usmtTable, "Car")));
            Assert.Equal(4125L, loader.Call<long>("GetTypeId", 125L, 4));
            // The six table values 1 to 6 are all one digit, so the prefix is always a single
            // digit.
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, Enum.GetValues(usmtTable).Cast<int>().ToArray());
        }

        [Fact]
        public void UsmtObjectsEqual_ComparesFields_ExceptTheExcludedOnes()
        {
            var loader = new TestLoader();
            var sent = new USMTReportFederalTempCertificateSet { Surname = "Петров", CreatedFromCertificate = true };
            var same = new USMTReportFederalTempCertificateSet { Surname = "Петров", CreatedFromCertificate = true };
            var flagOnly = new USMTReportFederalTempCertificateSet { Surname = "Петров", CreatedFromCertificate = false };
            var renamed = new USMTReportFederalTempCertificateSet { Surname = "Сидоров", CreatedFromCertificate = true };

            // With no exclusions, every compared field counts; excluding CreatedFromCertificate
            // makes the flag-only difference equal, while a changed Surname still differs.
            Assert.True(loader.Call<bool>("UsmtObjectsEqual", sent, same, null));
            Assert.False(loader.Call<bool>("UsmtObjectsEqual", sent, flagOnly, null));
            Assert.True(loader.Call<bool>("UsmtObjectsEqual", sent, flagOnly, new[] { "CreatedFromCertificate" }));
            Assert.False(loader.Call<bool>("UsmtObjectsEqual", sent, renamed, new[] { "CreatedFromCertificate" }));
        }

        [Fact]
        public void FederalReportPages_AreRowNumberWindows_OrderedBySortThenId()
        {
            // Skipping 200 and taking 100 gives row numbers 201 to 300. Id is added as a tiebreak
            // so that equal UpdateTimestamp values keep a stable window.
            Assert.Equal(
                "select * from (select row_number() over(order by UpdateTimestamp, Id) as _pagenumber, t.* from (SELECT * FROM dbo.fnUSMTReportFederalCar ({0}, {1}, {2}) WHERE UpdateTimestamp >= {3}) t) q where _pagenumber between 201 and 300 order by UpdateTimestamp",
                FederalReportDAO.GetPaging("SELECT * FROM dbo.fnUSMTReportFederalCar ({0}, {1}, {2}) WHERE UpdateTimestamp >= {3}", 200, 100, "UpdateTimestamp"));
        }

        [Fact]
        public void WebDAOPages_CountFromPageOne_AndTheQueryFiltersByInspectorateAndId()
        {
            // The web DAO takes a page number rather than an offset: page 3 of size 10 covers rows
            // (3 - 1) * 10 + 1 = 21 to 30.
            Assert.Equal(
                "select * from (select row_number() over(order by Id DESC, Id) as _pagenumber, t.* from (SELECT 1 AS Id) t) q where _pagenumber between 21 and 30 order by Id DESC",
                USMT.Web.AbstractUSMTWebDAO<USMTCarView, USMTCarDAO>.GetPaging("SELECT 1 AS Id", 3, 10, "Id DESC"));
            Assert.Equal(0, USMT.Web.AbstractUSMTWebDAO<USMTCarView, USMTCarDAO>.GetOffset(0, 10));
            // A page size of zero is refused with ApplicationException.
            Assert.Throws<ApplicationException>(() => USMT.Web.AbstractUSMTWebDAO<USMTCarView, USMTCarDAO>.GetOffset(1, 0));

            // The pattern goes in as parameter {2} of the LIKE on Id, and {0} and {1} are
            // export-date bounds where null means no bound. Inspectorate 7 is written into the
            // text, and false gives MarkedForSending as a constant 0.
            var query = new USMTCarWebDAO(null).GetQuery("%45%", false, 7);
            Assert.StartsWith("Select y.Id from (Select * from (SELECT c.*,CAST(0 as bit) AS MarkedForSending, e.ErrorText, CONVERT(bigint, car.UpdateTimestamp) AS CarTimestamp", query);
            Assert.Contains("FROM USMTReportFederalCarSet c", query);
            Assert.Contains("LEFT JOIN CarSet car ON car.Number = CONVERT(bigint, SUBSTRING(CONVERT(varchar, c.Id), 2, LEN(CONVERT(varchar, c.Id))-1))", query);
            Assert.Contains("WHERE c.Inspectorate_Id=7 AND  c.UsmtExportDate BETWEEN ISNULL({0}, c.UsmtExportDate) AND ISNULL({1}, c.UsmtExportDate) AND CAST(c.Id AS nvarchar) LIKE {2}) r) y", query);

            // No marked rows: no scratch table and no query.
            Assert.Empty(new USMTCarWebDAO(null).GetByIds(new List<long>()));
        }

        [Fact]
        public void ErrorCountAndClearTransact_RunUpToTheDatabaseConnection()
        {
            // The unit of work needs the same no-server settings as the loader's own transaction
            // clearing.
            NoServer.Set();
            using (var uow = new UnitOfWorkPlatform())
            {
                var ex = Record.Exception(() => new USMTErrorDAO(uow).CountErrorRecords());
                NoServer.AssertConnectionFailure(ex);
            }
            var clear = Record.Exception(() => AbstractUSMTLoader.ClearTransact());
            NoServer.AssertConnectionFailure(clear);
        }
    }
}
