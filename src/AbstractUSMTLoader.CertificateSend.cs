/*
 * Uploads certificate records through a chain of stored procedures on the given SqlConnection,
 * with at most one session per package of records, and records each send locally. When not in
 * onlyForCheck mode it first calls UpdateUSMTCertificate and UpdateUSMTCertificateTemp once for
 * each distinct session of the still-unconfirmed rows. It stops if either kind of certificate is
 * still unconfirmed afterwards, and it also stops while certificate deletions are pending. Rows
 * are then read in pages of selectSize and split into packages of packageSize. Each row is
 * compared with its last stored copy: unchanged rows are skipped, and the others are sent either
 * as new or as old/new value pairs. Each sent row goes through Zsp_GeneralDocData, Zsp_pers21,
 * Zsp_pers22, Zsp_pers25, Zsp_pers27, Zsp_pers27arr and Zsp_pers126 in that order, then
 * SaveCetificate and UpdateAndCheckCount, and a package ends with CloseSession, or with
 * DeleteSession if anything throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Xml;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using Newtonsoft.Json;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract partial class AbstractUSMTLoader
    {
		/// <summary>
		/// Depends on instance state that this method only reads or updates: selectSize,
		/// packageSize, PagesInSelect, loadOld, fromExpert, onlyForCheck, recordLogging,
		/// startTimestampUdos, countCertificateDelete and _totalstop. It raises
		/// maxSendedTimestampUdos for skipped rows. The beginDate/endDate range, together with
		/// startTimestampUdos, is passed unchanged to both the count query and the page query, so
		/// the total and the pages cover the same rows.
		/// </summary>
		private void SendDataToUSMTCertificate(SqlConnection connection, DateTime beginDate, DateTime? endDate, out int certificateSentCount)
        {
            // Set before any early return, so a caller sees -1 whenever sending never started: a
            // status-check error, unconfirmed sessions, pending deletions or no matching rows. It
            // only becomes 0 or more once the send loop begins.
            certificateSentCount = -1;

            // Status refresh runs only when sends are also recorded locally; in onlyForCheck mode
            // the method goes straight to the deletion gate and the send loop.
            if (!onlyForCheck)
            {
                //Проверка статусов загрузок в МСХ
                _worker.ReportProgress(0, new USMTLoaderState() { caption = "УДОСТОВЕРЕНИЯ. Проверка обработки статусов в МСХ." });
                printLog("Загрузка статусов обработки в МСХ по удостоверениям.");
                // Rows already sent whose processing status is not yet confirmed; when there are
                // none, the whole certificate status step is skipped.
                var unconfirmedCertificates = new FederalReportDAO(new UnitOfWorkPlatform(6000)).UsmtReportFederalUnconfirmedCertificates();
                if (unconfirmedCertificates.Count > 0)
                {
                    try
                    {
                        // GroupBy followed by First keeps one row per Session_Id, so each session
                        // is updated once however many records it carried; for example, five rows
                        // spread over two sessions give two update calls.
                        var sessionsList = unconfirmedCertificates.GroupBy(x => x.Session_Id).Select(x => x.First()).Select(x => x.Session_Id).ToList();

                        printLog("Обновление статусов обработки в МСХ");
                        foreach (var session in sessionsList)
                        {
                            var sessionGuid = session.Value;

                            // Each session update gets its own short-lived unit of work, disposed
                            // as soon as that session is done, so one session's changes never sit
                            // in the same context as the next.
                            using (var uow = new UnitOfWorkPlatform())
                            {
                                UpdateUSMTCertificate(uow, connection, sessionGuid);
                            }
                        }
                        // Re-queries after all updates. If anything is still unconfirmed, the
                        // upload ends here, so a new send never starts while earlier certificate
                        // sessions are outstanding.
                        if (new FederalReportDAO(new UnitOfWorkPlatform(6000)).UsmtReportFederalUnconfirmedCertificates().Count > 0)
                        {
                            printLog("По удостоверениям имеются необработанные в МСХ записи. Выгрузка будет продолжена после обработки записей в МСХ.");
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure from the first query through the updates is only logged and
                        // ends the method, with certificateSentCount still -1.
                        printLog("При проверке статусов обработки в МСХ произошла ошибка: " + ExceptionHelper.GetFullMessage(e));
                        return;
                    }
                }

                // The same check for temporary certificates, reached only once the permanent
                // certificates have passed; either set being unconfirmed blocks sending.
                _worker.ReportProgress(0, new USMTLoaderState() { caption = "ВРЕМЕННЫЕ УДОСТОВЕРЕНИЯ. Проверка обработки статусов в МСХ." });
                printLog("Загрузка статусов обработки в МСХ по временным удостоверениям.");
                var unconfirmedTempCertificates = new FederalReportDAO(new UnitOfWorkPlatform(6000)).UsmtReportFederalUnconfirmedTempCertificates();
                if (unconfirmedTempCertificates.Count > 0)
                {
                    try
                    {
                        // The same one-row-per-session reduction, here over the temporary
                        // certificate rows.
                        var sessionsList = unconfirmedTempCertificates.GroupBy(x => x.Session_Id).Select(x => x.First()).Select(x => x.Session_Id).ToList();

                        printLog("Обновление статусов обработки в МСХ");
                        foreach (var session in sessionsList)
                        {
                            var sessionGuid = session.Value;

                            using (var uow = new UnitOfWorkPlatform())
                            {
                                // Temporary certificate sessions go through
                                // UpdateUSMTCertificateTemp instead of UpdateUSMTCertificate;
                                // otherwise this block mirrors the one above.
                                UpdateUSMTCertificateTemp(uow, connection, sessionGuid);
                            }
                        }
                        // A still-unconfirmed temporary certificate also stops the whole upload
                        // before any certificate is sent.
                        if (new FederalReportDAO(new UnitOfWorkPlatform(6000)).UsmtReportFederalUnconfirmedTempCertificates().Count > 0)
                        {
                            printLog("По временным удостоверениям имеются необработанные в МСХ записи. Выгрузка будет продолжена после обработки записей в МСХ.");
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        printLog("При проверке статусов обработки в МСХ произошла ошибка: " + ExceptionHelper.GetFullMessage(e));
                        return;
                    }
                }
            }

            //отправка
            var unitOfWorkGlobal = new UnitOfWorkPlatform();
            // The USMTRecordDeletion option value is compared with USMTNameLastUploadConst.Loader.
            // This method writes Loader into it just before sending, so the value changes how the
            // next run's gate below is evaluated.
            var uploadOption = new PlatformRegionOptionDAO(unitOfWorkGlobal).Get((long)PlatformRegionOptions.USMTRecordDeletion);
            //проверим что нет необработанных в МСХ удаленных записей
            if ((uploadOption.ValueData != USMTNameLastUploadConst.Loader && new PlatformUSMTDeletedRecordsViewDAO(new UnitOfWorkPlatform()).CountCerteficateDeleteInProcessing() == 0) || (uploadOption.ValueData == USMTNameLastUploadConst.Loader && countCertificateDelete == 0))
            {
                printLog(@"Начало выгрузки данных ""УДОСТОВЕРЕНИЯ""");
                printLog($"Выгрузка производится пакетами по {selectSize} записей.");

                _worker.ReportProgress(0,
                    new USMTLoaderState {caption = @"УДОСТОВЕРЕНИЯ. Запрос количества данных из базы"});

                // The command variable is reused for every stored procedure call of every record;
                // each call replaces it with a new SqlCommand on the same connection.
                SqlCommand command = null;
                //запрашиваем количество записей в базе, попадающих в диапазон дат
                var total = new FederalReportDAO(new UnitOfWorkPlatform(6000))
                    .UsmtReportFederalCertificateCount(beginDate, endDate, startTimestampUdos);

                //если записей не найдено, выходим
                var iterR = 0;
                // total uses the same filter as the page query and serves only this empty check
                // and the progress percentages. With no rows the method returns before the option
                // is written, so certificateSentCount stays -1.
                if (total == 0)
                {
                    printLog(@"Конец выгрузки данных ""УДОСТОВЕРЕНИЯ"" (нет новых записей)");
                    return;
                }

                try
                {
                    // Writing Loader here switches the next run's deletion gate to
                    // countCertificateDelete. A failure to save it is logged, and the upload
                    // continues anyway.
                    uploadOption.ValueData = USMTNameLastUploadConst.Loader;
                    unitOfWorkGlobal.SaveChanges();
                }
                catch (Exception ex)
                {
                    printLog($"Не удалось записать в опции признак выгрузки. {ExceptionHelper.GetFullMessage(ex)}");
                }

                // The caption is interpolated with the constant 0, so for a total of 350 the first
                // progress text reads 0 of 350.
                _worker.ReportProgress(0,
                    new USMTLoaderState
                    {
                        caption = $"УДОСТОВЕРЕНИЯ. Загружено {0} из {total}"
                    });

                // beginPosition is the row offset of the next page and advances by selectSize on
                // each pass. endCapablity starts equal to selectSize so that the loop body runs at
                // least once.
                var beginPosition = 0;
                var endCapablity = selectSize;

                // From here on the count is 0 or more. It grows by one per record actually passed
                // through the stored procedures; skipped unchanged rows are not counted.
                certificateSentCount = 0;
                // The loop continues only while the last page came back full. With fromExpert and
                // a selectSize of 1000, 2500 matching rows give pages of 1000, 1000 and 500, and
                // the short page ends the loop. Without fromExpert, the break at the bottom ends
                // it after the first page anyway.
                while (endCapablity == selectSize)
                {
                    printLog(
                        $"УДОСТОВЕРЕНИЯ. Запрос пакета №{beginPosition / selectSize + 1} - {selectSize} записей из базы");
                    List<UsmtFederalCertificateView> certificateViewList = null;

                    //формируем запрос для получения объектов из базы
                    var unitOfWork = new UnitOfWorkPlatform(6000);
                    // Fetches at most selectSize rows starting at beginPosition. The unit of work
                    // used for this query is disposed when the first package starts, and every
                    // package then gets its own unit of work.
                    certificateViewList = new FederalReportDAO(unitOfWork)
                        .UsmtReportFederalCertificate(beginDate, endDate, selectSize, startTimestampUdos, beginPosition);
                    //выполняем запрос и в цикле по результатам выполняем выгрузку
                    beginPosition += selectSize;

                    // A selectSize of exactly 50 forces endCapablity to 0, so the loop ends after
                    // this page whatever it returned. Any other size keeps looping while pages
                    // come back full.
                    if (selectSize == 50)
                    {
                        endCapablity = 0;
                    }
                    else
                    {
                        endCapablity = certificateViewList.Count;
                    }
                    // An empty page sends nothing, and its count of 0 in endCapablity ends the
                    // outer loop.
                    if (certificateViewList.Count > 0)
                    {
                        // innnerSelectSize holds how many rows the previous package read,
                        // unchanged skipped rows included, so they can be cut off the front of the
                        // list before the next package starts.
                        var innnerSelectSize = 0;
                        // Splits the page into at most PagesInSelect packages, each with at most
                        // packageSize sent records. Example: with packageSize 100 and 250 rows
                        // that all changed, the packages take rows 1-100, 101-200 and 201-250, and
                        // then the list is empty and the loop breaks. Rows still in the list after
                        // PagesInSelect packages are not handled in this pass.
                        for (int pageCount = 0; pageCount < PagesInSelect; pageCount++)
                        {
                            // Each package works in a fresh unit of work, so entities tracked and
                            // changes pending from the previous package do not carry over into
                            // this one.
                            unitOfWork.Dispose();
                            unitOfWork = new UnitOfWorkPlatform(6000);
                            if (innnerSelectSize > 0)
                            {
                                // RemoveRange drops exactly the rows the previous package read.
                                // The row that hit the package-full check was not counted, so it
                                // becomes the first row of this package.
                                certificateViewList.RemoveRange(0, innnerSelectSize);
                            }
                            if (certificateViewList.Count == 0)
                            {
                                break;
                            }
                            innnerSelectSize = 0;
                            // Per-package state. numPackage counts records sent in this package.
                            // numSession stays Guid.Empty until the first record that must be sent
                            // opens a session, and num_Doc and the two record references are
                            // refilled for every row.
                            var numPackage = 0;
                            var numSession = Guid.Empty;
                            var num_Doc = -1L;
                            USMTReportFederalCertificateSet recordOldFix = null;
                            USMTReportFederalCertificateSet recordOld = null;
                            try
                            {
                                //в цикле по результатам
                                foreach (var certificateView in certificateViewList)
                                {
                                    string serie = string.Empty,
                                           number = string.Empty;

                                    // Checked before the row is counted. When packageSize records
                                    // have been sent, the current row stays in the list for the
                                    // next package. Skipped rows do not raise numPackage, so a
                                    // package can read more than packageSize rows.
                                    if (numPackage == packageSize)
                                    {
                                        break;
                                    }
                                    innnerSelectSize += 1;

                                    // _totalstop ends the whole method at once from inside the
                                    // record loop, leaving the count reached so far in
                                    // certificateSentCount.
                                    if (_totalstop)
                                    {
                                        return;
                                    }

                                    try
                                    {
                                        // iterR counts every row read on every page, skipped ones
                                        // included, so the percentage reflects rows examined. For
                                        // example, iterR 37 of total 200 reports 18 through
                                        // integer division.
                                        iterR++;
                                        _worker.ReportProgress(
                                            iterR * 100 / total,
                                            new USMTLoaderState
                                            {
                                                caption = $"УДОСТОВЕРЕНИЯ. Загружено {iterR} из {total}"
                                            });

                                        // num_Doc is the key under which the record is stored
                                        // locally and the numDoc sent to Zsp_GeneralDocData. The 4
                                        // passed here matches the typeBlock value sent there.
                                        num_Doc = GetTypeId(certificateView.Id, 4);

                                        // With loadOld, both the stored certificate and the stored
                                        // temporary certificate with this key are loaded. The
                                        // certificate is brought up to whichever of the two was
                                        // sent more recently before it serves as the previous
                                        // state.
                                        if (loadOld)
                                        {
                                            recordOld = unitOfWork.DbSet<USMTReportFederalCertificateSet>().FirstOrDefault(x => x.Id == num_Doc);
                                            var recordTempOld = unitOfWork.DbSet<USMTReportFederalTempCertificateSet>().FirstOrDefault(x => x.Id == num_Doc);
                                            if (recordOld != null && recordTempOld != null)
                                            {
                                                // When both records have a last successful transfer
                                                // date, those dates decide; when either lacks one,
                                                // UsmtExportDate decides instead. In both cases the
                                                // temporary copy is applied only when it is strictly
                                                // newer.
                                                if (recordOld.LastSuccessfulTransferDate != null && recordTempOld.LastSuccessfulTransferDate != null)
                                                {
                                                    if (recordOld.LastSuccessfulTransferDate < recordTempOld.LastSuccessfulTransferDate)
                                                    {
                                                        UpdateCertificateFromTempCertificate(recordTempOld, recordOld);
                                                    }
                                                }
                                                else
                                                {
                                                    if (recordOld.UsmtExportDate < recordTempOld.UsmtExportDate)
                                                    {
                                                        UpdateCertificateFromTempCertificate(recordTempOld, recordOld);
                                                    }
                                                }
                                            }
                                            else if (recordOld == null && recordTempOld != null)
                                            {
                                                // A temporary certificate with no certificate
                                                // counterpart gives rise to a new certificate
                                                // entity. It is added to this package's unit of work
                                                // before being filled, so the package-end save
                                                // includes it, and the row is then treated as a
                                                // change against the temporary data.
                                                recordOld = new USMTReportFederalCertificateSet();
                                                unitOfWork.DbSet<USMTReportFederalCertificateSet>().Add(recordOld);
                                                UpdateCertificateFromTempCertificate(recordTempOld, recordOld);
                                            }
                                        }
                                        else
                                        {
                                            // Without loadOld every row counts as new: recordOld
                                            // stays null, no comparison or skip happens, and every
                                            // field is sent without an old value.
                                            recordOld = null;
                                        }

                                        // recordOldFix keeps the stored copy as loaded, before the
                                        // checks below may clear recordOld. It is what the
                                        // equality check and SaveCetificate receive.
                                        recordOldFix = recordOld;

                                        //Если статус 4 и был признак новая запись, отправляем как новую
                                        if (recordOld != null && recordOld.RecordEditType == USMTRecordEditType.New && recordOld.ConfirmStatus == USMT_CONFIRM_STATUS.ERROR)
                                        {
                                            recordOld = null;
                                        }

                                        // newReport selects typeDoc 0 or 1 in Zsp_GeneralDocData,
                                        // is shown in the per-record log and is passed to
                                        // UpdateAndCheckCount.
                                        var newReport = recordOld == null;
                                        //Для изменённых записей проверим, не удалены ли они после последней отправки - тогда отправляем как новые
                                        if (!newReport)
                                        {
                                            // A separate unit of work is used so that marking the
                                            // deletion entry as resolved is saved on its own,
                                            // independently of the package's save.
                                            var unitOfWorkTest = new UnitOfWorkPlatform(6000);
                                            var deletedRecord = unitOfWorkTest.DbSet<USMTDeletedRecords>().FirstOrDefault(x => x.NumDocRegional == num_Doc);
                                            // A change turns into a new send only if the record
                                            // was deleted after its last successful transfer, and
                                            // both dates must be present. The deletion entry is
                                            // then marked Resolved. A failure saving that status
                                            // is logged, and the record is still sent as new.
                                            if (deletedRecord != null && deletedRecord.DeletionDate != null && recordOld.LastSuccessfulTransferDate != null && deletedRecord.DeletionDate > recordOld.LastSuccessfulTransferDate)
                                            {
                                                newReport = true;
                                                recordOld = null;
                                                try
                                                {
                                                    deletedRecord.Status = (int)StatusUSMTDeleted.Resolved;
                                                    unitOfWorkTest.SaveChanges();
                                                }
                                                catch (Exception e)
                                                {
                                                    printLog($"Ошибка при сохранении статуса в базу у удаленной записи {num_Doc} - {ExceptionHelper.GetFullMessage(e)}");
                                                }

                                            }
                                        }

                                        // Only for rows that have a previous state: the identity
                                        // document fields are normalized the same way the send
                                        // step does it. This lets the equality check compare like
                                        // with like and lets an unchanged record be skipped before
                                        // any session opens.
                                        if (recordOld != null)
                                        {
                                            // Type code 21 with at least five non-space characters
                                            // is split by position. Spaces are removed, the first
                                            // four characters become serie and the rest number; 12
                                            // 34 567890 gives 1234 and 567890. The view's document
                                            // number is rewritten in place.
                                            if (!string.IsNullOrWhiteSpace(certificateView.IdentityDocumentNumber) && certificateView.IdentityDocumentTypeCode == 21 && certificateView.IdentityDocumentNumber.Replace(" ", "").Length >= 5)
                                            {
                                                certificateView.IdentityDocumentNumber = certificateView.IdentityDocumentNumber.Replace(" ", "");
                                                serie = certificateView.IdentityDocumentNumber.Substring(0, 4);
                                                number = certificateView.IdentityDocumentNumber.Substring(4);
                                            }
                                            else if (!string.IsNullOrWhiteSpace(certificateView.IdentityDocumentNumber))
                                            {
                                                
                                                // Any other number is trimmed, and runs of spaces
                                                // are shrunk by two halving passes, so up to four
                                                // spaces become one. The result is then split on
                                                // single spaces; the view is rewritten in place here
                                                // too.
                                                certificateView.IdentityDocumentNumber =
                                                    certificateView.IdentityDocumentNumber.Trim();
                                                
                                                certificateView.IdentityDocumentNumber =
                                                    certificateView.IdentityDocumentNumber.Replace("  ", " ");
                                                certificateView.IdentityDocumentNumber =
                                                    certificateView.IdentityDocumentNumber.Replace("  ", " ");
                                                var componenets = System.Text.RegularExpressions.Regex.Split(certificateView.IdentityDocumentNumber, " ");
                                                // With more than one part, the first part is the
                                                // serie and the remainder with spaces removed is the
                                                // number, so AB 123 456 gives AB and 123456. A
                                                // single part leaves serie empty and uses the whole
                                                // text as the number.
                                                if (componenets.Length > 1)
                                                {
                                                    serie = componenets[0].Trim();
                                                    number = certificateView.IdentityDocumentNumber.Remove(0, serie.Length).Trim().Replace(" ", "");
                                                }
                                                else
                                                {
                                                    serie = string.Empty;
                                                    number = certificateView.IdentityDocumentNumber.Replace(" ", "");
                                                }
                                            }

                                            // A missing issue date is replaced in the view itself
                                            // with DateHelper.TaltatorBeginDate, so the
                                            // comparison, the send and the local save all see the
                                            // same value.
                                            if (certificateView.IdentityDocumentIssueDate == null)
                                            {
                                                certificateView.IdentityDocumentIssueDate = DateHelper.TaltatorBeginDate;
                                            }

                                            // The end date is the corrected operation date plus
                                            // ten years, so an operation on a given day ends on
                                            // the same day ten years later. OperationDate and
                                            // CorrectDate's result are both unwrapped with .Value
                                            // here.
                                            certificateView.EndDate = CorrectDate(certificateView.OperationDate.Value.Date).Value.AddYears(10);

                                            try
                                            {
                                                // The record is skipped when the stored copy was not
                                                // rejected and equals a certificate built from the
                                                // current view and the serie and number just
                                                // derived, with CreatedFromTempCertificate ignored.
                                                // A skipped row still raises maxSendedTimestampUdos
                                                // to its UpdateTimestamp when that is higher, but it
                                                // opens no session and is not counted as sent.
                                                if (recordOldFix.ConfirmStatus != USMT_CONFIRM_STATUS.ERROR && UsmtObjectsEqual(recordOldFix, CreateCertificateFromView(certificateView, serie, number), new[] { "CreatedFromTempCertificate" }))
                                                {
                                                    //отправлять не нужно, перескакиваем на следующую запись
                                                    if (!maxSendedTimestampUdos.HasValue || maxSendedTimestampUdos < certificateView.UpdateTimestamp)
                                                    {
                                                        maxSendedTimestampUdos = certificateView.UpdateTimestamp;
                                                    }
                                                    continue;
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                // A comparison failure resets the count to -1 and is
                                                // rethrown as an ApplicationException into this
                                                // record's catch below. That catch does not treat it
                                                // as a USMTWriteException, so nothing is saved
                                                // locally for the record.
                                                certificateSentCount = -1;
                                                throw new ApplicationException("Возникла ошибка при сравнении объектов: " + ExceptionHelper.GetFullMessage(e));
                                            }
                                        }

                                        //если собираем порцию, открываем сессию
                                        if (numPackage == 0)
                                        {
                                            // The session opens lazily, on the first record in the
                                            // package that actually has to be sent, and every
                                            // later record of the package shares it.
                                            numSession = OpenSession(connection);
                                        }

                                        //если включено логгирование, пишем по каждой записи
                                        if (recordLogging)
                                        {
                                            printLog($"{iterR}. Удостоверение №{num_Doc} - {(newReport ? "новая" : "изменение")}");
                                        }

                                        // numPackage counts only sent records, and it is the value
                                        // the package-full check compares with packageSize.
                                        numPackage += 1;

                                        #region Zsp_GeneralDocData

                                        //записываем в таблицу общую информацию по всем удостоверениям
                                        command = new SqlCommand(@"Zsp_GeneralDocData", connection);
                                        // The header call opens each record's set of procedure
                                        // calls. Unlike the calls after it, it runs through
                                        // ExecCommandBase with -1 instead of ExecCommand with
                                        // num_Doc.
                                        AddParameter(command, "numSession", SqlDbType.UniqueIdentifier, numSession);
                                        AddParameter(command, "numDoc", SqlDbType.Decimal, num_Doc);
                                        AddParameter(command, "typeBlock", SqlDbType.Decimal,
                                            4);
                                        // The region number is formatted to at least two digits,
                                        // so 5 is sent as 05.
                                        AddParameter(command, "numRegion",
                                            $"{GetRegionInt((int)Current.RegionCode):00}");
                                        // The date and time sent are read from the local clock
                                        // when the record is sent, not taken from the record.
                                        AddParameter(command, "dateDoc", SqlDbType.Date, DateTime.Now.Date);
                                        AddParameter(command, "timeDoc", SqlDbType.Time, DateTime.Now.TimeOfDay);
                                        // typeDoc is 0 when newReport is true and 1 for a change.
                                        AddParameter(command, "typeDoc", SqlDbType.Decimal,
                                            newReport ? 0 : 1);
                                        AddParameter(command, "operatorName", CheckString(Current.Inspector.FullName, 255));
                                        ExecCommandBase(command, numSession, -1);

                                        #endregion Zsp_GeneralDocData

                                        #region Zsp_pers21

                                        //записываем персональные данные в удостоверении
                                        command = new SqlCommand(@"Zsp_pers21", connection);
                                        // The old/new pairing used throughout works in three
                                        // cases. A new record sends its value with the New
                                        // parameter null. An unchanged field sends the current
                                        // value in both. A changed field sends the stored value
                                        // first and the current one as New, so a surname stored as
                                        // A and now B gives lastName A and lastNameNew B.
                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "lastName", CheckString(certificateView.Surname, 255), ParamNull.NOT_NULL);
                                            AddParameter(command, "lastNameNew", null);
                                        }
                                        else if (recordOld.Surname == certificateView.Surname)
                                        {
                                            AddParameter(command, "lastName", CheckString(certificateView.Surname, 255), ParamNull.NOT_NULL);
                                            AddParameter(command, "lastNameNew", CheckString(certificateView.Surname, 255), ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            AddParameter(command, "lastName", CheckString(recordOld.Surname, 255), ParamNull.NOT_NULL);
                                            AddParameter(command, "lastNameNew", CheckString(certificateView.Surname, 255), ParamNull.NOT_NULL);
                                        }
                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "firstName", CheckString(certificateView.Firstname, 255), ParamNull.NOT_NULL);
                                            AddParameter(command, "firstNameNew", null);
                                        }
                                        else if (recordOld.Firstname == certificateView.Firstname)
                                        {
                                            AddParameter(command, "firstName", CheckString(certificateView.Firstname, 255), ParamNull.NOT_NULL);
                                            AddParameter(command, "firstNameNew", CheckString(certificateView.Firstname, 255), ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            AddParameter(command, "firstName", CheckString(recordOld.Firstname, 255), ParamNull.NOT_NULL);
                                            AddParameter(command, "firstNameNew", CheckString(certificateView.Firstname, 255), ParamNull.NOT_NULL);
                                        }
                                        // The middle name uses the same pairing, but without
                                        // ParamNull.NOT_NULL, unlike the last and first names.
                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "midName", CheckString(certificateView.Middlename, 255));
                                            AddParameter(command, "midNameNew", null);
                                        }
                                        else if (recordOld.Middlename == certificateView.Middlename)
                                        {
                                            AddParameter(command, "midName", CheckString(certificateView.Middlename, 255));
                                            AddParameter(command, "midNameNew", CheckString(certificateView.Middlename, 255));
                                        }
                                        else
                                        {
                                            AddParameter(command, "midName", CheckString(recordOld.Middlename, 255));
                                            AddParameter(command, "midNameNew", CheckString(certificateView.Middlename, 255));
                                        }
                                        // Birth data, the live address and the INN are sent as
                                        // current values only, with no old/new pair; snils is
                                        // always null.
                                        AddParameter(command, "birthday", SqlDbType.Date, certificateView.BirthDate, ParamNull.NOT_NULL);
                                        AddParameter(command, "birthplace", CheckString(certificateView.BirthPlace, 255), ParamNull.NOT_NULL);
                                        AddParameter(command, "addressLive", CheckString(certificateView.Address, 255), ParamNull.NOT_NULL);
                                        AddParameter(command, "inn", CheckString(certificateView.Inn, 12));
                                        AddParameter(command, "snils", null);
                                        
                                        // Так как в ЦСМ есть баг (выяснилось 19.05.16, по классификаторам), что 
                                        // неправильном образом устанавливают статус выгрузки, если в адресе прописки указан
                                        // "НЕТ АДРЕС", то отправляем такую же запись в адрес регистрации и фактического проживания

                                        if (recordOld == null)
                                        {
                                            // addressReg is paired on the same Address field that
                                            // addressLive sends, so a changed address appears as
                                            // an old/new pair only here.
                                            AddParameter(command, "addressReg", CheckString(certificateView.Address, 255));
                                            AddParameter(command, "addressRegNew", null);
                                        }
                                        else if (recordOld.Address == certificateView.Address)
                                        {
                                            AddParameter(command, "addressReg", CheckString(certificateView.Address, 255));
                                            AddParameter(command, "addressRegNew", CheckString(certificateView.Address, 255));
                                        }
                                        else
                                        {
                                            AddParameter(command, "addressReg", CheckString(recordOld.Address, 255));
                                            AddParameter(command, "addressRegNew", CheckString(certificateView.Address, 255));
                                        }
                                        
                                        // These address parts are sent as current values through
                                        // CheckString with a limit of 60. codeKladr, codeKladrNew
                                        // and territory are always null.
                                        AddParameter(command, "subject", CheckString(certificateView.Region, 60));
                                        AddParameter(command, "area", CheckString(certificateView.RegionDistrict, 60));
                                        AddParameter(command, "street", CheckString(certificateView.Street, 60));
                                        AddParameter(command, "codeKladr", null);
                                        AddParameter(command, "codeKladrNew", null);
                                        AddParameter(command, "territory", null);
                                        // A sex value of Ж maps to the female label; anything
                                        // else, null included, maps to the male label.
                                        AddParameter(command, "sex", certificateView.Sex == "Ж" ? "Женский" : "Мужской");
                                        // A missing citizenship code becomes 0 before it is
                                        // converted to text for GetCitizenshipCert.
                                        AddParameter(command, "citizen", GetCitizenshipCert(certificateView.CitizenshipCode.GetValueOrDefault().ToString()));
                                        ExecCommand(command, numSession, num_Doc);

                                        #endregion Zsp_pers21

                                        #region Zsp_pers22

                                        command = new SqlCommand(@"Zsp_pers22", connection);

                                        // serie and number are reset and recomputed from the view,
                                        // because the values derived earlier exist only for rows
                                        // with a previous state. For those rows the document
                                        // number was already normalized in place, so this step
                                        // works on the normalized text.
                                        serie = string.Empty;
                                        number = string.Empty;

                                        // The same split rules as in the comparison step: a
                                        // positional split for type code 21 with five or more
                                        // characters, otherwise a split on the first space.
                                        if (!string.IsNullOrWhiteSpace(certificateView.IdentityDocumentNumber) && certificateView.IdentityDocumentTypeCode == 21 && certificateView.IdentityDocumentNumber.Replace(" ", "").Length >= 5)
                                        {
                                            certificateView.IdentityDocumentNumber = certificateView.IdentityDocumentNumber.Replace(" ", "");
                                            serie = certificateView.IdentityDocumentNumber.Substring(0, 4);
                                            number = certificateView.IdentityDocumentNumber.Substring(4);
                                        }
                                        else if (!string.IsNullOrWhiteSpace(certificateView.IdentityDocumentNumber))
                                        {

                                            certificateView.IdentityDocumentNumber =
                                                certificateView.IdentityDocumentNumber.Trim();
                                            
                                            certificateView.IdentityDocumentNumber =
                                                certificateView.IdentityDocumentNumber.Replace("  ", " ");
                                            certificateView.IdentityDocumentNumber =
                                                certificateView.IdentityDocumentNumber.Replace("  ", " ");
                                            var componenets = System.Text.RegularExpressions.Regex.Split(certificateView.IdentityDocumentNumber, " ");
                                            if (componenets.Length > 1)
                                            {
                                                serie = componenets[0].Trim();
                                                number = certificateView.IdentityDocumentNumber.Remove(0, serie.Length).Trim().Replace(" ", "");
                                            }
                                            else
                                            {
                                                serie = string.Empty;
                                                number = certificateView.IdentityDocumentNumber.Replace(" ", "");
                                            }
                                        }
                                        // The serie and number pairs compare the freshly split
                                        // values with the stored IdentityDocumentSerie and
                                        // IdentityDocumentNum.
                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "serUd", serie, ParamNull.NOT_NULL);
                                            AddParameter(command, "serUdNew", null);
                                        }
                                        else if (recordOld.IdentityDocumentSerie == serie)
                                        {
                                            AddParameter(command, "serUd", serie, ParamNull.NOT_NULL);
                                            AddParameter(command, "serUdNew", serie, ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            AddParameter(command, "serUd", recordOld.IdentityDocumentSerie, ParamNull.NOT_NULL);
                                            AddParameter(command, "serUdNew", serie, ParamNull.NOT_NULL);
                                        }
                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "numUd", CheckString(number, 25), ParamNull.NOT_NULL);
                                            AddParameter(command, "numUdNew", null);
                                        }
                                        else if (recordOld.IdentityDocumentNum == number)
                                        {
                                            AddParameter(command, "numUd", CheckString(number, 25), ParamNull.NOT_NULL);
                                            AddParameter(command, "numUdNew", CheckString(number, 25), ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            AddParameter(command, "numUd", CheckString(recordOld.IdentityDocumentNum, 25), ParamNull.NOT_NULL);
                                            AddParameter(command, "numUdNew", CheckString(number, 25), ParamNull.NOT_NULL);
                                        }
                                        // The document type is looked up by its code formatted to
                                        // two digits, so 3 becomes 03 and 21 stays 21. The pair
                                        // compares the numeric codes, not the looked-up text.
                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "typeUd",
                                                CheckString(GetIdentityDocumentTypeCert(string.Format("{0:00}", certificateView.IdentityDocumentTypeCode)), 150), ParamNull.NOT_NULL);
                                            AddParameter(command, "typeUdNew", null);
                                        }
                                        else if (recordOld.IdentityDocumentTypeCode == certificateView.IdentityDocumentTypeCode)
                                        {
                                            AddParameter(command, "typeUd",
                                                CheckString(GetIdentityDocumentTypeCert(string.Format("{0:00}", certificateView.IdentityDocumentTypeCode)), 150), ParamNull.NOT_NULL);
                                            AddParameter(command, "typeUdNew",
                                                CheckString(GetIdentityDocumentTypeCert(string.Format("{0:00}", certificateView.IdentityDocumentTypeCode)), 150), ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            AddParameter(command, "typeUd",
                                                CheckString(GetIdentityDocumentTypeCert(string.Format("{0:00}", recordOld.IdentityDocumentTypeCode)), 150), ParamNull.NOT_NULL);
                                            AddParameter(command, "typeUdNew",
                                                CheckString(GetIdentityDocumentTypeCert(string.Format("{0:00}", certificateView.IdentityDocumentTypeCode)), 150), ParamNull.NOT_NULL);
                                        }
                                        // Repeated here because for new records the default was
                                        // not applied in the comparison step.
                                        if (certificateView.IdentityDocumentIssueDate == null)
                                        {
                                            certificateView.IdentityDocumentIssueDate = DateHelper.TaltatorBeginDate;
                                        }

                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "dateUd", SqlDbType.Date,
                                                certificateView.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                            AddParameter(command, "dateUdNew", null);
                                        }
                                        else if (recordOld.IdentityDocumentIssueDate == certificateView.IdentityDocumentIssueDate)
                                        {
                                            AddParameter(command, "dateUd", SqlDbType.Date,
                                                certificateView.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                            AddParameter(command, "dateUdNew", SqlDbType.Date,
                                                certificateView.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            AddParameter(command, "dateUd", SqlDbType.Date,
                                                recordOld.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                            AddParameter(command, "dateUdNew", SqlDbType.Date,
                                                certificateView.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                        }

                                        // The issuing authority is paired like the other fields;
                                        // dateExp is always null.
                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "orgUd", CheckString(certificateView.IdentityDocumentIssued, 255));
                                            AddParameter(command, "orgUdNew", null);
                                        }
                                        else if (recordOld.IdentityDocumentIssued == certificateView.IdentityDocumentIssued)
                                        {
                                            AddParameter(command, "orgUd", CheckString(certificateView.IdentityDocumentIssued, 255));
                                            AddParameter(command, "orgUdNew", CheckString(certificateView.IdentityDocumentIssued, 255));
                                        }
                                        else
                                        {
                                            AddParameter(command, "orgUd", CheckString(recordOld.IdentityDocumentIssued, 255));
                                            AddParameter(command, "orgUdNew", CheckString(certificateView.IdentityDocumentIssued, 255));
                                        }
                                        AddParameter(command, "dateExp", null);
                                        ExecCommand(command, numSession, num_Doc);

                                        #endregion Zsp_pers22

                                        #region Zsp_pers25

                                        // Address details are sent as current values only, with no
                                        // pairs. codeSubject comes from GetRegionCode, and constr
                                        // is always null.
                                        command = new SqlCommand(@"Zsp_pers25", connection);
                                        AddParameter(command, "settlement", CheckString(certificateView.Village, 60)); //Не отслеживается
                                        AddParameter(command, "index", CheckString(certificateView.ZipCode, 6));
                                        AddParameter(command, "city", CheckString(certificateView.City, 60));
                                        AddParameter(command, "house", CheckString(certificateView.HouseNumber, 60));
                                        AddParameter(command, "build", CheckString(certificateView.Building, 60));
                                        AddParameter(command, "flat", CheckString(certificateView.ApartmentNumber, 60));
                                        AddParameter(command, "codeSubject", GetRegionCode(certificateView.RegionCode));
                                        AddParameter(command, "cityArea", CheckString(certificateView.CityDistrict, 60));
                                        AddParameter(command, "constr", null);
                                        ExecCommand(command, numSession, num_Doc);

                                        #endregion Zsp_pers25

                                        #region Zsp_pers27

                                        command = new SqlCommand(@"Zsp_pers27", connection);

                                        if (recordOld == null)
                                        {

                                            // typeUd here is a text label chosen by IsTemp: 1
                                            // gives the temporary certificate label and any other
                                            // value the permanent one. The pair compares the
                                            // IsTemp values.
                                            AddParameter(command, "typeUd", certificateView.IsTemp == 1 ? "Временное удостоверение на право управления самоходными машинами" : "Удостоверение тракториста-машиниста (тракториста)");
                                            AddParameter(command, "typeUdNew", null);
                                        }
                                        else if (recordOld.IsTemp == certificateView.IsTemp)
                                        {
                                            AddParameter(command, "typeUd", certificateView.IsTemp == 1 ? "Временное удостоверение на право управления самоходными машинами" : "Удостоверение тракториста-машиниста (тракториста)");
                                            AddParameter(command, "typeUdNew", certificateView.IsTemp == 1 ? "Временное удостоверение на право управления самоходными машинами" : "Удостоверение тракториста-машиниста (тракториста)");
                                        }
                                        else
                                        {
                                            AddParameter(command, "typeUd", recordOld.IsTemp == 1 ? "Временное удостоверение на право управления самоходными машинами" : "Удостоверение тракториста-машиниста (тракториста)");
                                            AddParameter(command, "typeUdNew", certificateView.IsTemp == 1 ? "Временное удостоверение на право управления самоходными машинами" : "Удостоверение тракториста-машиниста (тракториста)");
                                        }

                                        // Outside fromExpert mode, the serie, number and issue
                                        // date are paired. In fromExpert mode the else branch
                                        // always sends current values with null New parameters,
                                        // even for changed records.
                                        if (!fromExpert)
                                        {
                                            if (recordOld == null)
                                            {
                                                // A new record that replaced an earlier certificate
                                                // (SerieCertificateBefore and
                                                // NumberCertificateBefore both non-empty) is sent as
                                                // a change from that certificate: its serie goes to
                                                // serUd and the current serie to serUdNew. The same
                                                // test governs the number and the issue date below.
                                                if (!string.IsNullOrEmpty(certificateView.SerieCertificateBefore) &&
                                                    !string.IsNullOrEmpty(certificateView.NumberCertificateBefore))
                                                {
                                                    AddParameter(command, "serUd", CheckString(certificateView.SerieCertificateBefore, 2),
                                                        ParamNull.NOT_NULL);
                                                    AddParameter(command, "serUdNew", CheckString(certificateView.Serie, 2));
                                                }
                                                else
                                                {
                                                    AddParameter(command, "serUd", CheckString(certificateView.Serie, 2), ParamNull.NOT_NULL);
                                                    AddParameter(command, "serUdNew", null);
                                                }
                                            }
                                            else if (recordOld.Serie == certificateView.Serie)
                                            {
                                                AddParameter(command, "serUd", CheckString(certificateView.Serie, 2), ParamNull.NOT_NULL);
                                                AddParameter(command, "serUdNew", CheckString(certificateView.Serie, 2), ParamNull.NOT_NULL);
                                            }
                                            else
                                            {
                                                AddParameter(command, "serUd", CheckString(recordOld.Serie, 2), ParamNull.NOT_NULL);
                                                AddParameter(command, "serUdNew", CheckString(certificateView.Serie, 2), ParamNull.NOT_NULL);
                                            }

                                            if (recordOld == null)
                                            {
                                                if (!string.IsNullOrEmpty(certificateView.SerieCertificateBefore) &&
                                                    !string.IsNullOrEmpty(certificateView.NumberCertificateBefore))
                                                {
                                                    // The test reads NumberCertificateBefore but sends
                                                    // NumberCertificateBeforeText, through CheckString
                                                    // with a limit of 6.
                                                    AddParameter(command, "numUd", CheckString(certificateView.NumberCertificateBeforeText, 6), ParamNull.NOT_NULL);
                                                    AddParameter(command, "numUdNew", CheckString(certificateView.NumberText, 6));
                                                }
                                                else
                                                {
                                                    AddParameter(command, "numUd", CheckString(certificateView.NumberText, 6), ParamNull.NOT_NULL);
                                                    AddParameter(command, "numUdNew", null);
                                                }
                                            }
                                            else if (recordOld.NumberText == certificateView.NumberText)
                                            {
                                                AddParameter(command, "numUd", CheckString(certificateView.NumberText, 6), ParamNull.NOT_NULL);
                                                AddParameter(command, "numUdNew", CheckString(certificateView.NumberText, 6), ParamNull.NOT_NULL);
                                            }
                                            else
                                            {
                                                AddParameter(command, "numUd", CheckString(recordOld.NumberText, 6), ParamNull.NOT_NULL);
                                                AddParameter(command, "numUdNew", CheckString(certificateView.NumberText, 6), ParamNull.NOT_NULL);
                                            }

                                            if (recordOld == null)
                                            {
                                                if (!string.IsNullOrEmpty(certificateView.SerieCertificateBefore) && !string.IsNullOrEmpty(certificateView.NumberCertificateBefore))
                                                {
                                                    // For a replacement, the earlier certificate's issue
                                                    // date is the old value and the current operation
                                                    // date the new one.
                                                    AddParameter(command, "dateIssue", SqlDbType.Date,
                                                    CorrectDate(certificateView.IssueDateCertificateBefore), ParamNull.NOT_NULL);
                                                    AddParameter(command, "dateIssueNew", SqlDbType.Date,
                                                        CorrectDate(certificateView.OperationDate));
                                                }
                                                else
                                                {
                                                    AddParameter(command, "dateIssue", SqlDbType.Date,
                                                    CorrectDate(certificateView.OperationDate), ParamNull.NOT_NULL);
                                                    AddParameter(command, "dateIssueNew", null);
                                                }
                                            }
                                            else if (recordOld.OperationDate == certificateView.OperationDate)
                                            {
                                                AddParameter(command, "dateIssue", SqlDbType.Date,
                                                    CorrectDate(certificateView.OperationDate), ParamNull.NOT_NULL);
                                                AddParameter(command, "dateIssueNew", SqlDbType.Date,
                                                    CorrectDate(certificateView.OperationDate), ParamNull.NOT_NULL);
                                            }
                                            else
                                            {
                                                AddParameter(command, "dateIssue", SqlDbType.Date,
                                                    CorrectDate(recordOld.OperationDate), ParamNull.NOT_NULL);
                                                AddParameter(command, "dateIssueNew", SqlDbType.Date,
                                                    CorrectDate(certificateView.OperationDate), ParamNull.NOT_NULL);
                                            }
                                        }
                                        else
                                        {
                                            AddParameter(command, "serUd", CheckString(certificateView.Serie, 2), ParamNull.NOT_NULL);
                                            AddParameter(command, "serUdNew", null);

                                            AddParameter(command, "numUd", CheckString(certificateView.NumberText, 6), ParamNull.NOT_NULL);
                                            AddParameter(command, "numUdNew", null);

                                            AddParameter(command, "dateIssue", SqlDbType.Date,
                                            CorrectDate(certificateView.OperationDate), ParamNull.NOT_NULL);
                                            AddParameter(command, "dateIssueNew", null);
                                        }

                                        // Recomputed here so that new records, which skipped the
                                        // comparison step, also get the ten-year end date before
                                        // the pair is built.
                                        certificateView.EndDate =
                                            CorrectDate(certificateView.OperationDate.Value.Date).Value.AddYears(10);

                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "dateUntil", SqlDbType.Date,
                                                CorrectDate(certificateView.EndDate));
                                            AddParameter(command, "dateUntilNew", null);
                                        }
                                        else if (recordOld.EndDate == certificateView.EndDate)
                                        {
                                            AddParameter(command, "dateUntil", SqlDbType.Date,
                                                CorrectDate(certificateView.EndDate));
                                            AddParameter(command, "dateUntilNew", SqlDbType.Date,
                                                CorrectDate(certificateView.EndDate));
                                        }
                                        else
                                        {
                                            AddParameter(command, "dateUntil", SqlDbType.Date,
                                                CorrectDate(recordOld.EndDate));
                                            AddParameter(command, "dateUntilNew", SqlDbType.Date,
                                                CorrectDate(certificateView.EndDate));
                                        }

                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "orgUd",
                                                CheckString(certificateView.InspectorateName, 255));
                                            AddParameter(command, "orgUdNew", null);
                                        }
                                        else if (recordOld.InspectorateName == certificateView.InspectorateName)
                                        {
                                            AddParameter(command, "orgUd",
                                                CheckString(certificateView.InspectorateName, 255));
                                            AddParameter(command, "orgUdNew",
                                                CheckString(certificateView.InspectorateName, 255));
                                        }
                                        else
                                        {
                                            AddParameter(command, "orgUd",
                                                CheckString(recordOld.InspectorateName, 255));
                                            AddParameter(command, "orgUdNew",
                                                CheckString(certificateView.InspectorateName, 255));
                                        }

                                        // isKatA is always 0.
                                        AddParameter(command, "isKatA", 0);

                                        // Each category flag is 1 only when the field equals да
                                        // and 0 otherwise. The pair compares the stored and
                                        // current strings, so a change between two values other
                                        // than да still sends a pair in which both sides are 0.
                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "isKatA1", SqlDbType.Decimal,
                                                certificateView.AI == "да" ? 1 : 0);
                                            AddParameter(command, "isKatA1new", null);
                                        }
                                        else if (recordOld.AI == certificateView.AI)
                                        {
                                            AddParameter(command, "isKatA1", SqlDbType.Decimal,
                                                certificateView.AI == "да" ? 1 : 0);
                                            AddParameter(command, "isKatA1new", SqlDbType.Decimal,
                                                certificateView.AI == "да" ? 1 : 0);
                                        }
                                        else
                                        {
                                            AddParameter(command, "isKatA1", SqlDbType.Decimal,
                                                recordOld.AI == "да" ? 1 : 0);
                                            AddParameter(command, "isKatA1new", SqlDbType.Decimal,
                                                certificateView.AI == "да" ? 1 : 0);
                                        }

                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "isKatA2", SqlDbType.Decimal,
                                                certificateView.AII == "да" ? 1 : 0);
                                            AddParameter(command, "isKatA2new", null);
                                        }
                                        else if (recordOld.AII == certificateView.AII)
                                        {
                                            AddParameter(command, "isKatA2", SqlDbType.Decimal,
                                                certificateView.AII == "да" ? 1 : 0);
                                            AddParameter(command, "isKatA2new", SqlDbType.Decimal,
                                                certificateView.AII == "да" ? 1 : 0);
                                        }
                                        else
                                        {
                                            AddParameter(command, "isKatA2", SqlDbType.Decimal,
                                                recordOld.AII == "да" ? 1 : 0);
                                            AddParameter(command, "isKatA2new", SqlDbType.Decimal,
                                                certificateView.AII == "да" ? 1 : 0);
                                        }

                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "isKatA3", SqlDbType.Decimal,
                                                certificateView.AIII == "да" ? 1 : 0);
                                            AddParameter(command, "isKatA3new", null);
                                        }
                                        else if (recordOld.AIII == certificateView.AIII)
                                        {
                                            AddParameter(command, "isKatA3", SqlDbType.Decimal,
                                                certificateView.AIII == "да" ? 1 : 0);
                                            AddParameter(command, "isKatA3new", SqlDbType.Decimal,
                                                certificateView.AIII == "да" ? 1 : 0);
                                        }
                                        else
                                        {
                                            AddParameter(command, "isKatA3", SqlDbType.Decimal,
                                                recordOld.AIII == "да" ? 1 : 0);
                                            AddParameter(command, "isKatA3new", SqlDbType.Decimal,
                                                certificateView.AIII == "да" ? 1 : 0);
                                        }

                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "isKatA4", SqlDbType.Decimal,
                                                certificateView.AIV == "да" ? 1 : 0);
                                            AddParameter(command, "isKatA4new", null);
                                        }
                                        else if (recordOld.AIV == certificateView.AIV)
                                        {
                                            AddParameter(command, "isKatA4", SqlDbType.Decimal,
                                                certificateView.AIV == "да" ? 1 : 0);
                                            AddParameter(command, "isKatA4new", SqlDbType.Decimal,
                                                certificateView.AIV == "да" ? 1 : 0);
                                        }
                                        else
                                        {
                                            AddParameter(command, "isKatA4", SqlDbType.Decimal,
                                                recordOld.AIV == "да" ? 1 : 0);
                                            AddParameter(command, "isKatA4new", SqlDbType.Decimal,
                                                certificateView.AIV == "да" ? 1 : 0);
                                        }

                                        // Categories B to F follow the same rule and pairing as
                                        // the A subcategories above.
                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "isKatB", SqlDbType.Decimal,
                                                certificateView.B == "да" ? 1 : 0);
                                            AddParameter(command, "isKatBnew", null);
                                        }
                                        else if (recordOld.B == certificateView.B)
                                        {
                                            AddParameter(command, "isKatB", SqlDbType.Decimal,
                                                certificateView.B == "да" ? 1 : 0);
                                            AddParameter(command, "isKatBnew", SqlDbType.Decimal,
                                                certificateView.B == "да" ? 1 : 0);
                                        }
                                        else
                                        {
                                            AddParameter(command, "isKatB", SqlDbType.Decimal,
                                                recordOld.B == "да" ? 1 : 0);
                                            AddParameter(command, "isKatBnew", SqlDbType.Decimal,
                                                certificateView.B == "да" ? 1 : 0);
                                        }

                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "isKatC", SqlDbType.Decimal,
                                                certificateView.C == "да" ? 1 : 0);
                                            AddParameter(command, "isKatCnew", null);
                                        }
                                        else if (recordOld.C == certificateView.C)
                                        {
                                            AddParameter(command, "isKatC", SqlDbType.Decimal,
                                                certificateView.C == "да" ? 1 : 0);
                                            AddParameter(command, "isKatCnew", SqlDbType.Decimal,
                                                certificateView.C == "да" ? 1 : 0);
                                        }
                                        else
                                        {
                                            AddParameter(command, "isKatC", SqlDbType.Decimal,
                                                recordOld.C == "да" ? 1 : 0);
                                            AddParameter(command, "isKatCnew", SqlDbType.Decimal,
                                                certificateView.C == "да" ? 1 : 0);
                                        }

                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "isKatD", SqlDbType.Decimal,
                                                certificateView.D == "да" ? 1 : 0);
                                            AddParameter(command, "isKatDnew", null);
                                        }
                                        else if (recordOld.D == certificateView.D)
                                        {
                                            AddParameter(command, "isKatD", SqlDbType.Decimal,
                                                certificateView.D == "да" ? 1 : 0);
                                            AddParameter(command, "isKatDnew", SqlDbType.Decimal,
                                                certificateView.D == "да" ? 1 : 0);
                                        }
                                        else
                                        {
                                            AddParameter(command, "isKatD", SqlDbType.Decimal,
                                                recordOld.D == "да" ? 1 : 0);
                                            AddParameter(command, "isKatDnew", SqlDbType.Decimal,
                                                certificateView.D == "да" ? 1 : 0);
                                        }

                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "isKatE", SqlDbType.Decimal,
                                                certificateView.E == "да" ? 1 : 0);
                                            AddParameter(command, "isKatEnew", null);
                                        }
                                        else if (recordOld.E == certificateView.E)
                                        {
                                            AddParameter(command, "isKatE", SqlDbType.Decimal,
                                                certificateView.E == "да" ? 1 : 0);
                                            AddParameter(command, "isKatEnew", SqlDbType.Decimal,
                                                certificateView.E == "да" ? 1 : 0);
                                        }
                                        else
                                        {
                                            AddParameter(command, "isKatE", SqlDbType.Decimal,
                                                recordOld.E == "да" ? 1 : 0);
                                            AddParameter(command, "isKatEnew", SqlDbType.Decimal,
                                                certificateView.E == "да" ? 1 : 0);
                                        }

                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "isKatF", SqlDbType.Decimal,
                                                certificateView.F == "да" ? 1 : 0);
                                            AddParameter(command, "isKatFnew", null);
                                        }
                                        else if (recordOld.F == certificateView.F)
                                        {
                                            AddParameter(command, "isKatF", SqlDbType.Decimal,
                                                certificateView.F == "да" ? 1 : 0);
                                            AddParameter(command, "isKatFnew", SqlDbType.Decimal,
                                                certificateView.F == "да" ? 1 : 0);
                                        }
                                        else
                                        {
                                            AddParameter(command, "isKatF", SqlDbType.Decimal,
                                                recordOld.F == "да" ? 1 : 0);
                                            AddParameter(command, "isKatFnew", SqlDbType.Decimal,
                                                certificateView.F == "да" ? 1 : 0);
                                        }

                                        // The special notes pair goes through CheckString with a
                                        // limit of 255.
                                        if (recordOld == null)
                                        {
                                            AddParameter(command, "specNote",
                                                CheckString(certificateView.SpecialNotes, 255));
                                            AddParameter(command, "specNoteNew", null);
                                        }
                                        else if (recordOld.SpecialNotes == certificateView.SpecialNotes)
                                        {
                                            AddParameter(command, "specNote",
                                                CheckString(certificateView.SpecialNotes, 255));
                                            AddParameter(command, "specNoteNew",
                                                CheckString(certificateView.SpecialNotes, 255));
                                        }
                                        else
                                        {
                                            AddParameter(command, "specNote",
                                                CheckString(recordOld.SpecialNotes, 255));
                                            AddParameter(command, "specNoteNew",
                                                CheckString(certificateView.SpecialNotes, 255));
                                        }

                                        // Only an explicit true marks a ban, and then its
                                        // activation and end dates are sent. Otherwise isBan is 0
                                        // and both dates are null.
                                        if (certificateView.IsDeprivation == true)
                                        {
                                            AddParameter(command, "isBan", SqlDbType.Decimal, 1);
                                            AddParameter(command, "dateBan", SqlDbType.Date,
                                                certificateView.DeprivationActivateDate);
                                            AddParameter(command, "dateBanUntil", SqlDbType.Date,
                                                certificateView.DeprivationEndDate);
                                        }
                                        else
                                        {
                                            AddParameter(command, "isBan", SqlDbType.Decimal, 0);
                                            AddParameter(command, "dateBan", null);
                                            AddParameter(command, "dateBanUntil", null);
                                        }

                                        // These five parameters are always sent as null.
                                        AddParameter(command, "isUdConf", null);
                                        AddParameter(command, "isUdRet", null);
                                        AddParameter(command, "dateUdRet", null);
                                        AddParameter(command, "dateUdBan", null);
                                        AddParameter(command, "foundUdret", null);

                                        // sizeArray equals the number of Zsp_pers27arr calls that
                                        // follow: one for Medical when it is present, plus one per
                                        // item element in BaseDocuments. Two items and a Medical
                                        // text give 3 and three follow-up calls.
                                        var baseDocs = certificateView.BaseDocuments;
                                        XmlNodeList nodeList = null;
                                        if (string.IsNullOrWhiteSpace(baseDocs))
                                        {
                                            AddParameter(command, "sizeArray",
                                                string.IsNullOrWhiteSpace(certificateView.Medical) ? 0 : 1);
                                            ExecCommand(command, numSession, num_Doc);
                                        }
                                        else
                                        {
                                            var xmlDocument = new XmlDocument();
                                            // With XmlResolver set to null, LoadXml does not
                                            // resolve external entities or DTDs. Malformed XML
                                            // throws, and the exception lands in this record's
                                            // catch.
                                            xmlDocument.XmlResolver = null;
                                            xmlDocument.LoadXml(baseDocs);
                                            // GetElementsByTagName finds item elements at any
                                            // depth, and each one's InnerText becomes one
                                            // follow-up row.
                                            nodeList = xmlDocument.GetElementsByTagName("item");
                                            AddParameter(command, "sizeArray", nodeList.Count + (string.IsNullOrWhiteSpace(certificateView.Medical) ? 0 : 1));
                                            ExecCommand(command, numSession, num_Doc);
                                        }
                                        
                                        // The Medical row is sent before the BaseDocuments rows.
                                        if (!string.IsNullOrWhiteSpace(certificateView.Medical))
                                        {
                                            command = new SqlCommand(@"Zsp_pers27arr", connection);
                                            AddParameter(command, "foundIssue", CheckString(certificateView.Medical, 255));
                                            ExecCommand(command, numSession, num_Doc);
                                        }

                                        if (nodeList != null)
                                        {
                                            foreach (XmlNode item in nodeList)
                                            {
                                                var node = item.InnerText;
                                                command = new SqlCommand(@"Zsp_pers27arr", connection);
                                                AddParameter(command, "foundIssue",
                                                    CheckString(node, 255));
                                                ExecCommand(command, numSession, num_Doc);
                                            }
                                        }
                                        
                                        //заполняем флаг первичности записи
                                        command = new SqlCommand(@"Zsp_pers126", connection);
                                        // Operation types 17, 11 and 13 all send the same flags:
                                        // isNewIssue 0, with isDublicate and isOldReturn set to 1.
                                        // Every other type is sent as a new issue, and isCheft is
                                        // 0 in all cases.
                                        if (certificateView.OperationType_Id == 17 || certificateView.OperationType_Id == 11)
                                        {
                                            AddParameter(command, "isCheft", 0);
                                            AddParameter(command, "isNewIssue", 0);
                                            AddParameter(command, "isDublicate", 1);
                                            AddParameter(command, "isOldReturn", 1);
                                        }
                                        else if (certificateView.OperationType_Id == 13)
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
                                        ExecCommand(command, numSession, num_Doc);

                                        #endregion

                                        //инкремент счетчика отправленных удостоверений
                                        certificateSentCount = certificateSentCount + 1;

                                        //запись факта отправки данных в базу
                                        if (!onlyForCheck)
                                        {
                                            // SaveCetificate stores the sent state locally with
                                            // the error flag off. It receives both recordOld,
                                            // which may have been cleared, and recordOldFix, the
                                            // copy as loaded, along with the derived serie and
                                            // number and the session. In onlyForCheck mode nothing
                                            // is stored.
                                            SaveCetificate(unitOfWork, recordOld, certificateView, num_Doc, serie, number, iterR, false, numSession, recordOldFix, null);

                                            // In fromExpert mode the unit of work is flushed and
                                            // replaced when a sent record's iterR is a multiple of
                                            // 100. iterR also counts skipped rows, so when the
                                            // hundredth row is skipped, no flush happens at that
                                            // point.
                                            if (fromExpert && iterR % 100 == 0)
                                            {
                                                unitOfWork.SaveChangesWithoutCheck();
                                                unitOfWork.Dispose();
                                                unitOfWork = new UnitOfWorkPlatform(6000);
                                            }
                                        }
                                        // Called for every sent record, onlyForCheck mode
                                        // included, with the record's UpdateTimestamp and whether
                                        // it went out as new.
                                        UpdateAndCheckCount(connection, numSession, certificateView.UpdateTimestamp, UsmtTable.Udos,
                            newReport);
                                    }
                                    catch (Exception e)
                                    {
                                        // Only a USMTWriteException outside onlyForCheck mode is
                                        // stored, through SaveCetificate with the error flag and
                                        // the full message. Every exception then goes to
                                        // ThrowError.
                                        if (!onlyForCheck && e is USMTWriteException)
                                        {
                                            SaveCetificate(unitOfWork, recordOld, certificateView, num_Doc, serie, number, iterR, true, numSession, recordOldFix, ExceptionHelper.GetFullMessage(e));
                                        }

                                        // The error text names the view's Id together with its
                                        // serie and number.
                                        if (certificateView != null)
                                        {
                                            ThrowError($@"Ошибка при записи Удостоверения Id={certificateView.Id}, №{certificateView.Serie} {certificateView.NumberText}", e);
                                        }
                                        else
                                        {
                                            ThrowError(string.Empty, e);
                                        }
                                    }
                                }

                                // At the end of a package, pending local changes are saved, then
                                // the session is closed if one was opened. A package in which
                                // every row was unchanged opened no session and calls
                                // CountTimestamp instead.
                                unitOfWork.SaveChangesWithoutCheck();

                                if (numSession != Guid.Empty)
                                {
                                    CloseSession(connection, numSession);
                                }
                                else
                                {
                                    CountTimestamp();
                                }

                            }
                            catch (Exception e)
                            {
                                // Any exception escaping a package deletes that package's session,
                                // even when numSession is still Guid.Empty. It then disposes the
                                // unit of work and rethrows, which ends the whole upload.
                                DeleteSession(connection, numSession);
                                unitOfWork.Dispose();
                                throw e;
                            }
                        }
                    }
                    // Disposes the last package's unit of work, or the query's unit of work when
                    // the page was empty.
                    unitOfWork.Dispose();

                    // Without fromExpert a call processes only the first page.
                    if (!fromExpert)
                    {
                        break;
                    }
                }
                printLog(@"Конец выгрузки данных ""УДОСТОВЕРЕНИЯ""");
            }
            else
            {
                // The message is chosen by the same option value that the gate tested.
                printLog(uploadOption.ValueData != USMTNameLastUploadConst.Loader
                           ? "По удаленным удостоверениям имеются необработанные в МСХ записи. Выгрузка будет продолжена после обработки записей в МСХ."
                           : "Имеются неотправленные удаленные удостоверения. Выгрузка будет продолжена после их обработки в МСХ.");
            }
        }

    }
}
