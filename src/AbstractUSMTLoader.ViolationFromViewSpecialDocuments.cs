/*
 * Builds the federal report records for administrative violations and special documents from
 * report views, and uploads special documents to an external database over the given SqlConnection
 * through stored procedures. The upload first re-reads processing results for sessions whose
 * records are still unconfirmed, using UpdateUSMTSpecialDocument, and stops while any remain
 * unconfirmed. It then counts changed records, reads them in batches of selectSize and splits each
 * batch into pages of at most packageSize sent records, each page sharing one session from
 * OpenSession that CloseSession ends. Each record is compared with its stored local copy, sent
 * through three procedures and saved back through SaveSpecialDocument. Class fields such as
 * onlyForCheck, fromExpert, loadOld, _totalstop and maxSendedTimestampSpec steer the run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using System.IO;
using Newtonsoft.Json;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.Platform.DAL.Common
{
	public abstract partial class AbstractUSMTLoader
    {
        #region Адмитинстративные нарушения

        /// <summary>
        /// Builds a new, unsaved entity from a view row: Id 0, status NEW, edit type New and a null
        /// session, with every other field copied as is except the export date.
        /// </summary>
        private USMTReportFederalAdministrativeViolationSet CreateAdministrativeViolationFromView(
            UsmtFederalAdministrativeViolationView data)
        {
            var usmtItem = new USMTReportFederalAdministrativeViolationSet
            {
                ConfirmStatus = USMT_CONFIRM_STATUS.NEW,
                RecordEditType = (int) USMTRecordEditType.New
            };
            usmtItem.Id = 0;
            usmtItem.PersonGroup_Id = data.PersonGroup_Id;
            usmtItem.PersonGroupName = data.PersonGroupName;
            usmtItem.PersonName = data.PersonName;
            usmtItem.PersonAddress = data.PersonAddress;
            usmtItem.PersonBirthPlace = data.PersonBirthPlace;
            usmtItem.PersonBirthDate = data.PersonBirthDate;
            usmtItem.Inn = data.Inn;
            usmtItem.Ogrn = data.Ogrn;
            usmtItem.Kpp = data.Kpp;
            usmtItem.CertificateSerie = data.CertificateSerie;
            usmtItem.CertificateNumber = data.CertificateNumber;
            usmtItem.WorkplacePosition = data.WorkplacePosition;
            usmtItem.AuthorizedPosition = data.AuthorizedPosition;
            usmtItem.AuthorizedName = data.AuthorizedName;
            usmtItem.ArticleViolationsNumberProtocol = data.ArticleViolationsNumberProtocol;
            usmtItem.ArticleViolationsNumberResolution = data.ArticleViolationsNumberResolution;
            usmtItem.ProtocolSerie = data.ProtocolSerie;
            usmtItem.ProtocolNumber = data.ProtocolNumber;
            usmtItem.ResolutionSerie = data.ResolutionSerie;
            usmtItem.ResolutionNumber = data.ResolutionNumber;
            usmtItem.AbolitionDate = data.AbolitionDate;
            usmtItem.AbolitionReason = data.AbolitionReason;
            usmtItem.FineSum = data.FineSum;
            usmtItem.MaxPerfomanceDate = data.MaxPerfomanceDate;
            usmtItem.PerfomanceDate = data.PerfomanceDate;
            usmtItem.PunishmentType = data.PunishmentType;
            usmtItem.Punishment = data.Punishment;
            usmtItem.ProtocolCreatingDatetime = data.ProtocolCreatingDatetime;
            usmtItem.ResolutionCreatingDatetime = data.ResolutionCreatingDatetime;
            usmtItem.ConsiderationDate = data.ConsiderationDate;
            usmtItem.InspectorateName = data.InspectorateName;
            usmtItem.CarName = data.CarName;
            usmtItem.WorkNumber = data.WorkNumber;
            usmtItem.GrzNumber = data.GrzNumber;
            usmtItem.GrzSerie = data.GrzSerie;
            usmtItem.GrzCode = data.GrzCode;
            usmtItem.MarkName = data.MarkName;
            usmtItem.ProtocolSolution_Id = data.ProtocolSolution_Id;
            usmtItem.PunishmentType_Id = data.PunishmentType_Id;
            usmtItem.PunishmentAbolitionReason_Id = data.PunishmentAbolitionReason_Id;
            usmtItem.Note = data.Note;
            usmtItem.ActivateDate = data.ActivateDate;
            usmtItem.InspectorName = data.InspectorName;
            usmtItem.UpdateTimestamp = data.UpdateTimestamp;
            // The export date is the current time, not a value from the view, so two entities
            // built from the same row at different moments differ here.
            usmtItem.UsmtExportDate = DateTime.Now;
            usmtItem.Session_Id = null;
            usmtItem.Inspectorate_Id = data.Inspectorate_Id;

            return usmtItem;
        }

        #endregion

        #region Спецпродукция

        /// <summary>
        /// Reads the result rows of kind 1 for one session, where column 0 holds the record number,
        /// column 3 an optional error flag and column 4 a status code, and writes the outcome into
        /// the local copy and, on error, into USMTError. Changes are saved after each row.
        /// </summary>
        private void UpdateUSMTSpecialDocument(UnitOfWorkPlatform uow, SqlConnection connection, Guid sessionId)
        {
            var statusRows = GetResults(connection, sessionId, 1);
            foreach (var statusRow in statusRows)
            {
                var strNumDoc = statusRow[0] != null ? statusRow[0].ToString() : "";
                strNumDoc = new Regex("[^\\statusRow]").Replace(strNumDoc, "");
                var numDoc = Int64.Parse(strNumDoc);

                var resultStatus = (int)statusRow[4];
                var isError = (bool?)statusRow[3];

                // Any status other than ERROR or OK leaves the local record untouched, so it stays
                // unconfirmed and holds back the next upload.
                if ((resultStatus != USMT_CONFIRM_STATUS.ERROR) && (resultStatus != USMT_CONFIRM_STATUS.OK)) continue;

                var usmtRecord = uow.DbSet<USMTReportFederalSpecialDocumentSet>()
                                .FirstOrDefault(x => x.Id == numDoc);
                // Numbers with no matching local record are ignored.
                if (usmtRecord == null) continue;

                // A present error flag overrides column 4: a flag of true with a column 4 status
                // of OK still gives ERROR.
                if (isError != null)
                    usmtRecord.ConfirmStatus = isError.Value ? USMT_CONFIRM_STATUS.ERROR : USMT_CONFIRM_STATUS.OK;
                else
                    usmtRecord.ConfirmStatus = resultStatus;

                if (usmtRecord.ConfirmStatus == USMT_CONFIRM_STATUS.OK)
                {
                    usmtRecord.LastSuccessfulTransferDate = DateTime.Now;
                }

                // One USMTError row is kept per record number and table name "SpecialDocument", so
                // a repeated failure overwrites the earlier row instead of adding another.
                if (usmtRecord.ConfirmStatus == USMT_CONFIRM_STATUS.ERROR)
                {
                    var usmtError = uow.DbSet<USMTError>()
                        .FirstOrDefault(x => x.RecordId == numDoc && x.TableName == "SpecialDocument");
                    if (usmtError == null)
                    {
                        usmtError = new USMTError();
                        uow.DbSet<USMTError>().Add(usmtError);
                    }
                    usmtError.TableName = "SpecialDocument";
                    usmtError.RecordId = numDoc;
                    usmtError.PersonName = string.Empty;
                    usmtError.Data = usmtRecord.SubtypeName + " " + usmtRecord.Serie + " " + usmtRecord.Number;
                    usmtError.OperationType = "Статус";
                    usmtError.OperationDate = usmtRecord.OperationDate;
                    // Result rows of kind 2 for the same session are fetched again for each
                    // failing record, and column 4 of every row whose key matches the number is
                    // joined with "; ". Two matching rows "A" and "B" give "A; B; ".
                    var errorRows = GetResults(connection, sessionId, 2);
                    var errorDescription = "";
                    foreach (var errorRow in errorRows)
                    {
                        var errorRowKey = errorRow[0] != null ? errorRow[0].ToString() : "";
                        errorRowKey = new Regex("[^\\statusRow]").Replace(errorRowKey, "");

                        if (Int64.Parse(errorRowKey) != numDoc) continue;
                        errorDescription += (errorRow[4] != null ? errorRow[4].ToString() + "; " : "");
                    }
                    usmtError.ErrorText = errorDescription;
                    usmtError.UsmtExportDate = DateTime.Now;
                    // Status 3 is set for errors read back from the results, while
                    // SaveSpecialDocument sets 0 for errors raised while sending.
                    usmtError.Status = 3;
                    usmtError.Inspectorate_Id = usmtRecord.Inspectorate_Id;
                }

                // Saving per row keeps the rows already handled if a later row throws.
                uow.SaveChangesWithoutCheck();
            }
        }

        /// <summary>
        /// Leaves specDocSentCount at -1 when the upload is postponed, aborted or finds no records.
        /// Otherwise it counts the records whose three procedures all ran.
        /// </summary>
        private void SendDataToUSMTSpecialDocument(SqlConnection connection, DateTime beginDate,
                                                   DateTime? endDate, out int specDocSentCount)
        {
            specDocSentCount = -1;
            SqlCommand command;
            
            // In check-only mode the status check is skipped and the upload starts at once.
            if (!onlyForCheck)
            {
                _worker.ReportProgress(0, new USMTLoaderState { caption = "СПЕЦПРОДУКЦИЯ. Проверка обработки статусов в МСХ." });
                printLog("Загрузка статусов обработки в МСХ по спецпродукции.");    
                var sess = new FederalReportDAO(new UnitOfWorkPlatform(6000)).
                    UsmtReportFederalUnconfirmedSpecialDocuments();
                if (sess.Count > 0)
                {
                    try
                    {
                        // Each distinct session id among the unconfirmed records is checked once,
                        // with its own unit of work that is disposed afterwards.
                        var uniqueSessionId = sess.GroupBy(x => x.Session_Id).Select(x => x.First()).Select(x => x.Session_Id).
                            ToList();
                        printLog("Обновление статусов обработки в МСХ");
                        foreach (var guid in uniqueSessionId)
                        {
                            var session = guid.Value;
                            using (var uow = new UnitOfWorkPlatform())
                            {
                                UpdateUSMTSpecialDocument(uow, connection, session);
                            }
                        }

                        // The unconfirmed records are queried again after the update, and if any
                        // remain the method returns before sending anything.
                        if (
                            new FederalReportDAO(new UnitOfWorkPlatform(6000)).
                                UsmtReportFederalUnconfirmedSpecialDocuments().Count > 0)
                        {
                            printLog(
                                "По спецпродукции имеются необработанные в МСХ записи. Выгрузка будет продолжена после обработки записей в МСХ.");
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure during the status check is logged and ends the method with
                        // nothing sent.
                        printLog("При проверке статусов обработки в МСХ произошла ошибка: " +
                                 ExceptionHelper.GetFullMessage(e));
                        return;
                    }
                }
            }
            
            printLog("Начало выгрузки данных \"СПЕЦПРОДУКЦИЯ\"");
            printLog(String.Format("Выгрузка производится пакетами по {0} записей.", selectSize));
            
            _worker.ReportProgress(0, new USMTLoaderState { caption = "СПЕЦПРОДУКЦИЯ. Запрос количества данных из базы" });
            // The count covers records in the date range changed since startTimestampSpec and is
            // the denominator of the progress percentage.
            var count = new FederalReportDAO(new UnitOfWorkPlatform(6000)).UsmtReportFederalSpecialDocumentCount(beginDate, endDate, startTimestampSpec);
            int currentDoc = 0;

            if (count == 0)
            {
                printLog("Конец выгрузки данных \"СПЕЦПРОДУКЦИЯ\" (нет новых записей)");
                return;
            }
            
            int allCount = 0;
            // Starting lastCount at selectSize makes the loop run at least once.
            int lastCount = selectSize;
            specDocSentCount = 0;

            // allCount is the offset of the next batch. The loop goes on while a full batch comes
            // back.
            while (lastCount == selectSize)
            {
                printLog(String.Format("СПЕЦПРОДУКЦИЯ. Запрос пакета №{0} - {1} записей из базы", allCount / selectSize + 1, selectSize));

                List<UsmtFederalSpecialDocumentView> lisData = null;
                var dbContext = new UnitOfWorkPlatform(6000);

                //разбиваем на небольшие запросы
                lisData = new FederalReportDAO(dbContext).UsmtReportFederalSpecialDocument(beginDate, endDate, this.selectSize, startTimestampSpec, allCount);
                allCount += selectSize;

                //если конечный запрос, то прерываем основной цикл
                if (this.selectSize == 50) 
                    lastCount = 0;
                else
                    lastCount = lisData.Count;

                // An empty batch sets lastCount to 0 here, so continue leaves the loop.
                if (lisData.Count <= 0) continue;

                int skipPage = 0;
                // A batch is worked through in up to PagesInSelect pages. skipPage counts every
                // record visited on a page, sent or skipped, and those are cut from the list
                // before the next page. With packageSize 100, a page that visits 130 records and
                // sends 100 removes those 130 first.
                for (var k = 0; k < PagesInSelect; k++)
                {
                    // A fresh unit of work per page keeps tracked entities from piling up across
                    // pages.
                    dbContext.Dispose();
                    dbContext = new UnitOfWorkPlatform(6000);

                    //при разбиении на большие запросы - проходятся страницы
                    if (skipPage > 0)
                    {
                        lisData.RemoveRange(0, skipPage);
                    }
                    if (lisData.Count == 0) break;

                    skipPage = 0;
                    int i = 0;
                    // numSession stays empty until the first record of the page is really sent. A
                    // page that sends nothing opens no session and calls CountTimestamp instead of
                    // CloseSession.
                    var numSession = Guid.Empty;
                    long num_Doc = -1;
                    USMTReportFederalSpecialDocumentSet oldUsmtItem = null;

                    foreach (var data in lisData)
                    {
                        // The check comes before skipPage++, so the record that finds the page
                        // full is not counted and opens the next page.
                        if (i == packageSize) break;
                        skipPage++;

                        // A stop request returns at once, without the save and session close that
                        // follow the loop.
                        if (this._totalstop)
                            return;

                        try
                        {
                            currentDoc++;
                            // currentDoc counts every visited record, skipped ones too. With 25 of
                            // 200 visited, the progress is 25 * 100 / 200 = 12.
                            _worker.ReportProgress((currentDoc * 100) / count, new USMTLoaderState { caption = String.Format("СПЕЦПРОДУКЦИЯ. Загружено {0} из {1}", currentDoc, count) });
                            // The number from GetTypeId is both the remote numDoc and the Id of
                            // the local copy.
                            num_Doc = GetTypeId(data.Id, (int)USMTBlockType.SPECIAL_DOCUMENT);
                            // With loadOld off, no stored copy is looked up, so each record is
                            // sent as new and never compared.
                            oldUsmtItem = loadOld ? dbContext.DbSet<USMTReportFederalSpecialDocumentSet>()
                                .FirstOrDefault(x => x.Id == num_Doc) : null;
                            var isNew = oldUsmtItem == null;

                            //сохранение типа спецпродукции
                            var typeSpec = GetSpecType(data.SpecialDocumentType_Id, data.Subtype_Id, data.SubtypeName);
                            // GetSpecType returns "не передавать" ("do not transmit") for types
                            // that are left out; such records are skipped before any session is
                            // opened.
                            if (typeSpec == "не передавать")
                            {
                                continue;
                            }

                            #region [= Проверка записано ли такое данные - старые =]
                            // The same date and code changes as in the send path below are applied
                            // first, so the comparison sees the values that would be sent and
                            // stored.
                            if (oldUsmtItem != null)
                            {
                                if (data.OperationDate < new DateTime(1959, 1, 1))
                                {
                                    data.OperationDate = DateHelper.TaltatorBeginDate;
                                }

                                if (data.Code != null && data.Serie != null && Regex.Match(data.Serie, "[йицгшщзъфыплджэячьбюё]".ToUpper()).Success)
                                {
                                    data.Code = 0;
                                }

                                try
                                {
                                    // A record equal to its stored copy is skipped unless that
                                    // copy is in ERROR, so failed records are always resent. A
                                    // skipped record's timestamp still raises
                                    // maxSendedTimestampSpec.
                                    if (oldUsmtItem.ConfirmStatus != USMT_CONFIRM_STATUS.ERROR && 
                                        this.UsmtObjectsEqual(oldUsmtItem, CreateSpecialDocumentFromView(data)))
                                    {
                                        if (!maxSendedTimestampSpec.HasValue ||
                                            maxSendedTimestampSpec < data.UpdateTimestamp)
                                        {
                                            maxSendedTimestampSpec = data.UpdateTimestamp;
                                        }
                                        continue;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A comparison failure aborts the whole upload, with the count
                                    // reset to -1.
                                    specDocSentCount = -1;
                                    throw new ApplicationException(
                                        "Возникла ошибка при сравнении объектов: " +
                                        ExceptionHelper.GetFullMessage(ex));
                                }
                            }
                            #endregion

                            // The session opens at the first record sent on the page, so every
                            // record of the page shares it.
                            if (i == 0)
                            {
                                numSession = OpenSession(connection);
                            }

                            if (this.recordLogging) 
                                printLog(String.Format("{2}. Спецпродукция №{0} - {1}", num_Doc, isNew ? "новая" : "изменение", currentDoc));

                            i++;

                            #region [= Сохранение спецификации (Zsp_GeneralDocData) =]

                            // Header procedure: record number, block type, two-digit region,
                            // current date and time, typeDoc 0 for new or 1 for a change, and the
                            // operator name passed through CheckString with a limit of 255.
                            command = new SqlCommand("Zsp_GeneralDocData", connection);
                            AddParameter(command, "numSession", SqlDbType.UniqueIdentifier, numSession);
                            AddParameter(command, "numDoc", SqlDbType.Decimal, num_Doc);
                            AddParameter(command, "typeBlock", SqlDbType.Decimal, (int)USMTBlockType.SPECIAL_DOCUMENT);
                            AddParameter(command, "numRegion", String.Format("{0:00}", GetRegionInt((int)Current.RegionCode)));
                            AddParameter(command, "dateDoc", SqlDbType.Date, DateTime.Now.Date);
                            AddParameter(command, "timeDoc", SqlDbType.Time, DateTime.Now.TimeOfDay);
                            AddParameter(command, "typeDoc", SqlDbType.Decimal, isNew ? 0 : 1);
                            AddParameter(command, "operatorName", CheckString(Current.Inspector.FullName, 255));
                            ExecCommandBase(command, numSession);

                            #endregion

                            #region [= Сохранение спецпродукции (Zsp_spec20) =]

                            // Only three states set a flag: "Выдана" (issued) sets isIssue,
                            // "Списана" (written off) sets isWriteUse and "Получена" (received)
                            // sets isPosting. Every other flag is always 0.
                            command = new SqlCommand("Zsp_spec20", connection);
                            AddParameter(command, "isCheft", SqlDbType.Decimal, 0);
                            AddParameter(command, "isIssue", SqlDbType.Decimal, data.State == "Выдана" ? 1 : 0);
                            AddParameter(command, "isLost", SqlDbType.Decimal, 0);
                            AddParameter(command, "isWriteUse", SqlDbType.Decimal, data.State == "Списана" ? 1 : 0);
                            AddParameter(command, "isWriteNoUse", SqlDbType.Decimal, 0);
                            AddParameter(command, "isWriteCorrupt", SqlDbType.Decimal, 0);
                            AddParameter(command, "isDestroy", SqlDbType.Decimal, 0);
                            AddParameter(command, "isFTS", SqlDbType.Decimal, 0);
                            AddParameter(command, "isPosting", SqlDbType.Decimal, data.State == "Получена" ? 1 : 0);
                            ExecCommand(command, numSession, num_Doc);

                            #endregion

                            #region [= Сохранение акта (Zsp_spec21) =]

                            // The series loses "RU " and is limited to 2 characters, and the
                            // number to 6. Both are passed as NOT_NULL.
                            command = new SqlCommand("Zsp_spec21", connection);
                            AddParameter(command, "factory", CheckString(data.SupplierName, 50));
                            AddParameter(command, "typeSpec", typeSpec);
                            AddParameter(command, "serSpec", CheckString(data.Serie != null ? data.Serie.Replace("RU ", "") : data.Serie, 2),ParamNull.NOT_NULL);
                            AddParameter(command, "numSpec", CheckString(data.Number, 6), ParamNull.NOT_NULL);
                            // Dates before 1959-01-01 are replaced with
                            // DateHelper.TaltatorBeginDate on the view row itself, so the local
                            // copy saved later holds the replaced date too.
                            if (data.OperationDate < new DateTime(1959, 1, 1))
                            {
                                data.OperationDate = DateHelper.TaltatorBeginDate;
                            }
                            AddParameter(command, "dateSpec", SqlDbType.Date,
                                         CorrectDate(data.OperationDate), ParamNull.NOT_NULL);


                            // If the series has any of these upper-case Cyrillic letters, the code
                            // becomes 0 on the view row, and the local copy is saved with that 0.
                            if (data.Code != null && data.Serie != null && Regex.Match(data.Serie, "[йицгшщзъфыплджэячьбюё]".ToUpper()).Success)
                            {
                                data.Code = 0;
                            }
                            // Only types 4 and 14 send their own code, formatted with two digits
                            // so that 7 becomes "07". Every other type sends "00".
                            if (data.SpecialDocumentType_Id == 4 || data.SpecialDocumentType_Id == 14)
                            {
                                AddParameter(command, "codeReg", CheckString(String.Format("{0:00}", data.Code), 2));
                            }
                            else
                            {
                                AddParameter(command, "codeReg", CheckString(String.Format("{0:00}", 0), 2));
                            }
                            ExecCommand(command, numSession, num_Doc);
                            // The count grows only after all three procedures for the record have
                            // run.
                            specDocSentCount++;
                            #endregion

                            // The local copy is written only outside check-only mode. In expert
                            // mode every 100th visited record flushes and recreates the unit of
                            // work, so the pending entities are saved in chunks.
                            if (!onlyForCheck)
                            {
                                SaveSpecialDocument(dbContext, oldUsmtItem, data, num_Doc, currentDoc, false, numSession);
                                if (fromExpert && currentDoc % 100 == 0)
                                {
                                    dbContext.SaveChangesWithoutCheck();
                                    dbContext.Dispose();
                                    dbContext = new UnitOfWorkPlatform(6000);                                    
                                }                                
                            }
                            UpdateAndCheckCount(connection, numSession, data.UpdateTimestamp, UsmtTable.Spec, isNew);
                        }
                        catch (Exception ex)
                        {
                            // Only a USMTWriteException marks the local copy as failed before
                            // ThrowError is called. Other exceptions leave no local record for
                            // this item.
                            if (!onlyForCheck && ex is USMTWriteException) 
                                SaveSpecialDocument(dbContext, oldUsmtItem, data, num_Doc, currentDoc, true, numSession,
                                                    ExceptionHelper.GetFullMessage(ex));
                            if (data != null)
                                this.ThrowError(string.Format("Ошибка при записи Спецпродукции Id={0}, {1}, №{2} {3:000000}",
                                data.Id, data.SubtypeName, data.Serie, data.Number), ex);
                            else
                                this.ThrowError(string.Empty, ex);
                        }
                    }
                    // Saves the page's local changes before the session is closed.
                    dbContext.SaveChangesWithoutCheck();
                    if (numSession != Guid.Empty)
                    {
                        CloseSession(connection, numSession);
                    }
                    else
                    {
                        CountTimestamp();
                    }
                }
                dbContext.Dispose();
                // Outside expert mode only the first batch is handled and the loop ends here.
                if (!fromExpert)
                    break;
            }
            printLog("Конец выгрузки данных \"СПЕЦПРОДУКЦИЯ\"");
        }

        /// <summary>
        /// Creates or updates the local copy of one sent record and, when hasError is set, creates
        /// or updates its USMTError row with status 0 and the given text. Any failure is wrapped in
        /// an ApplicationException.
        /// </summary>
        private void SaveSpecialDocument(UnitOfWorkPlatform uow, USMTReportFederalSpecialDocumentSet oldUsmtItem, UsmtFederalSpecialDocumentView data, long num_Doc, int i, bool hasError, Guid numSession, string errorText = null)
        {
            try
            {
                if (hasError)
                {
                    var usmtError = uow.DbSet<USMTError>()
                                .FirstOrDefault(x => x.RecordId == num_Doc && x.TableName == "SpecialDocument");
                    if (usmtError == null)
                    {
                        usmtError = new USMTError();
                        uow.DbSet<USMTError>().Add(usmtError);
                    }
                    usmtError.TableName = "SpecialDocument";
                    usmtError.RecordId = num_Doc;
                    if (data != null)
                    {
                        usmtError.PersonName = string.Empty;
                        usmtError.Data = data.SubtypeName + " " + data.Serie + " " + data.Number;
                        usmtError.OperationType = "Статус";
                        usmtError.OperationDate = data.OperationDate;
                    }
                    usmtError.UsmtExportDate = DateTime.Now;
                    usmtError.Status = 0;
                    usmtError.ErrorText = errorText;
                    usmtError.Inspectorate_Id = data.Inspectorate_Id;
                }
                // A new copy gets edit type New and status OK in expert mode or NEW otherwise. An
                // existing one becomes Edit with status NEW, so it waits for the next status
                // check.
                if (oldUsmtItem == null)
                {
                    oldUsmtItem = uow.DbSet<USMTReportFederalSpecialDocumentSet>().Create();
                    oldUsmtItem.RecordEditType = (int)USMTRecordEditType.New;
                    if (fromExpert)
                        oldUsmtItem.ConfirmStatus = USMT_CONFIRM_STATUS.OK;
                    else
                        oldUsmtItem.ConfirmStatus = USMT_CONFIRM_STATUS.NEW;
                    uow.DbSet<USMTReportFederalSpecialDocumentSet>().Add(oldUsmtItem);
                }
                else
                {
                    oldUsmtItem.RecordEditType = (int)USMTRecordEditType.Edit;
                    oldUsmtItem.ConfirmStatus = USMT_CONFIRM_STATUS.NEW;
                }

                // Id is set to num_Doc, the key the upload and the status check use to find this
                // copy.
                oldUsmtItem.Id = num_Doc;
                oldUsmtItem.SupplierName = data.SupplierName;
                oldUsmtItem.SubtypeName = data.SubtypeName;
                oldUsmtItem.Serie = data.Serie;
                oldUsmtItem.Number = data.Number;
                oldUsmtItem.WayBillDate = data.WayBillDate;
                oldUsmtItem.State = data.State;
                oldUsmtItem.State_Id = data.State_Id;
                oldUsmtItem.OperationDate = data.OperationDate;
                oldUsmtItem.Inspectorate_Id = data.Inspectorate_Id;
                oldUsmtItem.InspectorName = data.InspectorName;
                oldUsmtItem.Subtype_Id = data.Subtype_Id;
                oldUsmtItem.SpecialDocumentType_Id = data.SpecialDocumentType_Id;
                oldUsmtItem.Code = data.Code;
                oldUsmtItem.UpdateTimestamp = data.UpdateTimestamp;
                oldUsmtItem.UsmtExportDate = DateTime.Now;
                // The session grouping in the status check reads this value to fetch this record's
                // results.
                oldUsmtItem.Session_Id = numSession;
                // The error status is set last, so it replaces whatever status the branches above
                // chose.
                if (hasError)
                {
                    oldUsmtItem.ConfirmStatus = USMT_CONFIRM_STATUS.ERROR;
                }
            }
            catch (Exception e)
            {
                throw new ApplicationException("Ошибка при сохранении записи УСМТ.", e);
            }
        }

        /// <summary>
        /// Builds a throwaway entity from a view row for comparison with the stored copy. It copies
        /// the same data fields as SaveSpecialDocument, while Id is 0, the session is null, the
        /// status is NEW and the export date is the current time.
        /// </summary>
        private USMTReportFederalSpecialDocumentSet CreateSpecialDocumentFromView(UsmtFederalSpecialDocumentView data)
        {
            var usmtItem = new USMTReportFederalSpecialDocumentSet
                {
                    RecordEditType = (int)USMTRecordEditType.New,
                    ConfirmStatus = USMT_CONFIRM_STATUS.NEW
                };
            usmtItem.Id = 0;

            usmtItem.SupplierName = data.SupplierName;
            usmtItem.SubtypeName = data.SubtypeName;
            usmtItem.Serie = data.Serie;
            usmtItem.Number = data.Number;
            usmtItem.WayBillDate = data.WayBillDate;
            usmtItem.State = data.State;
            usmtItem.State_Id = data.State_Id;
            usmtItem.OperationDate = data.OperationDate;
            usmtItem.Inspectorate_Id = data.Inspectorate_Id;
            usmtItem.InspectorName = data.InspectorName;
            usmtItem.Subtype_Id = data.Subtype_Id;
            usmtItem.SpecialDocumentType_Id = data.SpecialDocumentType_Id;
            usmtItem.Code = data.Code;
            usmtItem.UpdateTimestamp = data.UpdateTimestamp;
            usmtItem.UsmtExportDate = DateTime.Now;
            usmtItem.Session_Id = null;

            return usmtItem;
        }

        #endregion
    }
}
