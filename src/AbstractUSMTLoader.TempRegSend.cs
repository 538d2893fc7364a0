/*
 * Sends temporary registration records (UsmtFederalTempRegView rows) from the local platform
 * database to an external SQL Server over the given connection, as chains of stored procedure
 * calls. In a real export it first refreshes the processing status of earlier sessions and stops
 * if any record is still unconfirmed. Rows are then read in batches of selectSize and consumed in
 * pages, each page sending up to packageSize records under one session Guid from OpenSession. Rows
 * equal to their stored copy are skipped. Each sent row is saved locally through SaveTempReg and
 * reported through UpdateAndCheckCount, and each page ends with CloseSession or CountTimestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using IS.DaldeNia.Platform.Core.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract partial class AbstractUSMTLoader
    {
        /// <summary>
        /// Runs the whole temporary registration export on an already open connection, passing
        /// beginDate, endDate (which may be null) and startTimestampTempReg to the count and select
        /// queries. tempRegSentCount reports how many records were written to the external side. It
        /// stays -1 when the pre-check stops the export or fails, or when the count query finds
        /// nothing. It is also reset to -1 before a comparison error is rethrown. Errors while
        /// sending a record are not returned; they go through ThrowError from the per-record catch.
        /// </summary>
        private void SendDataToUSMTTempReg(SqlConnection connection, DateTime beginDate, DateTime? endDate, out int tempRegSentCount)
        {
            // -1 means the sending stage was never reached. Callers can tell this apart from 0,
            // which is assigned only once the count query has found rows to send.
            tempRegSentCount = -1;
            // The status pre-check runs only for a real export. In check-only mode the commands
            // below are still executed, but nothing waits for earlier sessions to be confirmed and
            // SaveTempReg is never called.
            if (!onlyForCheck)
            {
                _worker.ReportProgress(0, new USMTLoaderState { caption = "ВРЕМЕННАЯ РЕГИСТРАЦИЯ. Проверка обработки статусов в МСХ." });
                printLog("Загрузка статусов обработки в МСХ по временной регистрации.");
                // Each query in this method builds its own FederalReportDAO over a new
                // UnitOfWorkPlatform. No entity tracking is shared between the pre-check, the
                // count and the batch selects.
                FederalReportDAO federalTempRegDAO = new FederalReportDAO(new UnitOfWorkPlatform(6000));
                // Loads the locally stored records whose processing on the remote side is not yet
                // confirmed. An empty list means there is nothing to wait for, and the export goes
                // straight to counting and sending.
                List<USMTReportFederalTempRegSet> tempRegList = federalTempRegDAO.UsmtReportFederalUnconfirmedTempRegistrations();
                if (tempRegList.Count > 0)
                {
                    try
                    {
                        // Collapses the unconfirmed records to their distinct Session_Id values in
                        // first-seen order, so each session is queried once. Example: records with
                        // sessions A, B, A, C, B give [A, B, C], and UpdateUSMTTempRegistration
                        // runs three times.
                        List<Guid?> tempGUIDs = tempRegList.GroupBy(x => x.Session_Id).Select(x => x.First()).Select(x => x.Session_Id).ToList();
                        printLog("Обновление статусов обработки в МСХ");
                        foreach (Guid? tempGUID in tempGUIDs)
                        {
                            // A record with a null Session_Id makes Value throw
                            // InvalidOperationException. The catch below logs it and returns, so
                            // no sending happens on that run.
                            Guid guID = tempGUID.Value;
                            // Each session update gets its own unit of work. The using block
                            // disposes it when UpdateUSMTTempRegistration returns and also when it
                            // throws, before the catch handles the exception.
                            using (UnitOfWorkPlatform unitOfWork = new UnitOfWorkPlatform())
                            {
                                UpdateUSMTTempRegistration(unitOfWork, connection, guID);
                            }
                        }
                        // Re-reads the unconfirmed list through a fresh DAO after all updates, so
                        // the statuses just written are what is checked. If anything is still
                        // unconfirmed, the method returns with tempRegSentCount still -1 and sends
                        // nothing on this run.
                        List<USMTReportFederalTempRegSet> tempRegsAfterUpdate = new FederalReportDAO(new UnitOfWorkPlatform(6000)).UsmtReportFederalUnconfirmedTempRegistrations();
                        if (tempRegsAfterUpdate.Count > 0)
                        {
                            printLog("По временной регистрации имеются необработанные в МСХ записи. Выгрузка будет продолжена после обработки записей в МСХ.");
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure while updating or re-reading statuses is logged with the
                        // full exception chain from ExceptionHelper.GetFullMessage. The method
                        // then ends without sending, leaving tempRegSentCount at -1.
                        printLog("При проверке статусов обработки в МСХ произошла ошибка: " + ExceptionHelper.GetFullMessage(e));
                        return;
                    }
                }
            }
            printLog("Начало выгрузки данных \"ВРЕМ.РЕГИСТРАЦИЯ\"");
            // The logged package size is the batch size selectSize. The number of records sent per
            // session is limited separately by packageSize further down.
            printLog(String.Format("Выгрузка производится пакетами по {0} записей.", selectSize));
            _worker.ReportProgress(0, new USMTLoaderState { caption = "ВРЕМ.РЕГИСТРАЦИЯ. Запрос количества данных из базы" });
            FederalReportDAO federalDAO = new FederalReportDAO(new UnitOfWorkPlatform(6000));
            // countAll is used only for the zero check below and as the denominator of the
            // progress percentage. It does not stop the batch loop, which ends on a short batch
            // or, outside fromExpert mode, after one pass.
            int countAll = federalDAO.UsmtReportFederalTempRegCount(beginDate, endDate, startTimestampTempReg);
            int loaded = 0;
            // With nothing to export the method returns before tempRegSentCount is set to 0, so
            // the caller still sees -1, the same value as a stopped pre-check.
            if (countAll == 0)
            {
                printLog("Конец выгрузки данных \"ВРЕМ.РЕГИСТРАЦИЯ\" (нет новых записей)");
                return;
            }
            // i is the row offset passed to the select query and grows by selectSize after every
            // batch. It also yields the logged batch number i / selectSize + 1: offset 2000 with
            // selectSize 1000 logs batch 3.
            int i = 0;
            // Starting at selectSize makes the while condition true for the first pass. After that
            // it holds the size of the last batch read.
            int countinSelect = selectSize;
            tempRegSentCount = 0;
            // The loop goes on while the previous batch came back full. With selectSize 1000 and
            // 2500 matching rows it reads 1000, 1000 and 500, and the short batch ends the loop.
            // An exact multiple of selectSize costs one more query that returns 0 rows. Outside
            // fromExpert mode the break at the bottom ends the loop after the first pass anyway.
            while (countinSelect == selectSize)
            {
                printLog(String.Format("ВРЕМ.РЕГИСТРАЦИЯ. Запрос пакета №{0} - {1} записей из базы", i / selectSize + 1, selectSize));
                List<UsmtFederalTempRegView> tempRegs = null;
                UnitOfWorkPlatform unitOfWork = new UnitOfWorkPlatform(6000);
                // The select gets the same date range and start timestamp as the count query, plus
                // selectSize and the offset i. The unit of work created just above is disposed at
                // the start of the first page, or at the bottom when the batch is empty.
                tempRegs = new FederalReportDAO(unitOfWork).UsmtReportFederalTempReg(beginDate, endDate, selectSize, startTimestampTempReg, i);
                i += selectSize;
                // When selectSize is exactly 50, countinSelect is forced to 0. Exactly one batch
                // is then read, however many rows it returned.
                if (selectSize == 50)
                    countinSelect = 0;
                else
                    countinSelect = tempRegs.Count;
                SqlCommand command;
                // An empty batch skips paging entirely. The unit of work is still disposed at the
                // bottom, and the while condition then fails because countinSelect is 0.
                if (tempRegs.Count > 0)
                {
                    int processed = 0;
                    // Each batch is consumed in at most PagesInSelect pages. A page ends once
                    // packageSize records have been sent, so it can scan more rows than that when
                    // some are skipped as unchanged. Example: selectSize 1000, packageSize 100,
                    // PagesInSelect 10; if page 0 skips 30 rows it scans 130 and page 1 starts at
                    // row 131. Rows still in the list after the last page are not sent in this
                    // pass, and the next batch starts at offset i.
                    for (int page = 0; page < PagesInSelect; page++)
                    {
                        // Every page starts with a fresh unit of work. On the first page this
                        // disposes the one that ran the select, so tracked entities and pending
                        // changes never carry over from one page to the next.
                        unitOfWork.Dispose();
                        unitOfWork = new UnitOfWorkPlatform(6000);
                        // Removes the rows the previous page consumed, so the foreach below always
                        // starts at the first unhandled row. processed counts only rows that
                        // passed the package-size check, so the row that found the package full is
                        // kept for this page.
                        if (processed > 0)
                        {
                            tempRegs.RemoveRange(0, processed);
                        }
                        // All rows of the batch have been handled, so the remaining pages are
                        // skipped and the batch moves to the dispose at the bottom.
                        if (tempRegs.Count == 0)
                            break;
                        processed = 0;
                        int sentInPackage = 0;
                        // guid stays Guid.Empty until the first record of the page is actually
                        // sent. Its value after the foreach decides between CloseSession and
                        // CountTimestamp.
                        Guid guid = Guid.Empty;
                        long num_Doc = -1;
                        // prevTempReg is the stored copy used for the old/new parameter pairs.
                        // currentTempReg keeps the stored copy even when prevTempReg is cleared
                        // for a rejected new record. Both go to SaveTempReg, so it can tell an
                        // update of an existing row from the creation of a new one.
                        USMTReportFederalTempRegSet prevTempReg = null;
                        USMTReportFederalTempRegSet currentTempReg = null;
                        foreach (UsmtFederalTempRegView tempRegV in tempRegs)
                        {
                            // Series and number of the identity document for this row. They are
                            // refilled only for people with a non-blank document number, and stay
                            // empty for legal entities and for people without one.
                            string s_doc = String.Empty;
                            string n_doc = String.Empty;
                            // The limit check runs before processed++. The row that finds the
                            // package full is therefore neither counted nor removed, and it
                            // becomes the first row of the next page.
                            if (sentInPackage == packageSize)
                                break;
                            processed++;
                            // A stop request returns from the whole method at once. This page's
                            // SaveChangesWithoutCheck and CloseSession are not reached, and the
                            // unit of work is not disposed here.
                            if (_totalstop)
                                return;
                            try
                            {
                                // loaded counts every scanned row, whether skipped or sent, across
                                // all batches and pages. It drives the progress value with integer
                                // division: 250 of 1000 reports 25, and 1 of 3 reports 33.
                                loaded++;
                                _worker.ReportProgress(loaded * 100 / countAll, new USMTLoaderState { caption = String.Format("ВРЕМ.РЕГИСТРАЦИЯ. Загружено {0} из {1}", loaded, countAll) });
                                // num_Doc is derived from the view Id and the value 1 by
                                // GetTypeId. It is the document number sent in every block of this
                                // record, and also the key under which the local copy is looked up
                                // and saved.
                                num_Doc = GetTypeId(tempRegV.Id.Value, 1);
                                // With loadOld off no stored copy is consulted. Every record is
                                // then sent as new, with typeDoc 0 and null *New parameters, and
                                // none is skipped as unchanged.
                                prevTempReg = loadOld ? unitOfWork.DbSet<USMTReportFederalTempRegSet>().FirstOrDefault(x => x.Id == num_Doc) : null;
                                currentTempReg = prevTempReg;
                                // A stored copy that was itself sent as New and rejected with
                                // RecordError does not count as previous data. The record is sent
                                // again as new, with typeDoc 0 and no old/new pairs, while
                                // currentTempReg still points at the stored row for the comparison
                                // and for SaveTempReg.
                                if (prevTempReg != null && prevTempReg.RecordEditType == USMTRecordEditType.New && prevTempReg.ConfirmStatus == (int)USMTFileLineProcessingStatus.RecordError)
                                    prevTempReg = null;
                                
                                // @new selects typeDoc 0 or 1 in the header, the wording of the
                                // record log line, and the last argument of UpdateAndCheckCount.
                                bool @new = prevTempReg == null;
                                // Before comparing with the stored copy, the view is normalised
                                // the same way the sending code below normalises it.
                                // CreateTempRegFromView then yields the values that would be
                                // stored after a send, and an unchanged record compares equal.
                                // These changes stay on tempRegV, so the later repeats of the same
                                // rules find the values already set.
                                if (currentTempReg != null)
                                {
                                    // A missing registration certificate issue date defaults to
                                    // the registration date. The same value is later sent as
                                    // dateCertReg in block 22.
                                    if (tempRegV.DiscardSvrIssueDate == null)
                                    {
                                        tempRegV.DiscardSvrIssueDate = tempRegV.RegistrationDate;
                                    }
                                    // GrzRegion becomes 0 when the registration date is missing,
                                    // or is 1 January 1994 or earlier after CorrectDate. The regex
                                    // rule below also sets 0 when the plate series holds any
                                    // letter from the listed set, compared in upper case; for
                                    // example a series containing Б or Ж matches. Both rules run
                                    // before the null fallback, so a 0 set here is never replaced
                                    // by the current region.
                                    if (CorrectDate(tempRegV.RegistrationDate) == null || CorrectDate(tempRegV.RegistrationDate) <= new DateTime(1994, 1, 1))
                                    {
                                        tempRegV.GrzRegion = 0;
                                    }
                                    if (tempRegV.GrzSerie != null && Regex.Match(tempRegV.GrzSerie.ToUpper(), "[йицгшщзъфыплджэячьбюё]".ToUpper()).Success)
                                    {
                                        tempRegV.GrzRegion = 0;
                                    }
                                    // Only a region that is still null falls back to the current
                                    // region from GetRegionInt, the same value the header sends as
                                    // numRegion.
                                    if (tempRegV.GrzRegion == null)
                                    {
                                        tempRegV.GrzRegion = GetRegionInt((int)Current.RegionCode);
                                    }
                                    // PersonGroup_Id 1 selects the person branch, both here and
                                    // when sending. Only people get the birth date rule, the
                                    // identity document split and the issue date default.
                                    if (tempRegV.PersonGroup_Id == 1)
                                    {
                                        // Birth dates on or before DateHelper.TaltatorBeginDate are
                                        // treated as unknown.
                                        if (tempRegV.BirthDate == null || tempRegV.BirthDate <= DateHelper.TaltatorBeginDate)
                                        {
                                            tempRegV.BirthDate = null;
                                        }
                                        // A blank document number is not split, so s_doc and n_doc
                                        // stay empty. They are then compared and sent as empty
                                        // strings.
                                        if (!string.IsNullOrWhiteSpace(tempRegV.IdentityDocumentNumber))
                                        {
                                            // Document type 21 with at least five non-space
                                            // characters is split by position. Spaces are removed,
                                            // the first four characters become the series and the
                                            // rest the number: '45 06 123456' gives s_doc '4506'
                                            // and n_doc '123456'. A shorter type 21 number falls
                                            // to the token split below.
                                            if (tempRegV.IdentityDocumentTypeCode == 21 && tempRegV.IdentityDocumentNumber.Replace(" ", "").Length >= 5)
                                            {
                                                tempRegV.IdentityDocumentNumber = tempRegV.IdentityDocumentNumber.Replace(" ", "");
                                                s_doc = tempRegV.IdentityDocumentNumber.Substring(0, 4);
                                                n_doc = tempRegV.IdentityDocumentNumber.Substring(4);
                                            }
                                            else
                                            {
                                                // Other numbers are split on the first space. The
                                                // text is trimmed, then two passes of double-space
                                                // replacement collapse runs of up to four spaces
                                                // into one. 'AB  123 456' becomes 'AB 123 456',
                                                // giving s_doc 'AB' and n_doc '123456'. A single
                                                // token such as '123456' gives an empty series and
                                                // the whole text as number.
                                                tempRegV.IdentityDocumentNumber = tempRegV.IdentityDocumentNumber.Trim();
                                                tempRegV.IdentityDocumentNumber = tempRegV.IdentityDocumentNumber.Replace("  ", " ");
                                                tempRegV.IdentityDocumentNumber = tempRegV.IdentityDocumentNumber.Replace("  ", " ");
                                                String[] splitNDoc = Regex.Split(tempRegV.IdentityDocumentNumber, " ");
                                                if (splitNDoc.Length > 1)
                                                {
                                                    s_doc = splitNDoc[0].Trim();
                                                    n_doc = tempRegV.IdentityDocumentNumber.Remove(0, s_doc.Length).Trim().Replace(" ", "");
                                                }
                                                else
                                                {
                                                    s_doc = String.Empty;
                                                    n_doc = tempRegV.IdentityDocumentNumber.Replace(" ", "");
                                                }
                                            }
                                        }
                                        if (tempRegV.IdentityDocumentIssueDate == null)
                                        {
                                            // A missing issue date is replaced with
                                            // DateHelper.TaltatorBeginDate, because dateDoc is sent as
                                            // NOT_NULL.
                                            tempRegV.IdentityDocumentIssueDate = DateHelper.TaltatorBeginDate;
                                        }
                                    }
                                    // For records with a checkup card series, a missing next
                                    // checkup date becomes one year after the checkup date, using
                                    // DateTime.AddYears, which turns 29 February into 28 February.
                                    // Without a checkup date it stays null.
                                    if (tempRegV.CheckupSerie != null)
                                    {
                                        if (tempRegV.NextCheckupDate == null)
                                        {
                                            if (tempRegV.CheckupDate != null)
                                            {
                                                tempRegV.NextCheckupDate = tempRegV.CheckupDate.Value.AddYears(1);
                                            }
                                        }
                                    }
                                    try
                                    {
                                        // A stored copy marked RecordError is always resent, even
                                        // when nothing changed. Otherwise an equal comparison
                                        // skips the row: it still counts in processed and loaded,
                                        // but no session is opened and nothing is saved for it.
                                        if (currentTempReg.ConfirmStatus != (int)USMTFileLineProcessingStatus.RecordError && UsmtObjectsEqual(currentTempReg, CreateTempRegFromView(tempRegV, s_doc, n_doc)))
                                        {
                                            // Skipped rows still raise maxSendedTimestampTempReg
                                            // to the highest UpdateTimestamp seen. An unchanged
                                            // row therefore counts as handled in the shared
                                            // timestamp state, even though nothing was sent for
                                            // it.
                                            if (maxSendedTimestampTempReg == null || maxSendedTimestampTempReg < tempRegV.UpdateTimestamp)
                                                maxSendedTimestampTempReg = tempRegV.UpdateTimestamp;
                                            continue;
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        // A comparison failure resets the sent count to -1 and is
                                        // rethrown as ApplicationException with the full message.
                                        // The enclosing per-record catch then hands it to
                                        // ThrowError like any send error.
                                        tempRegSentCount = -1;
                                        throw new ApplicationException("Возникла ошибка при сравнении объектов: " + ExceptionHelper.GetFullMessage(e));
                                    }
                                }
                                // The first record actually sent in a page opens the remote
                                // session. Every command of the page carries this Guid, and
                                // CloseSession ends the session after the page's last row.
                                if (sentInPackage == 0)
                                {
                                    guid = OpenSession(connection);
                                }
                                // Per-record logging is optional. Each line shows the running row
                                // number loaded, num_Doc, and whether the record is sent as new or
                                // as a change.
                                if (recordLogging)
                                {
                                    printLog(String.Format("{2}. Врем. регистрация №{0} - {1}", num_Doc, @new ? "новая" : "изменение", loaded));
                                }
                                // The values computed for the comparison are cleared here. For
                                // people they are recomputed in the block 31 code from the already
                                // normalised number. For legal entities they stay empty and are
                                // saved that way by SaveTempReg.
                                s_doc = String.Empty;
                                n_doc = String.Empty;
                                // The package counter grows before any command runs. A record
                                // whose commands fail therefore still uses up one slot of the
                                // package.
                                sentInPackage++;
                                // The document header carries the session Guid, num_Doc, typeBlock
                                // 1, the region, the current local date and time, the new/change
                                // flag and the inspector name. It runs through ExecCommandBase
                                // with only the session Guid, while every later block runs through
                                // ExecCommand with num_Doc as well.
                                command = new SqlCommand("Zsp_GeneralDocData", connection);
                                AddParameter(command, "numSession", SqlDbType.UniqueIdentifier, guid);
                                AddParameter(command, "numDoc", SqlDbType.Decimal, num_Doc);
                                AddParameter(command, "typeBlock", SqlDbType.Decimal, 1);
                                // The region is sent as two digits from the current region, not
                                // from the record: region 7 goes out as '07', 77 as '77'.
                                AddParameter(command, "numRegion", String.Format("{0:00}", GetRegionInt((int)Current.RegionCode)));
                                AddParameter(command, "dateDoc", SqlDbType.Date, DateTime.Now.Date);
                                AddParameter(command, "timeDoc", SqlDbType.Time, DateTime.Now.TimeOfDay);
                                // typeDoc 0 marks a new record and 1 a change. The same
                                // prevTempReg test decides throughout the blocks below whether the
                                // paired *New parameters are null.
                                AddParameter(command, "typeDoc", SqlDbType.Decimal, @new ? 0 : 1);
                                AddParameter(command, "operatorName", CheckString(Current.Inspector.FullName, 255));
                                ExecCommandBase(command, guid);

                                //блок сведений о временной регистрации на ТС №19
                                command = new SqlCommand("Zsp_Tech19", connection);
                                // Block 19 sends the corrected registration date both as the
                                // registration date and as the action date, both NOT_NULL. The
                                // deregistration date is null and every flag is 0.
                                AddParameter(command, "dateReg", SqlDbType.Date, CorrectDate(tempRegV.RegistrationDate), ParamNull.NOT_NULL);
                                AddParameter(command, "dateDereg", SqlDbType.Date, null);
                                AddParameter(command, "typeReg", "Временная");                                                         //не имеет значения
                                AddParameter(command, "regAction", CheckString(tempRegV.OperationType, 50), ParamNull.NOT_NULL);
                                AddParameter(command, "dateRegAction", SqlDbType.Date, CorrectDate(tempRegV.RegistrationDate), ParamNull.NOT_NULL);
                                AddParameter(command, "isCheft", SqlDbType.Decimal, 0);
                                AddParameter(command, "isDiscard", SqlDbType.Decimal, 0);
                                AddParameter(command, "sizeArray", SqlDbType.Int, 0);
                                ExecCommand(command, guid, num_Doc);

                                //блок сведений о временной регистрации ТС и самоходных машин №20
                                command = new SqlCommand("Zsp_Tech20", connection);
                                // Block 20 carries the vehicle data. Name and model are required,
                                // and each text goes through CheckString with the limit written
                                // next to it.
                                AddParameter(command, "typeName", CheckString(tempRegV.CarName, 255), ParamNull.NOT_NULL);
                                AddParameter(command, "model", CheckString(tempRegV.Mark, 255), ParamNull.NOT_NULL);
                                // The year is sent only when it is 1930 or later. A missing or
                                // earlier year goes out as null, and any other year goes through
                                // GetIntWithMaxLenght with limit 4.
                                if (tempRegV.IssueYear == null || tempRegV.IssueYear < 1930)
                                    AddParameter(command, "vintage", null);
                                else
                                    AddParameter(command, "vintage", SqlDbType.Decimal, GetIntWithMaxLenght(tempRegV.IssueYear, 4));
                                // Old/new pairs, used from here on for most fields. For a new
                                // record the plain parameter holds the current value and the *New
                                // one is null. For a change both hold the current value when it is
                                // unchanged; otherwise the plain parameter holds the stored value
                                // from prevTempReg and *New the current one. Example: stored VIN X
                                // and current Y send VIN X and VINnew Y.
                                if (prevTempReg == null)
                                {
                                    AddParameter(command, "VIN", CheckString(tempRegV.WorkNumberText, 255), ParamNull.NOT_NULL);
                                    AddParameter(command, "VINnew", null);
                                }
                                else
                                {
                                    if (prevTempReg.WorkNumberText == tempRegV.WorkNumberText)
                                    {
                                        AddParameter(command, "VIN", CheckString(tempRegV.WorkNumberText, 255), ParamNull.NOT_NULL);
                                        AddParameter(command, "VINnew", CheckString(tempRegV.WorkNumberText, 255), ParamNull.NOT_NULL);
                                    }
                                    else
                                    {
                                        AddParameter(command, "VIN", CheckString(prevTempReg.WorkNumberText, 255), ParamNull.NOT_NULL);
                                        AddParameter(command, "VINnew", CheckString(tempRegV.WorkNumberText, 255), ParamNull.NOT_NULL);
                                    }
                                }
                                // numEngine is null when CarName contains 'ПРИЦЕП'; Contains is
                                // case-sensitive, so only that exact casing matches. Any other
                                // name sends the engine number through CheckString with limit 40.
                                if (tempRegV.CarName.Contains("ПРИЦЕП"))
                                    AddParameter(command, "numEngine", null);
                                else
                                    AddParameter(command, "numEngine", CheckString(tempRegV.EngineNumberText, 40));
                                AddParameter(command, "numGearbox", CheckString(tempRegV.TransmissionNumberText, 40));
                                AddParameter(command, "numChasses", CheckString(tempRegV.MainAxleNumberText, 255));
                                // The colour pair follows the same old/new rule as the VIN pair
                                // above, but without NOT_NULL.
                                if (prevTempReg == null)
                                {
                                    AddParameter(command, "color", CheckString(tempRegV.Color, 255));
                                    AddParameter(command, "colorNew", null);
                                }
                                else
                                {
                                    if (prevTempReg.Color == tempRegV.Color)
                                    {
                                        AddParameter(command, "color", CheckString(tempRegV.Color, 255));
                                        AddParameter(command, "colorNew", CheckString(tempRegV.Color, 255));
                                    }
                                    else
                                    {
                                        AddParameter(command, "color", CheckString(prevTempReg.Color, 255));
                                        AddParameter(command, "colorNew", CheckString(tempRegV.Color, 255));
                                    }
                                }
                                // The mover kind and power are fixed values for every temporary
                                // registration. Mass, speed, dimensions, volume, category and VIN
                                // change reason are always null.
                                AddParameter(command, "kindMover", GetMoverType("КОЛЕСНЫЙ"));
                                AddParameter(command, "motorKW", "0", ParamNull.NOT_NULL);                                             //неважно
                                AddParameter(command, "motorHP", "0", ParamNull.NOT_NULL);                                             //неважно
                                AddParameter(command, "constrMass", null);
                                AddParameter(command, "maxSpeed", null);
                                AddParameter(command, "dimentions", null);
                                AddParameter(command, "volumeMotor", null);
                                AddParameter(command, "catMach", null);
                                AddParameter(command, "osnChangeVIN", null);
                                AddParameter(command, "sizeArray", SqlDbType.Int, 0);
                                ExecCommand(command, guid, num_Doc);

                                //блок сведений о временной регистрации №22
                                command = new SqlCommand("Zsp_Tech22", connection);
                                // Block 22 pairs the series, number, issuer and issue date of the
                                // registration certificate (the DiscardSvr* fields). They are
                                // limited to 2, 6 and 255 characters, and every value is NOT_NULL.
                                if (prevTempReg == null)
                                {
                                    AddParameter(command, "serCertReg", CheckString(tempRegV.DiscardSvrSerie, 2), ParamNull.NOT_NULL);
                                    AddParameter(command, "serCertRegNew", null);
                                }
                                else
                                {
                                    if (prevTempReg.DiscardSvrSerie == tempRegV.DiscardSvrSerie)
                                    {
                                        AddParameter(command, "serCertReg", CheckString(tempRegV.DiscardSvrSerie, 2), ParamNull.NOT_NULL);
                                        AddParameter(command, "serCertRegNew", CheckString(tempRegV.DiscardSvrSerie, 2), ParamNull.NOT_NULL);
                                    }
                                    else
                                    {
                                        AddParameter(command, "serCertReg", CheckString(prevTempReg.DiscardSvrSerie, 2), ParamNull.NOT_NULL);
                                        AddParameter(command, "serCertRegNew", CheckString(tempRegV.DiscardSvrSerie, 2), ParamNull.NOT_NULL);
                                    }
                                }
                                if (prevTempReg == null)
                                {
                                    AddParameter(command, "numCertReg", CheckString(tempRegV.DiscardSvrNumber, 6), ParamNull.NOT_NULL);
                                    AddParameter(command, "numCertRegNew", null);
                                }
                                else
                                {
                                    if (prevTempReg.DiscardSvrNumber == tempRegV.DiscardSvrNumber)
                                    {
                                        AddParameter(command, "numCertReg", CheckString(tempRegV.DiscardSvrNumber, 6), ParamNull.NOT_NULL);
                                        AddParameter(command, "numCertRegNew", CheckString(tempRegV.DiscardSvrNumber, 6), ParamNull.NOT_NULL);
                                    }
                                    else
                                    {
                                        AddParameter(command, "numCertReg", CheckString(prevTempReg.DiscardSvrNumber, 6), ParamNull.NOT_NULL);
                                        AddParameter(command, "numCertRegNew", CheckString(tempRegV.DiscardSvrNumber, 6), ParamNull.NOT_NULL);
                                    }
                                }
                                if (prevTempReg == null)
                                {
                                    AddParameter(command, "orgCertReg", CheckString(tempRegV.DiscardSvrIssued, 255), ParamNull.NOT_NULL);
                                    AddParameter(command, "orgCertRegNew", null);
                                }
                                else
                                {
                                    if (prevTempReg.DiscardSvrIssued == tempRegV.DiscardSvrIssued)
                                    {
                                        AddParameter(command, "orgCertReg", CheckString(tempRegV.DiscardSvrIssued, 255), ParamNull.NOT_NULL);
                                        AddParameter(command, "orgCertRegNew", CheckString(tempRegV.DiscardSvrIssued, 255), ParamNull.NOT_NULL);
                                    }
                                    else
                                    {
                                        AddParameter(command, "orgCertReg", CheckString(prevTempReg.DiscardSvrIssued, 255), ParamNull.NOT_NULL);
                                        AddParameter(command, "orgCertRegNew", CheckString(tempRegV.DiscardSvrIssued, 255), ParamNull.NOT_NULL);
                                    }
                                }
                                // The same date default as in the comparison step. For records
                                // without a stored copy this is where it first applies, and the
                                // changed value also reaches SaveTempReg through tempRegV.
                                if (tempRegV.DiscardSvrIssueDate == null)
                                {
                                    tempRegV.DiscardSvrIssueDate = tempRegV.RegistrationDate;
                                }
                                if (prevTempReg == null)
                                {
                                    AddParameter(command, "dateCertReg", SqlDbType.Date, CorrectDate(tempRegV.DiscardSvrIssueDate), ParamNull.NOT_NULL);
                                    AddParameter(command, "dateCertRegNew", null);
                                }
                                else
                                {
                                    // The comparison uses the normalised current date against the
                                    // stored one. A stored date equal to the default therefore
                                    // counts as unchanged.
                                    if (prevTempReg.DiscardSvrIssueDate == tempRegV.DiscardSvrIssueDate)
                                    {
                                        AddParameter(command, "dateCertReg", SqlDbType.Date, CorrectDate(tempRegV.DiscardSvrIssueDate), ParamNull.NOT_NULL);
                                        AddParameter(command, "dateCertRegNew", SqlDbType.Date, CorrectDate(tempRegV.DiscardSvrIssueDate), ParamNull.NOT_NULL);
                                    }
                                    else
                                    {
                                        AddParameter(command, "dateCertReg", SqlDbType.Date, CorrectDate(prevTempReg.DiscardSvrIssueDate), ParamNull.NOT_NULL);
                                        AddParameter(command, "dateCertRegNew", SqlDbType.Date, CorrectDate(tempRegV.DiscardSvrIssueDate), ParamNull.NOT_NULL);
                                    }
                                }
                                // The theft, new issue, duplicate and old return flags of the
                                // certificate are always 0. The reason for a new issue is null.
                                AddParameter(command, "isCheft", SqlDbType.Decimal, 0);
                                AddParameter(command, "isNewIssue", SqlDbType.Decimal, 0);
                                AddParameter(command, "isDublicate", SqlDbType.Decimal, 0);
                                AddParameter(command, "isOldReturn", SqlDbType.Decimal, 0);
                                AddParameter(command, "notesCertReg", null);
                                AddParameter(command, "foundNewIssue", SqlDbType.Decimal, null);
                                ExecCommand(command, guid, num_Doc);

                                //блок сведений о ТС №23
                                command = new SqlCommand("Zsp_Tech23", connection);
                                // Block 23 maps the three mark group levels through GetType,
                                // GetKind and GetSubkind. The dictionary and federal variants are
                                // always null.
                                AddParameter(command, "typeMach", GetType(tempRegV.MarkGroup1));
                                AddParameter(command, "kindMach", GetKind(tempRegV.MarkGroup2));
                                AddParameter(command, "subkindMach", GetSubkind(tempRegV.MarkGroup3));
                                AddParameter(command, "typeMachDic", null);
                                AddParameter(command, "kindMachDic", null);
                                AddParameter(command, "subkindMachDic", null);
                                AddParameter(command, "fedModel", null);
                                AddParameter(command, "typeMachFed", null);
                                AddParameter(command, "kindMachFed", null);
                                AddParameter(command, "subkindMachFed", null);
                                ExecCommand(command, guid, num_Doc);

                                //блок сведений о госномере для временной регистрации №25
                                command = new SqlCommand("Zsp_Tech25", connection);
                                // Block 25 applies the plate region rules from the comparison step
                                // again. They therefore also hold for records that had no stored
                                // copy and never went through that step.
                                if (CorrectDate(tempRegV.RegistrationDate) == null || CorrectDate(tempRegV.RegistrationDate) <= new DateTime(1994, 1, 1))
                                {
                                    tempRegV.GrzRegion = 0;
                                }
                                if (tempRegV.GrzSerie != null && Regex.Match(tempRegV.GrzSerie.ToUpper(), "[йицгшщзъфыплджэячьбюё]".ToUpper()).Success)
                                {
                                    tempRegV.GrzRegion = 0;
                                }
                                if (tempRegV.GrzRegion == null)
                                {
                                    tempRegV.GrzRegion = GetRegionInt((int)Current.RegionCode);
                                }
                                // Region codes are formatted with two digits, so the 0 from the
                                // rules above goes out as '00' and 5 as '05'. The stored region of
                                // a change is formatted the same way.
                                if (prevTempReg == null)
                                {
                                    AddParameter(command, "codeRegion", String.Format("{0:00}", tempRegV.GrzRegion));
                                    AddParameter(command, "codeRegionNew", null);
                                }
                                else
                                {
                                    if (prevTempReg.GrzRegion == tempRegV.GrzRegion)
                                    {
                                        AddParameter(command, "codeRegion", String.Format("{0:00}", tempRegV.GrzRegion));
                                        AddParameter(command, "codeRegionNew", String.Format("{0:00}", tempRegV.GrzRegion));
                                    }
                                    else
                                    {
                                        AddParameter(command, "codeRegion", String.Format("{0:00}", prevTempReg.GrzRegion));
                                        AddParameter(command, "codeRegionNew", String.Format("{0:00}", tempRegV.GrzRegion));
                                    }
                                }
                                if (prevTempReg == null)
                                {
                                    // The plate series and number go through CheckString with
                                    // limits 2 and 4. Both sides of a pair use the same limits.
                                    AddParameter(command, "serGRZ", CheckString(tempRegV.GrzSerie, 2));
                                    AddParameter(command, "serGRZnew", null);
                                }
                                else
                                {
                                    if (prevTempReg.GrzSerie == tempRegV.GrzSerie)
                                    {
                                        AddParameter(command, "serGRZ", CheckString(tempRegV.GrzSerie, 2));
                                        AddParameter(command, "serGRZnew", CheckString(tempRegV.GrzSerie, 2));
                                    }
                                    else
                                    {
                                        AddParameter(command, "serGRZ", CheckString(prevTempReg.GrzSerie, 2));
                                        AddParameter(command, "serGRZnew", CheckString(tempRegV.GrzSerie, 2));
                                    }
                                }
                                if (prevTempReg == null)
                                {
                                    AddParameter(command, "numGRZ", CheckString(tempRegV.GrzNumber, 4));
                                    AddParameter(command, "numGRZnew", null);
                                }
                                else
                                {
                                    if (prevTempReg.GrzNumber == tempRegV.GrzNumber)
                                    {
                                        AddParameter(command, "numGRZ", CheckString(tempRegV.GrzNumber, 4));
                                        AddParameter(command, "numGRZnew", CheckString(tempRegV.GrzNumber, 4));
                                    }
                                    else
                                    {
                                        AddParameter(command, "numGRZ", CheckString(prevTempReg.GrzNumber, 4));
                                        AddParameter(command, "numGRZnew", CheckString(tempRegV.GrzNumber, 4));
                                    }
                                }
                                // The plate date is the corrected registration date, paired
                                // against the stored registration date and sent as NOT_NULL on
                                // both sides.
                                if (prevTempReg == null)
                                {
                                    AddParameter(command, "dateGRZ", SqlDbType.Date, CorrectDate(tempRegV.RegistrationDate), ParamNull.NOT_NULL);
                                    AddParameter(command, "dateGRZnew", null);
                                }
                                else
                                {
                                    if (prevTempReg.RegistrationDate == tempRegV.RegistrationDate)
                                    {
                                        AddParameter(command, "dateGRZ", SqlDbType.Date, CorrectDate(tempRegV.RegistrationDate), ParamNull.NOT_NULL);
                                        AddParameter(command, "dateGRZnew", SqlDbType.Date, CorrectDate(tempRegV.RegistrationDate), ParamNull.NOT_NULL);
                                    }
                                    else
                                    {
                                        AddParameter(command, "dateGRZ", SqlDbType.Date, CorrectDate(prevTempReg.RegistrationDate), ParamNull.NOT_NULL);
                                        AddParameter(command, "dateGRZnew", SqlDbType.Date, CorrectDate(tempRegV.RegistrationDate), ParamNull.NOT_NULL);
                                    }
                                }
                                if (prevTempReg == null)
                                {
                                    // The issuing inspectorate is sent as stored, without
                                    // CheckString, on both sides of the pair.
                                    AddParameter(command, "orgGRZ", tempRegV.Inspectorate);
                                    AddParameter(command, "orgGRZnew", null);
                                }
                                else
                                {
                                    if (prevTempReg.Inspectorate == tempRegV.Inspectorate)
                                    {
                                        AddParameter(command, "orgGRZ", tempRegV.Inspectorate);
                                        AddParameter(command, "orgGRZnew", tempRegV.Inspectorate);
                                    }
                                    else
                                    {
                                        AddParameter(command, "orgGRZ", prevTempReg.Inspectorate);
                                        AddParameter(command, "orgGRZnew", tempRegV.Inspectorate);
                                    }
                                }
                                // The plate status is the fixed text 'не сдан'. A change sends it
                                // on both sides, so this pair never differs.
                                if (prevTempReg == null)
                                {
                                    AddParameter(command, "stGRZ", "не сдан");
                                    AddParameter(command, "stGRZnew", null);
                                }
                                else
                                {
                                    AddParameter(command, "stGRZ", "не сдан");
                                    AddParameter(command, "stGRZnew", "не сдан");
                                }
                                // All transit plate fields are null in both their old and new
                                // forms.
                                AddParameter(command, "codeRegTr", null);
                                AddParameter(command, "codeRegTrNew", null);
                                AddParameter(command, "serGRZTr", null);
                                AddParameter(command, "serGRZTrNew", null);
                                AddParameter(command, "numGRZTr", null);
                                AddParameter(command, "numGRZTrNew", null);
                                AddParameter(command, "stGRZTr", null);
                                AddParameter(command, "stGRZTrNew", null);
                                AddParameter(command, "dateGRZTr", null);
                                AddParameter(command, "dateGRZTrNew", null);
                                AddParameter(command, "orgGRZTr", null);
                                AddParameter(command, "orgGRZTrNew", null);
                                ExecCommand(command, guid, num_Doc);

                                //блок сведений о владельце №30
                                command = new SqlCommand("Zsp_Tech30", connection);
                                // Block 30 sends the owner type: PersonGroup_Id 1 gives 'ФЛ', and
                                // any other value, null included, gives 'ЮЛ'. The same test then
                                // picks block 31 and the following person blocks, or block 33 and
                                // the legal entity blocks.
                                AddParameter(command, "typeOwner", tempRegV.PersonGroup_Id == 1 ? "ФЛ" : "ЮЛ");
                                ExecCommand(command, guid, num_Doc);
                                if (tempRegV.PersonGroup_Id == 1)
                                {
                                    //блок сведений о физическом лице №31
                                    command = new SqlCommand("Zsp_Tech31", connection);
                                    // Surname and first name are required and limited to 255
                                    // characters. The middle name is optional.
                                    AddParameter(command, "Family", CheckString(tempRegV.Surname, 255), ParamNull.NOT_NULL);
                                    AddParameter(command, "Name", CheckString(tempRegV.Firstname, 255), ParamNull.NOT_NULL);
                                    AddParameter(command, "Otch", CheckString(tempRegV.Middlename, 255));
                                    // Only the exact value 'Ж' maps to 'Женский'. Any other value,
                                    // null included, is sent as 'Мужской'.
                                    AddParameter(command, "Sex", tempRegV.Sex == "Ж" ? "Женский" : "Мужской");
                                    // The birth date rule is applied again here for rows that did
                                    // not go through the comparison step. The resulting null is
                                    // sent as Birthday.
                                    if (tempRegV.BirthDate == null || tempRegV.BirthDate <= DateHelper.TaltatorBeginDate)
                                    {
                                        tempRegV.BirthDate = null;
                                    }
                                    AddParameter(command, "Birthday", SqlDbType.Date, tempRegV.BirthDate);
                                    AddParameter(command, "placeBirthday", CheckString(tempRegV.BirthPlace, 255));
                                    // A null citizenship code becomes 0 through GetValueOrDefault
                                    // and is looked up as the string '0'.
                                    AddParameter(command, "citizenship", GetCitizenship(tempRegV.CitizenshipCode.GetValueOrDefault().ToString()));
                                    if (prevTempReg == null)
                                    {
                                        // The type code is formatted with two digits before the
                                        // lookup: 3 becomes '03', 21 stays '21', and a null code
                                        // becomes an empty string.
                                        AddParameter(command, "typeDoc", GetIdentityDocumentType($"{tempRegV.IdentityDocumentTypeCode:00}"));
                                        AddParameter(command, "typeDocNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.IdentityDocumentTypeCode == tempRegV.IdentityDocumentTypeCode)
                                        {
                                            AddParameter(command, "typeDoc", GetIdentityDocumentType($"{tempRegV.IdentityDocumentTypeCode:00}"));
                                            AddParameter(command, "typeDocNew", GetIdentityDocumentType($"{tempRegV.IdentityDocumentTypeCode:00}"));
                                        }
                                        else
                                        {
                                            AddParameter(command, "typeDoc", GetIdentityDocumentType($"{prevTempReg.IdentityDocumentTypeCode:00}"));
                                            AddParameter(command, "typeDocNew", GetIdentityDocumentType($"{tempRegV.IdentityDocumentTypeCode:00}"));
                                        }
                                    }
                                    // Recomputes s_doc and n_doc, which were cleared before
                                    // sending, with the same two split rules as the comparison
                                    // step. When the comparison ran, the number was already
                                    // stripped or trimmed, so the split gives the same result.
                                    if (!string.IsNullOrWhiteSpace(tempRegV.IdentityDocumentNumber))
                                    {
                                        if (tempRegV.IdentityDocumentTypeCode == 21 && tempRegV.IdentityDocumentNumber.Replace(" ", "").Length >= 5)
                                        {
                                            tempRegV.IdentityDocumentNumber = tempRegV.IdentityDocumentNumber.Replace(" ", "");
                                            s_doc = tempRegV.IdentityDocumentNumber.Substring(0, 4);
                                            n_doc = tempRegV.IdentityDocumentNumber.Substring(4);
                                        }
                                        else
                                        {
                                            tempRegV.IdentityDocumentNumber = tempRegV.IdentityDocumentNumber.Trim();
                                            tempRegV.IdentityDocumentNumber = tempRegV.IdentityDocumentNumber.Replace("  ", " ");
                                            tempRegV.IdentityDocumentNumber = tempRegV.IdentityDocumentNumber.Replace("  ", " ");
                                            String[] splitNDoc = Regex.Split(tempRegV.IdentityDocumentNumber, " ");
                                            if (splitNDoc.Length > 1)
                                            {
                                                s_doc = splitNDoc[0].Trim();
                                                n_doc = tempRegV.IdentityDocumentNumber.Remove(0, s_doc.Length).Trim().Replace(" ", "");
                                            }
                                            else
                                            {
                                                s_doc = string.Empty;
                                                n_doc = tempRegV.IdentityDocumentNumber.Replace(" ", "");
                                            }
                                        }
                                    }
                                    // The series pair uses the freshly split s_doc, not the raw
                                    // number text. A new record always marks it NOT_NULL, even
                                    // when the series is empty.
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "serDoc", s_doc, ParamNull.NOT_NULL);
                                        AddParameter(command, "serDocNew", null);
                                    }
                                    else
                                    {
                                        // The stored IdentityDocumentSerie is compared with the
                                        // split series. A change in how the number splits
                                        // therefore shows up as a changed series.
                                        if (prevTempReg.IdentityDocumentSerie == s_doc)
                                        {
                                            AddParameter(command, "serDoc", s_doc, ParamNull.NOT_NULL);
                                            AddParameter(command, "serDocNew", s_doc, ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            AddParameter(command, "serDoc", prevTempReg.IdentityDocumentSerie, ParamNull.NOT_NULL);
                                            AddParameter(command, "serDocNew", s_doc, ParamNull.NOT_NULL);
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "numDocUdost", CheckString(n_doc, 25), ParamNull.NOT_NULL);
                                        AddParameter(command, "numDocNew", null);
                                    }
                                    else
                                    {
                                        // The number pair compares the stored IdentityDocumentNum
                                        // with n_doc and limits both sides to 25 characters.
                                        if (prevTempReg.IdentityDocumentNum == n_doc)
                                        {
                                            AddParameter(command, "numDocUdost", CheckString(n_doc, 25), ParamNull.NOT_NULL);
                                            AddParameter(command, "numDocNew", CheckString(n_doc, 25), ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            AddParameter(command, "numDocUdost", CheckString(prevTempReg.IdentityDocumentNum, 25), ParamNull.NOT_NULL);
                                            AddParameter(command, "numDocNew", CheckString(n_doc, 25), ParamNull.NOT_NULL);
                                        }
                                    }
                                    // The same issue date default as in the comparison step, for
                                    // rows that did not go through it. The date is then compared
                                    // with the stored one like any other pair.
                                    if (tempRegV.IdentityDocumentIssueDate == null)
                                    {
                                        tempRegV.IdentityDocumentIssueDate = DateHelper.TaltatorBeginDate;
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "dateDoc", SqlDbType.Date, tempRegV.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                        AddParameter(command, "dateDocNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.IdentityDocumentIssueDate == tempRegV.IdentityDocumentIssueDate)
                                        {
                                            AddParameter(command, "dateDoc", SqlDbType.Date, tempRegV.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                            AddParameter(command, "dateDocNew", SqlDbType.Date, tempRegV.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            AddParameter(command, "dateDoc", SqlDbType.Date, prevTempReg.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                            AddParameter(command, "dateDocNew", SqlDbType.Date, tempRegV.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "orgDoc", CheckString(tempRegV.IdentityDocumentIssued, 255));
                                        AddParameter(command, "orgDocNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.IdentityDocumentIssued == tempRegV.IdentityDocumentIssued)
                                        {
                                            AddParameter(command, "orgDoc", CheckString(tempRegV.IdentityDocumentIssued, 255));
                                            AddParameter(command, "orgDocNew", CheckString(tempRegV.IdentityDocumentIssued, 255));
                                        }
                                        else
                                        {
                                            AddParameter(command, "orgDoc", CheckString(prevTempReg.IdentityDocumentIssued, 255));
                                            AddParameter(command, "orgDocNew", CheckString(tempRegV.IdentityDocumentIssued, 255));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "adrFull", CheckString(tempRegV.Address, 255), ParamNull.NOT_NULL);
                                        AddParameter(command, "adrFullNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.Address == tempRegV.Address)
                                        {
                                            AddParameter(command, "adrFull", CheckString(tempRegV.Address, 255), ParamNull.NOT_NULL);
                                            AddParameter(command, "adrFullNew", CheckString(tempRegV.Address, 255), ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            AddParameter(command, "adrFull", CheckString(prevTempReg.Address, 255), ParamNull.NOT_NULL);
                                            AddParameter(command, "adrFullNew", CheckString(tempRegV.Address, 255), ParamNull.NOT_NULL);
                                        }
                                    }
                                    // INN and SNILS are optional for people and limited to 12 and
                                    // 11 characters. For legal entities INN is required.
                                    AddParameter(command, "INN", CheckString(tempRegV.Inn, 12));
                                    AddParameter(command, "SNILS", CheckString(tempRegV.Snils, 11));
                                    // catFL is 'ИП' or 'КФХ(ФХ)' for the two matching
                                    // PhysicalPersonTypeName values and null for any other value.
                                    if (tempRegV.PhysicalPersonTypeName == "ИП")
                                        AddParameter(command, "catFL", "ИП");
                                    else if (tempRegV.PhysicalPersonTypeName == "КФХ")
                                        AddParameter(command, "catFL", "КФХ(ФХ)");
                                    else
                                        AddParameter(command, "catFL", null);
                                    AddParameter(command, "Tel", CheckString(tempRegV.PhoneNumber, 255));
                                    // Apk is 1 only for the exact text 'да', and 0 for anything
                                    // else, null included.
                                    AddParameter(command, "Apk", tempRegV.IsApk == "да" ? 1 : 0);
                                    AddParameter(command, "codeKLADR", null);
                                    AddParameter(command, "codeKLADRNew", null);
                                    AddParameter(command, "email", CheckString(tempRegV.Email, 255));
                                    ExecCommand(command, guid, num_Doc);

                                    //блок типа собственности №40
                                    var typesobsCommand = new SqlCommand("Zsp_Tech40", connection);
                                    // Block 40 gets its own command variable, so command still
                                    // holds the block 31 SqlCommand for the next step.
                                    AddParameter(typesobsCommand, "typeSobs", "ФЛ");
                                    ExecCommand(typesobsCommand, guid, num_Doc);

                                    //блок адреса места жительства на ТС или самоходной технике №41
                                    command.CommandText = "Zsp_Tech41";
                                    // Block 41 reuses the block 31 SqlCommand and changes only its
                                    // CommandText. The parameters still attached to it after the
                                    // previous ExecCommand are sent to Zsp_Tech41. The extra false
                                    // argument is passed on to ExecCommand.
                                    ExecCommand(command, guid, num_Doc, false);

                                    //блок адреса регистрации в ТС ФЛ №42
                                    command = new SqlCommand("Zsp_Tech42", connection);
                                    // Block 42 sends the current address parts without old/new
                                    // pairs. It uses the same 60 and 6 character limits as block
                                    // 32, and GetRegionCode for the subject code.
                                    AddParameter(command, "Subject", CheckString(tempRegV.Region, 60));
                                    AddParameter(command, "Area", CheckString(tempRegV.RegionDistrict, 60));
                                    AddParameter(command, "settlement", CheckString(tempRegV.Village, 60));
                                    AddParameter(command, "street", CheckString(tempRegV.Street, 60));
                                    AddParameter(command, "Index", CheckString(tempRegV.ZipCode, 6));
                                    AddParameter(command, "City", CheckString(tempRegV.City, 60));
                                    AddParameter(command, "House", CheckString(tempRegV.HouseNumber, 60));
                                    AddParameter(command, "Build", CheckString(tempRegV.Building, 60));
                                    AddParameter(command, "Flat", CheckString(tempRegV.ApartmentNumber, 60));
                                    AddParameter(command, "codeSubject", GetRegionCode(tempRegV.RegionCode));
                                    AddParameter(command, "cityArea", CheckString(tempRegV.CityDistrict, 60));
                                    AddParameter(command, "territory", null);
                                    AddParameter(command, "constr", null);
                                    ExecCommand(command, guid, num_Doc);

                                    //блок адреса места жительства ФЛ №32
                                    command = new SqlCommand("Zsp_Tech32", connection);
                                    // Block 32 repeats the address parts of block 42 as old/new
                                    // pairs. Each field is compared separately with the stored
                                    // copy, so only the changed parts get different old and new
                                    // values.
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "Subject", CheckString(tempRegV.Region, 60));
                                        AddParameter(command, "SubjectNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.Region == tempRegV.Region)
                                        {
                                            AddParameter(command, "Subject", CheckString(tempRegV.Region, 60));
                                            AddParameter(command, "SubjectNew", CheckString(tempRegV.Region, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "Subject", CheckString(prevTempReg.Region, 60));
                                            AddParameter(command, "SubjectNew", CheckString(tempRegV.Region, 60));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "Area", CheckString(tempRegV.RegionDistrict, 60));
                                        AddParameter(command, "AreaNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.RegionDistrict == tempRegV.RegionDistrict)
                                        {
                                            AddParameter(command, "Area", CheckString(tempRegV.RegionDistrict, 60));
                                            AddParameter(command, "AreaNew", CheckString(tempRegV.RegionDistrict, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "Area", CheckString(prevTempReg.RegionDistrict, 60));
                                            AddParameter(command, "AreaNew", CheckString(tempRegV.RegionDistrict, 60));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "settlement", CheckString(tempRegV.Village, 60));
                                        AddParameter(command, "settlementNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.Village == tempRegV.Village)
                                        {
                                            AddParameter(command, "settlement", CheckString(tempRegV.Village, 60));
                                            AddParameter(command, "settlementNew", CheckString(tempRegV.Village, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "settlement", CheckString(prevTempReg.Village, 60));
                                            AddParameter(command, "settlementNew", CheckString(tempRegV.Village, 60));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "street", CheckString(tempRegV.Street, 60));
                                        AddParameter(command, "streetNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.Street == tempRegV.Street)
                                        {
                                            AddParameter(command, "street", CheckString(tempRegV.Street, 60));
                                            AddParameter(command, "streetNew", CheckString(tempRegV.Street, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "street", CheckString(prevTempReg.Street, 60));
                                            AddParameter(command, "streetNew", CheckString(tempRegV.Street, 60));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "Index", CheckString(tempRegV.ZipCode, 6));
                                        AddParameter(command, "IndexNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.ZipCode == tempRegV.ZipCode)
                                        {
                                            AddParameter(command, "Index", CheckString(tempRegV.ZipCode, 6));
                                            AddParameter(command, "IndexNew", CheckString(tempRegV.ZipCode, 6));
                                        }
                                        else
                                        {
                                            AddParameter(command, "Index", CheckString(prevTempReg.ZipCode, 6));
                                            AddParameter(command, "IndexNew", CheckString(tempRegV.ZipCode, 6));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "City", CheckString(tempRegV.City, 60));
                                        AddParameter(command, "CityNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.City == tempRegV.City)
                                        {
                                            AddParameter(command, "City", CheckString(tempRegV.City, 60));
                                            AddParameter(command, "CityNew", CheckString(tempRegV.City, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "City", CheckString(prevTempReg.City, 60));
                                            AddParameter(command, "CityNew", CheckString(tempRegV.City, 60));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "House", CheckString(tempRegV.HouseNumber, 60));
                                        AddParameter(command, "HouseNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.HouseNumber == tempRegV.HouseNumber)
                                        {
                                            AddParameter(command, "House", CheckString(tempRegV.HouseNumber, 60));
                                            AddParameter(command, "HouseNew", CheckString(tempRegV.HouseNumber, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "House", CheckString(prevTempReg.HouseNumber, 60));
                                            AddParameter(command, "HouseNew", CheckString(tempRegV.HouseNumber, 60));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "Build", CheckString(tempRegV.Building, 60));
                                        AddParameter(command, "BuildNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.Building == tempRegV.Building)
                                        {
                                            AddParameter(command, "Build", CheckString(tempRegV.Building, 60));
                                            AddParameter(command, "BuildNew", CheckString(tempRegV.Building, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "Build", CheckString(prevTempReg.Building, 60));
                                            AddParameter(command, "BuildNew", CheckString(tempRegV.Building, 60));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "Flat", CheckString(tempRegV.ApartmentNumber, 60));
                                        AddParameter(command, "FlatNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.ApartmentNumber == tempRegV.ApartmentNumber)
                                        {
                                            AddParameter(command, "Flat", CheckString(tempRegV.ApartmentNumber, 60));
                                            AddParameter(command, "FlatNew", CheckString(tempRegV.ApartmentNumber, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "Flat", CheckString(prevTempReg.ApartmentNumber, 60));
                                            AddParameter(command, "FlatNew", CheckString(tempRegV.ApartmentNumber, 60));
                                        }
                                    }
                                    // The subject code goes through GetRegionCode on both sides of
                                    // the pair, with the stored RegionCode on the old side when it
                                    // differs.
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "codeSubject", GetRegionCode(tempRegV.RegionCode));
                                        AddParameter(command, "codeSubjectNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.RegionCode == tempRegV.RegionCode)
                                        {
                                            AddParameter(command, "codeSubject", GetRegionCode(tempRegV.RegionCode));
                                            AddParameter(command, "codeSubjectNew", GetRegionCode(tempRegV.RegionCode));
                                        }
                                        else
                                        {
                                            AddParameter(command, "codeSubject", GetRegionCode(prevTempReg.RegionCode));
                                            AddParameter(command, "codeSubjectNew", GetRegionCode(tempRegV.RegionCode));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "cityArea", CheckString(tempRegV.CityDistrict, 60));
                                        AddParameter(command, "cityAreaNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.CityDistrict == tempRegV.CityDistrict)
                                        {
                                            AddParameter(command, "cityArea", CheckString(tempRegV.CityDistrict, 60));
                                            AddParameter(command, "cityAreaNew", CheckString(tempRegV.CityDistrict, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "cityArea", CheckString(prevTempReg.CityDistrict, 60));
                                            AddParameter(command, "cityAreaNew", CheckString(tempRegV.CityDistrict, 60));
                                        }
                                    }
                                    // Territory and building fields and their new forms are always
                                    // null.
                                    AddParameter(command, "territory", null);
                                    AddParameter(command, "territoryNew", null);
                                    AddParameter(command, "constr", null);
                                    AddParameter(command, "constrNew", null);
                                    ExecCommand(command, guid, num_Doc);
                                }
                                else
                                {
                                    //блок сведений о юридическом лице №33
                                    command = new SqlCommand("Zsp_Tech33", connection);
                                    // Block 33 handles legal entities. The full name is required
                                    // and limited to 255 characters, and the short name is always
                                    // null.
                                    AddParameter(command, "fullName", CheckString(tempRegV.PersonName, 255), ParamNull.NOT_NULL);
                                    AddParameter(command, "shortName", null);
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "adrFull", CheckString(tempRegV.Address, 255), ParamNull.NOT_NULL);
                                        AddParameter(command, "adrFullNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.Address == tempRegV.Address)
                                        {
                                            AddParameter(command, "adrFull", CheckString(tempRegV.Address, 255), ParamNull.NOT_NULL);
                                            AddParameter(command, "adrFullNew", CheckString(tempRegV.Address, 255), ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            AddParameter(command, "adrFull", CheckString(prevTempReg.Address, 255), ParamNull.NOT_NULL);
                                            AddParameter(command, "adrFullNew", CheckString(tempRegV.Address, 255), ParamNull.NOT_NULL);
                                        }
                                    }
                                    // For legal entities INN, OGRN and KPP are required, limited
                                    // to 12, 13 and 9 characters. These fields are not paired with
                                    // stored values.
                                    AddParameter(command, "INN", CheckString(tempRegV.Inn, 12), ParamNull.NOT_NULL);
                                    AddParameter(command, "OGRN", CheckString(tempRegV.Ogrn, 13), ParamNull.NOT_NULL);
                                    AddParameter(command, "KPP", CheckString(tempRegV.Kpp, 9), ParamNull.NOT_NULL);
                                    AddParameter(command, "Tel", CheckString(tempRegV.PhoneNumber, 255));
                                    AddParameter(command, "Apk", tempRegV.IsApk == "да" ? 1 : 0);
                                    AddParameter(command, "codeKLADR", null);
                                    AddParameter(command, "codeKLADRNew", null);
                                    AddParameter(command, "email", CheckString(tempRegV.Email, 255));
                                    ExecCommand(command, guid, num_Doc);

                                    //блок типа собственности №40
                                    var typesobsCommand = new SqlCommand("Zsp_Tech40", connection);
                                    // Block 40 again uses a separate variable, leaving command on
                                    // the block 33 SqlCommand.
                                    AddParameter(typesobsCommand, "typeSobs", "ЮЛ");
                                    ExecCommand(typesobsCommand, guid, num_Doc);

                                    //блок адреса регистрации в ТС ЮЛ №44
                                    command.CommandText = "Zsp_Tech44";
                                    // Block 44 reuses the block 33 SqlCommand with its parameters
                                    // and adds Flat before executing. It passes the same extra
                                    // false argument as block 41.
                                    AddParameter(command, "Flat", CheckString(tempRegV.ApartmentNumber, 60));
                                    ExecCommand(command, guid, num_Doc, false);

                                    //блок адреса юр.лица №45
                                    command = new SqlCommand("Zsp_Tech45", connection);
                                    // Block 45 sends the current address of the legal entity
                                    // without pairs, with the same limits as block 42 minus the
                                    // flat.
                                    AddParameter(command, "Subject", CheckString(tempRegV.Region, 60));
                                    AddParameter(command, "Area", CheckString(tempRegV.RegionDistrict, 60));
                                    AddParameter(command, "settlement", CheckString(tempRegV.Village, 60));
                                    AddParameter(command, "street", CheckString(tempRegV.Street, 60));
                                    AddParameter(command, "Index", CheckString(tempRegV.ZipCode, 6));
                                    AddParameter(command, "City", CheckString(tempRegV.City, 60));
                                    AddParameter(command, "House", CheckString(tempRegV.HouseNumber, 60));
                                    AddParameter(command, "Build", CheckString(tempRegV.Building, 60));
                                    AddParameter(command, "codeSubject", GetRegionCode(tempRegV.RegionCode));
                                    AddParameter(command, "cityArea", CheckString(tempRegV.CityDistrict, 60));
                                    AddParameter(command, "territory", null);
                                    AddParameter(command, "constr", null);
                                    ExecCommand(command, guid, num_Doc);

                                    //блок юр.адреса владельца №34
                                    command = new SqlCommand("Zsp_Tech34", connection);
                                    // Block 34 pairs the same address fields as block 32, but most
                                    // *New parameter names differ (RaionNew, NasPunktNew, TownNew,
                                    // KorpusNew, CodeSubjNew, WnRajonNew, TerrNew, StroiNew). They
                                    // have to match this procedure, not block 32.
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "Subject", CheckString(tempRegV.Region, 60));
                                        AddParameter(command, "SubjectNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.Region == tempRegV.Region)
                                        {
                                            AddParameter(command, "Subject", CheckString(tempRegV.Region, 60));
                                            AddParameter(command, "SubjectNew", CheckString(tempRegV.Region, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "Subject", CheckString(prevTempReg.Region, 60));
                                            AddParameter(command, "SubjectNew", CheckString(tempRegV.Region, 60));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "Area", CheckString(tempRegV.RegionDistrict, 60));
                                        AddParameter(command, "RaionNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.RegionDistrict == tempRegV.RegionDistrict)
                                        {
                                            AddParameter(command, "Area", CheckString(tempRegV.RegionDistrict, 60));
                                            AddParameter(command, "RaionNew", CheckString(tempRegV.RegionDistrict, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "Area", CheckString(prevTempReg.RegionDistrict, 60));
                                            AddParameter(command, "RaionNew", CheckString(tempRegV.RegionDistrict, 60));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "settlement", CheckString(tempRegV.Village, 60));
                                        AddParameter(command, "NasPunktNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.Village == tempRegV.Village)
                                        {
                                            AddParameter(command, "settlement", CheckString(tempRegV.Village, 60));
                                            AddParameter(command, "NasPunktNew", CheckString(tempRegV.Village, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "settlement", CheckString(prevTempReg.Village, 60));
                                            AddParameter(command, "NasPunktNew", CheckString(tempRegV.Village, 60));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "street", CheckString(tempRegV.Street, 60));
                                        AddParameter(command, "StreetNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.Street == tempRegV.Street)
                                        {
                                            AddParameter(command, "street", CheckString(tempRegV.Street, 60));
                                            AddParameter(command, "StreetNew", CheckString(tempRegV.Street, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "street", CheckString(prevTempReg.Street, 60));
                                            AddParameter(command, "StreetNew", CheckString(tempRegV.Street, 60));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "Index", CheckString(tempRegV.ZipCode, 6));
                                        AddParameter(command, "IndexNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.ZipCode == tempRegV.ZipCode)
                                        {
                                            AddParameter(command, "Index", CheckString(tempRegV.ZipCode, 6));
                                            AddParameter(command, "IndexNew", CheckString(tempRegV.ZipCode, 6));
                                        }
                                        else
                                        {
                                            AddParameter(command, "Index", CheckString(prevTempReg.ZipCode, 6));
                                            // When the postal code changed, IndexNew is sent as
                                            // the number from GetNumericValue with limit 6, or as
                                            // null when that returns null. The other branches send
                                            // the postal code as a string.
                                            int? numeric = GetNumericValue(tempRegV.ZipCode, 6);
                                            if (numeric != null)
                                                AddParameter(command, "IndexNew", numeric.Value);
                                            else
                                                AddParameter(command, "IndexNew", null);
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "City", CheckString(tempRegV.City, 60));
                                        AddParameter(command, "TownNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.City == tempRegV.City)
                                        {
                                            AddParameter(command, "City", CheckString(tempRegV.City, 60));
                                            AddParameter(command, "TownNew", CheckString(tempRegV.City, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "City", CheckString(prevTempReg.City, 60));
                                            AddParameter(command, "TownNew", CheckString(tempRegV.City, 60));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "House", CheckString(tempRegV.HouseNumber, 60));
                                        AddParameter(command, "HouseNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.HouseNumber == tempRegV.HouseNumber)
                                        {
                                            AddParameter(command, "House", CheckString(tempRegV.HouseNumber, 60));
                                            AddParameter(command, "HouseNew", CheckString(tempRegV.HouseNumber, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "House", CheckString(prevTempReg.HouseNumber, 60));
                                            AddParameter(command, "HouseNew", CheckString(tempRegV.HouseNumber, 60));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "Build", CheckString(tempRegV.Building, 60));
                                        AddParameter(command, "KorpusNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.Building == tempRegV.Building)
                                        {
                                            AddParameter(command, "Build", CheckString(tempRegV.Building, 60));
                                            AddParameter(command, "KorpusNew", CheckString(tempRegV.Building, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "Build", CheckString(prevTempReg.Building, 60));
                                            AddParameter(command, "KorpusNew", CheckString(tempRegV.Building, 60));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "Flat", CheckString(tempRegV.ApartmentNumber, 60));
                                        AddParameter(command, "FlatNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.ApartmentNumber == tempRegV.ApartmentNumber)
                                        {
                                            AddParameter(command, "Flat", CheckString(tempRegV.ApartmentNumber, 60));
                                            AddParameter(command, "FlatNew", CheckString(tempRegV.ApartmentNumber, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "Flat", CheckString(prevTempReg.ApartmentNumber, 60));
                                            AddParameter(command, "FlatNew", CheckString(tempRegV.ApartmentNumber, 60));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "codeSubject", GetRegionCode(tempRegV.RegionCode));
                                        AddParameter(command, "CodeSubjNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.RegionCode == tempRegV.RegionCode)
                                        {
                                            AddParameter(command, "codeSubject", GetRegionCode(tempRegV.RegionCode));
                                            AddParameter(command, "CodeSubjNew", GetRegionCode(tempRegV.RegionCode));
                                        }
                                        else
                                        {
                                            AddParameter(command, "codeSubject", GetRegionCode(prevTempReg.RegionCode));
                                            AddParameter(command, "CodeSubjNew", GetRegionCode(tempRegV.RegionCode));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "cityArea", CheckString(tempRegV.CityDistrict, 60));
                                        AddParameter(command, "WnRajonNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.CityDistrict == tempRegV.CityDistrict)
                                        {
                                            AddParameter(command, "cityArea", CheckString(tempRegV.CityDistrict, 60));
                                            AddParameter(command, "WnRajonNew", CheckString(tempRegV.CityDistrict, 60));
                                        }
                                        else
                                        {
                                            AddParameter(command, "cityArea", CheckString(prevTempReg.CityDistrict, 60));
                                            AddParameter(command, "WnRajonNew", CheckString(tempRegV.CityDistrict, 60));
                                        }
                                    }
                                    AddParameter(command, "territory", null);
                                    AddParameter(command, "TerrNew", null);
                                    AddParameter(command, "constr", null);
                                    AddParameter(command, "StroiNew", null);
                                    ExecCommand(command, guid, num_Doc);
                                }

                                //блок сведений о техническом осмотре №51
                                command = new SqlCommand("Zsp_Tech51", connection);
                                // Block 51 sends the checkup data for every record, even one
                                // without a checkup, in which case the texts and the date go out
                                // as given. isPass is 1 only for CheckupResultId 1.
                                AddParameter(command, "orgTO", CheckString(tempRegV.CheckupInspectorateName, 255));
                                AddParameter(command, "fioTO", CheckString(tempRegV.CheckupInspectorName, 255));
                                AddParameter(command, "positionTO", CheckString(tempRegV.CheckupInspectorPost, 255));
                                AddParameter(command, "dateTO", SqlDbType.Date, CorrectDate(tempRegV.CheckupDate));
                                AddParameter(command, "isPass", SqlDbType.Decimal, tempRegV.CheckupResultId == 1 ? 1 : 0);
                                // isOffer is 0 for result ids 8, 9, 10 and 11, and 1 for any other
                                // value, null included.
                                var isOffer = (tempRegV.CheckupResultId == 8 || tempRegV.CheckupResultId == 9 || tempRegV.CheckupResultId == 10 || tempRegV.CheckupResultId == 11) ? 0 : 1;
                                AddParameter(command, "isOffer", SqlDbType.Decimal, isOffer);
                                ExecCommand(command, guid, num_Doc);

                                //блок сведений о диагностической карте №52
                                if (tempRegV.CheckupSerie != null)
                                {
                                    // Block 52 is sent only for records with a checkup card
                                    // series. The next checkup date default is applied again for
                                    // rows that did not go through the comparison step.
                                    command = new SqlCommand("Zsp_Tech52", connection);
                                    if (tempRegV.NextCheckupDate == null)
                                    {
                                        if (tempRegV.CheckupDate != null)
                                        {
                                            tempRegV.NextCheckupDate = tempRegV.CheckupDate.Value.AddYears(1);
                                        }
                                    }
                                    AddParameter(command, "dateTOExp", SqlDbType.Date, CorrectDate(tempRegV.NextCheckupDate));
                                    if (prevTempReg == null)
                                    {
                                        // The card series and number are limited to 2 and 6
                                        // characters and are optional on both sides of the pair.
                                        AddParameter(command, "serTOCert", CheckString(tempRegV.CheckupSerie, 2));
                                        AddParameter(command, "serTOCertNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.CheckupSerie == tempRegV.CheckupSerie)
                                        {
                                            AddParameter(command, "serTOCert", CheckString(tempRegV.CheckupSerie, 2));
                                            AddParameter(command, "serTOCertNew", CheckString(tempRegV.CheckupSerie, 2));
                                        }
                                        else
                                        {
                                            AddParameter(command, "serTOCert", CheckString(prevTempReg.CheckupSerie, 2));
                                            AddParameter(command, "serTOCertNew", CheckString(tempRegV.CheckupSerie, 2));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "numTOCert", CheckString(tempRegV.CheckupNumber, 6));
                                        AddParameter(command, "numTOCertNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.CheckupNumber == tempRegV.CheckupNumber)
                                        {
                                            AddParameter(command, "numTOCert", CheckString(tempRegV.CheckupNumber, 6));
                                            AddParameter(command, "numTOCertNew", CheckString(tempRegV.CheckupNumber, 6));
                                        }
                                        else
                                        {
                                            AddParameter(command, "numTOCert", CheckString(prevTempReg.CheckupNumber, 6));
                                            AddParameter(command, "numTOCertNew", CheckString(tempRegV.CheckupNumber, 6));
                                        }
                                    }
                                    // A duplicate reissue sets isDublicate and isOldReturn to 1.
                                    // Any other operation type, null included, is sent as a new
                                    // issue.
                                    if (tempRegV.CheckupOperationType_Id == (int)USMTLegacyOperationType.ReissueDuplicate)
                                    {
                                        AddParameter(command, "isCheft", 0);
                                        AddParameter(command, "isNewIssue", 0);
                                        AddParameter(command, "isDublicate", 1);
                                        AddParameter(command, "isOldReturn", 1);
                                    }
                                    else
                                    {
                                        AddParameter(command, "isCheft", 0);
                                        AddParameter(command, "isNewIssue", 1);
                                        AddParameter(command, "isDublicate", 0);
                                        AddParameter(command, "isOldReturn", 0);
                                    }
                                    AddParameter(command, "foundNewIssue", null);
                                    ExecCommand(command, guid, num_Doc);
                                }

                                //блок ограничения разрешенных операций №53
                                if (tempRegV.CheckupResultId != 1 && tempRegV.CheckupResultId != 8 && tempRegV.CheckupResultId != 9 && tempRegV.CheckupResultId != 10 && tempRegV.CheckupResultId != 11)
                                {
                                    // Blocks 53 and 54 are sent for every result id other than 1
                                    // and 8 to 11, null included. Example: result 13 gives isNoDoc
                                    // 1, isNoDuty 0, isMismatch 0 and isNoTB 0. Result 5 gives the
                                    // three specific flags 0 and isNoTB 1.
                                    command = new SqlCommand("Zsp_Tech53", connection);
                                    AddParameter(command, "isAct", 1);
                                    AddParameter(command, "dateAct", SqlDbType.Date, CorrectDate(tempRegV.CheckupDate));
                                    AddParameter(command, "isNoDuty", tempRegV.CheckupResultId == 14 ? 1 : 0);
                                    AddParameter(command, "isNoDoc", tempRegV.CheckupResultId == 13 ? 1 : 0);
                                    AddParameter(command, "isMismatch", tempRegV.CheckupResultId == 12 ? 1 : 0);
                                    AddParameter(command, "isNoTB", (tempRegV.CheckupResultId == 12 || tempRegV.CheckupResultId == 13 || tempRegV.CheckupResultId == 14) ? 0 : 1);
                                    // A blank act number is sent as null. Any other number goes
                                    // through CheckString with limit 40.
                                    if (String.IsNullOrWhiteSpace(tempRegV.CheckupNumberOfAct))
                                    {
                                        AddParameter(command, "numActTO", null);
                                    }
                                    else
                                    {
                                        AddParameter(command, "numActTO", CheckString(tempRegV.CheckupNumberOfAct.ToString(), 40));
                                    }
                                    ExecCommand(command, guid, num_Doc);

                                    // Block 54 always follows block 53 under the same condition,
                                    // with both of its flags 0.
                                    command = new SqlCommand("Zsp_Tech54", connection);
                                    AddParameter(command, "isOrder", 0);
                                    AddParameter(command, "isOrgIssue", 0);
                                    ExecCommand(command, guid, num_Doc);
                                }

                                //блок страховании №60
                                if (tempRegV.HasOsago == "да")
                                {
                                    // Blocks 60 and 61 are sent only when HasOsago is exactly
                                    // 'да'. isPrevOsago is true only for a change whose stored
                                    // copy has an OSAGO series. Without it every old-side
                                    // parameter is null while the new side carries the current
                                    // values, so a policy added in a change shows up only as new.
                                    bool isPrevOsago = prevTempReg != null && prevTempReg.OsagoSerie != null;
                                    command = new SqlCommand("Zsp_Tech60", connection);
                                    AddParameter(command, "isMTPL", 1);
                                    if (prevTempReg == null)
                                    {
                                        // For a new record the series, number, start and end dates
                                        // and insurer name are NOT_NULL. The insurer address and
                                        // the use start date are optional.
                                        AddParameter(command, "serMTPL", CheckString(tempRegV.OsagoSerie, 60), ParamNull.NOT_NULL);
                                        AddParameter(command, "serMTPLnew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.OsagoSerie == tempRegV.OsagoSerie)
                                        {
                                            if (isPrevOsago)
                                                AddParameter(command, "serMTPL", CheckString(tempRegV.OsagoSerie, 60), ParamNull.NOT_NULL);
                                            else
                                                AddParameter(command, "serMTPL", null);
                                            AddParameter(command, "serMTPLnew", CheckString(tempRegV.OsagoSerie, 60), ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            if (isPrevOsago)
                                                AddParameter(command, "serMTPL", CheckString(prevTempReg.OsagoSerie, 60), ParamNull.NOT_NULL);
                                            else
                                                AddParameter(command, "serMTPL", null);
                                            AddParameter(command, "serMTPLnew", CheckString(tempRegV.OsagoSerie, 60), ParamNull.NOT_NULL);
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "numMTPL", CheckString(tempRegV.OsagoNumber, 60), ParamNull.NOT_NULL);
                                        AddParameter(command, "numMTPLnew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.OsagoNumber == tempRegV.OsagoNumber)
                                        {
                                            if (isPrevOsago)
                                                AddParameter(command, "numMTPL", CheckString(tempRegV.OsagoNumber, 60), ParamNull.NOT_NULL);
                                            else
                                                AddParameter(command, "numMTPL", null);
                                            AddParameter(command, "numMTPLnew", CheckString(tempRegV.OsagoNumber, 60), ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            if (isPrevOsago)
                                                AddParameter(command, "numMTPL", CheckString(prevTempReg.OsagoNumber, 60), ParamNull.NOT_NULL);
                                            else
                                                AddParameter(command, "numMTPL", null);
                                            AddParameter(command, "numMTPLnew", CheckString(tempRegV.OsagoNumber, 60), ParamNull.NOT_NULL);
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "dateBeg", SqlDbType.Date, CorrectDate(tempRegV.OsagoStartDate), ParamNull.NOT_NULL);
                                        AddParameter(command, "dateBegNew", null);
                                    }
                                    else
                                    {
                                        // The start date pair compares the raw dates and sends
                                        // them through CorrectDate, old side only when
                                        // isPrevOsago.
                                        if (prevTempReg.OsagoStartDate == tempRegV.OsagoStartDate)
                                        {
                                            if (isPrevOsago)
                                                AddParameter(command, "dateBeg", SqlDbType.Date, CorrectDate(tempRegV.OsagoStartDate), ParamNull.NOT_NULL);
                                            else
                                                AddParameter(command, "dateBeg", null);
                                            AddParameter(command, "dateBegNew", SqlDbType.Date, CorrectDate(tempRegV.OsagoStartDate), ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            if (isPrevOsago)
                                                AddParameter(command, "dateBeg", SqlDbType.Date, CorrectDate(prevTempReg.OsagoStartDate), ParamNull.NOT_NULL);
                                            else
                                                AddParameter(command, "dateBeg", null);
                                            AddParameter(command, "dateBegNew", SqlDbType.Date, CorrectDate(tempRegV.OsagoStartDate), ParamNull.NOT_NULL);
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "dateEnd", SqlDbType.Date, CorrectDate(tempRegV.OsagoEndDate), ParamNull.NOT_NULL);
                                        AddParameter(command, "dateEndNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.OsagoEndDate == tempRegV.OsagoEndDate)
                                        {
                                            if (isPrevOsago)
                                                AddParameter(command, "dateEnd", SqlDbType.Date, CorrectDate(tempRegV.OsagoEndDate), ParamNull.NOT_NULL);
                                            else
                                                AddParameter(command, "dateEnd", null);
                                            AddParameter(command, "dateEndNew", SqlDbType.Date, CorrectDate(tempRegV.OsagoEndDate), ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            if (isPrevOsago)
                                                AddParameter(command, "dateEnd", SqlDbType.Date, CorrectDate(prevTempReg.OsagoEndDate), ParamNull.NOT_NULL);
                                            else
                                                AddParameter(command, "dateEnd", null);
                                            AddParameter(command, "dateEndNew", SqlDbType.Date, CorrectDate(tempRegV.OsagoEndDate), ParamNull.NOT_NULL);
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        // The use start date repeats the policy start date on both
                                        // sides of the pair, without NOT_NULL.
                                        AddParameter(command, "dateUseBeg", SqlDbType.Date, CorrectDate(tempRegV.OsagoStartDate));
                                        AddParameter(command, "dateUseBegNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.OsagoStartDate == tempRegV.OsagoStartDate)
                                        {
                                            if (isPrevOsago)
                                                AddParameter(command, "dateUseBeg", SqlDbType.Date, CorrectDate(tempRegV.OsagoStartDate));
                                            else
                                                AddParameter(command, "dateUseBeg", null);
                                            AddParameter(command, "dateUseBegNew", SqlDbType.Date, CorrectDate(tempRegV.OsagoStartDate));
                                        }
                                        else
                                        {
                                            if (isPrevOsago)
                                                AddParameter(command, "dateUseBeg", SqlDbType.Date, CorrectDate(prevTempReg.OsagoStartDate));
                                            else
                                                AddParameter(command, "dateUseBeg", null);
                                            AddParameter(command, "dateUseBegNew", SqlDbType.Date, CorrectDate(tempRegV.OsagoStartDate));
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "company", CheckString(tempRegV.InsuranceCompanyName, 255), ParamNull.NOT_NULL);
                                        AddParameter(command, "companyNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.InsuranceCompanyName == tempRegV.InsuranceCompanyName)
                                        {
                                            if (isPrevOsago)
                                                AddParameter(command, "company", CheckString(tempRegV.InsuranceCompanyName, 255), ParamNull.NOT_NULL);
                                            else
                                                AddParameter(command, "company", null);
                                            AddParameter(command, "companyNew", CheckString(tempRegV.InsuranceCompanyName, 255), ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            if (isPrevOsago)
                                                AddParameter(command, "company", CheckString(prevTempReg.InsuranceCompanyName, 255), ParamNull.NOT_NULL);
                                            else
                                                AddParameter(command, "company", null);
                                            AddParameter(command, "companyNew", CheckString(tempRegV.InsuranceCompanyName, 255), ParamNull.NOT_NULL);
                                        }
                                    }
                                    if (prevTempReg == null)
                                    {
                                        AddParameter(command, "adress", CheckString(tempRegV.InsuranceCompanyAddress, 255));
                                        AddParameter(command, "adressNew", null);
                                    }
                                    else
                                    {
                                        if (prevTempReg.InsuranceCompanyAddress == tempRegV.InsuranceCompanyAddress)
                                        {
                                            if (isPrevOsago)
                                                AddParameter(command, "adress", CheckString(tempRegV.InsuranceCompanyAddress, 255));
                                            else
                                                AddParameter(command, "adress", null);
                                            AddParameter(command, "adressNew", CheckString(tempRegV.InsuranceCompanyAddress, 255));
                                        }
                                        else
                                        {
                                            if (isPrevOsago)
                                                AddParameter(command, "adress", CheckString(prevTempReg.InsuranceCompanyAddress, 255));
                                            else
                                                AddParameter(command, "adress", null);
                                            AddParameter(command, "adressNew", CheckString(tempRegV.InsuranceCompanyAddress, 255));
                                        }
                                    }
                                    // The comment and the use end dates are always null.
                                    AddParameter(command, "comment", null);
                                    AddParameter(command, "commentNew", null);
                                    AddParameter(command, "dateUseEnd", null);
                                    AddParameter(command, "dateUseEndNew", null);
                                    ExecCommand(command, guid, num_Doc);

                                    // Block 61 is sent with the same fixed name, series, number
                                    // and isNew 0 for every policy, whatever the record holds.
                                    command = new SqlCommand("Zsp_Tech61", connection);
                                    AddParameter(command, "FioUd", CheckString("Не указано", 255));
                                    AddParameter(command, "serUd", CheckString("АА", 40));
                                    AddParameter(command, "numUd", CheckString("000000", 40));
                                    AddParameter(command, "isNew", 0);
                                    ExecCommand(command, guid, num_Doc);
                                }

                                // Block 21 sends the approval document fields as null and the PSM
                                // fields as empty strings. For a change the *new PSM fields are
                                // empty strings too; for a new record they are null.
                                command = new SqlCommand("Zsp_Tech21", connection);
                                AddParameter(command, "specNotes", null);
                                AddParameter(command, "typeDocAprv", null);
                                AddParameter(command, "numDocAprv", null);
                                AddParameter(command, "OrgDocAprv", null);
                                AddParameter(command, "dateDocAprv", SqlDbType.Date, null);
                                AddParameter(command, "symCountry", "");
                                AddParameter(command, "serPSM", "");
                                if (prevTempReg != null)
                                    AddParameter(command, "serPSMnew", "");
                                else
                                    AddParameter(command, "serPSMnew", null);
                                AddParameter(command, "numPSM", "");
                                if (prevTempReg != null)
                                    AddParameter(command, "numPSMnew", "");
                                else
                                    AddParameter(command, "numPSMnew", null);
                                AddParameter(command, "orgIssuePSM", "");
                                if (prevTempReg != null)
                                    AddParameter(command, "orgIssuePSMnew", "");
                                else
                                    AddParameter(command, "orgIssuePSMnew", null);
                                // dateIssuePSM always gets a null value with ParamNull.NOT_NULL.
                                // dateIssuePSMnew gets NOT_NULL only for a change.
                                AddParameter(command, "dateIssuePSM", SqlDbType.Date, null, ParamNull.NOT_NULL);
                                if (prevTempReg != null)
                                    AddParameter(command, "dateIssuePSMnew", SqlDbType.Date, null, ParamNull.NOT_NULL);
                                else
                                    AddParameter(command, "dateIssuePSMnew", SqlDbType.Date, null);
                                AddParameter(command, "isOldReturn", SqlDbType.Decimal, 0);
                                AddParameter(command, "isCheft", SqlDbType.Decimal, 0);
                                AddParameter(command, "isNewIssue", SqlDbType.Decimal, 0);
                                AddParameter(command, "isDublicate", SqlDbType.Decimal, 0);
                                AddParameter(command, "foundNewIssue", null);
                                ExecCommand(command, guid, num_Doc);

                                // Block 24 sends every limitation flag as 0 and all related dates
                                // and organisations as null.
                                command = new SqlCommand("Zsp_Tech24", connection);
                                AddParameter(command, "dateExpBeg", null);
                                AddParameter(command, "dateExpEnd", null);
                                AddParameter(command, "isLimDisp", 0);
                                AddParameter(command, "dateDispBeg", null);
                                AddParameter(command, "dateDispEnd", null);
                                AddParameter(command, "isLimTO", 0);
                                AddParameter(command, "dateTOBeg", null);
                                AddParameter(command, "dateTOEnd", null);
                                AddParameter(command, "isLimRegAction", 0);
                                AddParameter(command, "dateRegActBeg", null);
                                AddParameter(command, "dateRegActEnd", null);
                                AddParameter(command, "isSeq", 0);
                                AddParameter(command, "dateSeqBeg", null);
                                AddParameter(command, "dateSeqEnd", null);
                                AddParameter(command, "orgSeq", null);
                                AddParameter(command, "orgLimDisp", null);
                                AddParameter(command, "orgLimTO", null);
                                AddParameter(command, "orgLimRegAct", null);
                                ExecCommand(command, guid, num_Doc);

                                // Counted only after the last block succeeded, so a record that
                                // fails midway is not included.
                                tempRegSentCount++;
                                if (!onlyForCheck)
                                {
                                    // In a real export the local copy is saved with both stored
                                    // rows, the split document values, the row number and the
                                    // session Guid. false marks a successful send.
                                    SaveTempReg(unitOfWork, prevTempReg, tempRegV, num_Doc, s_doc, n_doc, loaded, false, guid, currentTempReg);
                                    // In fromExpert mode pending changes are flushed and the unit
                                    // of work replaced when loaded is a multiple of 100. The test
                                    // runs only after a sent record, so a skipped row at such a
                                    // count causes no flush.
                                    if (fromExpert && loaded % 100 == 0)
                                    {
                                        unitOfWork.SaveChangesWithoutCheck();
                                        unitOfWork.Dispose();
                                        unitOfWork = new UnitOfWorkPlatform(6000);
                                    }
                                }
                                // This runs in check mode too. After every sent record it reports
                                // the row's UpdateTimestamp, the TempReg table and the new flag
                                // for this session.
                                UpdateAndCheckCount(connection, guid, tempRegV.UpdateTimestamp, UsmtTable.TempReg, @new);
                            }
                            catch (Exception e)
                            {
                                // In a real export a USMTWriteException still saves the local
                                // copy, flagged as failed with the full message, before the error
                                // is passed to ThrowError. Other exceptions are not saved.
                                if (!onlyForCheck && e is USMTWriteException)
                                {
                                    SaveTempReg(unitOfWork, prevTempReg, tempRegV, num_Doc, s_doc, n_doc, loaded, true, guid, currentTempReg, ExceptionHelper.GetFullMessage(e));
                                }
                                if (tempRegV != null)
                                {
                                    // The message names the record by IssuedGrz rather than by
                                    // num_Doc, and carries the full exception chain.
                                    ThrowError(String.Format("Ошибка при записи врем. регистрации №{0}; {1}", tempRegV.IssuedGrz, ExceptionHelper.GetFullMessage(e)), e);
                                }
                                else
                                {
                                    ThrowError(String.Empty, e);
                                }
                            }
                        }
                        // At the end of a page the pending local changes are saved, even when
                        // nothing was sent.
                        unitOfWork.SaveChangesWithoutCheck();
                        // A page that sent at least one record closes its session. A page where
                        // every row was skipped calls CountTimestamp instead.
                        if (guid != Guid.Empty)
                        {
                            CloseSession(connection, guid);
                        }
                        else
                        {
                            CountTimestamp();
                        }
                    }
                }
                // Disposes the last unit of work of the batch. The next batch creates its own
                // before its select.
                unitOfWork.Dispose();
                // Only fromExpert mode reads more than one batch. Otherwise the loop ends here
                // whatever the batch size was.
                if (!fromExpert)
                    break;
            }
            // Logged after a normal end of the batch loop. The early returns above skip it and log
            // their own lines instead.
            printLog("Конец выгрузки данных \"ВРЕМ. РЕГИСТРАЦИЯ\"");
        }
    }
}
