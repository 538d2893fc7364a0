using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract partial class AbstractUSMTLoader
    {
        /// <summary>
        /// Runs the whole temporary licence stage on one open connection, which every session,
        /// status refresh and stored procedure call here shares. beginDate, endDate and the
        /// startTimestampUdosTemp field are passed together to both the count query and the page
        /// query, so the progress total and the rows actually read come from the same filter.
        /// endDate may be null and is handed on unchanged. The caller reads
        /// certificateTempSentCount: -1 for a stage that never reached sending, otherwise the
        /// number of records whose procedure calls all completed.
        /// </summary>
        private void SendDataToUSMTCertificateTemp(SqlConnection connection, DateTime beginDate, DateTime? endDate,
            out int certificateTempSentCount)
        {
            // -1 tells the caller that nothing was sent: the pre-check stopped the upload,
            // deletions blocked it, or a comparison failed. It is reset to 0 only once sending
            // actually starts.
            certificateTempSentCount = -1;

            // The status pre-check runs only on a real upload. In check-only mode the method goes
            // straight to building the data.
            if (!onlyForCheck)
            {
                #region Проверка статусов обработки во врем.уд. и уд. в МСХ по полной выгрузке

                // The percentage is 0 here because this stage only reports which phase is running.
                _worker.ReportProgress(0, new USMTLoaderState()
                {
                    caption = "ВРЕМЕННЫЕ УДОСТОВЕРЕНИЯ. Проверка обработки статусов в МСХ."
                });
                // Only the log message is printed here. The query that follows uses its own unit
                // of work, separate from the ones opened per session during the refresh, so
                // loading this list does not share tracked entities with the updates.
                printLog("Загрузка статусов обработки в МСХ по временным удостоверениям.");

                //Врем.удостоверения
                List<USMTReportFederalTempCertificateSet> certificateTempList =
                    new FederalReportDAO(new UnitOfWorkPlatform(6000)).UsmtReportFederalUnconfirmedTempCertificates();

                // An empty list means every earlier temporary licence upload was confirmed, so no
                // statuses need refreshing.
                if (certificateTempList.Count > 0)
                {
                    #region Загрузка статусов из МСХ по данным, попавшим в выгрузку по врем.уд.

                    // One try covers both the per-session refresh and the second query. An
                    // exception in either lands in the same catch, which ends the method before
                    // the full licence check and before any data is read.
                    try
                    {
                        // Keeps one Session_Id per group, so each earlier session's statuses are
                        // fetched once rather than once per record.
                        List<Guid?> idlist = certificateTempList.GroupBy(x => x.Session_Id)
                            .Select(x => x.First())
                            .Select(x => x.Session_Id).ToList();
                        // Logged once before the loop, not per session, so the log shows one
                        // refresh phase however many sessions are updated.
                        printLog("Обновление статусов обработки в МСХ");
                        // Enumerable.GroupBy keeps the order in which each key first appears, so
                        // sessions are refreshed in list order. For example, records from sessions
                        // A, B, A, C produce the keys A, B, C, and A is refreshed once.
                        foreach (var key in idlist)
                        {
                            // Every record in this list belongs to an earlier session, so its
                            // Session_Id is expected to hold a value.
                            Guid session_Id = key.Value;
                            // Each session update gets its own unit of work, disposed right after,
                            // so tracked entities do not pile up across sessions.
                            using (UnitOfWorkPlatform unitOfWork = new UnitOfWorkPlatform())
                            {
                                // The temporary licence version of the status update. It gets the
                                // fresh unit of work and the shared connection. The using block
                                // disposes the unit of work even when the update throws, and that
                                // exception then goes to the catch below.
                                UpdateUSMTCertificateTemp(unitOfWork, connection, session_Id);
                            }
                        }

                        // The list is queried again after the refresh. If records are still
                        // unconfirmed, the new upload stops, so the federal side never gets a new
                        // change for a record whose previous change it has not processed yet.
                        if (new FederalReportDAO(new UnitOfWorkPlatform(6000)).UsmtReportFederalUnconfirmedTempCertificates().Count >
                            0)
                        {
                            // The message tells the operator that the upload continues on a later
                            // run, after the federal side has processed the remaining records.
                            printLog("По временным удостоверениям имеются необработанные в МСХ записи. Выгрузка будет продолжена после обработки записей в МСХ.");
                            // Returning here skips the licence check and the whole sending
                            // section, and certificateTempSentCount is still -1.
                            return;
                        }
                    }
                    catch (Exception err)
                    {
                        // Any failure in the status check aborts the whole upload rather than
                        // sending data on top of an unknown federal state.
                        printLog("При проверке статусов обработки в МСХ произошла ошибка: " + ExceptionHelper.GetFullMessage(err));
                        // Same outcome as the unconfirmed case: nothing is read or sent and the
                        // out value stays -1. The difference is that the full exception text is
                        // logged.
                        return;
                    }

                    #endregion
                }

                #endregion

                #region Проверка статусов обработки удостоверений

                // Full licences are checked the same way as temporary ones, and unconfirmed
                // records of either kind block the temporary licence upload.
                _worker.ReportProgress(0, new USMTLoaderState()
                {
                    caption = "УДОСТОВЕРЕНИЯ. Проверка обработки статусов в МСХ."
                });

                // This phase runs even when the temporary licence phase found nothing unconfirmed.
                // It runs only when that phase did not return.
                printLog("Загрузка статусов обработки в МСХ по удостоверениям.");
                // This query reads from the licence store, not the temporary licence store,
                // because unconfirmed full licences block this upload too.
                List<USMTReportFederalCertificateSet> certificateList =
                    new FederalReportDAO(new UnitOfWorkPlatform(6000)).UsmtReportFederalUnconfirmedCertificates();

                // The checks run in sequence: temporary licences first, then licences. The first
                // one that finds unconfirmed records returns, and the second check is not reached.
                if (certificateList.Count > 0)
                {
                    #region Загрузка статусов из МСХ по данным, попавшим в выгрузку

                    // Same structure as the temporary licence block: refresh each distinct
                    // session, query again, and stop on any remaining unconfirmed record or on any
                    // exception.
                    try
                    {
                        // One status update per distinct earlier session, the same as for
                        // temporary licences.
                        var idlist = certificateList.GroupBy(x => x.Session_Id)
                            .Select(x => x.First())
                            .Select(x => x.Session_Id).ToList();
                        // Logged once for this phase, the same as for temporary licences.
                        printLog("Обновление статусов обработки в МСХ");
                        // Each key is a distinct Session_Id taken from the first record of its
                        // group, in order of first appearance.
                        foreach (var key in idlist)
                        {
                            // Value on a null Guid? throws InvalidOperationException. That
                            // exception lands in the catch below, so the method ends with the sent
                            // count still -1.
                            Guid session_Id = key.Value;
                            // A new unit of work per session, disposed at the end of the using
                            // block whether or not the update succeeds.
                            using (UnitOfWorkPlatform unitOfWork = new UnitOfWorkPlatform())
                            {
                                // Refreshes statuses through the full licence routine, which
                                // differs from the temporary licence routine used above. The
                                // connection and unit of work are passed the same way.
                                UpdateUSMTCertificate(unitOfWork, connection, session_Id);
                            }
                        }

                        // Re-checked after the refresh. Any remaining unconfirmed licence
                        // postpones this upload until a later run.
                        if (new FederalReportDAO(new UnitOfWorkPlatform(6000)).UsmtReportFederalUnconfirmedCertificates().Count > 0)
                        {
                            // Logged when licence records are still unconfirmed after the refresh.
                            // The upload waits for a later run.
                            printLog("По удостоверениям имеются необработанные в МСХ записи. Выгрузка будет продолжена после обработки записей в МСХ.");
                            // Returns before the option is read, so the last-upload marker is not
                            // changed on this path.
                            return;
                        }
                    }
                    catch (Exception err)
                    {
                        // The error is logged and the method returns, leaving the sent count at
                        // -1.
                        printLog("При проверке статусов обработки в МСХ произошла ошибка: " + ExceptionHelper.GetFullMessage(err));
                        // Ends the method after logging. No option change, session or data read
                        // happens after a failed licence status check.
                        return;
                    }

                    #endregion
                }

                #endregion
            }

            #region Врем.удостоверения из ИБД ВУ

            // This unit of work owns the option entity opt, so SaveChanges on it writes the "last
            // upload" marker.
            UnitOfWorkPlatform unitOfWorkPlatform = new UnitOfWorkPlatform();
            // The option records which kind of upload ran last. It decides below whether deleted
            // records must be cleared first.
            RegionOption opt = new PlatformRegionOptionDAO(unitOfWorkPlatform).Get((long)PlatformRegionOptions.USMTRecordDeletion);

            // Sending is allowed in two cases. First, deletions were not the last upload and no
            // deletion is still being processed. Second, the loader was the last upload and
            // countCertificateDelete is 0. Otherwise the else branch only logs why it waited.
            if ((opt.ValueData != USMTNameLastUploadConst.Loader &&
                new PlatformUSMTDeletedRecordsViewDAO(new UnitOfWorkPlatform()).CountCerteficateDeleteInProcessing() == 0)
                || (opt.ValueData == USMTNameLastUploadConst.Loader && countCertificateDelete == 0))
            {
                    // Reached only when the deletion gate allows sending. From here on the run
                    // counts rows, stores the last-upload marker and reads batches.
                    printLog("Начало выгрузки данных \"ВРЕМ. УДОСТОВЕРЕНИЯ\"");
                    // selectSize rows are read from the database per query. They are then sent in
                    // pages of at most packageSize records, one session per page.
                    printLog(string.Format("Выгрузка производится пакетами по {0} записей.", selectSize));

                    // The caption names the counting step, which is the first query of the sending
                    // phase. The percentage stays 0 until records are processed.
                    _worker.ReportProgress(0, new USMTLoaderState()
                    {
                        caption = "ВРЕМ. УДОСТОВЕРЕНИЯ. Запрос количества данных из базы"
                    });

                    // countData is the denominator for the progress percentage. A zero count ends
                    // this stage early.
                    int countData = new FederalReportDAO(new UnitOfWorkPlatform(6000)).UsmtReportFederalTempCertificateCount(beginDate,
                        endDate, startTimestampUdosTemp);
                    // Incremented for every record looked at in every batch and page, including
                    // unchanged records that are skipped, so the progress percentage reaches 100
                    // only after all counted rows are examined. The same counter is passed to
                    // SaveCertificateTemp and drives the every-100 flush below.
                    int dataCounter = 0;

                    // Nothing new to send. Either mark that deletions must go next, or record the
                    // loader as the last upload.
                    if (countData == 0)
                    {
                        // Logged before the deletion flag or the marker is set, so the log shows
                        // that no new rows came through this filter.
                        printLog("Конец выгрузки данных \"ВРЕМ. УДОСТОВЕРЕНИЯ\" (нет новых записей)");
                        //Между выгрузками случилось удаление, вернем признак, что будем выгружать удаленные
                        if (countCertificateDelete != 0)
                        {
                            // The flag tells the caller to upload deleted records next, because a
                            // deletion happened between uploads.
                            isDeleteCertificate = true;
                        }
                        else
                        {
                            // The marker is written only when no deletion happened between
                            // uploads. When one did, the option is left as it was and
                            // isDeleteCertificate asks the caller to send deletions.
                            try
                            {
                                // A failure to save the marker is only logged. It does not stop
                                // the upload.
                                opt.ValueData = USMTNameLastUploadConst.Loader;
                                // SaveChanges on the unit of work that loaded opt writes the
                                // changed ValueData back.
                                unitOfWorkPlatform.SaveChanges();
                            }
                            catch (Exception err)
                            {
                                // The message includes the full exception text. The method still
                                // returns normally afterwards.
                                printLog(string.Format("Не удалось записать в опции признак выгрузки. {0}",
                                    ExceptionHelper.GetFullMessage(err)));
                            }
                        }
                        // certificateTempSentCount stays -1 on this path, because sending never
                        // started.
                        return;
                    }
                    // The marker is stored before the first batch is read. A run that later fails
                    // or is stopped still leaves the loader recorded as the last upload.
                    try
                    {
                        // The loader is recorded as the last upload before sending, so the next
                        // run's deletion gate at the top of this section sees it.
                        opt.ValueData = USMTNameLastUploadConst.Loader;
                        // Persists the loader marker through the same unit of work that loaded the
                        // option entity.
                        unitOfWorkPlatform.SaveChanges();
                    }
                    catch (Exception err)
                    {
                        // A save failure is logged and the upload goes on, so sending does not
                        // depend on the marker being stored.
                        printLog(string.Format("Не удалось записать в опции признак выгрузки. {0}",
                            ExceptionHelper.GetFullMessage(err)));
                    }
                    // The first progress report of the sending phase shows 0 of the counted total
                    // before any batch is queried.
                    _worker.ReportProgress(0, new USMTLoaderState()
                    {
                        caption = string.Format("ВРЕМ. УДОСТОВЕРЕНИЯ. Загружено {0} из {1}", 0, countData)
                    });

                    // numOffset is the row offset of the next query. It grows by selectSize each
                    // pass.
                    int numOffset = 0;
                    // Starting at selectSize guarantees that the while condition holds for the
                    // first batch.
                    int selectCount = selectSize;
                    // From here on the count is real, so 0 means nothing needed sending.
                    certificateTempSentCount = 0;

                    // A full result (selectCount == selectSize) may mean more rows remain. A short
                    // result ends the loop.
                    while (selectCount == selectSize)
                    {
                        // Batch number is numOffset / selectSize + 1. For example, with a size of
                        // 500 and an offset of 1000 this is batch 3.
                        printLog(String.Format("ВРЕМ. УДОСТОВЕРЕНИЯ. Запрос пакета №{0} - {1} записей из базы",
                            numOffset / selectSize + 1, selectSize));

                        // Set to null first and then filled by the query. The variable is scoped
                        // to one pass of the while loop.
                        List<UsmtFederalCertificateView> listCertificateFromExpert = null;
                        // This unit of work runs the batch query and then becomes the one that the
                        // page loop disposes and replaces, so one live unit of work is carried
                        // from query to pages.
                        UnitOfWorkPlatform unitOfWork = new UnitOfWorkPlatform(6000);
                        // Reads at most selectSize rows starting at numOffset, through the same
                        // filter as the count query. For example, with selectSize 500 the third
                        // pass reads rows 1000 to 1499.
                        listCertificateFromExpert = new FederalReportDAO(unitOfWork).UsmtReportFederalTempCertificate(
                            beginDate,
                            endDate,
                            selectSize,
                            startTimestampUdosTemp,
                            numOffset);

                        // The offset moves before the result is checked, so the next query never
                        // re-reads this batch.
                        numOffset += selectSize;
                        // A select size of exactly 50 forces selectCount to 0, so only one query
                        // is made whatever it returns.
                        if (selectSize == 50)
                            selectCount = 0;
                        else
                            selectCount = listCertificateFromExpert.Count;

                        // An empty batch skips sending. selectCount is then 0, which also ends the
                        // while loop.
                        if (listCertificateFromExpert.Count > 0)
                        {
                            //отправляем пакетами
                            int removeCount = 0;
                            // A batch is split into at most PagesInSelect pages, and each page
                            // opens its own federal session. The loop also ends early once every
                            // record of the batch is handled.
                            for (int j = 0; j < PagesInSelect; j++)
                            {
                                // A fresh unit of work per page keeps tracked entities from one
                                // page out of the next.
                                unitOfWork.Dispose();
                                // The replacement unit of work is used for the lookups, the
                                // deletion checks and SaveCertificateTemp calls of this page, and
                                // is saved after the foreach below.
                                unitOfWork = new UnitOfWorkPlatform(6000);
                                // Records handled by the previous page are cut from the head of
                                // the list, so this page starts at the first unhandled record.
                                if (removeCount > 0)
                                    listCertificateFromExpert.RemoveRange(0, removeCount);

                                // Checked after the removal, so an empty list at the start of a
                                // later page ends the batch without opening a session.
                                if (listCertificateFromExpert.Count == 0)
                                {
                                    //Все выгружено
                                    break;
                                }
                                // removeCount now counts the records this page takes, including
                                // skipped unchanged ones, so the next page removes exactly those.
                                removeCount = 0;

                                // i counts only the records actually sent in this page. Skipped
                                // unchanged records do not use up packageSize.
                                int i = 0;
                                // Guid.Empty means no session has been opened yet for this page.
                                Guid session_Id = Guid.Empty;
                                // -1 until the first record computes its number. An error raised
                                // before that point passes -1 to SaveCertificateTemp in the catch.
                                long num_Doc = -1;
                                // Holds the stored last-sent state of the current record. It is
                                // set to null when the record must be sent as new.
                                USMTReportFederalTempCertificateSet reportFederalTempCertificateSet = null;
                                // Keeps the stored state as loaded, even after
                                // reportFederalTempCertificateSet is set to null, so the
                                // comparison and SaveCertificateTemp still see what was sent
                                // before.
                                USMTReportFederalTempCertificateSet reportFederalTempCertificateSetOld = null;

                                // The list is changed only by RemoveRange between pages, never
                                // inside this foreach, because changing a List while enumerating
                                // it makes the next MoveNext throw.
                                foreach (UsmtFederalCertificateView certificateFromExpert 
                                    in listCertificateFromExpert)
                                {
                                    // Series and number are reset for every record, so a record
                                    // without a stored state does not carry over the split of the
                                    // previous record into the comparison.
                                    String serieTemp = String.Empty;
                                    // Like serieTemp, this is filled only by the identity document
                                    // split, and it is passed to the comparison and to
                                    // SaveCertificateTemp.
                                    String numberTemp = String.Empty;

                                    // Stops the page once packageSize records are sent. The record
                                    // that stopped it is not counted in removeCount, so the next
                                    // page starts with it.
                                    if (i == packageSize) break;
                                    // Counted before any skip or send, because every record looked
                                    // at must leave the list.
                                    removeCount++;

                                    // A stop request returns at once. The open session is not
                                    // closed and the page's pending changes are not saved.
                                    if (_totalstop)
                                    {
                                        // The return leaves the whole method from inside a page.
                                        // certificateTempSentCount keeps the count of records
                                        // already sent, and the unit of work is not disposed here.
                                        return;
                                    }

                                    try
                                    {
                                        // Incremented inside the try, before any lookup, so a
                                        // record that later throws is still included in progress
                                        // and in the counter passed to SaveCertificateTemp.
                                        dataCounter++;
                                        // Percent is dataCounter * 100 / countData in integer
                                        // arithmetic. For example, 37 of 200 gives 18.
                                        _worker.ReportProgress(dataCounter * 100 / countData, new USMTLoaderState()
                                        {
                                            caption = string.Format("ВРЕМ. УДОСТОВЕРЕНИЯ. Загружено {0} из {1}", dataCounter, countData)
                                        });

                                        // Builds the regional document number from the record Id
                                        // with block type 4. The same 4 is sent as typeBlock
                                        // below.
                                        num_Doc = GetTypeId(certificateFromExpert.Id, 4);
                                        //Сведения о владельце врем.удостоверения из базы выгрузки

                                        if (loadOld) // загрузка метаинформации
                                        {
                                            // Finds the stored last-sent temporary licence state
                                            // by the same regional number that will be sent as
                                            // numDoc.
                                            reportFederalTempCertificateSet =
                                                unitOfWork.DbSet<USMTReportFederalTempCertificateSet>().FirstOrDefault(
                                                    x => x.Id == num_Doc);
                                            // Looks in the full licence store under the same
                                            // number. A licence and a temporary licence that share
                                            // an Id share the regional number, because both use
                                            // block type 4 from GetTypeId.
                                            var reportFederalCertificateSet =
                                                unitOfWork.DbSet<USMTReportFederalCertificateSet>().FirstOrDefault(
                                                    x => x.Id == num_Doc);
                                            // When both the temporary licence and the licence with
                                            // the same number were sent, the newer one is taken as
                                            // the last sent state. The success dates are compared
                                            // when both exist, and the export dates otherwise.
                                            if (reportFederalTempCertificateSet != null && reportFederalCertificateSet != null)
                                            {
                                                // The success dates are compared only when both
                                                // records have one. If either is missing, the export
                                                // dates below decide.
                                                if (
                                                    reportFederalTempCertificateSet.LastSuccessfulTransferDate.HasValue &&
                                                    reportFederalCertificateSet.LastSuccessfulTransferDate.HasValue)
                                                {
                                                    // The test is >=, so equal success dates also copy
                                                    // the licence data onto the temporary licence
                                                    // record.
                                                    if (
                                                        reportFederalCertificateSet.LastSuccessfulTransferDate.Value >=
                                                        reportFederalTempCertificateSet.LastSuccessfulTransferDate.Value
                                                        )
                                                        UpdateTempCertificateFromCertificate(
                                                            reportFederalCertificateSet,
                                                            reportFederalTempCertificateSet);
                                                }
                                                else
                                                {
                                                    // The fallback compares UsmtExportDate. Here too an
                                                    // equal date favours the licence data.
                                                    if (reportFederalCertificateSet.UsmtExportDate >=
                                                        reportFederalTempCertificateSet.UsmtExportDate
                                                        )
                                                        UpdateTempCertificateFromCertificate(
                                                            reportFederalCertificateSet,
                                                            reportFederalTempCertificateSet);
                                                }
                                            }
                                            else if (reportFederalTempCertificateSet == null &&
                                                     reportFederalCertificateSet != null)
                                            {
                                                // Only the licence was sent before. A temporary
                                                // licence record is created from it and added to the
                                                // context, so the old values come from what was
                                                // actually sent.
                                                reportFederalTempCertificateSet = new USMTReportFederalTempCertificateSet();
                                                // Adding the new entity to the context means that
                                                // the page-end SaveChangesWithoutCheck can store it
                                                // even if the record is then skipped as unchanged.
                                                unitOfWork.DbSet<USMTReportFederalTempCertificateSet>().Add(reportFederalTempCertificateSet);
                                                // Fills the new temporary licence state from the
                                                // licence, so the comparison below measures this
                                                // record against what was sent as a licence.
                                                UpdateTempCertificateFromCertificate(reportFederalCertificateSet,
                                                    reportFederalTempCertificateSet);
                                            }
                                        }
                                        else
                                            reportFederalTempCertificateSet = null;

                                        //сохранилось удостоверение в ИБД ВУ, до отправки изменения в МСХ
                                        reportFederalTempCertificateSetOld = reportFederalTempCertificateSet;

                                        // Starts as false and is set just below from whether a
                                        // stored state survived the checks.
                                        bool newCert = false;
                                        // A new record whose previous upload failed (ConfirmStatus
                                        // 4) cannot be rolled back. It is sent as new again, not
                                        // as an edit of values the federal side never accepted.
                                        if (reportFederalTempCertificateSet != null && reportFederalTempCertificateSet.RecordEditType == USMTRecordEditType.New && reportFederalTempCertificateSet.ConfirmStatus == USMT_CONFIRM_STATUS.ERROR)
                                        {
                                            //Это новая запись, в предыдущей выгрузке данные не загрузились и мы не можем их откатить, не затираем предыдущие данные
                                            reportFederalTempCertificateSet = null;
                                        }
                                        // True when there is no stored state, or when the stored
                                        // state is a failed new record. For example, a stored New
                                        // record with ConfirmStatus ERROR gives newCert true and
                                        // typeDoc 0.
                                        newCert = reportFederalTempCertificateSet == null;

                                        #region Проверка является ли данная запись удаленной?

                                        // Only a record with an earlier sent state can have been
                                        // deleted after that send.
                                        if (reportFederalTempCertificateSet != null)
                                        {
                                            // A separate unit of work, so the deletion status is
                                            // saved without also saving the page's pending
                                            // changes.
                                            UnitOfWorkPlatform unitOfWorkPlatform2 = new UnitOfWorkPlatform(6000);
                                            // Looks up a deletion entry by the same regional
                                            // number. Only the first match is used.
                                            USMTDeletedRecords deleteRecord = unitOfWorkPlatform2.DbSet<USMTDeletedRecords>()
                                                    .FirstOrDefault(x => x.NumDocRegional == num_Doc);
                                            // All three values must be present. With no deletion
                                            // date, or no successful send on record, the record
                                            // keeps its stored state and is sent as a change.
                                            if (deleteRecord != null && deleteRecord.DeletionDate != null && reportFederalTempCertificateSet.LastSuccessfulTransferDate != null)
                                            {
                                                // The record was deleted on the federal side after
                                                // its last successful send. It has to be sent as
                                                // new, and the deletion is marked with status 6.
                                                if (deleteRecord.DeletionDate > reportFederalTempCertificateSet.LastSuccessfulTransferDate)
                                                {
                                                    // A deletion later than the last successful send
                                                    // makes this a new record, which also sets typeDoc 0
                                                    // and sends only the old side of every old/new pair.
                                                    newCert = true;
                                                    // Clearing the stored state makes every later branch
                                                    // take the new-record path, and it skips the
                                                    // unchanged check, so a deleted record is always
                                                    // sent again.
                                                    reportFederalTempCertificateSet = null;

                                                    // Only this status change is saved through
                                                    // unitOfWorkPlatform2. The page unit of work is
                                                    // untouched.
                                                    try
                                                    {
                                                        // Marks the deletion entry Resolved, because the
                                                        // record is now being sent again as new.
                                                        deleteRecord.Status = (int)StatusUSMTDeleted.Resolved;
                                                        // Saved immediately, before the record is sent, so
                                                        // the deletion entry is resolved even if the send
                                                        // that follows fails.
                                                        unitOfWorkPlatform2.SaveChanges();
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        // A failed status save is only logged. The record is
                                                        // still sent as new.
                                                        printLog(string.Format("Ошибка при сохранении статуса в базу у удаленной записи врем.удостоверение{0} - {1}", num_Doc, ExceptionHelper.GetFullMessage(ex)));
                                                    }
                                                }
                                            }
                                        }

                                        #endregion

                                        // The unchanged check runs only for records with a stored
                                        // state. New records are always sent.
                                        if (reportFederalTempCertificateSet != null)
                                        {
                                            // Runs only for a non-blank number. A blank number
                                            // leaves both series and number empty for the
                                            // comparison.
                                            if (!string.IsNullOrWhiteSpace(certificateFromExpert.IdentityDocumentNumber))
                                            {
                                                // Type 21 needs at least five characters without
                                                // spaces. The first four become the series and the
                                                // rest the number. For example, "4509 123456" gives
                                                // series "4509" and number "123456".
                                                if (
                                                    !string.IsNullOrWhiteSpace(certificateFromExpert.IdentityDocumentNumber) &&
                                                    certificateFromExpert.IdentityDocumentTypeCode == 21 &&
                                                    certificateFromExpert.IdentityDocumentNumber.Replace(" ", "").Length >= 5)
                                                //паспорт гражданина РФ
                                                {
                                                    // Spaces are removed from the record itself, so the
                                                    // later split, the sent values and
                                                    // SaveCertificateTemp all see the compacted number.
                                                    certificateFromExpert.IdentityDocumentNumber =
                                                        certificateFromExpert.IdentityDocumentNumber.Replace(" ", "");
                                                    // The first four characters become the series. The
                                                    // length check above guarantees at least five
                                                    // characters, so Substring cannot fail.
                                                    serieTemp =
                                                        certificateFromExpert.IdentityDocumentNumber.Substring(0, 4);
                                                    // The rest, from the fifth character, becomes the
                                                    // number. For example, "4509123456" gives "123456".
                                                    numberTemp =
                                                        certificateFromExpert.IdentityDocumentNumber.Substring(4);
                                                }
                                                else
                                                {
                                                    // Other document types are split at the first space
                                                    // after trimming. The two replacements cut runs of
                                                    // spaces, so three spaces become one.
                                                    certificateFromExpert.IdentityDocumentNumber =
                                                        certificateFromExpert.IdentityDocumentNumber.Trim();
                                                    // Runs for every type other than 21, and for a type
                                                    // 21 number shorter than five characters without
                                                    // spaces.
                                                    certificateFromExpert.IdentityDocumentNumber =
                                                        certificateFromExpert.IdentityDocumentNumber.Replace("  ", " ");
                                                    // Each pass replaces non-overlapping pairs of
                                                    // spaces, so a run of five spaces becomes three and
                                                    // then two. The number is still assembled correctly,
                                                    // because the remainder has all its spaces removed
                                                    // below.
                                                    certificateFromExpert.IdentityDocumentNumber =
                                                        certificateFromExpert.IdentityDocumentNumber.Replace("  ", " ");

                                                    // Regex.Split with a single space as the pattern
                                                    // splits at every space. A double space that is left
                                                    // over produces an empty element, which does not
                                                    // change the first token.
                                                    string[] serieNumberTemp = Regex.Split(
                                                        certificateFromExpert.IdentityDocumentNumber,
                                                        " ");
                                                    // For example, "AB 12 34" gives series "AB" and
                                                    // number "1234". A value with no space gets an empty
                                                    // series and the whole value as the number.
                                                    if (serieNumberTemp.Length > 1)
                                                    {
                                                        // The value is already trimmed, so element 0 is the
                                                        // first word and the series never starts with a
                                                        // space.
                                                        serieTemp = serieNumberTemp[0].Trim();
                                                        // Removing exactly the series length works because
                                                        // the trimmed value starts with the series. The
                                                        // remainder is then trimmed and its spaces removed.
                                                        numberTemp =
                                                            certificateFromExpert.IdentityDocumentNumber.Remove(0, serieTemp.Length).Trim()
                                                            .Replace(" ", "");
                                                    }
                                                    else
                                                    {
                                                        // A single-word value has no series. For example,
                                                        // "123456" gives an empty series and the number
                                                        // "123456".
                                                        serieTemp = String.Empty;
                                                        // Removes any space that is left. After trimming and
                                                        // a failed split this is normally a no-op.
                                                        numberTemp =
                                                            certificateFromExpert.IdentityDocumentNumber.Replace(" ", "");
                                                    }
                                                }
                                            }

                                            // A missing issue date is replaced before comparing,
                                            // so it matches the value that is sent and saved.
                                            if (!certificateFromExpert.IdentityDocumentIssueDate.HasValue)
                                                certificateFromExpert.IdentityDocumentIssueDate = DateHelper.TaltatorBeginDate;

                                            // The end date is normalised the same way as when it
                                            // is sent, so formatting alone cannot make a record
                                            // look changed.
                                            certificateFromExpert.EndDate = CorrectDate(certificateFromExpert.EndDate.Value.Date);

                                            // Only the comparison is wrapped here. Errors in the
                                            // split or the date normalisation above go to the
                                            // outer catch and are not rethrown as
                                            // ApplicationException.
                                            try
                                            {
                                                // A record is skipped only if its last send was not
                                                // rejected (ConfirmStatus 4) and nothing but the
                                                // ignored CreatedFromCertificate differs from what
                                                // was sent.
                                                if (reportFederalTempCertificateSetOld.ConfirmStatus != USMT_CONFIRM_STATUS.ERROR &&
                                                    UsmtObjectsEqual(reportFederalTempCertificateSetOld,
                                                        CreateTempCertificateFromView(certificateFromExpert, serieTemp, numberTemp), new[] { "CreatedFromCertificate" }))
                                                {
                                                    //запись не изменилась и ранее была обработана в МСХ без ошибок
                                                    if (
                                                        maxSendedTimestampUdosTemp <
                                                        certificateFromExpert.UpdateTimestamp
                                                        || (!(maxSendedTimestampUdosTemp.HasValue) &&
                                                            certificateFromExpert.UpdateTimestamp.HasValue))
                                                        maxSendedTimestampUdosTemp =
                                                            certificateFromExpert.UpdateTimestamp;
                                                    // Before skipping, maxSendedTimestampUdosTemp is
                                                    // raised to this record's UpdateTimestamp when that
                                                    // is larger, or when the maximum is still null. The
                                                    // null case is tested separately because a lifted
                                                    // comparison with null is false. The skipped record
                                                    // counts in removeCount and dataCounter but not in
                                                    // i, so no session is opened for it.
                                                    continue;
                                                }
                                            }
                                            catch (Exception compareError)
                                            {
                                                // A failed comparison marks the run as not sent. The
                                                // exception goes to the catch below and on to
                                                // ThrowError.
                                                certificateTempSentCount = -1;
                                                // The comparison failure is wrapped in
                                                // ApplicationException with the full inner message,
                                                // then caught by the record-level catch like any
                                                // other error.
                                                throw new ApplicationException("Возникла ошибка при сравнении объектов: " + ExceptionHelper.GetFullMessage(compareError));
                                            }
                                        }

                                        // The session opens on the first record that is really
                                        // sent, so a page of only unchanged records opens none.
                                        if (i == 0)
                                        {
                                            // Only the first sent record of a page opens a
                                            // session. Every later record of the page reuses this
                                            // session_Id in every procedure call.
                                            session_Id = OpenSession(connection);
                                        }

                                        if (recordLogging)
                                        {
                                            // {2} is placed first, so the line reads as the
                                            // running counter, then the regional number, then
                                            // whether it is new or a change.
                                            printLog(String.Format("{2}. Врем. удостоверение №{0} - {1}",
                                                                   num_Doc,
                                                                   newCert
                                                                       ? "новая"
                                                                       : "изменение", dataCounter));
                                        }

                                        // Counted after the session opens and before the calls. A
                                        // record that fails part way still counts toward
                                        // packageSize.
                                        i++;

                                        //Корректирующий документ и заявитель
                                        SqlCommand command = new SqlCommand("Zsp_GeneralDocData", connection);
                                        // Every procedure call for this record carries the page
                                        // session and num_Doc, which link the parts of one
                                        // document.
                                        AddParameter(command, "numSession", System.Data.SqlDbType.UniqueIdentifier,
                                                     session_Id);
                                        // numDoc identifies the record on the federal side and is
                                        // the same number used to look up the stored state and
                                        // deletion entries.
                                        AddParameter(command, "numDoc", System.Data.SqlDbType.Decimal, num_Doc);
                                        // typeBlock 4 matches the block type passed to GetTypeId,
                                        // so the document number and the block type agree.
                                        AddParameter(command, "typeBlock", System.Data.SqlDbType.Decimal, 4); //4 - Врем. удостоверение
                                        // Region number padded to two digits. For example, 7
                                        // becomes "07".
                                        AddParameter(command, "numRegion", string.Format("{0:00}", GetRegionInt((int)Current.RegionCode)));
                                        // The send date comes from the local clock, not from any
                                        // record field.
                                        AddParameter(command, "dateDoc", System.Data.SqlDbType.Date, DateTime.Now.Date);
                                        // The time of day is read separately from the date above.
                                        AddParameter(command, "timeDoc", System.Data.SqlDbType.Time, DateTime.Now.TimeOfDay);
                                        // typeDoc is 0 for a new record and 1 for a change. It
                                        // follows newCert, which the failed-new and deleted cases
                                        // above also set.
                                        AddParameter(command, "typeDoc", System.Data.SqlDbType.Decimal, newCert ? 0 : 1);
                                        // The operator name comes from the current inspector, not
                                        // from the record, so it names the user running the
                                        // upload.
                                        AddParameter(command, "operatorName", CheckString(Current.Inspector.FullName, 255)); //фио сотрудника, выполнившего запись врем.уд. в ИБД ВУ
                                        // The general document call is made with -1 in place of
                                        // num_Doc, unlike the record calls that follow.
                                        ExecCommandBase(command, session_Id, -1); 

                                        //Общие данные о владельце врем.удостоверения
                                        command = new SqlCommand("Zsp_pers21", connection);
                                        // Edited fields are sent as an old/new pair. A new record
                                        // sends only the old value and leaves the New parameter
                                        // empty.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            // A new record sends the current surname as the only
                                            // value, and lastNameNew is added without a value.
                                            AddParameter(command, "lastName", CheckString(certificateFromExpert.Surname, 255), ParamNull.NOT_NULL);
                                            // Present but empty for a new record, because there is
                                            // no earlier value to change.
                                            AddParameter(command, "lastNameNew");
                                        }
                                        else
                                        {
                                            //если отправлялась эта фамилия редактирование обновим новые значения, в противном случае, оставляем старые
                                            if (reportFederalTempCertificateSet.Surname ==
                                                certificateFromExpert.Surname)
                                            {
                                                // An unchanged surname is sent on both sides, so the
                                                // federal side receives a full pair with no change.
                                                AddParameter(command, "lastName",
                                                    CheckString(certificateFromExpert.Surname, 255), ParamNull.NOT_NULL);
                                                // Same current surname as the old side, because the
                                                // stored value matched.
                                                AddParameter(command, "lastNameNew",
                                                    CheckString(certificateFromExpert.Surname, 255), ParamNull.NOT_NULL);
                                            }
                                            else
                                            {
                                                // The stored surname goes on the old side, so the
                                                // federal side can match the record it holds before
                                                // applying the new value.
                                                AddParameter(command, "lastName",
                                                    CheckString(reportFederalTempCertificateSet.Surname, 255), ParamNull.NOT_NULL);
                                                // The current surname goes on the new side of a
                                                // changed pair.
                                                AddParameter(command, "lastNameNew",
                                                    CheckString(certificateFromExpert.Surname, 255), ParamNull.NOT_NULL);
                                            }
                                        }

                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            // A new record sends only the current first name.
                                            AddParameter(command, "firstName",
                                                CheckString(certificateFromExpert.Firstname, 255), ParamNull.NOT_NULL);
                                            // Empty new-side value for a new record.
                                            AddParameter(command, "firstNameNew");
                                        }
                                        else
                                        {
                                            //если отправлялось это имя редактирование обновим новые значения, в противном случае, оставляем старые
                                            if (reportFederalTempCertificateSet.Firstname ==
                                                certificateFromExpert.Firstname)
                                            {
                                                // Unchanged first name: the same current value on
                                                // both sides.
                                                AddParameter(command, "firstName",
                                                    CheckString(certificateFromExpert.Firstname, 255), ParamNull.NOT_NULL);
                                                // Matches the old side because the stored first name
                                                // is equal to the current one.
                                                AddParameter(command, "firstNameNew",
                                                    CheckString(certificateFromExpert.Firstname, 255), ParamNull.NOT_NULL);
                                            }
                                            else
                                            {
                                                // The changed first name sends the stored value as
                                                // old.
                                                AddParameter(command, "firstName",
                                                    CheckString(reportFederalTempCertificateSet.Firstname, 255), ParamNull.NOT_NULL);
                                                // The current first name as the new value.
                                                AddParameter(command, "firstNameNew",
                                                    CheckString(certificateFromExpert.Firstname, 255), ParamNull.NOT_NULL);
                                            }
                                        }

                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            // Unlike the surname and first name, the middle name
                                            // is added without the NOT_NULL flag, because it may
                                            // be missing.
                                            AddParameter(command, "midName",
                                                CheckString(certificateFromExpert.Middlename, 255));
                                            // Empty new side for a new record.
                                            AddParameter(command, "midNameNew");
                                        }
                                        else
                                        {
                                            //если отправлялось это отчество редактирование обновим новые значения, в противном случае, оставляем старые
                                            if (reportFederalTempCertificateSet.Middlename ==
                                                certificateFromExpert.Middlename)
                                            {
                                                // Unchanged middle name: the current value on both
                                                // sides.
                                                AddParameter(command, "midName",
                                                    CheckString(certificateFromExpert.Middlename, 255));
                                                // Same as the old side.
                                                AddParameter(command, "midNameNew",
                                                    CheckString(certificateFromExpert.Middlename, 255));
                                            }
                                            else
                                            {
                                                // The stored middle name as old when the values
                                                // differ. Two nulls count as equal and take the
                                                // unchanged branch.
                                                AddParameter(command, "midName",
                                                    CheckString(reportFederalTempCertificateSet.Middlename, 255));
                                                // The current middle name as the new value.
                                                AddParameter(command, "midNameNew",
                                                    CheckString(certificateFromExpert.Middlename, 255));
                                            }
                                        }

                                        // Fields without an old/new pair are sent with current
                                        // values only, whether the record is new or changed.
                                        AddParameter(command, "birthday", System.Data.SqlDbType.Date,
                                            certificateFromExpert.BirthDate, ParamNull.NOT_NULL);
                                        // The birthplace is sent with the NOT_NULL flag and
                                        // current value, whether the record is new or changed.
                                        AddParameter(command, "birthplace",
                                            CheckString(certificateFromExpert.BirthPlace, 255), ParamNull.NOT_NULL);
                                        // addressLive and addressReg both come from the same
                                        // Address field, so a changed address shows up only in the
                                        // addressReg pair.
                                        AddParameter(command, "addressLive",
                                            CheckString(certificateFromExpert.Address, 255), ParamNull.NOT_NULL);
                                        // The tax number is passed with a length of 12.
                                        AddParameter(command, "inn", CheckString(certificateFromExpert.Inn, 12));
                                        // Parameters added with a name only are sent with no
                                        // value. The same holds for the other name-only parameters
                                        // below.
                                        AddParameter(command, "snils");

                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            // A new record sends the current Address as the
                                            // registration address, the same value just sent as
                                            // addressLive.
                                            AddParameter(command, "addressReg",
                                                CheckString(certificateFromExpert.Address, 255));
                                            // Empty new side for a new record.
                                            AddParameter(command, "addressRegNew");
                                        }
                                        else
                                        {
                                            //если отправлялся этот адрес, обновим новые значения, в противном случае, оставляем старые
                                            if (reportFederalTempCertificateSet.Address ==
                                                certificateFromExpert.Address)
                                            {
                                                // Unchanged address: the current value on both
                                                // sides.
                                                AddParameter(command, "addressReg",
                                                    CheckString(certificateFromExpert.Address, 255));
                                                // Same value as the old side.
                                                AddParameter(command, "addressRegNew",
                                                    CheckString(certificateFromExpert.Address, 255));
                                            }
                                            else
                                            {
                                                // A changed address sends the stored Address as the
                                                // old registration address.
                                                AddParameter(command, "addressReg",
                                                    CheckString(reportFederalTempCertificateSet.Address, 255));
                                                // The current Address as the new registration
                                                // address.
                                                AddParameter(command, "addressRegNew",
                                                    CheckString(certificateFromExpert.Address, 255));
                                            }
                                        }

                                        // The region, district and street are sent from the record
                                        // with no old/new pair, so a change in them is not marked
                                        // as an edit.
                                        AddParameter(command, "subject", CheckString(certificateFromExpert.Region, 60));
                                        // The district name, passed with a length of 60 like the
                                        // other address parts.
                                        AddParameter(command, "area",
                                            CheckString(certificateFromExpert.RegionDistrict, 60));
                                        // The street, also passed with a length of 60.
                                        AddParameter(command, "street", CheckString(certificateFromExpert.Street, 60));

                                        // Both KLADR parameters are added by name only.
                                        AddParameter(command, "codeKladr");
                                        // The new-side KLADR parameter, also name-only.
                                        AddParameter(command, "codeKladrNew");

                                        // The territory is sent with no value.
                                        AddParameter(command, "territory");
                                        // Only the exact text "Ж" gives "Женский". Any other
                                        // value, including null or a lower-case letter, gives
                                        // "Мужской".
                                        AddParameter(command, "sex",
                                            certificateFromExpert.Sex == "Ж" ? "Женский" : "Мужской");
                                        // A missing citizenship code becomes 0 before it is
                                        // converted to text.
                                        AddParameter(command, "citizen",GetCitizenshipCert(certificateFromExpert.CitizenshipCode.GetValueOrDefault().ToString()));
                                        // Runs the owner data procedure for this record's numDoc.
                                        // Unlike the general document call, this one passes the
                                        // real num_Doc.
                                        ExecCommand(command, session_Id, num_Doc);

                                        //Данные о документе, удостоверяющем личность
                                        command = new SqlCommand("Zsp_pers22", connection);
                                        // The series and number are worked out again here, because
                                        // the split above ran only for records with a stored
                                        // state. They are cleared first so a new record does not
                                        // reuse stale values.
                                        serieTemp = String.Empty;
                                        // Cleared together with serieTemp, so a blank identity
                                        // number sends empty series and number for every record.
                                        numberTemp = String.Empty;
                                        // Runs the same split as the comparison block. For a
                                        // record whose number was already compacted there, this
                                        // pass gives the same series and number again.
                                        if (!string.IsNullOrWhiteSpace(certificateFromExpert.IdentityDocumentNumber))
                                        {
                                            if (!string.IsNullOrWhiteSpace(certificateFromExpert.IdentityDocumentNumber) &&
                                                certificateFromExpert.IdentityDocumentTypeCode == 21 &&
                                                certificateFromExpert.IdentityDocumentNumber.Replace(" ", "").Length >= 5)
                                            //паспорт гражданина РФ
                                            {
                                                // Type 21 with at least five characters without
                                                // spaces: spaces are removed before the series and
                                                // number are taken.
                                                certificateFromExpert.IdentityDocumentNumber =
                                                    certificateFromExpert.IdentityDocumentNumber.Replace(" ", "");
                                                // The first four characters, as in the comparison
                                                // block.
                                                serieTemp =
                                                    certificateFromExpert.IdentityDocumentNumber.Substring(0, 4);
                                                // Everything after the fourth character becomes the
                                                // number.
                                                numberTemp =
                                                    certificateFromExpert.IdentityDocumentNumber.Substring(4);
                                            }
                                            else
                                            {
                                                // The non-passport path trims the value first, so
                                                // the split does not produce a leading empty
                                                // element.
                                                certificateFromExpert.IdentityDocumentNumber =
                                                    certificateFromExpert.IdentityDocumentNumber.Trim();
                                                // The first reduction of double spaces.
                                                certificateFromExpert.IdentityDocumentNumber =
                                                    certificateFromExpert.IdentityDocumentNumber.Replace("  ", " ");
                                                // The second pass. Together they reduce a run of up
                                                // to four spaces to one.
                                                certificateFromExpert.IdentityDocumentNumber =
                                                    certificateFromExpert.IdentityDocumentNumber.Replace("  ", " ");

                                                // Splits at single spaces. Only the length of the
                                                // result and its first element are used.
                                                string[] serieNumberTemp = Regex.Split(
                                                    certificateFromExpert.IdentityDocumentNumber,
                                                    " ");
                                                // More than one part means a series and a number can
                                                // be separated.
                                                if (serieNumberTemp.Length > 1)
                                                {
                                                    // The first word becomes the series.
                                                    serieTemp = serieNumberTemp[0].Trim();
                                                    // The series is removed from the front, and the rest
                                                    // has its spaces removed to form the number.
                                                    numberTemp =
                                                        certificateFromExpert.IdentityDocumentNumber
                                                        .Remove(0, serieTemp.Length)
                                                        .Trim()
                                                        .Replace(" ", "");
                                                }
                                                else
                                                {
                                                    // No space means no series.
                                                    serieTemp = String.Empty;
                                                    // The whole value becomes the number.
                                                    numberTemp =
                                                        certificateFromExpert.IdentityDocumentNumber.Replace(
                                                            " ",
                                                            "");
                                                }
                                            }
                                        }

                                        // The identity document series and number use the split
                                        // values, which are compared with the stored series and
                                        // number.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            // The series is sent without CheckString, while the
                                            // number below is passed through CheckString with 25.
                                            AddParameter(command, "serUd", serieTemp, ParamNull.NOT_NULL);
                                            // Empty new side for a new record.
                                            AddParameter(command, "serUdNew");
                                        }
                                        else
                                        {
                                            // Compares the stored series with the series just
                                            // worked out, not with the raw IdentityDocumentNumber.
                                            if (reportFederalTempCertificateSet.IdentityDocumentSerie == serieTemp)
                                            {
                                                // Unchanged series: the current value on both sides.
                                                AddParameter(command, "serUd", serieTemp, ParamNull.NOT_NULL);
                                                // Same as the old side.
                                                AddParameter(command, "serUdNew", serieTemp, ParamNull.NOT_NULL);
                                            }
                                            else
                                            {
                                                // A changed series sends the stored series as old.
                                                AddParameter(command, "serUd",
                                                    reportFederalTempCertificateSet.IdentityDocumentSerie, ParamNull.NOT_NULL);
                                                // The current series as new.
                                                AddParameter(command, "serUdNew", serieTemp, ParamNull.NOT_NULL);
                                            }
                                        }

                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            // A new record sends only the current number.
                                            AddParameter(command, "numUd", CheckString(numberTemp, 25), ParamNull.NOT_NULL);
                                            // Empty new side for a new record.
                                            AddParameter(command, "numUdNew");
                                        }
                                        else
                                        {
                                            // Compares the stored number with the number just
                                            // worked out.
                                            if (reportFederalTempCertificateSet.IdentityDocumentNum == numberTemp)
                                            {
                                                // Unchanged number on both sides.
                                                AddParameter(command, "numUd", CheckString(numberTemp, 25), ParamNull.NOT_NULL);
                                                // Same as the old side.
                                                AddParameter(command, "numUdNew", CheckString(numberTemp, 25), ParamNull.NOT_NULL);
                                            }
                                            else
                                            {
                                                // A changed number sends the stored number as old.
                                                AddParameter(command, "numUd",
                                                    CheckString(reportFederalTempCertificateSet.IdentityDocumentNum, 25),
                                                    ParamNull.NOT_NULL);
                                                // The current number as new.
                                                AddParameter(command, "numUdNew", CheckString(numberTemp, 25), ParamNull.NOT_NULL);
                                            }
                                        }

                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            // The document type code is padded to two digits
                                            // before lookup. For example, 21 becomes "21" and 3
                                            // becomes "03".
                                            AddParameter(command, "typeUd",
                                                CheckString(
                                                    GetIdentityDocumentTypeCert(
                                                        string.Format("{0:00}", certificateFromExpert.IdentityDocumentTypeCode)),
                                                    150), ParamNull.NOT_NULL);
                                            // Empty new side for a new record.
                                            AddParameter(command, "typeUdNew");
                                        }
                                        else
                                        {
                                            // Compares the stored and current document type codes
                                            // before they are converted to text.
                                            if (reportFederalTempCertificateSet.IdentityDocumentTypeCode ==
                                                certificateFromExpert.IdentityDocumentTypeCode)
                                            {
                                                // Unchanged type: the current code, padded and
                                                // looked up, on both sides.
                                                AddParameter(command, "typeUd",
                                                    CheckString(
                                                        GetIdentityDocumentTypeCert(
                                                            string.Format("{0:00}", certificateFromExpert.IdentityDocumentTypeCode)),
                                                        150),
                                                    ParamNull.NOT_NULL);
                                                // Same text as the old side.
                                                AddParameter(command, "typeUdNew",
                                                    CheckString(
                                                        GetIdentityDocumentTypeCert(
                                                            string.Format("{0:00}", certificateFromExpert.IdentityDocumentTypeCode)),
                                                        150),
                                                    ParamNull.NOT_NULL);
                                            }
                                            else
                                            {
                                                // The old side is looked up from the stored code, so
                                                // a type change sends both descriptions.
                                                AddParameter(command, "typeUd",
                                                    CheckString(
                                                        GetIdentityDocumentTypeCert(
                                                            string.Format("{0:00}", reportFederalTempCertificateSet.IdentityDocumentTypeCode)),
                                                        150),
                                                    ParamNull.NOT_NULL);
                                                // The new side is looked up from the current code.
                                                AddParameter(command, "typeUdNew",
                                                    CheckString(
                                                        GetIdentityDocumentTypeCert(
                                                            string.Format("{0:00}", certificateFromExpert.IdentityDocumentTypeCode)),
                                                        150),
                                                    ParamNull.NOT_NULL);
                                            }
                                        }

                                        // The same default as before the comparison, so a missing
                                        // issue date is sent consistently.
                                        if (!certificateFromExpert.IdentityDocumentIssueDate.HasValue)
                                            certificateFromExpert.IdentityDocumentIssueDate = DateHelper.TaltatorBeginDate;

                                        // A new record sends the current issue date, which by this
                                        // point is never null because of the default above.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            AddParameter(command, "dateUd", System.Data.SqlDbType.Date,
                                                certificateFromExpert.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                            // Empty new side for a new record.
                                            AddParameter(command, "dateUdNew");
                                        }
                                        else
                                        {
                                            // Compares the stored issue date with the current one
                                            // after the default is applied.
                                            if (reportFederalTempCertificateSet.IdentityDocumentIssueDate ==
                                                certificateFromExpert.IdentityDocumentIssueDate)
                                            {
                                                // Unchanged issue date on both sides.
                                                AddParameter(command, "dateUd", System.Data.SqlDbType.Date,
                                                    certificateFromExpert.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                                // Same as the old side.
                                                AddParameter(command, "dateUdNew", System.Data.SqlDbType.Date,
                                                    certificateFromExpert.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                            }
                                            else
                                            {
                                                // A changed issue date sends the stored date as old.
                                                AddParameter(command, "dateUd", System.Data.SqlDbType.Date,
                                                    reportFederalTempCertificateSet.IdentityDocumentIssueDate,
                                                    ParamNull.NOT_NULL);
                                                // The current issue date as new.
                                                AddParameter(command, "dateUdNew", System.Data.SqlDbType.Date,
                                                    certificateFromExpert.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                            }
                                        }

                                        // The issuing body is added without the NOT_NULL flag,
                                        // like the middle name.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            // A new record sends only the current issuing body.
                                            AddParameter(command, "orgUd",
                                                CheckString(certificateFromExpert.IdentityDocumentIssued, 255));
                                            // Empty new side.
                                            AddParameter(command, "orgUdNew");
                                        }
                                        else
                                        {
                                            // Compares the stored and current issuing bodies as
                                            // plain strings.
                                            if (reportFederalTempCertificateSet.IdentityDocumentIssued ==
                                                certificateFromExpert.IdentityDocumentIssued)
                                            {
                                                // Unchanged issuing body on both sides.
                                                AddParameter(command, "orgUd",
                                                    CheckString(certificateFromExpert.IdentityDocumentIssued, 255));
                                                // Same as the old side.
                                                AddParameter(command, "orgUdNew",
                                                    CheckString(certificateFromExpert.IdentityDocumentIssued, 255));
                                            }
                                            else
                                            {
                                                // A changed issuing body sends the stored value as
                                                // old.
                                                AddParameter(command, "orgUd",
                                                    CheckString(reportFederalTempCertificateSet.IdentityDocumentIssued,
                                                    255));
                                                // The current issuing body as new.
                                                AddParameter(command, "orgUdNew",
                                                    CheckString(certificateFromExpert.IdentityDocumentIssued, 255));
                                            }
                                        }

                                        // The document expiry date is sent with no value.
                                        AddParameter(command, "dateExp");
                                        // Runs the identity document procedure for this record
                                        // before the address procedure.
                                        ExecCommand(command, session_Id, num_Doc);

                                        //Адрес проживания
                                        command = new SqlCommand("Zsp_pers25", connection);

                                        // The address parts sent here are current values only,
                                        // with no old/new pairs.
                                        AddParameter(command, "settlement", CheckString(certificateFromExpert.Village, 60));
                                        // The postal code is passed with a length of 6.
                                        AddParameter(command, "index", CheckString(certificateFromExpert.ZipCode, 6));
                                        // The city, passed with a length of 60.
                                        AddParameter(command, "city", CheckString(certificateFromExpert.City, 60));
                                        // The house number, with a length of 60.
                                        AddParameter(command, "house", CheckString(certificateFromExpert.HouseNumber, 60));
                                        // The building, with a length of 60.
                                        AddParameter(command, "build", CheckString(certificateFromExpert.Building, 60));
                                        // The apartment number, with a length of 60.
                                        AddParameter(command, "flat", CheckString(certificateFromExpert.ApartmentNumber, 60));

                                        // The region code of the address is converted for the
                                        // federal side. It is separate from the uploading region
                                        // sent earlier.
                                        AddParameter(command, "codeSubject", GetRegionCode(certificateFromExpert.RegionCode));
                                        // The city district, with a length of 60.
                                        AddParameter(command, "cityArea",
                                            CheckString(certificateFromExpert.CityDistrict, 60));
                                        // The construction parameter is added by name only.
                                        AddParameter(command, "constr");
                                        // Runs the address procedure before the licence procedure.
                                        ExecCommand(command, session_Id, num_Doc);

                                        //Данные об удостоверении
                                        command = new SqlCommand("Zsp_pers27", connection);

                                        // The licence type is sent as text derived from IsTemp,
                                        // not as a code.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            // IsTemp 1 names the licence as temporary. Any other
                                            // value names it as a tractor driver licence.
                                            AddParameter(command, "typeUd",
                                                certificateFromExpert.IsTemp == 1
                                                    ? "Временное удостоверение на право управления самоходными машинами"
                                                    : "Удостоверение тракториста-машиниста (тракториста)");
                                            // Empty new side for a new record.
                                            AddParameter(command, "typeUdNew");
                                        }
                                        else
                                        {
                                            // Compares the stored IsTemp value with the current
                                            // one.
                                            if (reportFederalTempCertificateSet.IsTemp == certificateFromExpert.IsTemp)
                                            {
                                                // Unchanged IsTemp: the same description on both
                                                // sides.
                                                AddParameter(command, "typeUd",
                                                    certificateFromExpert.IsTemp == 1
                                                        ? "Временное удостоверение на право управления самоходными машинами"
                                                        : "Удостоверение тракториста-машиниста (тракториста)");
                                                // Same text as the old side.
                                                AddParameter(command, "typeUdNew",
                                                    certificateFromExpert.IsTemp == 1
                                                        ? "Временное удостоверение на право управления самоходными машинами"
                                                        : "Удостоверение тракториста-машиниста (тракториста)");
                                            }
                                            else
                                            {
                                                // A changed IsTemp sends the description derived
                                                // from the stored value as old.
                                                AddParameter(command, "typeUd",
                                                    reportFederalTempCertificateSet.IsTemp == 1
                                                        ? "Временное удостоверение на право управления самоходными машинами"
                                                        : "Удостоверение тракториста-машиниста (тракториста)");
                                                // The description derived from the current value as
                                                // new.
                                                AddParameter(command, "typeUdNew",
                                                    certificateFromExpert.IsTemp == 1
                                                        ? "Временное удостоверение на право управления самоходными машинами"
                                                        : "Удостоверение тракториста-машиниста (тракториста)");
                                            }
                                        }

                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            // Licence series and number are cut to 2 and 6
                                            // characters by CheckString.
                                            AddParameter(command, "serUd", CheckString(certificateFromExpert.Serie, 2), ParamNull.NOT_NULL);
                                            // Empty new side for a new record.
                                            AddParameter(command, "serUdNew");
                                        }
                                        else
                                        {
                                            // Compares the raw stored and current series.
                                            if (reportFederalTempCertificateSet.Serie == certificateFromExpert.Serie)
                                            {
                                                // Unchanged series on both sides, passed with a
                                                // length of 2.
                                                AddParameter(command, "serUd", CheckString(certificateFromExpert.Serie, 2), ParamNull.NOT_NULL);
                                                // Same as the old side.
                                                AddParameter(command, "serUdNew", CheckString(certificateFromExpert.Serie, 2), ParamNull.NOT_NULL);
                                            }
                                            else
                                            {
                                                // A changed series sends the stored value as old.
                                                AddParameter(command, "serUd",
                                                    CheckString(reportFederalTempCertificateSet.Serie, 2),
                                                    ParamNull.NOT_NULL);
                                                // The current series as new.
                                                AddParameter(command, "serUdNew", CheckString(certificateFromExpert.Serie, 2), ParamNull.NOT_NULL);
                                            }
                                        }

                                        // The licence number is passed with a length of 6.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            AddParameter(command, "numUd", CheckString(certificateFromExpert.NumberText, 6), ParamNull.NOT_NULL);
                                            // Empty new side.
                                            AddParameter(command, "numUdNew");
                                        }
                                        else
                                        {
                                            // Compares the raw stored and current number text.
                                            if (reportFederalTempCertificateSet.NumberText == certificateFromExpert.NumberText)
                                            {
                                                // Unchanged number on both sides.
                                                AddParameter(command, "numUd", CheckString(certificateFromExpert.NumberText, 6), ParamNull.NOT_NULL);
                                                // Same as the old side.
                                                AddParameter(command, "numUdNew", CheckString(certificateFromExpert.NumberText, 6), ParamNull.NOT_NULL);
                                            }
                                            else
                                            {
                                                // A changed number sends the stored number as old.
                                                AddParameter(command, "numUd",
                                                    CheckString(reportFederalTempCertificateSet.NumberText, 6),
                                                    ParamNull.NOT_NULL);
                                                // The current number as new.
                                                AddParameter(command, "numUdNew", CheckString(certificateFromExpert.NumberText, 6), ParamNull.NOT_NULL);
                                            }
                                        }

                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            // The issue date is normalised when sent. The stored
                                            // comparison uses the raw OperationDate.
                                            AddParameter(command, "dateIssue", System.Data.SqlDbType.Date,
                                                CorrectDate(certificateFromExpert.OperationDate), ParamNull.NOT_NULL);
                                            // Empty new side for a new record.
                                            AddParameter(command, "dateIssueNew");
                                        }
                                        else
                                        {
                                            // Compared without CorrectDate, while every value sent
                                            // goes through CorrectDate. Two dates that are
                                            // raw-different but equal after correction still take
                                            // the changed branch.
                                            if (reportFederalTempCertificateSet.OperationDate ==
                                                certificateFromExpert.OperationDate)
                                            {
                                                // Unchanged issue date: the corrected current date
                                                // on both sides.
                                                AddParameter(command, "dateIssue", System.Data.SqlDbType.Date,
                                                    CorrectDate(certificateFromExpert.OperationDate), ParamNull.NOT_NULL);
                                                // Same as the old side.
                                                AddParameter(command, "dateIssueNew", System.Data.SqlDbType.Date,
                                                    CorrectDate(certificateFromExpert.OperationDate), ParamNull.NOT_NULL);
                                            }
                                            else
                                            {
                                                // A changed issue date sends the corrected stored
                                                // date as old.
                                                AddParameter(command, "dateIssue", System.Data.SqlDbType.Date,
                                                    CorrectDate(reportFederalTempCertificateSet.OperationDate),
                                                    ParamNull.NOT_NULL);
                                                // The corrected current date as new.
                                                AddParameter(command, "dateIssueNew", System.Data.SqlDbType.Date,
                                                    CorrectDate(certificateFromExpert.OperationDate), ParamNull.NOT_NULL);
                                            }
                                        }

                                        // The end date's time part is dropped and normalised again
                                        // before the comparison, so both stored and current values
                                        // are compared in the same form.
                                        certificateFromExpert.EndDate = CorrectDate(certificateFromExpert.EndDate.Value.Date);

                                        // EndDate has already been corrected once above and passes
                                        // through CorrectDate again when added.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            // A new record sends the corrected end date without
                                            // the NOT_NULL flag.
                                            AddParameter(command, "dateUntil", System.Data.SqlDbType.Date,
                                                CorrectDate(certificateFromExpert.EndDate));
                                            // Empty new side.
                                            AddParameter(command, "dateUntilNew");
                                        }
                                        else
                                        {
                                            // Compares the stored end date with the current end
                                            // date, which was corrected just above.
                                            if (reportFederalTempCertificateSet.EndDate == certificateFromExpert.EndDate)
                                            {
                                                // Unchanged end date on both sides.
                                                AddParameter(command, "dateUntil", System.Data.SqlDbType.Date,
                                                    CorrectDate(certificateFromExpert.EndDate));
                                                // Same as the old side.
                                                AddParameter(command, "dateUntilNew", System.Data.SqlDbType.Date,
                                                    CorrectDate(certificateFromExpert.EndDate));
                                            }
                                            else
                                            {
                                                // A changed end date sends the corrected stored
                                                // value as old.
                                                AddParameter(command, "dateUntil", System.Data.SqlDbType.Date,
                                                    CorrectDate(reportFederalTempCertificateSet.EndDate));
                                                // The corrected current value as new.
                                                AddParameter(command, "dateUntilNew", System.Data.SqlDbType.Date,
                                                    CorrectDate(certificateFromExpert.EndDate));
                                            }
                                        }

                                        // The licence issuing body comes from InspectorateName.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            // A new record sends only the current inspectorate
                                            // name.
                                            AddParameter(command, "orgUd",
                                                CheckString(certificateFromExpert.InspectorateName, 255));
                                            // Empty new side.
                                            AddParameter(command, "orgUdNew");
                                        }
                                        else
                                        {
                                            // Compares the stored and current inspectorate names.
                                            if (reportFederalTempCertificateSet.InspectorateName ==
                                                certificateFromExpert.InspectorateName)
                                            {
                                                // Unchanged name on both sides.
                                                AddParameter(command, "orgUd",
                                                    CheckString(certificateFromExpert.InspectorateName, 255));
                                                // Same as the old side.
                                                AddParameter(command, "orgUdNew",
                                                    CheckString(certificateFromExpert.InspectorateName, 255));
                                            }
                                            else
                                            {
                                                // A changed name sends the stored inspectorate name
                                                // as old.
                                                AddParameter(command, "orgUd",
                                                    CheckString(reportFederalTempCertificateSet.InspectorateName,
                                                                255));
                                                // The current name as new.
                                                AddParameter(command, "orgUdNew",
                                                    CheckString(certificateFromExpert.InspectorateName, 255));
                                            }
                                        }

                                        // isKatA is always sent as 0. The A1 to A4 subcategories
                                        // carry the actual flags.
                                        AddParameter(command, "isKatA", 0);


                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            // A category flag is 1 only when the text is exactly
                                            // "да". Any other value, including null, sends 0.
                                            AddParameter(command, "isKatA1", System.Data.SqlDbType.Decimal,
                                                         certificateFromExpert.AI == "да" ? 1 : 0);
                                            // Empty new side for a new record.
                                            AddParameter(command, "isKatA1new");
                                        }
                                        else
                                        {
                                            // Compares the raw texts, not the flags. For example,
                                            // stored "нет" and current "да" send isKatA1 0 and
                                            // isKatA1new 1, while stored null and current "нет"
                                            // take this branch too and send 0 on both sides.
                                            if (reportFederalTempCertificateSet.AI == certificateFromExpert.AI)
                                            {
                                                // Unchanged text: the same flag on both sides.
                                                AddParameter(command, "isKatA1", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.AI == "да" ? 1 : 0);
                                                // Same flag as the old side.
                                                AddParameter(command, "isKatA1new", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.AI == "да" ? 1 : 0);
                                            }
                                            else
                                            {
                                                // A changed text sends the flag derived from the
                                                // stored value as old.
                                                AddParameter(command, "isKatA1", System.Data.SqlDbType.Decimal,
                                                             reportFederalTempCertificateSet.AI == "да" ? 1 : 0);
                                                // The flag derived from the current value as new.
                                                AddParameter(command, "isKatA1new", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.AI == "да" ? 1 : 0);
                                            }
                                        }

                                        // A2 follows the same rule as A1: 1 only for the exact
                                        // text "да".
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            AddParameter(command, "isKatA2", System.Data.SqlDbType.Decimal,
                                                         certificateFromExpert.AII == "да" ? 1 : 0);
                                            // Empty new side.
                                            AddParameter(command, "isKatA2new");
                                        }
                                        else
                                        {
                                            // Compares the raw stored and current A2 texts.
                                            if (reportFederalTempCertificateSet.AII == certificateFromExpert.AII)
                                            {
                                                AddParameter(command, "isKatA2", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.AII == "да" ? 1 : 0);
                                                AddParameter(command, "isKatA2new", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.AII == "да" ? 1 : 0);
                                            }
                                            else
                                            {
                                                // The old A2 flag from the stored text.
                                                AddParameter(command, "isKatA2", System.Data.SqlDbType.Decimal,
                                                             reportFederalTempCertificateSet.AII == "да" ? 1 : 0);
                                                AddParameter(command, "isKatA2new", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.AII == "да" ? 1 : 0);
                                            }
                                        }

                                        // A3, the same rule.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            AddParameter(command, "isKatA3", System.Data.SqlDbType.Decimal,
                                                         certificateFromExpert.AIII == "да" ? 1 : 0);
                                            AddParameter(command, "isKatA3new");
                                        }
                                        else
                                        {
                                            // Compares the raw A3 texts.
                                            if (reportFederalTempCertificateSet.AIII == certificateFromExpert.AIII)
                                            {
                                                AddParameter(command, "isKatA3", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.AIII == "да" ? 1 : 0);
                                                AddParameter(command, "isKatA3new", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.AIII == "да" ? 1 : 0);
                                            }
                                            else
                                            {
                                                // The old A3 flag from the stored text.
                                                AddParameter(command, "isKatA3", System.Data.SqlDbType.Decimal,
                                                             reportFederalTempCertificateSet.AIII == "да" ? 1 : 0);
                                                AddParameter(command, "isKatA3new", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.AIII == "да" ? 1 : 0);
                                            }
                                        }

                                        // A4, the same rule.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            AddParameter(command, "isKatA4", System.Data.SqlDbType.Decimal,
                                                         certificateFromExpert.AIV == "да" ? 1 : 0);
                                            AddParameter(command, "isKatA4new");
                                        }
                                        else
                                        {
                                            // Compares the raw A4 texts.
                                            if (reportFederalTempCertificateSet.AIV == certificateFromExpert.AIV)
                                            {
                                                AddParameter(command, "isKatA4", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.AIV == "да" ? 1 : 0);
                                                AddParameter(command, "isKatA4new", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.AIV == "да" ? 1 : 0);
                                            }
                                            else
                                            {
                                                // The old A4 flag from the stored text.
                                                AddParameter(command, "isKatA4", System.Data.SqlDbType.Decimal,
                                                             reportFederalTempCertificateSet.AIV == "да" ? 1 : 0);
                                                AddParameter(command, "isKatA4new", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.AIV == "да" ? 1 : 0);
                                            }
                                        }

                                        // Category B, the same "да" rule.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            AddParameter(command, "isKatB", System.Data.SqlDbType.Decimal,
                                                         certificateFromExpert.B == "да" ? 1 : 0);
                                            AddParameter(command, "isKatBnew");
                                        }
                                        else
                                        {
                                            // Compares the raw B texts.
                                            if (reportFederalTempCertificateSet.B == certificateFromExpert.B)
                                            {
                                                AddParameter(command, "isKatB", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.B == "да" ? 1 : 0);
                                                AddParameter(command, "isKatBnew", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.B == "да" ? 1 : 0);
                                            }
                                            else
                                            {
                                                // The old B flag from the stored text.
                                                AddParameter(command, "isKatB", System.Data.SqlDbType.Decimal,
                                                             reportFederalTempCertificateSet.B == "да" ? 1 : 0);
                                                AddParameter(command, "isKatBnew", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.B == "да" ? 1 : 0);
                                            }
                                        }

                                        // Category C, the same rule.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            AddParameter(command, "isKatC", System.Data.SqlDbType.Decimal,
                                                         certificateFromExpert.C == "да" ? 1 : 0);
                                            AddParameter(command, "isKatCnew");
                                        }
                                        else
                                        {
                                            // Compares the raw C texts.
                                            if (reportFederalTempCertificateSet.C == certificateFromExpert.C)
                                            {
                                                AddParameter(command, "isKatC", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.C == "да" ? 1 : 0);
                                                AddParameter(command, "isKatCnew", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.C == "да" ? 1 : 0);
                                            }
                                            else
                                            {
                                                // The old C flag from the stored text.
                                                AddParameter(command, "isKatC", System.Data.SqlDbType.Decimal,
                                                             reportFederalTempCertificateSet.C == "да" ? 1 : 0);
                                                AddParameter(command, "isKatCnew", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.C == "да" ? 1 : 0);
                                            }
                                        }

                                        // Category D, the same rule.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            AddParameter(command, "isKatD", System.Data.SqlDbType.Decimal,
                                                         certificateFromExpert.D == "да" ? 1 : 0);
                                            AddParameter(command, "isKatDnew");
                                        }
                                        else
                                        {
                                            // Compares the raw D texts.
                                            if (reportFederalTempCertificateSet.D == certificateFromExpert.D)
                                            {
                                                AddParameter(command, "isKatD", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.D == "да" ? 1 : 0);
                                                AddParameter(command, "isKatDnew", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.D == "да" ? 1 : 0);
                                            }
                                            else
                                            {
                                                // The old D flag from the stored text.
                                                AddParameter(command, "isKatD", System.Data.SqlDbType.Decimal,
                                                             reportFederalTempCertificateSet.D == "да" ? 1 : 0);
                                                AddParameter(command, "isKatDnew", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.D == "да" ? 1 : 0);
                                            }
                                        }

                                        // Category E, the same rule.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            AddParameter(command, "isKatE", System.Data.SqlDbType.Decimal,
                                                         certificateFromExpert.E == "да" ? 1 : 0);
                                            AddParameter(command, "isKatEnew");
                                        }
                                        else
                                        {
                                            // Compares the raw E texts.
                                            if (reportFederalTempCertificateSet.E == certificateFromExpert.E)
                                            {
                                                AddParameter(command, "isKatE", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.E == "да" ? 1 : 0);
                                                AddParameter(command, "isKatEnew", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.E == "да" ? 1 : 0);
                                            }
                                            else
                                            {
                                                // The old E flag from the stored text.
                                                AddParameter(command, "isKatE", System.Data.SqlDbType.Decimal,
                                                             reportFederalTempCertificateSet.E == "да" ? 1 : 0);
                                                AddParameter(command, "isKatEnew", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.E == "да" ? 1 : 0);
                                            }
                                        }

                                        // Category F, the same rule.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            AddParameter(command, "isKatF", System.Data.SqlDbType.Decimal,
                                                         certificateFromExpert.F == "да" ? 1 : 0);
                                            AddParameter(command, "isKatFnew");
                                        }
                                        else
                                        {
                                            // Compares the raw F texts.
                                            if (reportFederalTempCertificateSet.F == certificateFromExpert.F)
                                            {
                                                AddParameter(command, "isKatF", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.F == "да" ? 1 : 0);
                                                AddParameter(command, "isKatFnew", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.F == "да" ? 1 : 0);
                                            }
                                            else
                                            {
                                                // The old F flag from the stored text.
                                                AddParameter(command, "isKatF", System.Data.SqlDbType.Decimal,
                                                             reportFederalTempCertificateSet.F == "да" ? 1 : 0);
                                                AddParameter(command, "isKatFnew", System.Data.SqlDbType.Decimal,
                                                             certificateFromExpert.F == "да" ? 1 : 0);
                                            }
                                        }

                                        // The special notes are added without the NOT_NULL flag
                                        // and passed with a length of 255.
                                        if (reportFederalTempCertificateSet == null)
                                        {
                                            AddParameter(command, "specNote",
                                                CheckString(certificateFromExpert.SpecialNotes, 255));
                                            // Empty new side.
                                            AddParameter(command, "specNoteNew");
                                        }
                                        else
                                        {
                                            // Compares the stored and current special notes.
                                            if (reportFederalTempCertificateSet.SpecialNotes ==
                                                certificateFromExpert.SpecialNotes)
                                            {
                                                // Unchanged notes on both sides.
                                                AddParameter(command, "specNote",
                                                    CheckString(certificateFromExpert.SpecialNotes, 255));
                                                // Same as the old side.
                                                AddParameter(command, "specNoteNew",
                                                    CheckString(certificateFromExpert.SpecialNotes, 255));
                                            }
                                            else
                                            {
                                                // Changed notes send the stored value as old.
                                                AddParameter(command, "specNote",
                                                    CheckString(reportFederalTempCertificateSet.SpecialNotes, 255));
                                                // The current notes as new.
                                                AddParameter(command, "specNoteNew",
                                                    CheckString(certificateFromExpert.SpecialNotes, 255));
                                            }
                                        }

                                        // Ban dates are sent only when IsDeprivation is true. Null
                                        // and false both send no ban.
                                        if (certificateFromExpert.IsDeprivation == true)
                                        {
                                            // The ban flag is sent without an old/new pair. A
                                            // lifted or added ban is sent as the current state
                                            // only.
                                            AddParameter(command, "isBan", System.Data.SqlDbType.Decimal, 1);
                                            // The ban start date is passed as it stands, without
                                            // CorrectDate.
                                            AddParameter(command, "dateBan", System.Data.SqlDbType.Date,
                                                         certificateFromExpert.DeprivationActivateDate);
                                            // The ban end date is also passed as it stands.
                                            AddParameter(command, "dateBanUntil", System.Data.SqlDbType.Date,
                                                         certificateFromExpert.DeprivationEndDate);
                                        }
                                        else
                                        {
                                            // With no ban, both ban dates are added without a
                                            // value.
                                            AddParameter(command, "isBan", System.Data.SqlDbType.Decimal, 0);
                                            AddParameter(command, "dateBan");
                                            AddParameter(command, "dateBanUntil");
                                        }

                                        //Экзамены не сохранились в этом состоянии
                                        AddParameter(command, "isUdConf");

                                        // The return-related parameters are sent with no value.
                                        AddParameter(command, "isUdRet");
                                        // The return date has no value.
                                        AddParameter(command, "dateUdRet");
                                        // The ban date for the licence has no value.
                                        AddParameter(command, "dateUdBan");

                                        //Экзамены не сохранились в этом состоянии
                                        AddParameter(command, "foundUdret");

                                        // sizeArray is the count of Zsp_pers27arr rows that
                                        // follow: one per base document item plus one for a
                                        // medical record. For example, two items and a medical
                                        // record give 3.
                                        string baseDoc = certificateFromExpert.BaseDocuments;
                                        // Stays null when there is no base document XML, which
                                        // makes the item loop below do nothing.
                                        XmlNodeList xmlNodeBase = null;
                                        // A blank BaseDocuments skips XML parsing entirely, and
                                        // only the medical record can add an array row.
                                        if (string.IsNullOrWhiteSpace(baseDoc))
                                        {
                                            // 0 or 1 rows follow, depending only on whether
                                            // Medical is non-blank.
                                            AddParameter(command, "sizeArray",
                                                string.IsNullOrWhiteSpace(certificateFromExpert.Medical) ? 0 : 1);
                                            // Runs the licence procedure before any array row is
                                            // sent.
                                            ExecCommand(command, session_Id, num_Doc);
                                        }
                                        else
                                        {
                                            // A new XmlDocument for each record, so no parsed
                                            // state carries over between records.
                                            XmlDocument xmlBase = new XmlDocument();
                                            // With no resolver, external entities and DTDs in the
                                            // stored XML are not fetched.
                                            xmlBase.XmlResolver = null;

                                            // Malformed XML throws here. The catch below reports
                                            // the error for this record.
                                            xmlBase.LoadXml(baseDoc);
                                            // GetElementsByTagName matches item elements at any
                                            // depth, in document order, so nested items count too.
                                            xmlNodeBase = xmlBase.GetElementsByTagName("item");

                                            // For example, three items and a blank Medical give
                                            // sizeArray 3.
                                            AddParameter(command, "sizeArray",
                                                         xmlNodeBase.Count +
                                                         (string.IsNullOrWhiteSpace(certificateFromExpert.Medical) ? 0 : 1));
                                            // Zsp_pers27 must run before its array rows, and the
                                            // array rows follow in the order medical first, then
                                            // base items.
                                            ExecCommand(command, session_Id, num_Doc);
                                        }
                                        // The medical row is sent first whenever Medical is
                                        // non-blank, whether or not base documents exist.
                                        if (!string.IsNullOrWhiteSpace(certificateFromExpert.Medical))
                                        {
                                            // Each array row is its own command on the shared
                                            // connection, tagged with the same session and numDoc.
                                            command = new SqlCommand("Zsp_pers27arr", connection);
                                            // The medical text is sent in the same foundIssue
                                            // parameter as the base document rows.
                                            AddParameter(command, "foundIssue",
                                                         CheckString(certificateFromExpert.Medical, 255));
                                            // Runs the medical array row.
                                            ExecCommand(command, session_Id, num_Doc);
                                        }

                                        //Документы об образовании не существуют для этой категории


                                        if (xmlNodeBase != null)
                                        {
                                            // Iterates the item nodes found above in document
                                            // order.
                                            foreach (object item in xmlNodeBase)
                                            {
                                                // InnerText joins the text of all descendants, so an
                                                // item with child elements is sent as their combined
                                                // text.
                                                string element = ((XmlNode)item).InnerText;
                                                //услуга основание выдачи временного удостоверения
                                                command = new SqlCommand("Zsp_pers27arr", connection);
                                                // Each item's text becomes one foundIssue row.
                                                AddParameter(command, "foundIssue", CheckString(element, 255));
                                                // One call per item, in the same session and numDoc
                                                // as the licence row.
                                                ExecCommand(command, session_Id, num_Doc);
                                            }
                                        }

                                        //common data
                                        command = new SqlCommand("Zsp_pers126", connection);

                                        // Operation type 31 is a duplicate issue, so the old
                                        // licence is flagged as returned. Any other operation is a
                                        // new issue.
                                        if (certificateFromExpert.OperationType_Id == 31)
                                        //удостоверение сопровождает результат проведения услуги «Выдача дубликата временного удостоверения»
                                        {
                                            // isCheft is 0 in both branches.
                                            AddParameter(command, "isCheft", 0);
                                            // A duplicate is not a new issue.
                                            AddParameter(command, "isNewIssue", 0);
                                            // Marks the licence as a duplicate.
                                            AddParameter(command, "isDublicate", 1);
                                            // The old licence is reported as returned only for a
                                            // duplicate.
                                            AddParameter(command, "isOldReturn", 1);
                                        }
                                        else
                                        {
                                            // isCheft is 0 here too.
                                            AddParameter(command, "isCheft", 0);
                                            // Any operation type other than 31 is reported as a
                                            // new issue.
                                            AddParameter(command, "isNewIssue", 1);
                                            // Not a duplicate.
                                            AddParameter(command, "isDublicate", 0);
                                            // No old licence is reported as returned.
                                            AddParameter(command, "isOldReturn", 0);
                                        }
                                        // The last procedure for the record. After it succeeds the
                                        // record counts as sent.
                                        ExecCommand(command, session_Id, num_Doc);

                                        // Counted only after every procedure for the record has
                                        // run without error.
                                        certificateTempSentCount++;

                                        //сохранению в бд
                                        if (!onlyForCheck)
                                        {
                                            // The sent state is saved as the new stored state,
                                            // with the session id, for the status check on the
                                            // next run.
                                            SaveCertificateTemp(unitOfWork, reportFederalTempCertificateSet, certificateFromExpert, num_Doc, serieTemp, numberTemp, dataCounter, false, session_Id, reportFederalTempCertificateSetOld);

                                            // When loading from Expert, pending changes are
                                            // flushed every 100 records and a new unit of work is
                                            // started, which keeps the context small on long runs.
                                            if (fromExpert && dataCounter % 100 == 0)//сохраняем для загруженных из Эксперта
                                            {
                                                // Flushes only when a sent record lands on a
                                                // multiple of 100. Skipped records reach continue
                                                // before this point, so if record 100 is skipped,
                                                // nothing is flushed until a later multiple is sent.
                                                unitOfWork.SaveChangesWithoutCheck();
                                                // The flushed unit of work is disposed so its
                                                // tracked entities are released.
                                                unitOfWork.Dispose();
                                                // The replacement serves the rest of the page and is
                                                // saved after the foreach.
                                                unitOfWork = new UnitOfWorkPlatform(6000);
                                            }
                                        }
                                        
                                        //Обновляем количество выгруженных записей
                                        UpdateAndCheckCount(connection, session_Id, certificateFromExpert.UpdateTimestamp, UsmtTable.UdosTemp, newCert);
                                    }
                                    catch (Exception err)
                                    {
                                        // A failed record is saved with its error only for write
                                        // errors reported by the federal procedures. Other errors
                                        // are only thrown on.
                                        if (!onlyForCheck)
                                        {
                                            // Only a USMTWriteException leads to a save with the
                                            // error flag and message. The stored state passed is
                                            // whatever the record had reached, and may be null for
                                            // a new record.
                                            if (err is USMTWriteException)
                                                SaveCertificateTemp(unitOfWork, reportFederalTempCertificateSet, certificateFromExpert, num_Doc, serieTemp, numberTemp, dataCounter, true, session_Id, reportFederalTempCertificateSetOld, ExceptionHelper.GetFullMessage(err));
                                        }
                                        // ThrowError receives the record Id, series and number so
                                        // the failing licence can be found.
                                        if(certificateFromExpert!= null)
                                            ThrowError(string.Format("Ошибка при записи Врем. удостоверения Id={0}, №{1} {2}", certificateFromExpert.Id, certificateFromExpert.Serie, certificateFromExpert.NumberText), err);
                                        else
                                            ThrowError(String.Empty, err);
                                    }
                                }

                                // Saves whatever the page left unsaved, including records that
                                // were only created from licence data.
                                unitOfWork.SaveChangesWithoutCheck();

                                // A page that sent something closes its session. A page of only
                                // skipped records has none and just recounts the timestamp.
                                if (session_Id != Guid.Empty)
                                {
                                    // Closes the session opened by the first sent record of the
                                    // page, after the unit of work is saved.
                                    CloseSession(connection, session_Id);
                                }
                                else
                                {
                                    // A page with no sent record has no session to close and calls
                                    // CountTimestamp instead.
                                    CountTimestamp();
                                }
                            }
                        }

                        // Disposes the last unit of work of this batch before the next query or
                        // the end of the loop.
                        unitOfWork.Dispose();
                        // Only Expert-sourced uploads read further batches. Otherwise one batch is
                        // processed.
                        if (!fromExpert)
                            break;
                    }
                    // Logged after the batch loop ends, either because a batch came back short or
                    // because the upload is not from Expert.
                    printLog("Конец выгрузки данных \"ВРЕМ. УДОСТОВЕРЕНИЯ\"");
            }
            else
                printLog(opt.ValueData != USMTNameLastUploadConst.Loader
                    ? "По удаленным удостоверениям имеются необработанные в МСХ записи. Выгрузка будет продолжена после обработки записей в МСХ."
                    : "Имеются неотправленные удаленные удостоверения. Выгрузка будет продолжена после их обработки в МСХ.");
            #endregion
        }
    }
}
