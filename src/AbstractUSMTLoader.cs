#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using System.Windows.Forms;

using System.Data.Entity;

#endregion

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract partial class AbstractUSMTLoader
    {
        #region Вспомогательные переменные

        /// <summary>
        /// Backgroundworker с работающей передачей. 
        /// </summary>
        private BackgroundWorker _worker;

        #endregion

        /// <summary>
        /// Нужно ли игнорировать возможные исключительные ситуации.
        /// </summary>
        public bool cbIgnoreExceptions;

        /// <summary>
        /// Нужно ли игнорировать возможные ошибки (аудит недопустимых значений).
        /// </summary>
        public bool cbIgnoreErrors;

        /// <summary>
        /// Нужно ли очищать таблицу ошибок использования.
        /// </summary>
        public bool cbClearErrors;

        /// <summary>
        /// Проверка наличия  ошибок передачи.
        /// </summary>
        public bool onlyForCheck;

        /// <summary>
        /// Признак запуска передачи из Эксперта.
        /// </summary>
        public bool fromExpert;

        /// <summary>
        /// Ограничение на дату начала передачи по регистрации транспортных средств.
        /// </summary>
        public long? startTimestampCar;

        /// <summary>
        /// Ограничение на дату начала передачи по временной регистрации.
        /// </summary>
        public long? startTimestampTempReg;

        /// <summary>
        /// Ограничение на дату начала передачи по ограничениям отчуждения.
        /// </summary>
        public long? startTimestampUdos;

        /// <summary>
        /// Ограничение на дату начала передачи по административным правонарушениям.
        /// </summary>
        public long? startTimestampAdm;

        /// <summary>
        /// Ограничение на дату начала передачи по специальным документам.
        /// </summary>
        public long? startTimestampSpec;

        /// <summary>
        /// Ограничение на дату начала передачи по временным ограничениям отчуждения.
        /// </summary>
        public long? startTimestampUdosTemp;

        /// <summary>
        /// Максимально переданное значение по регистрации транспортных средств.
        /// </summary>
        public long? maxSendedTimestampCar;

        /// <summary>
        /// Максимально переданное значение по временной регистрации.
        /// </summary>
        public long? maxSendedTimestampTempReg;

        /// <summary>
        /// Максимально переданное значение по ограничениям отчуждения.
        /// </summary>
        public long? maxSendedTimestampUdos;

        /// <summary>
        /// Максимально переданное значение по административным правонарушениям.
        /// </summary>
        public long? maxSendedTimestampAdm;

        /// <summary>
        /// Максимально переданное значение по специальным документам.
        /// </summary>
        public long? maxSendedTimestampSpec;

        /// <summary>
        /// Максимально переданное значение по временным ограничениям отчуждения.
        /// </summary>
        public long? maxSendedTimestampUdosTemp;


        #region Управление и настройки

        /// <summary>
        /// Путь к папке резервных копий.
        /// </summary>
        public string backupPath;

        /// <summary>
        /// Период загрузки.
        /// </summary>
        public int periodInSeconds;

        /// <summary>
        /// Признак необходимости вывода идла сообщений.
        /// </summary>
        public bool recordLogging;

        /// <summary>
        /// Имя сервера УСМТ.
        /// </summary>
        public string usmtServerName;

        /// <summary>
        /// Имя базы данных УСМТ.
        /// </summary>
        public string usmtDatabaseName;

        /// <summary>
        /// Имя пользователя для входа в базу УСМТ.
        /// </summary>
        public string usmtDbAdminLogin;

        /// <summary>
        /// Пароль пользователя для входа в базу УСМТ.
        /// </summary>
        public string usmtDbAdminPassword;

        /// <summary>
        /// Признак необходимости бекапа по окончании выгрузки.
        /// </summary>
        public bool doBackup;

        /// <summary>
        /// Признак тестового запуска выгрузки данных.
        /// </summary>
        public bool usmtTest;

        #endregion

        /// <summary>
        /// Выполняет резервное копирование.
        /// </summary>
        protected abstract void BackUp();

        /// <summary>
        /// Stop condition for every loop and step in the transfer: an error already recorded or a
        /// cancel request on the running worker. Until Start assigns the worker, only isError
        /// counts.
        /// </summary>
        private bool _totalstop
        {
            get { return isError || (_worker != null && _worker.CancellationPending); }
        }

        /// <summary>
        /// Признак, что в процессе выгрузки возникла ошибка.  
        /// При этом дальнейшая выгрузка проходит до конца, 
        /// но заполняется лог ошибок и не обновляется контрольная таблица.
        /// </summary>
        private bool isError;

        /// <summary>
        /// Подключенное к EXPERT количество машин.
        /// </summary>
        private int sentCount;

        /// <summary>
        /// Подключенное к EXPERT количество новых машин в текущей сессии - для USMTLoader .
        /// </summary>
        private int sentCountNewInSession;

        /// <summary>
        /// Подключенное к EXPERT количество изменённых машин в текущей сессии - для USMTLoader .
        /// </summary>
        private int sentCountChangeInSession;

        public DateTime? StartDate { get; set; }
        public bool isEndDelete { get; set; }
        public int countCertificateDelete { get; set; }
        
        public bool isDeleteCertificate { get; set; }

        /// <summary>
        /// Entry point for the background worker. It has three modes: a single run when started
        /// from Expert, a daily schedule when StartDate is set, and otherwise a single run right
        /// away.
        /// </summary>
        public void Start(BackgroundWorker worker, DoWorkEventArgs e)
        {
            _worker = worker;

            // A cancel that arrives before any work starts is handed back to the worker through
            // e.Cancel, so the run ends as cancelled and not as completed.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            if (fromExpert)
            {
                // The completion message is printed only when the run was neither cancelled nor
                // marked with an error.
                SendDataToUSMTBase();
                if (!_totalstop)
                    printComplete("");

                return;
            }

            if (StartDate != null)
            {
                // Schedule loop. Each pass waits for the start time, then waits for the deletion
                // step to report that it is done, then transfers and moves the start time on. It
                // leaves the loop only through _totalstop.
                while (true)
                {
                    // Polls once per second so that a cancel or an error is noticed within about a
                    // second and not at the end of the wait.
                    while (DateTime.Now < StartDate.Value)
                    {
                        if (_totalstop)
                            break;

                        Thread.Sleep(1000);
                    }

                    if (!_totalstop)
                    {
                        // The transfer does not start until isEndDelete is set from outside this
                        // method. If it is never set, the loop waits until it is stopped.
                        while (!isEndDelete)
                        {
                            if (_totalstop)
                                break;

                            Thread.Sleep(1000);
                        }
                    }

                    if (!_totalstop)
                    {
                        SendDataToUSMTBase();
                        // The next run is on the following calendar day at the hour and minute of
                        // the original StartDate, with seconds at zero. For example, a start time
                        // of 02:30 and a finish on the 5th give the 6th at 02:30:00.
                        var checkDate = DateTime.Now.AddDays(1);
                        var addDate = new DateTime(checkDate.Year, checkDate.Month, checkDate.Day, StartDate.Value.Hour,
                            StartDate.Value.Minute, 0);

                        // In test mode the next run is 20 seconds from now, so the cycle can be
                        // watched without waiting a day.
                        if (usmtTest)
                            addDate = DateTime.Now.AddSeconds(20);

                        // A progress value of -4 tells the listener that only the next exchange
                        // date is being reported, not a percentage.
                        _worker.ReportProgress(-4, new USMTLoaderState { NextExchangeDate = addDate });

                        StartDate = addDate;
                        // The flags are reset so that the next pass waits again for a new deletion
                        // step and starts its deletion count from zero.
                        isEndDelete = false;
                        countCertificateDelete = 0;
                    }


                    if (_totalstop)
                        break;
                }
            }
            else
            {
                SendDataToUSMTBase();
            }
        }

        #region Вспомогательный методы

        /// <summary>
        /// Trims the string and cuts it to max characters. Null stays null. A string that is all
        /// spaces becomes an empty string and is never cut.
        /// </summary>
        private string CheckString(string str, int max)
        {
            if (str == null)
                return null;
            if (str != null)
                str = str.Trim();
            if (!string.IsNullOrWhiteSpace(str) && str.Length > max)
                return str.Substring(0, max);

            return str;
        }

        /// <summary>
        /// Обрезает переданное значение до указанной длины
        /// </summary>
        /// <param name="value2">проверяемое значение</param>
        /// <param name="maxLength">максимальная разрешённая длина</param>
        /// <returns></returns>
        private decimal GetDecimalWithMaxLenght(decimal? value2, int maxLength)
        {
            if (!value2.HasValue)
                return decimal.Zero;

            // The value is turned into hundredths with the fraction dropped, and then the leading
            // digits are kept. For example, 12345.678 with maxLength 5 gives "1234567", then
            // "12345", which is 123.45. Cutting from the left changes the magnitude, not only the
            // precision. A negative value counts its minus sign toward the length.
            var temp = Decimal.Truncate(value2.Value * 100).ToString();
            if (temp.Length > maxLength)
                return Convert.ToDecimal(temp.Substring(0, maxLength))/100M;
            return Convert.ToDecimal(temp)/100M;
        }

        /// <summary>
        /// Обрезает переданное значение до указанной длины
        /// </summary>
        /// <param name="value2">проверяемое значение</param>
        /// <param name="maxLength">максимальная разрешённая длина</param>
        /// <returns></returns>
        private int GetIntWithMaxLenght(decimal? value2, int maxLength)
        {
            // The cast to int drops the fraction, and a value beyond the int range throws
            // OverflowException. Null becomes 0.
            var valueInt = value2.HasValue ? (int) value2.Value : 0;

            return GetIntWithMaxLenght(valueInt, maxLength);
        }

        /// <summary>
        /// Обрезает переданное значение до указанной длины
        /// </summary>
        /// <param name="value2">проверяемое значение</param>
        /// <param name="maxLength">максимальная разрешённая длина</param>
        /// <returns></returns>
        private int GetIntWithMaxLenght(int? value2, int maxLength)
        {
            // Leading digits are kept, so 123456 with maxLength 4 gives 1234. Null becomes 0. A
            // negative number counts its minus sign, so -5 with maxLength 1 leaves only "-", which
            // Convert.ToInt32 cannot parse.
            var valueString = value2.HasValue ? value2.Value.ToString() : string.Empty;
            int val;
            if (Int32.TryParse(valueString, out val))
            {
                if (!string.IsNullOrWhiteSpace(valueString) && valueString.Length > maxLength)
                    return Convert.ToInt32(valueString.Substring(0, maxLength));

                if (string.IsNullOrWhiteSpace(valueString))
                    return 0;

                return Convert.ToInt32(valueString);
            }
            return 0;
        }

        /// <summary>
        /// Возвращает Тип двигателя
        /// </summary>
        /// <param name="value">проверяемое значение</param>
        /// <returns></returns>
        private string GetMoverType(string value)
        {
            // Matching ignores case, and the result is the spelling written in the code. A null
            // value throws NullReferenceException, and any value not listed throws, so each
            // unlisted value stops the record.
            if (value.ToUpper() == "КОЛЕСНЫЙ")
                return "Колесный";

            if (value.ToUpper() == "ГУСЕНИЧНЫЙ")
                return "Гусеничный";

            if (value.ToUpper() == "ПОЛУГУСЕНИЧНЫЙ")
                return "Полугусеничный";

            if (value.ToUpper() == "ВОЗДУШНО-ВИНТОВОЙ")
                return "Воздушно-винтовой";

            if (value.ToUpper() == "ВАЛЬЦОВЫЙ")
                return "Вальцовый";

            if (value.ToUpper() == "КОЛЕСНО-ВАЛЬЦОВЫЙ")
                return "Колесно-вальцовый";

            if (value.ToUpper() == "РОТОРНЫЙ")
                return "Роторный";

            if (value.ToUpper() == "ШАГАЮЩИЙ")
                return "Шагающий";

            throw new ApplicationException("Неизвестный движитель: " + value.ToUpper());
        }

        /// <summary>
        /// Преобразует переданную строку в decimal в указанных разрядах
        /// </summary>
        /// <param name="value">преобразуемая строка</param>
        /// <param name="maxLengthBefore">максимальная разрешённая длина до запятой</param>
        /// <param name="maxLengthAfter">максимальная разрешённая длина после запятой</param>
        /// <param name="withValue">получить обработанное значение</param>
        /// <returns></returns>
        private decimal? GetDecimalWithMaxLenght(string value, int maxLengthBefore, int maxLengthAfter, bool withValue)
        {
            decimal valDecimal;
            if (decimal.TryParse(value, out valDecimal))
            {
                // The split assumes a comma as the decimal separator. Under a culture that parses
                // a dot, the whole value stays in the integer part. The integer part is cut to its
                // leading digits, for example "123456,789" with limits 4 and 2 gives "1234,78".
                var lstVal2 = value.Split(',');
                string before;
                if (!string.IsNullOrWhiteSpace(lstVal2[0]) && lstVal2[0].Length > maxLengthBefore)
                    before = lstVal2[0].Substring(0, maxLengthBefore);
                else
                    before = lstVal2[0];

                string after;
                if (lstVal2.Count() > 1 && !string.IsNullOrWhiteSpace(lstVal2[1]) && lstVal2[1].Length > maxLengthAfter)
                    after = lstVal2[1].Substring(0, maxLengthAfter);
                else
                    after = lstVal2.Length > 1 ? lstVal2[1] : "0";

                return Convert.ToDecimal(before + "," + after);
            }

            // withValue makes an unparsable string come back as 0 instead of null. Callers pick
            // the value to use when a column does not accept null.
            if (withValue)
            {
                decimal val;
                val = 0;
                return val;
            }

            return null;
        }

        /// <summary>
        /// Преобразует переданную строку в целое
        /// </summary>
        /// <param name="s">преобразуемая строка</param>
        /// <param name="maxLen">максимальная разрешённая длина</param>
        /// <returns></returns>
        public int? GetNumericValue(string s, int maxLen)
        {
            // The value is trimmed and cut before parsing, so "  12345 " with maxLen 3 gives 123.
            // Empty or non-numeric text gives null.
            if (s == null)
                return null;
            if (s != null)
                s = s.Trim();
            if (s.Length > maxLen)
                s = s.Substring(0, maxLen);

            int val;
            return int.TryParse(s, out val) ? val : (int?) null;
        }

        #endregion

        #region Общие хранимки

        /// <summary>
        /// This overload sends an int as VarChar. The provider converts it to text.
        /// </summary>
        private static void AddParameter(SqlCommand sqlCommand, string name, int value)
        {
            AddParameter(sqlCommand, name, SqlDbType.VarChar, value, ParamNull.NULL);
        }

        private static void AddParameter(SqlCommand sqlCommand, string name, string value = null)
        {
            AddParameter(sqlCommand, name, SqlDbType.VarChar, value, ParamNull.NULL);
        }

        private static void AddParameter(SqlCommand sqlCommand, string name, string value, ParamNull paramNull)
        {
            AddParameter(sqlCommand, name, SqlDbType.VarChar, value, paramNull);
        }

        private static void AddParameter(SqlCommand sqlCommand, string name, SqlDbType paramType, object value)
        {
            AddParameter(sqlCommand, name, paramType, value, ParamNull.NULL);
        }

        private static DateTime? CorrectDate(DateTime? value)
        {
            if (value == null)
                return null;
            // Dates before DateHelper.TaltatorBeginDate are raised to that date, so nothing earlier
            // than that lower bound is written.
            if (DateTime.Compare(value.Value, DateHelper.TaltatorBeginDate) < 0)
                return DateHelper.TaltatorBeginDate;
            return value;
        }

        private static void AddParameter(SqlCommand sqlCommand, string name, SqlDbType paramType, object value,
            ParamNull paramNull)
        {
            var isNull = paramNull == ParamNull.NULL;

            if (paramType == SqlDbType.Date && value == null)
            {
                if (isNull)
                    value = DBNull.Value;
                else
                    value = DateHelper.TaltatorBeginDate;
            }
            else if (paramType == SqlDbType.Time && value == null)
            {
                if (isNull)
                    value = DBNull.Value;
                else
                    value = DateHelper.TaltatorBeginDate;
            }
            else if (paramType == SqlDbType.Decimal && value == null)
            {
                if (isNull)
                    value = DBNull.Value;
                else
                    value = 0;
            }
            else if (paramType == SqlDbType.Int && value == null)
            {
                if (isNull)
                    value = DBNull.Value;
                else
                    value = 0;
            }
            else if (paramType == SqlDbType.BigInt && value == null)
            {
                if (isNull)
                    value = DBNull.Value;
                else
                    value = 0;
            }
            else if (paramType == SqlDbType.VarChar && value == null)
            {
                if (isNull)
                    value = DBNull.Value;
                else
                    value = string.Empty;
            }
            else if (paramType == SqlDbType.UniqueIdentifier && value == null)
            {
                throw new ApplicationException("Параметр типа UniqueIdentifier не может быть пустым.");
            }
            else if (value == null)
                value = DBNull.Value;

            // The parameter is added with no size, so the provider works out the length from the
            // value.
            sqlCommand.Parameters.Add(name, paramType).Value = value;
        }

        /// <summary>
        /// Выполняет процедуру, предназначенную для записи в таблицу потерь.
        /// Перехватывает сообщения об ошибках, выводит их в протокол работы и генерирует исключение.
        /// </summary>
        /// <param name="sqlCommand">команда вставки в таблицу потерь</param>
        /// <param name="numSession">номер сессии</param>
        /// <param name="numDoc">порядковый номер документа</param>
        private void ExecCommand(SqlCommand sqlCommand, Guid? numSession, long numDoc)
        {
            ExecCommand(sqlCommand, numSession, numDoc, true);
        }

        /// <summary>
        /// Выполняет процедуру, предназначенную для записи в таблицу потерь.
        /// Перехватывает сообщения об ошибках, выводит их в протокол работы и генерирует исключение.
        /// </summary>
        /// <param name="sqlCommand">команда вставки в таблицу потерь</param>
        /// <param name="numSession">номер сессии</param>
        /// <param name="numDoc">порядковый номер документа</param>
        private void ExecCommand(SqlCommand sqlCommand, Guid? numSession, long numDoc, long numDoc2)
        {
            // This overload sends numDoc2 as text, and numFedDoc is always null.
            AddParameter(sqlCommand, "numSession", SqlDbType.UniqueIdentifier, numSession);
            AddParameter(sqlCommand, "numDoc", SqlDbType.Decimal, numDoc);
            AddParameter(sqlCommand, "numDoc2", SqlDbType.VarChar, numDoc2.ToString());
            AddParameter(sqlCommand, "numFedDoc", SqlDbType.VarChar, null);

            ExecCommandBase(sqlCommand, numSession, numDoc);
        }

        /// <summary>
        /// Выполняет процедуру, предназначенную для записи в таблицу потерь.
        /// Перехватывает сообщения об ошибках, выводит их в протокол работы и генерирует исключение.
        /// </summary>
        /// <param name="sqlCommand">команда вставки в таблицу потерь</param>
        /// <param name="numSession">номер сессии</param>
        /// <param name="numDoc">порядковый номер документа</param>
        /// <param name="addNumSession">надо ли добавить атрибуты к команде</param>
        private void ExecCommand(SqlCommand sqlCommand, Guid? numSession, long numDoc, bool addNumSession)
        {
            // Pass false when the caller has already added the session parameters. Adding them
            // twice would send duplicate names and the procedure call would fail.
            if (addNumSession)
            {
                AddParameter(sqlCommand, "numSession", SqlDbType.UniqueIdentifier, numSession);
                AddParameter(sqlCommand, "numDoc", SqlDbType.Decimal, numDoc);
                AddParameter(sqlCommand, "numDoc2", SqlDbType.VarChar, null);
                AddParameter(sqlCommand, "numFedDoc", SqlDbType.VarChar, null);
            }

            ExecCommandBase(sqlCommand, numSession, numDoc);
        }

        /// <summary>
        /// Выполняет процедуру, предназначенную для записи в таблицу потерь.
        /// Перехватывает сообщения об ошибках, выводит их в протокол работы и генерирует исключение.
        /// </summary>
        /// <param name="sqlCommand">команда вставки в таблицу потерь</param>
        /// <param name="numSession">номер сессии</param>
        /// <param name="numDoc">порядковый номер документа</param>
        private void ExecCommandBase(SqlCommand sqlCommand, Guid? numSession, long numDoc = -1)
        {
            try
            {
                // The timeout is set to 0 so that a long write is not cut off by the default 30
                // second limit.
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandTimeout = 0; // infinite;

                var reader = sqlCommand.ExecuteReader();

                // Any row in the first result set means the procedure reported a failure, with the
                // message in column 1. A successful call must return no rows.
                if (reader.Read())
                {
                    string errorMessage;
                    try
                    {
                        errorMessage = reader.GetValue(1).ToString();
                    }
                    catch (Exception ex)
                    {
                        errorMessage = "Не удалось прочесть сообщение от базы. Ошибка: " + ex.Message;
                    }

                    // The write error raised here is caught just below, logged and raised again as
                    // ApplicationException. Callers therefore see ApplicationException, not
                    // USMTWriteException, and the reader is left open.
                    ThrowError(string.Format("Ошибка при записи в таблицу {0}: {1}", sqlCommand.CommandText, errorMessage),
                        new USMTWriteException());
                }

                reader.Close();
            }
            catch (Exception ex)
            {
                var exception = "Ошибка ExecCommand. " + sqlCommand.CommandText + "; " + ex.GetFullMessage();
                printError(exception);
                // Each failure of the procedure call is both printed and raised again, so the
                // caller decides whether to go on.
                throw new ApplicationException(exception);
            }

            // Контроль ошибок из базы УСМТ, заранее заведенных в текстовых значениях
            if (numSession != null)
            {
                var selectErrorCommand = new SqlCommand(
                    "SELECT '[' + ISNULL(CAST(code AS varchar), '') + '] ' + ISNULL(Text, '')" +
                    " FROM TEMP_ERROR WHERE numDoc = @numDoc AND numSession = @numSession",
                    sqlCommand.Connection)
                {
                    CommandTimeout = 0
                };
                selectErrorCommand.Parameters.Add("@numDoc", SqlDbType.BigInt).Value = numDoc;
                // The session is compared as text, so the value is sent as a string and not as a
                // UniqueIdentifier.
                selectErrorCommand.Parameters.Add("@numSession", SqlDbType.VarChar).Value = numSession.Value.ToString();
                var readerErrors = selectErrorCommand.ExecuteReader();
                if (readerErrors.Read())
                {
                    string errorMessage;
                    try
                    {
                        errorMessage = readerErrors.GetValue(0).ToString();
                    }
                    catch (Exception ex)
                    {
                        errorMessage = "Не удалось прочесть сообщение от базы. Ошибка: " + ex.Message;
                    }
                    // The reader is closed before the throw, so the shared connection can run the
                    // next command.
                    readerErrors.Close();
                    var errorLogMessage = string.Format("Ошибка при записи в таблицу {0}: {1}",
                        sqlCommand.CommandText, errorMessage);
                    printLog(errorLogMessage);
                    // Unlike the call error above, this raises USMTWriteException directly.
                    // Callers can tell an audited data error apart from a failure of the procedure
                    // call.
                    throw new USMTWriteException(errorLogMessage);
                }
                readerErrors.Close();
            }
        }

        /// <summary>
        /// Подготавливает массив данных о справочных данных УСМТ
        /// </summary>
        /// <param name="dictName">имя справочника в УСМТ</param>
        /// <param name="list">список с записями из указанного справочника</param>
        /// <param name="connection">соединении с базой УСМТ</param>
        /// <param name="fieldName">поле загружаемого значения в справочнике УСМТ</param>
        private void PrepareDict(string dictName, List<string> list, SqlConnection connection, string fieldName)
        {
            try
            {
                // The table and field names go into the SQL text unquoted. Callers pass only fixed
                // names.
                var command = new SqlCommand(string.Format("SELECT {0} FROM {1}", fieldName, dictName), connection)
                {
                    CommandTimeout = 0
                };
                var reader = command.ExecuteReader();
                // The list is cleared only after the query runs, so a failed query leaves the
                // earlier contents in place.
                list.Clear();
                while (reader.Read())
                {
                    list.Add(reader.GetValue(0).ToString());
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при заполнении справочника " + dictName, ex);
            }
        }

        /// <summary>
        /// Подготавливает строку подключения к базе УСМТ
        /// </summary>
        /// <return>строка подключения к базе УСМТ</return>
        private string GetUsmtConnectionString()
        {
            return new SqlConnectionStringBuilder
            {
                DataSource = usmtServerName,
                InitialCatalog = usmtDatabaseName,
                IntegratedSecurity = false,
                UserID = usmtDbAdminLogin,
                Password = usmtDbAdminPassword,
                ConnectTimeout = 60,
                Enlist = false
            }.ConnectionString;
        }

        /// <summary>
        /// Заполняет списки типов, видов, подвидов, гражданств и документов на основе данных в УСМТ
        /// </summary>
        private void PrepareDicts()
        {
            using (var connection = new SqlConnection(GetUsmtConnectionString()))
            {
                connection.Open();

                // Switches the connection to the configured database with the name quoted, so the
                // reference tables below resolve there.
                var commandSelectCount = new SqlCommand("USE " + new SqlCommandBuilder().QuoteIdentifier(usmtDatabaseName),
                    connection) {CommandTimeout = 60};
                // Loads the federal reference lists that the Get* mapping methods check against.
                // This must run before any mapping, or every lookup finds nothing and falls back
                // to null or a default.
                commandSelectCount.ExecuteScalar();

                #region подгрузка из таблицы " + usmtDatabaseName + "." + "[dbo].[t_dictionary_43_tech]

                if (recordLogging) printLog("Загрузка справочника typeMach");
                PrepareDict("t_dictionary_43_tech", typeList, connection, "typeMach");

                #endregion

                #region подгрузка из таблицы " + usmtDatabaseName + "." + "[dbo].[t_dictionary_44_tech]

                if (recordLogging) printLog("Загрузка справочника kindMach");
                PrepareDict("t_dictionary_44_tech", kindList, connection, "kindMach");

                #endregion

                #region подгрузка из таблицы " + usmtDatabaseName + "." + "[dbo].[t_dictionary_45_tech]

                if (recordLogging) printLog("Загрузка справочника subkindMach");
                PrepareDict("t_dictionary_45_tech", subkindList, connection, "subkindMach");

                #endregion

                #region подгрузка из таблицы " + usmtDatabaseName + "." + "[dbo].[t_dictionary_citizenship]

                if (recordLogging) printLog("Загрузка справочника citizenship");
                PrepareDict("t_dictionary_citizenship", citizenshipList, connection, "citizenship");

                #endregion

                #region подгрузка из таблицы " + usmtDatabaseName + "." + "[dbo].[t_dictionary_docType]

                if (recordLogging) printLog("Загрузка справочника typeDoc");
                PrepareDict("t_dictionary_docType", identityDocumentTypeList, connection, "typeDoc");

                #endregion

                #region подгрузка из таблицы " + usmtDatabaseName + "." + "[dbo].[t_dictionary_72_tech]

                if (recordLogging) printLog("Загрузка справочника catFL");
                PrepareDict("t_dictionary_72_tech", physicalGroupList, connection, "catFL");

                #endregion

                #region подгрузка из таблицы " + usmtDatabaseName + "." + "[dbo].[t_dictionary_168]

                if (recordLogging) printLog("Загрузка справочника nameAgr");
                PrepareDict("t_dictionary_168", aggregateTypeList, connection, "nameAgr");

                #endregion

                #region подгрузка из таблицы " + usmtDatabaseName + "." + "[dbo].[t_dictionary_citizenship]

                // The same reference tables are loaded again into separate lists used for
                // certificates.
                if (recordLogging) printLog("Загрузка справочника citizenship");
                PrepareDict("t_dictionary_citizenship", citizenshipCertList, connection, "citizenship");

                #endregion

                #region подгрузка из таблицы " + usmtDatabaseName + "." + "[dbo].[t_dictionary_docType]

                if (recordLogging) printLog("Загрузка справочника typeDoc");
                PrepareDict("t_dictionary_docType", identityDocumentTypeCertList, connection, "typeDoc");

                #endregion
                connection.Close();
            }
        }

        /// <summary>
        /// проверяет совпадение версии  УСМТ в УСМТ и МО УСМТ.
        /// </summary>
        /// <returns>True если проверка прошла успешно.</returns>
        private bool CheckUsmtDbVersion(ref string checkResult)
        {
            using (var connection = new SqlConnection(GetUsmtConnectionString()))
            {
                connection.Open();

                var commandSelect = new SqlCommand("USE " + new SqlCommandBuilder().QuoteIdentifier(usmtDatabaseName),
                    connection) {CommandTimeout = 60};
                commandSelect.ExecuteScalar();

                #region подгрузка из таблицы " + usmtDatabaseName + "." + "[dbo].[v_database_version]
                commandSelect.CommandText = "SELECT TOP 1 Value FROM [dbo].[v_database_version]";

                var reader = commandSelect.ExecuteReader();
                // The result of Read is not checked. An empty view makes GetValue throw. A NULL
                // value comes back as DBNull and not as null, so the null check below does not
                // catch it.
                reader.Read();
                object usmtVersionValue = reader.GetValue(0);
                if (usmtVersionValue == null)
                {
                    checkResult = "Не указана версия базы УСМТ.";
                    return false;
                };

                //Читаем версию УСМТ из МО УСМТ
                var usmtVersion = string.Empty;
                bool result = false;
                // The version comparison is an exact string match between the module version
                // stored locally and the federal database value. Any difference gives false with a
                // message in checkResult.
                using (var Db = new UnitOfWorkPlatform())
                {
                    usmtVersion = new DbVersionDAO(Db).GetUsmtVersion().UsmtVersion;
                    if (string.IsNullOrEmpty(usmtVersion))
                    {
                        checkResult = "Не указана версия модуля УСМТ.";
                    }
                    else if (usmtVersion != usmtVersionValue.ToString())
                    {
                        checkResult = string.Format("Версия модуля УСМТ {0} не совпадает с версией базы УСМТ {1}.", usmtVersion,
                            usmtVersionValue.ToString());
                    }
                    else
                        result = true;
                }
                reader.Close();
                #endregion
                connection.Close();
                return result;
            }
        }

        /// <summary>
        /// Подбирает из списка совпадающее значение.
        /// </summary>
        /// <param name="text">текущее значение</param>
        /// <returns>подобранный тип агрегата</returns>
        private string GetAggregateType(string text)
        {
            if (aggregateTypeList.Contains(text))
                return text;
            // Both local bridge names are sent as the single federal type "Основной ведущий мост".
            // Other names not found in the list give null.
            if (text == "Доп. мосты" || text == "Основной мост")
                return "Основной ведущий мост";
            return null;
        }

        #endregion

        #region Администрированные административные правонарушения

        /// <summary>
        /// Подбирает статью административного правонарушения.
        /// </summary>
        /// <param name="text">текущее значение</param>
        /// <returns>подобранная статья</returns>
        private string GetAdmArticle(string text)
        {
            // All spaces are removed before matching, so "ч. 1 ст. 12.37" and "ч.1ст.12.37" match
            // the same way. Some results end with a trailing space and are sent exactly as
            // written. A null text throws.
            text = text.Replace(" ", "");
            if (text == "8.22")
                return "8.22";
            if (text == "8.23")
                return "8.23";
            if (text == "9.3")
                return "9.3";
            if (text == "ч.1ст.12.37")
                return "12.37 ч.1";
            if (text == "ч.2ст.12.37")
                return "12.37 ч.2 ";
            if (text == "ч.1ст.14.43")
                return "14.43 ч.1 ";
            if (text == "ч.2ст.14.43")
                return "14.43 ч.2 ";
            if (text == "ч.3ст.14.43")
                return "14.43 ч.3 ";
            if (text == "ч.1ст.14.44")
                return "14.44 ч.1 ";
            if (text == "ч.2ст.14.44")
                return "14.44 ч.2 ";
            if (text == "ч.3ст.14.44")
                return "14.44 ч.3 ";
            if (text == "17.7")
                return "17.7";
            if (text == "17.9")
                return "17.9";
            if (text == "ч.1ст.19.4")
                return "19.4 ч.1 ";
            if (text == "ч.1ст.19.4.1")
                return "19.4.1 ч.1";
            if (text == "ч.2ст.19.4.1")
                return "19.4.1 ч.2";
            if (text == "ч.3ст.19.4.1")
                return "19.4.1 ч.3";
            if (text == "ч.1ст.19.5")
                return "19.5 ч.1 ";
            if (text == "19.6")
                return "19.6";
            if (text == "19.7")
                return "19.7";
            if (text == "ч.1ст.19.22")
                return "19.22 ч.1 ";
            if (text == "19.26")
                return "19.26";
            if (text == "19.33")
                return "19.33";
            if (text == "ч.1ст.20.25")
                return "20.25 ч.1 ";
            // "не передавать" is a marker value meaning the record is not sent. Callers compare
            // against this exact text.
            return "не передавать";
        }

        #endregion

        #region Администрированные данные специальных документов

        /// <summary>
        /// Подбирает тип специального документа.
        /// </summary>
        /// <param name="type_Id">идентификатор типа документа</param>
        /// <param name="subtype_Id">идентификатор подтипа документа</param>
        /// <param name="subtypeName">наименование подтипа документа</param>
        /// <returns>подобранный тип документа</returns>
        public static string GetSpecType(long? type_Id, long? subtype_Id, string subtypeName)
        {
            if (type_Id != null)
                switch (type_Id.Value)
                {
                    case 1:
                        return "Документ о регистрации аттракционной техники";
                    case 2:
                        // Subtype 54 selects the inspection certificate. Every other subtype of
                        // type 2 maps to the inspection coupon.
                        return subtype_Id == 54 ? "Свидетельство о прохождении ТО" : "Талон-допуск ТО";
                    case 3:
                        return "Талон допуска аттракциона";
                    case 4:
                        return "Тракторный знак";
                    case 5:
                        return "Акт о запрещении эксплуатации";
                    case 6:
                        return "Ламинационные пакеты";
                    case 7:
                        // Subtype 27 selects the older licence form. Every other subtype maps to
                        // the 2011 form.
                        return subtype_Id == 27 ? "Удостоверение тракториста-машиниста" : "Удостоверение тракториста-машиниста (обр. 2011 г.)";
                    case 8:
                        return "Свидетельство на высвободившийся номерной агрегат";
                    case 9:
                        return "Временное разрешение (обр. 2011 г.)";
                    case 10:
                        return "Постановление по делу об адм. правонарушении";
                    case 11:
                        return "Свидетельство о регистрации";
                    case 12:
                        return "Свидетельство о регистрации залога группы машин";
                    case 13:
                        return "Свидетельство о регистрации залога на машину";
                    case 14:
                        return "Знак \"Транзит\"";
                    case 15:
                        return "Свидетельство о соответствии оборудования и оснащения образовательного процесса";
                    case 16:
                        return "Временное удостоверение (обр. 2011 г.)";
                    case 17:
                        return "Справка-счет";
                    case 18:
                        return "Паспорт самоходной машины и других видов техники";
                    case 19:
                        return "Протокол об адм. правонарушении для физ. лиц";
                    case 20:
                        return "Предписание";
                    case 21:
                        return "Протокол об адм. правонарушении для юр. лиц";
                    case 22:
                        return "не передавать";
                    case 23:
                        return "Удостоверение внештатного инспектора";
                    default:
                        return "не передавать";
                }

            // A null type, type 22 and any unknown type all give the "не передавать" marker.
            return "не передавать";
        }

        #endregion

        /// <summary>
        /// Перекодирует код региона 82 в 91
        /// </summary>
        /// <param name="code">перекодируемый код</param>
        /// <returns></returns>
        private int? GetRegionInt(int? code)
        {
            // Region code 82 is always sent as 91. All other codes, including null, pass through
            // unchanged.
            if (code == 82)
                return 91;

            return code;
        }

        /// <summary>
        /// Перекодирует код региона 82 в 91
        /// </summary>
        /// <param name="code">перекодируемый код</param>
        /// <returns></returns>
        private string GetRegionCode(string code)
        {
            if (code == "82")
                code = "91";
            // Codes are padded to two digits, so "5" becomes "05". Null stays null.
            return code?.PadLeft(2, '0');
        }

        /// <summary>
        /// Перекодирует код региона 82 в 91
        /// </summary>
        /// <param name="code">перекодируемый код</param>
        /// <returns></returns>
        private string GetRegionCode(int? code)
        {
            if (code == 82)
                code = 91;

            return code?.ToString().PadLeft(2, '0');
        }

        #region Administrative procrims

        /// <summary>
        /// Подбирает из списка совпадающее значение.
        /// </summary>
        /// <param name="text">текущее значение</param>
        /// <returns>подобранная категория</returns>
        private string GetPhysicalGroup(string text)
        {
            if (physicalGroupList.Contains(text))
                return text;
            return null;
        }

        #endregion

        #region Person

        /// <summary>
        /// Подбирает из списка совпадающее значение.
        /// </summary>
        /// <param name="text">текущее значение</param>
        /// <returns>подобранное гражданство</returns>
        private string GetCitizenship(string text)
        {
            if (citizenshipList.Contains(text))
                return text;
            // Values not found in the reference list default to "643" and are not rejected.
            return "643";
        }

        /// <summary>
        /// Подбирает из списка совпадающее значение.
        /// </summary>
        /// <param name="text">текущее значение</param>
        /// <returns>подобранное гражданство</returns>
        private string GetCitizenshipCert(string text)
        {
            if (citizenshipCertList.Contains(text))
                return text;
            return "643";
        }

        /// <summary>
        /// Подбирает из списка совпадающее значение.
        /// </summary>
        /// <param name="text">текущее значение</param>
        /// <returns>подобранный тип документа</returns>
        private string GetIdentityDocumentType(string text)
        {
            // An empty value gives "21", and a value not found in the list gives "91". The two
            // cases send different codes.
            if (string.IsNullOrWhiteSpace(text))
                return "21";
            if (identityDocumentTypeList.Contains(text))
                return text;
            return "91";
        }

        /// <summary>
        /// Подбирает из списка совпадающее значение.
        /// </summary>
        /// <param name="text">текущее значение</param>
        /// <returns>подобранный тип документа</returns>
        private string GetIdentityDocumentTypeCert(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return "21";
            if (identityDocumentTypeCertList.Contains(text))
                return text;
            return "91";
        }

        #endregion

        #region Транспортные средства

        /// <summary>
        /// Подбирает из списка совпадающее значение.
        /// </summary>
        /// <param name="group">текущее значение</param>
        /// <returns>подобранный тип</returns>
        private string GetType(string group)
        {
            if (typeList.Contains(group))
                return group;
            return null;
        }

        /// <summary>
        /// Подбирает из списка совпадающее значение.
        /// </summary>
        /// <param name="group">текущее значение</param>
        /// <returns>подобранный подвид</returns>
        private string GetSubkind(string group)
        {
            if (subkindList.Contains(group))
                return group;
            return null;
        }

        /// <summary>
        /// Подбирает из списка совпадающее значение.
        /// </summary>
        /// <param name="group">текущее значение</param>
        /// <returns>подобранный вид</returns>
        private string GetKind(string group)
        {
            // Two local kind names are renamed to the federal names before the list lookup. Any
            // other unmatched name gives null.
            if (group == "Дорожностроительные и мелиоративные машины")
                group = "Дорожно-строительные машины";
            if (group == "Прочие самоходные машины")
                group = "Прочие машины";
            if (kindList.Contains(group))
                return group;
            return null;
        }

        #endregion

        /// <summary>
        /// Устанавливает свойство игнорирования ошибок экспорта для сессии
        /// </summary>
        /// <param name="connection"></param>
        private void SetIgnoreException(SqlConnection connection, Guid num_Session, int isIgnore)
        {
            var command = new SqlCommand("Zsp_ignoreException", connection);

            AddParameter(command, "numSession", SqlDbType.UniqueIdentifier, num_Session);
            AddParameter(command, "isIgnore", SqlDbType.Int, isIgnore);

            command.CommandType = CommandType.StoredProcedure;
            command.CommandTimeout = 0; // infinite;
            var reader = command.ExecuteReader();
            // The procedure returns two columns only when it reports an error, with the message in
            // column 1. Any other shape is taken as success.
            if (reader.FieldCount == 2) // = 2 значит ошибка
            {
                if (reader.Read())
                {
                    string errorMessage;
                    try
                    {
                        errorMessage = reader.GetValue(1).ToString();
                    }
                    catch (Exception ex)
                    {
                        errorMessage = "Не удалось прочесть сообщение от базы. Ошибка: " + ex.Message;
                    }

                    printLog(errorMessage);
                    throw new ApplicationException(string.Format("Ошибка при установке режима IgnoreException в {0}: {1}",
                        isIgnore, errorMessage));
                }
            }

            reader.Close();
        }

        /// <summary>
        /// Открывает сессию выгрузки в УСМТ.
        /// </summary>
        /// <param name="connection">ссылка на подключение</param>
        /// <returns>номер открытой новой сессии</returns>
        private Guid OpenSession(SqlConnection connection)
        {
            // A stopped run returns Guid.Empty without opening a session. Callers must check for
            // this, because passing an empty session on to AddParameter is not rejected.
            if (_totalstop)
                return Guid.Empty;
            try
            {
                // The per-session counters are reset here, so the counts always refer to the
                // session just opened.
                sentCountNewInSession = 0;
                sentCountChangeInSession = 0;

                printLog("--- ОТКРЫТИЕ сессии передачи данных ---");
                var commandOpenSession = new SqlCommand("Zsp_openSession", connection);
                var prm = new SqlParameter("@session", SqlDbType.UniqueIdentifier) {Direction = ParameterDirection.Output};

                commandOpenSession.CommandType = CommandType.StoredProcedure;
                commandOpenSession.Parameters.Add(prm);
                commandOpenSession.CommandTimeout = 0;
                // Вызов процедуры выгрузки в УСМТ открытия новой сессии.
                ExecCommandBase(commandOpenSession, null);
                // The output parameter can be read only after the reader is closed. An error row
                // would already have thrown before this line.
                var num_Session = (Guid) prm.Value;
                printLog(string.Format("Открыта сессия №{0}", num_Session));
                return num_Session;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при открытии сессии.", ex);
            }
        }
        
        /// <summary>
        /// Определяет находится ли система в состоянии работы формирования транзакции передачи.
        /// </summary>
        /// <returns>True если в процессе.</returns>
        public static bool IsTransactGenerating()
        {
            using (var Db = new UnitOfWorkPlatform())
            {
                // The transfer is still being prepared as long as any of the federal report
                // staging tables has rows.
                return Db.DbSet<USMTReportFederalCarSet>().Count() > 0
                       || Db.DbSet<USMTReportFederalTempRegSet>().Count() > 0
                       || Db.DbSet<USMTReportFederalCertificateSet>().Count() > 0
                       || Db.DbSet<USMTReportFederalTempCertificateSet>().Count() > 0

                       || Db.DbSet<USMTReportFederalAdministrativeViolationSet>().Count() > 0
                       || Db.DbSet<USMTReportFederalSpecialDocumentSet>().Count() > 0
                    ;
            }
        }

        /// <summary>
        /// Определяет активна ли система передачи данных в УСМТ.
        /// </summary>
        /// <returns>True если система активна.</returns>
        public static bool IsTransactStarted()
        {
            using (var Db = new UnitOfWorkPlatform())
            {
                // Region option 133 holds the on/off switch for the transfer. Only the exact text
                // "1" counts as on. A missing option throws NullReferenceException.
                var option = new PlatformRegionOptionDAO(Db).Get(133L);
                return option.ValueData == "1";
            }
        }
    }
}
