/*
 * Holds the loader's enums, public run settings, sent-record counters, database lookups and
 * logging for the partial class. Logging goes through the background worker's ReportProgress with
 * negative codes that mark each message as a plain log line, an error or a completion notice.
 * ThrowError logs first and then raises failures as ApplicationException. UpdateAndCheckCount runs
 * once per sent record to keep the highest sent timestamp for each table and to count new and
 * changed documents in the session. CheckIsNewDoc and GetResults run on a connection that the
 * caller supplies, which ADO.NET requires to be open before ExecuteReader.
 */
namespace IS.DaldeNia.Platform.DAL.Common
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data;    
    using System.Data.SqlClient;
    using System.ServiceModel;
    using IS.DaldeNia.Platform.Common;
    using IS.DaldeNia.Platform.Core.Data;    

    public abstract partial class AbstractUSMTLoader
    {
        #region Классы

        /// <summary>
        /// Table kinds start at 1, so TempReg through Spec take the values 2 to 6. Any value
        /// outside this set reaches the default branch of UpdateAndCheckCount and throws.
        /// </summary>
        private enum UsmtTable
        {
            Car = 1,
            TempReg,
            Udos,
            UdosTemp,
            Adm,
            Spec
        }

        private enum ParamNull
        {
            NULL,
            NOT_NULL
        }

        private enum RecordType
        {
            New,
            Edit
        }

        /// <summary>
        /// Sent as the user state of each ReportProgress call. The logging helpers fill only log,
        /// so caption and NextExchangeDate stay null.
        /// </summary>
        public class USMTLoaderState
        {
            public string caption;
            public string log;
            public DateTime? NextExchangeDate;
        }

        private class USMTRecordEditType
        {
            public const int New = 0;
            public const int Edit = 1;
        }

        #endregion

        #region настройки
        
        /// <summary>
        /// These are public fields with defaults that callers may overwrite, and all five switches
        /// start enabled.
        /// </summary>
        public bool cbCar = true;
        public bool cbTempReg = true;
        public bool cbCertificate = true;
        public bool cbAdmPractice = true;
        public bool cbSpecialDocument = true;
        /// <summary>
        /// Both sizes default to 20 records.
        /// </summary>
        public int packageSize = 20;
        public int selectSize = 20;
        public bool loadOld = true;
        #endregion

        #region Протокол загрузки

        /// <summary>
        /// Увеличивает на 1 счетчик количества отправленных в мсх записей
        /// </summary>
        /// <param name="connection">подключение к sql-серверу</param>
        /// <param name="num_Session">идентификатор сессии, нужен для группировки</param>
        /// <param name="updateTimestamp">временная метка из поля TIMESTAMP в таблице с документом </param>
        /// <param name="usmtTable">тип таблицы</param>
        /// <param name="isNewDoc">новая ли запись или обновление, нужен для статистики</param>
        private bool UpdateAndCheckCount(SqlConnection connection, Guid? num_Session, long? updateTimestamp, UsmtTable usmtTable, bool isNewDoc)
        {
            // Keeps a running maximum for each table. If the stored value is 100, an incoming 120
            // replaces it, while an incoming 90 leaves 100. A null stored value is replaced by
            // whatever arrives, including null.
            switch (usmtTable)
            {
                case UsmtTable.Car:
                    if (maxSendedTimestampCar == null || maxSendedTimestampCar < updateTimestamp)
                        maxSendedTimestampCar = updateTimestamp;
                    break;
                case UsmtTable.TempReg:
                    if (maxSendedTimestampTempReg == null || maxSendedTimestampTempReg < updateTimestamp)
                        maxSendedTimestampTempReg = updateTimestamp;
                    break;
                case UsmtTable.Udos:
                    if (maxSendedTimestampUdos == null || maxSendedTimestampUdos < updateTimestamp)
                        maxSendedTimestampUdos = updateTimestamp;
                    break;
                case UsmtTable.UdosTemp:
                    if (maxSendedTimestampUdosTemp == null || maxSendedTimestampUdosTemp < updateTimestamp)
                        maxSendedTimestampUdosTemp = updateTimestamp;
                    break;
                case UsmtTable.Adm:
                    if (maxSendedTimestampAdm == null || maxSendedTimestampAdm < updateTimestamp)
                        maxSendedTimestampAdm = updateTimestamp;
                    break;
                case UsmtTable.Spec:
                    if (maxSendedTimestampSpec == null || maxSendedTimestampSpec < updateTimestamp)
                        maxSendedTimestampSpec = updateTimestamp;
                    break;
                    // An unlisted table value throws here, before any counter is incremented, so a
                    // failed call leaves all totals unchanged.
                    default:
                    throw new NotSupportedException("Неизвестный тип UsmtTable.");
            }            
            // Each accepted record adds exactly one to sentCount. isNewDoc then adds the same
            // record to either the session's new tally or its changed tally.
            sentCount++;
            if (isNewDoc)
            {
                sentCountNewInSession++;
            }
            else
            {
                sentCountChangeInSession++;
            }
            // The method returns true whenever it returns at all; the only other outcome is the
            // exception for an unknown table.
            return true;
        }      

        #endregion      

        #region Переменные

        /// <summary>
        /// Both times are taken when the loader instance is created.
        /// </summary>
        DateTime t1 = DateTime.Now;

        DateTime t2 = DateTime.Now;

        private DateTime archiveBeginDate = new DateTime(2015, 01, 01);

        /// <summary>
        /// All these lookup lists start empty for each instance.
        /// </summary>
        List<string> typeList = new List<string>();

        List<string> kindList = new List<string>();

        List<string> subkindList = new List<string>();

        List<string> citizenshipList = new List<string>();

        List<string> identityDocumentTypeList = new List<string>();

        List<string> physicalGroupList = new List<string>();
        
        List<string> aggregateTypeList = new List<string>();

        List<string> citizenshipCertList = new List<string>();

        List<string> identityDocumentTypeCertList = new List<string>();

        /// <summary>
        /// Looks up the document in t_GeneralDocData and returns false when a row is read and true
        /// when none is found. Any read failure is logged and ends as an ApplicationException.
        /// </summary>
        private bool CheckIsNewDoc(long num_Doc, SqlConnection connection)
        {
            var command = new SqlCommand(String.Format("SELECT numSession FROM t_GeneralDocData WHERE numDoc = {0}", num_Doc), connection);
            SqlDataReader dataReader = null;
            try
            {
                // A timeout of 0 lets the query wait without limit.
                command.CommandTimeout = 0;
                dataReader = command.ExecuteReader();
                if (dataReader.Read())
                {
                    try
                    {
                        if (dataReader.GetValue(0).ToString() != null)
                            return false;
                        return true;
                    }
                    catch (Exception ex)
                    {
                        var errorMessage = "Не удалось прочесть сообщение от базы. Ошибка: " + ex.Message;
                        // ThrowError throws here. The outer handler below catches that exception,
                        // logs again and wraps the text into a new ApplicationException.
                        ThrowError(String.Format("Ошибка при проверке существования записи {0}: {1}", command.CommandText, errorMessage), null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure inside the try is logged here and rethrown with the command text
                // in the message, including the one raised by ThrowError above.
                String errorMessage = "Ошибка ExecCommand. " + command.CommandText + "; " + ExceptionHelper.GetFullMessage(ex);
                printLog(errorMessage);
                throw new ApplicationException(errorMessage);
            }
            finally
            {
                // The reader is closed on every path, including the early returns inside the try.
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
            }
            return true;
        }


        #endregion

        #region Логирование

        /// <summary>
        /// Always logs first and then decides what to throw. A USMTWriteException is rethrown only
        /// when cbIgnoreErrors is false; with that flag set, the method returns and the caller
        /// carries on. Any other exception is wrapped as the inner exception, and a null ex throws
        /// with the text alone.
        /// </summary>
        private void ThrowError(String text, Exception ex)
        {
            printLog(text + Environment.NewLine + ExceptionHelper.GetFullMessage(ex));
            if (ex != null && ex is USMTWriteException)
            {
                if (!cbIgnoreErrors)
                    throw new ApplicationException(text, ex);
            }
            else if (ex != null && !(ex is USMTWriteException))
            {
                throw new ApplicationException(text, ex);
            }
            else
            {
                throw new ApplicationException(text);
            }
        }

        private void printLog(String text)
        {
            // Progress code -1 marks an ordinary log line for the worker's progress handler.
            _worker.ReportProgress(-1, new USMTLoaderState { log = text });
        }

        /// <summary>
        /// Sets isError before reporting and uses code -2, so the handler can tell errors apart
        /// from plain log lines.
        /// </summary>
        private void printError(String text)
        {
            isError = true;
            _worker.ReportProgress(-2, new USMTLoaderState { log = text });
        }

        /// <summary>
        /// Code -3 marks the completion message.
        /// </summary>
        private void printComplete(String text)
        {
            isError = true;
            _worker.ReportProgress(-3, new USMTLoaderState { log = text });
        }
        #endregion
        
        #region Получение результатов обработки заявок в МСХ
        /// <summary>
        /// Чтение результатов обработки заявок в МСХ
        /// </summary>
        /// <param name="connection">Подключение к БД</param>
        /// <param name="session_Id">ИД сессии</param>
        /// <param name="kindResult">0-шаблон не распознан или ошибка МСХ, 1-ошибка валидации, 2-шаблон успешно распознан</param>
        /// <returns>Список результатов обработки заявок в МСХ</returns>
        private List<object[]> GetResults(SqlConnection connection, Guid session_Id, int kindResult = 1)
        {
            // Returns one five-element array for each kept row: the document number, the second
            // number and the federal number, followed by two columns that depend on kindResult. An
            // empty result set gives an empty list.
            try
            {
                List<object[]> resList = new List<object[]>();
                SqlCommand command = new SqlCommand("Zsp_getResult", connection);
                AddParameter(command, "numSession", SqlDbType.UniqueIdentifier, session_Id);
                AddParameter(command, "kindResult", kindResult);
                command.CommandType = CommandType.StoredProcedure;
                command.CommandTimeout = 0;
                SqlDataReader resultList = command.ExecuteReader();
                while (resultList.Read())
                {
                    // Rows are kept by default. If the is_required column is missing, GetOrdinal
                    // throws and the catch keeps the row. A DBNull value casts to a null bool?, so
                    // such a row is skipped, as is a row holding false.
                    var checkRequired = true;
                    try
                    {
                        var isRequired = resultList.GetValue(resultList.GetOrdinal("is_required")) as bool?;
                        checkRequired = isRequired == true;
                    }
                    catch
                    {
                        checkRequired = true;
                    }

                    if (checkRequired)
                    {
                        var res = new object[5];
                        res[0] = resultList.GetValue(resultList.GetOrdinal("numDoc"));
                        res[1] = resultList.GetValue(resultList.GetOrdinal("numDoc2"));
                        res[2] = resultList.GetValue(resultList.GetOrdinal("numFedDoc"));
                        // For kindResult 1, the fourth slot holds is_error as a nullable bool; for
                        // any other value it holds codeError.
                        if (kindResult == 1)
                            res[3] = resultList.IsDBNull(resultList.GetOrdinal("is_error"))
                                         ? (bool?) null
                                         : resultList.GetBoolean(resultList.GetOrdinal("is_error"));
                        else
                            res[3] = resultList.GetValue(resultList.GetOrdinal("codeError"));
                        // Only kindResult 1 and 2 fill the fifth slot, with codeResult or
                        // textError respectively. Any other value throws on the first kept row,
                        // the catch below wraps that exception, and no partial list is returned.
                        if (kindResult == 1)
                            res[4] = resultList.GetValue(resultList.GetOrdinal("codeResult"));
                        else if (kindResult == 2)
                            res[4] = resultList.GetValue(resultList.GetOrdinal("textError"));
                        else
                            throw new ApplicationException(string.Format("Неподдерживаемый kindResult:{0}", kindResult));
                        resList.Add(res);
                    }
                }
                resultList.Close();
                return resList;
            }
            catch (Exception e)
            {
                // Every failure, including an unsupported kindResult, is folded into the message
                // of a new ApplicationException that carries no inner exception.
                throw new ApplicationException("При получении результатов обработки в МСХ возникла ошибка: " + ExceptionHelper.GetFullMessage(e));
            }
        }
        #endregion
    }
}
