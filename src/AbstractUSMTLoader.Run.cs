/*
 * Transfers local records to a separate USMT database and keeps a progress timestamp for each data
 * kind in region options. SendDataToUSMTBase checks the target version, then loads each stored
 * timestamp into a start field and a max field. Unless in test mode it rebuilds local indexes,
 * then calls each enabled kind's send method up to ten times on one shared connection, re-reading
 * the stored timestamp after every pass. CloseSession and DeleteSession run stored procedures and
 * treat any non-blank text in the returned rows as an error; a clean close writes the max
 * timestamps back to the same options. ClearTransact empties the staging tables and those options
 * so the next run starts over.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Common;
using System.Reflection;
using System.Data;
namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Абстрактный класс передачи данных
    /// </summary>
    public abstract partial class AbstractUSMTLoader
    {
        /// <summary>
        /// Очистка транзактов
        /// </summary>
        public static void ClearTransact()
        {
            // Rows are removed in batches of 50000 per table over 100 passes, so one call clears
            // at most 5,000,000 rows per table; a table with 5,000,001 rows keeps one.
            using (var work = new UnitOfWorkPlatform())
            {
                for (int i = 0; i < 100; i++)
                {
                    work.ExecuteCommand(@"DELETE FROM USMTReportFederalCarSet WHERE Id IN (SELECT TOP(50000) Id FROM USMTReportFederalCarSet)");
                    work.ExecuteCommand(@"DELETE FROM USMTReportFederalCertificateSet WHERE Id IN (SELECT TOP(50000) Id FROM USMTReportFederalCertificateSet)");
                    work.ExecuteCommand(@"DELETE FROM USMTReportFederalTempCertificateSet WHERE Id IN (SELECT TOP(50000) Id FROM USMTReportFederalTempCertificateSet)");
                    work.ExecuteCommand(@"DELETE FROM USMTReportFederalTempRegSet WHERE Id IN (SELECT TOP(50000) Id FROM USMTReportFederalTempRegSet)");
                    work.ExecuteCommand(@"DELETE FROM USMTReportFederalAdministrativeViolationSet WHERE Id IN (SELECT TOP(50000) Id FROM USMTReportFederalAdministrativeViolationSet)");
                    work.ExecuteCommand(@"DELETE FROM USMTReportFederalSpecialDocumentSet WHERE Id IN (SELECT TOP(50000) Id FROM USMTReportFederalSpecialDocumentSet)");
                    work.ExecuteCommand(@"DELETE FROM USMTErrorSet WHERE Id IN (SELECT TOP(50000) Id FROM USMTErrorSet)");
                }

                // Nulling these six options makes the next SendDataToUSMTBase read a null start
                // timestamp for every kind, so each kind is sent again from the beginning.
                new PlatformRegionOptionDAO(work).Get(81).ValueData = null;
                new PlatformRegionOptionDAO(work).Get(99).ValueData = null;
                new PlatformRegionOptionDAO(work).Get(85).ValueData = null;
                new PlatformRegionOptionDAO(work).Get(88).ValueData = null;
                new PlatformRegionOptionDAO(work).Get(86).ValueData = null;
                new PlatformRegionOptionDAO(work).Get(87).ValueData = null;

                // Option 133 is set to "1" only after a completed expert transfer; clearing it
                // here resets that mark together with the staging tables.
                new PlatformRegionOptionDAO(work).Get(133).ValueData = null;

                // The option changes are persisted only by this SaveChanges, so an exception
                // before it leaves all seven options unchanged.
                work.SaveChanges();
            }
        }

        /// <summary>
        /// Stores the current max timestamp of each kind under the same option keys
        /// SendDataToUSMTBase reads them from; a null max writes null and resets that kind. Nothing
        /// is written in check-only mode.
        /// </summary>
        private void CountTimestamp()
        {
            if (!this.onlyForCheck)
            {
                using (var work = new UnitOfWorkPlatform())
                {
                    new PlatformRegionOptionDAO(work).Get(81).ValueData = maxSendedTimestampCar?.ToString();
                    new PlatformRegionOptionDAO(work).Get(99).ValueData = maxSendedTimestampTempReg?.ToString();
                    new PlatformRegionOptionDAO(work).Get(85).ValueData = maxSendedTimestampUdos?.ToString();
                    new PlatformRegionOptionDAO(work).Get(88).ValueData = maxSendedTimestampUdosTemp?.ToString();
                    new PlatformRegionOptionDAO(work).Get(86).ValueData = maxSendedTimestampAdm?.ToString();
                    new PlatformRegionOptionDAO(work).Get(87).ValueData = maxSendedTimestampSpec?.ToString();
                    work.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Closes a transfer session on the target database and, if the procedure returns no
        /// message text, saves the max timestamps so the next run continues after the data just
        /// sent. Any returned text becomes an exception, and the stored timestamps then stay at the
        /// values read when the run began.
        /// </summary>
        private void CloseSession(SqlConnection connection, Guid? num_Session)
        {
            printLog(string.Format("--- ЗАКРЫТИЕ сессии передачи данных (передано {0} записей - добавлено {1}, изменено {2}) ---", sentCountNewInSession + sentCountChangeInSession, sentCountNewInSession, sentCountChangeInSession));

            var com = new SqlCommand("Zsp_closeSession", connection);
            AddParameter(com, "numSession", SqlDbType.UniqueIdentifier, num_Session);
            com.CommandType = CommandType.StoredProcedure;
            com.CommandTimeout = 0;

            // Each row the procedure returns is read as a message; a procedure that returns no
            // rows counts as success.
            SqlDataReader sqlData = com.ExecuteReader();

            var errorsClose = string.Empty;

            // At most 1000 rows are read. Once Read returns false, the later iterations do
            // nothing. A read that throws adds its message and the loop goes on, so a reader that
            // keeps failing can add up to 1000 such messages.
            for (int i = 0; i < 1000; i++)
            {
                try
                {
                    if (sqlData.Read())
                    {
                        object[] values = new object[sqlData.FieldCount];
                        sqlData.GetValues(values);

                        foreach (object val in values)
                        {
                            // Column values are joined with spaces, one line per row. DBNull
                            // prints as an empty string, so a row of two null columns yields only
                            // spaces and a newline, which IsNullOrWhiteSpace treats as blank, and
                            // no exception follows.
                            errorsClose += (val == null ? string.Empty : val.ToString()) + " ";
                        }
                        errorsClose += Environment.NewLine;
                    }
                }
                catch (Exception ex)
                {
                    errorsClose += "Не удалось прочесть сообщение от базы. Ошибка: " + ex.Message;
                }
            }

            if (!string.IsNullOrWhiteSpace(errorsClose))
            {
                // Throwing here skips both the timestamp save and the reader Close below.
                throw new ApplicationException(string.Format("Ошибка при закрытии сессии {0}: {1}", num_Session, errorsClose));
            }
            else if (!onlyForCheck)
            {
                // Reached only after a clean close and outside check-only mode; this is the point
                // where progress is stored for a completed session.
                using (var work = new UnitOfWorkPlatform())
                {
                    new PlatformRegionOptionDAO(work).Get(81).ValueData = maxSendedTimestampCar?.ToString();
                    new PlatformRegionOptionDAO(work).Get(99).ValueData = maxSendedTimestampTempReg?.ToString();
                    new PlatformRegionOptionDAO(work).Get(85).ValueData = maxSendedTimestampUdos?.ToString();
                    new PlatformRegionOptionDAO(work).Get(88).ValueData = maxSendedTimestampUdosTemp?.ToString();
                    new PlatformRegionOptionDAO(work).Get(86).ValueData = maxSendedTimestampAdm?.ToString();
                    new PlatformRegionOptionDAO(work).Get(87).ValueData = maxSendedTimestampSpec?.ToString();
                    work.SaveChanges();
                }
            }

            // The reader must be closed before another command runs on the same connection,
            // because an open SqlDataReader blocks further commands on it.
            sqlData.Close();
            if (cbClearErrors)
            {
                // com.Connection is the connection passed in, so TEMP_ERROR is cleared in the
                // database selected on it.
                var comClearError = new SqlCommand("DELETE FROM TEMP_ERROR", com.Connection);
                comClearError.CommandTimeout = 0;
                comClearError.ExecuteNonQuery();
            }

            _ = _totalstop;
        }

        /// <summary>
        /// Removes a failed session on the target database. It saves no timestamps, so the next run
        /// starts again from the stored options and resends this session's records.
        /// </summary>
        private void DeleteSession(SqlConnection connection, Guid? num_Session)
        {
            printLog(string.Format("--- ПРОИЗОШЛА ОШИБКА. УДАЛЕНИЕ сессии передачи данных (передано {0} записей - добавлено {1}, изменено {2}) ---", sentCountNewInSession + sentCountChangeInSession, sentCountNewInSession, sentCountChangeInSession));

            var com = new SqlCommand("Zsp_deleteSession", connection);
            com.CommandType = CommandType.StoredProcedure;
            AddParameter(com, "numSession", SqlDbType.UniqueIdentifier, num_Session);
            com.CommandTimeout = 0;
            SqlDataReader sqlData = com.ExecuteReader();

            var errorsClose = string.Empty;

            for (int i = 0; i < 1000; i++)
            {
                try
                {
                    if (sqlData.Read())
                    {
                        object[] values = new object[sqlData.FieldCount];
                        sqlData.GetValues(values);

                        foreach (object val in values)
                        {
                            errorsClose += (val == null ? string.Empty : val.ToString()) + " ";
                        }
                        errorsClose += Environment.NewLine;
                    }
                }
                catch (Exception ex)
                {
                    errorsClose += "Не удалось прочесть сообщение от базы. Ошибка: " + ex.Message;
                }
            }

            if (!string.IsNullOrWhiteSpace(errorsClose))
            {
                // As in CloseSession, a non-blank message is thrown before the reader is closed.
                throw new ApplicationException(string.Format("Ошибка при удалении сессии {0}: {1}", num_Session, errorsClose));
            }

            sqlData.Close();

            _ = _totalstop;
        }

        /// <summary>
        /// Wraps a name in square brackets and doubles any closing bracket inside it, so "a]b"
        /// becomes "[a]]b]" and null becomes "[]". It is used only to build the USE statements
        /// below.
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Runs one whole transfer. An error reported by the version check ends it quietly with a
        /// log line. Exceptions in preparation or sending are logged and rethrown wrapped, while
        /// the index rebuild step does not stop the transfer.
        /// </summary>
        private void SendDataToUSMTBase()
        {
            string errors;
            try
            {
                errors = "";
                // The check reports a problem by writing text into errors; only a thrown exception
                // reaches the catch below.
                CheckUsmtDbVersion(ref errors);
                if (!string.IsNullOrEmpty(errors))
                {
                    printLog(errors + " Проведение выгрузки невозможно.");
                    return;
                }
            }
            catch(Exception ex)
            {
                printLog("Возникла ошибка при проверке версии модуля ФГИС УСМТ: "+ ExceptionHelper.GetFullMessage(ex));
                throw new ApplicationException("Возникла ошибка при проверке версии модуля ФГИС УСМТ.", ex);
            }
            try
            {
                if (!this.onlyForCheck)
                {
                    using (var work = new UnitOfWorkPlatform())
                    {
                        // An expert transfer requires all six staging tables to be empty. The
                        // first non-empty table found throws, so at most one table is reported.
                        if (fromExpert)
                        {
                            if (work.DbSet<USMTReportFederalCarSet>().Count() > 0)
                            {
                                throw new ApplicationException("В базе найдена история подготовки по Регистрации. Перед передачей сбросьте транзакционный режим.");
                            }
                            if (work.DbSet<USMTReportFederalTempRegSet>().Count() > 0)
                            {
                                throw new ApplicationException("В базе найдена история подготовки по Врем. регистрации. Перед передачей сбросьте транзакционный режим.");
                            }
                            if (work.DbSet<USMTReportFederalCertificateSet>().Count() > 0)
                            {
                                throw new ApplicationException("В базе найдена история подготовки по Удостоверениям. Перед передачей сбросьте транзакционный режим.");
                            }
                            if (work.DbSet<USMTReportFederalTempCertificateSet>().Count() > 0)
                            {
                                throw new ApplicationException("В базе найдена история подготовки по Врем. удостоверениям. Перед передачей сбросьте транзакционный режим.");
                            }
                            if (work.DbSet<USMTReportFederalAdministrativeViolationSet>().Count() > 0)
                            {
                                throw new ApplicationException("В базе найдена история подготовки по Адм. практике. Перед передачей сбросьте транзакционный режим.");
                            }
                            if (work.DbSet<USMTReportFederalSpecialDocumentSet>().Count() > 0)
                            {
                                throw new ApplicationException("В базе найдена история подготовки по Спецпродукции. Перед передачей сбросьте транзакционный режим.");
                            }
                        }
                        var option = new PlatformRegionOptionDAO(work).Get(81);
                        // A missing option or a null value gives a null start. Otherwise the
                        // stored text is parsed as Int64, and a value that does not parse throws
                        // and is wrapped as a preparation error. The max starts equal to the start
                        // and is raised by the send methods.
                        startTimestampCar = option == null || option.ValueData == null ? (long?)null : Convert.ToInt64(option.ValueData);
                        maxSendedTimestampCar = startTimestampCar;


                        option = new PlatformRegionOptionDAO(work).Get(99);
                        startTimestampTempReg = option == null || option.ValueData == null ? (long?)null : Convert.ToInt64(option.ValueData);
                        maxSendedTimestampTempReg = startTimestampTempReg;


                        option = new PlatformRegionOptionDAO(work).Get(85);
                        startTimestampUdos = option == null || option.ValueData == null ? (long?)null : Convert.ToInt64(option.ValueData);
                        maxSendedTimestampUdos = startTimestampUdos;


                        option = new PlatformRegionOptionDAO(work).Get(88);
                        startTimestampUdosTemp = option == null || option.ValueData == null ? (long?)null : Convert.ToInt64(option.ValueData);
                        maxSendedTimestampUdosTemp = startTimestampUdosTemp;


                        option = new PlatformRegionOptionDAO(work).Get(86);
                        startTimestampAdm = option == null || option.ValueData == null ? (long?)null : Convert.ToInt64(option.ValueData);
                        maxSendedTimestampAdm = startTimestampAdm;


                        option = new PlatformRegionOptionDAO(work).Get(87);
                        startTimestampSpec = option == null || option.ValueData == null ? (long?)null : Convert.ToInt64(option.ValueData);
                        maxSendedTimestampSpec = startTimestampSpec;
                    }
                    
                }
                printLog("Загрузка справочников");
                // Dictionaries are loaded here, once for all kinds, before the USMT connection is
                // opened.
                PrepareDicts();

                // Only the server and database names reach the log; the last two arguments have no
                // placeholder in the format string.
                printLog(string.Format("Подключение к базе УСМТ. {0} - {1}", usmtServerName, usmtDatabaseName, usmtDbAdminLogin, usmtDbAdminPassword));
            }
            catch (Exception ex)
            {
                printLog(ExceptionHelper.GetFullMessage(ex));
                throw new ApplicationException("Ошибка при подготовке базы.", ex);
            }
            if (!usmtTest)
            {
                try
                {
                    // The admin connection string is not tied to a database, so USE selects the
                    // current platform database before the rebuild procedure runs.
                    using (SqlConnection connection = new SqlConnection(UnitOfWorkBase.BuildAdminConnectionString()))
                    {
                        connection.Open();
                        new SqlCommand("USE " + QuoteName(Current.DatabaseName), connection)
                        {
                            CommandTimeout = 0
                        }
                        .ExecuteScalar();
                        new SqlCommand("exec dbo.spRebuildIndexes", connection).ExecuteScalar();
                    }
                }
                catch (Exception)
                {
                }
            }

            try
            {
                // All send methods below share this one open connection, and USE switches it to
                // the USMT database first.
                using (SqlConnection connection = new SqlConnection(GetUsmtConnectionString()))
                {
                    connection.Open();
                    new SqlCommand("USE " + QuoteName(usmtDatabaseName), connection)
                    {
                        CommandTimeout = 0
                    }
                    .ExecuteScalar();

                    // Every kind is sent from the start of the day of
                    // DateHelper.TaltatorBeginDate. The end date stays null for all kinds.
                    DateTime startDateTime = DateHelper.StartOfDay(DateHelper.TaltatorBeginDate);
                    DateTime? endDateTime = null;

                    if (this.cbCar && !_totalstop)
                    {
                        int result = 0;
                        // A kind is sent again only while its result stays 0 and no stop is
                        // requested. For example, results 0, 0, 1 mean three calls, and the
                        // remaining seven iterations do nothing.
                        for (int i = 0; i < 10; i++)
                        {
                            if (!_totalstop && result == 0)
                            {
                                SendDataToUSMTCar(connection, startDateTime, endDateTime, out result);
                                // Re-reads the stored option so the next pass starts from whatever
                                // the previous pass saved, rather than from the value loaded at
                                // the start of the run.
                                using (var work = new UnitOfWorkPlatform())
                                {
                                    var option = new PlatformRegionOptionDAO(work).Get(81);
                                    startTimestampCar = option == null || option.ValueData == null ? (long?)null : Convert.ToInt64(option.ValueData);
                                    maxSendedTimestampCar = startTimestampCar;
                                }
                            }
                        }
                    }
                    if (this.cbTempReg && !_totalstop)
                    {
                        int result = 0;
                        for (int i = 0; i < 10; i++)
                        {
                            if (!_totalstop && result == 0)
                            {
                                SendDataToUSMTTempReg(connection, startDateTime, endDateTime, out result);
                                using (var work = new UnitOfWorkPlatform())
                                {
                                    var option = new PlatformRegionOptionDAO(work).Get(99);
                                    startTimestampTempReg = option == null || option.ValueData == null ? (long?)null : Convert.ToInt64(option.ValueData);
                                    maxSendedTimestampTempReg = startTimestampTempReg;
                                }
                            }
                        }
                    }
                    if (this.cbCertificate && !_totalstop)
                    {
                        int result = 0;
                        for (int i = 0; i < 10; i++)
                        {
                            if (!_totalstop && result == 0)
                            {
                                SendDataToUSMTCertificate(connection, startDateTime, endDateTime, out result);
                                using (var work = new UnitOfWorkPlatform())
                                {
                                    var option = new PlatformRegionOptionDAO(work).Get(85);
                                    startTimestampUdos = option == null || option.ValueData == null ? (long?)null : Convert.ToInt64(option.ValueData);
                                    maxSendedTimestampUdos = startTimestampUdos;
                                }
                            }
                        }
                    }
                    // Temporary certificates have no flag of their own and are sent whenever
                    // cbCertificate is set, right after permanent certificates.
                    if (this.cbCertificate && !_totalstop)
                    {
                        int result = 0;
                        for (int i = 0; i < 10; i++)
                        {
                            if (!_totalstop && result == 0)
                            {
                                SendDataToUSMTCertificateTemp(connection, startDateTime, endDateTime, out result);
                                using (var work = new UnitOfWorkPlatform())
                                {
                                    var option = new PlatformRegionOptionDAO(work).Get(88);
                                    startTimestampUdosTemp = option == null || option.ValueData == null ? (long?)null : Convert.ToInt64(option.ValueData);
                                    maxSendedTimestampUdosTemp = startTimestampUdosTemp;
                                }
                            }
                        }
                    }
                    if (cbAdmPractice && !_totalstop)
                    {
                        int result = 0;
                        for (int i = 0; i < 10; i++)
                        {
                            if (!_totalstop && result == 0)
                            {
                                SendDataToUSMTAdmViolation(connection, startDateTime, endDateTime, out result);
                                using (var work = new UnitOfWorkPlatform())
                                {
                                    var option = new PlatformRegionOptionDAO(work).Get(86);
                                    startTimestampAdm = option == null || option.ValueData == null ? (long?)null : Convert.ToInt64(option.ValueData);
                                    maxSendedTimestampAdm = startTimestampAdm;
                                }
                            }
                        }
                    }
                    if (cbSpecialDocument && !_totalstop)
                    {
                        int result = 0;
                        for (int i = 0; i < 10; i++)
                        {
                            if (!_totalstop && result == 0)
                            {
                                SendDataToUSMTSpecialDocument(connection, startDateTime, endDateTime, out result);
                                using (var work = new UnitOfWorkPlatform())
                                {
                                    var option = new PlatformRegionOptionDAO(work).Get(87);
                                    startTimestampSpec = option == null || option.ValueData == null ? (long?)null : Convert.ToInt64(option.ValueData);
                                    maxSendedTimestampSpec = startTimestampSpec;
                                }
                            }
                        }
                    }

                    // The backup and option 133 are skipped once a stop is requested. Option 133
                    // is written only for an expert transfer outside check-only mode.
                    if (!_totalstop)
                    {
                        if (doBackup)
                        {
                            BackUp();
                        }

                        if (fromExpert && !this.onlyForCheck)
                        {
                            using (var work = new UnitOfWorkPlatform())
                            {
                                new PlatformRegionOptionDAO(work).Get(133).ValueData = "1";
                                work.SaveChanges();
                            }
                        }
                    }

                    // Progress 100 is reported even when the run stopped early through _totalstop.
                    _worker.ReportProgress(100, new USMTLoaderState { caption = "Передача данных завершена" });
                }
            }
            catch (Exception ex)
            {
                printLog(ExceptionHelper.GetFullMessage(ex));
                throw new ApplicationException("Ошибка при заполнении базы.", ex);
            }
        }

        /// <summary>
        /// Builds an id by writing the decimal digits of infoType followed by those of id, so
        /// infoType 3 and id 125 give 3125. A negative id such as -5 yields "3-5", which fails to
        /// parse. A result longer than the long range overflows. Both failures are wrapped in
        /// ApplicationException.
        /// </summary>
        private long GetTypeId(long id, int infoType)
        {
            try
            {
                return Convert.ToInt64(infoType.ToString() + id.ToString());
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при формировании Type ID", ex);
            }
        }

        private int PagesInSelect
        {
            get
            {
                // Integer division plus one: selectSize 1000 with packageSize 300 gives 3 + 1 = 4
                // pages, and 900 with 300 also gives 4. A packageSize of 0 throws
                // DivideByZeroException.
                return selectSize / packageSize + 1;
            }
        }

        /// <summary>
        /// Универсальная процедура проверки объектов на равенство по ссылочным полям и их наличию.
        /// </summary>
        private bool UsmtObjectsEqual(object one, object two, string[] excludeFields = null)
        {
            // Every failure, including a null argument or a type mismatch, is rethrown as one
            // ApplicationException with the original as its inner exception.
            try
            {
                List<PropertyInfo> firstProperties;
                bool resultFlag;

                if (one == null)
                    throw new ApplicationException(string.Format("Объект №1 = null"));

                if (two == null)
                    throw new ApplicationException(string.Format("Объект №2 = null"));

                if (one.GetType() != two.GetType())
                    throw new ApplicationException(string.Format("Попытка сравнить объекты разных типов: {0} и {1}.", one.GetType().Name, two.GetType().Name));

                // All public properties of the runtime type are compared, including inherited
                // ones.
                firstProperties = one.GetType().GetProperties().ToList();
              
                // The fixed service fields such as Id, Session_Id and the timestamps are excluded
                // only when excludeFields is not null. Passing an empty array excludes just those
                // fields, while passing null compares every property.
                if (excludeFields != null)
                {
                    List<string> exFields = excludeFields.ToList();
                    exFields.Add("UpdateTimestamp");
                    exFields.Add("UsmtExportDate");
                    exFields.Add("Status");
                    exFields.Add("ConfirmStatus");
                    exFields.Add("RecordEditType");
                    exFields.Add("Id");
                    exFields.Add("Session_Id");
                    exFields.Add("Inspectorate_Id");
                    exFields.Add("LastSuccessfulTransferDate");

                    foreach (string exclude in exFields)
                    {
                        var prop = firstProperties.Where(x => x.Name == exclude).FirstOrDefault();
                        if (prop != null)
                        {
                            firstProperties.Remove(prop);
                        }
                    }
                }

                resultFlag = true;
                for ( int i = 0; i < firstProperties.Count(); i++)
                {
                    var valFor1 = firstProperties[i].GetValue(one, null);
                    var valFor2 = firstProperties[i].GetValue(two, null);
                    // Two nulls count as equal; exactly one null means not equal.
                    if (valFor1 != null || valFor2 != null)
                    {
                        if (valFor1 == null && valFor2 != null || valFor2 == null && valFor1 != null)
                        {
                            resultFlag = false;
                            break;
                        }
                        else
                        {
                            // Equals runs on the runtime type. Boxed values and strings compare by
                            // value, and reference types without an override compare by identity.
                            // The first mismatch ends the loop.
                            if (!valFor1.Equals(valFor2))
                            {
                                resultFlag = false;
                                break;
                            }
                        }
                    }
                }
                return resultFlag;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при сравнении объектов.", ex);
            }
        }

        /// <summary>
        /// Inserts one row into a table named after the object's runtime type, with one column and
        /// one parameter per public property not listed in excludeFields. The command runs on
        /// connectionExpert, which must already be open.
        /// </summary>
        private void InsertExpert(object obj, SqlConnection connectionExpert, string[] excludeFields = null)
        {
            var objName = obj.GetType().Name;
            var properties = obj.GetType().GetProperties().ToList();

            if (excludeFields != null)
            {
                foreach (string exclude in excludeFields)
                {
                    var prop = properties.Where(x => x.Name == exclude).FirstOrDefault();
                    if (prop != null)
                    {
                        properties.Remove(prop);
                    }
                }
            }

            var fieldList = string.Empty;
            var valList = string.Empty;

            foreach (var prop in properties)
            {
                fieldList += prop.Name + ",";
                valList += "@" + prop.Name + ",";
            }

            // At least one property must remain after exclusion. Otherwise the lists are empty,
            // and Remove(-1) throws ArgumentOutOfRangeException.
            fieldList = fieldList.Remove(fieldList.Length - 1);
            valList = valList.Remove(valList.Length - 1);


            SqlCommand com = new SqlCommand(string.Format("INSERT INTO {0}({1}) VALUES({2})", objName, fieldList, valList), connectionExpert);
            foreach (var prop in properties)
            {
                // Only properties of exact type DateTime get an explicit SqlDbType.DateTime. A
                // DateTime? property does not match this test, so its SQL type comes from
                // AddWithValue like all other properties.
                if (prop.PropertyType == typeof(System.DateTime))
                {
                    com.Parameters.Add("@" + prop.Name, System.Data.SqlDbType.DateTime).Value = prop.GetValue(obj, null);
                }
                else
                {
                    com.Parameters.AddWithValue("@" + prop.Name, prop.GetValue(obj, null));
                }
            }
            com.ExecuteNonQuery();
        }
    }
}
