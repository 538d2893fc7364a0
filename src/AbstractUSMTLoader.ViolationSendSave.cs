/*
 * Exports administrative-violation records to a remote SQL Server through a fixed series of stored
 * procedures, and keeps a local tracking copy of each record it sends. SendDataToUSMTAdmViolation
 * can first refresh the confirmation statuses of earlier sessions and stop if any records are
 * still unconfirmed. It then reads the source view in batches of selectSize and splits each batch
 * into passes of at most packageSize sent records. Each pass opens one remote session, and each
 * record in it goes through Zsp_GeneralDocData, Zsp_viol20, Zsp_viol31, Zsp_viol40 and Zsp_viol50
 * in that order. SaveAdministrativeViolation writes the tracking entity and, on write failures, a
 * USMTError row. The methods share maxSendedTimestampAdm, _totalstop, onlyForCheck, fromExpert and
 * loadOld with the rest of the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Common;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract partial class AbstractUSMTLoader
    {
        /// <summary>
        /// admViolationSentCount reports how many records were actually sent. It stays -1 when the
        /// method returns before the export starts: after a failed or incomplete status check, or
        /// when no records are found. It is also set back to -1 when comparing a record with its
        /// stored copy fails.
        /// </summary>
        private void SendDataToUSMTAdmViolation(SqlConnection connection, DateTime beginDate, DateTime? endDate, out int admViolationSentCount)
        {
            // Assigned first so that every early return below leaves the out parameter set to -1.
            admViolationSentCount = -1;
            // In check-only mode the status refresh is skipped and the export starts at once.
            if (!onlyForCheck)
            {
                _worker.ReportProgress(0, new USMTLoaderState { caption = "АДМИНИСТРАТИВНЫЕ ПРАВОНАРУШЕНИЯ. Проверка обработки статусов в МСХ." });

                printLog("Загрузка статусов обработки в МСХ по адм. практике.");
                // Tracking rows from earlier exports that the remote side has not confirmed yet.
                // Their Session_Id values drive the refresh below.
                List<USMTReportFederalAdministrativeViolationSet> usmtErrorSessions = new FederalReportDAO(
                    new UnitOfWorkPlatform(6000)).UsmtReportFederalUnconfirmedAdministrativeViolations();
                if (usmtErrorSessions.Count > 0)
                {
                    try
                    {
                        // Reduces the rows to distinct session ids by grouping on Session_Id and
                        // taking the first row of each group. For example, rows with sessions A,
                        // A, B give [A, B].
                        List<Guid?> usmtSessions =
                            (from x in usmtErrorSessions group x by x.Session_Id into x select x.First()).Select(x => x.Session_Id).ToList();
                        printLog("Обновление статусов обработки в МСХ");
                        foreach (var usmtSession in usmtSessions)
                        {
                            Guid session = usmtSession.Value;
                            // Each session is refreshed in its own unit of work, which the using
                            // block disposes before the next session.
                            using (UnitOfWorkPlatform uow = new UnitOfWorkPlatform())
                            {
                                UpdateUSMTAdministrativeViolation(uow, connection, session);
                            }
                        }
                        // Queries again after the refresh. Any record still unconfirmed stops the
                        // whole export, so no new data is sent while the remote side has pending
                        // records.
                        if (new FederalReportDAO(
                            new UnitOfWorkPlatform(6000)).UsmtReportFederalUnconfirmedAdministrativeViolations().Count > 0)
                        {
                            printLog("По административным правонарушениям имеются необработанные в МСХ записи. Выгрузка будет продолжена после обработки записей в МСХ.");
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure during the check is only logged. The method then returns
                        // with the count still -1 and nothing exported.
                        printLog("При проверке статусов обработки в МСХ произошла ошибка: " + ex.GetFullMessage());
                        return;
                    }
                }
            }

            printLog("Начало выгрузки данных \"АДМ. ПРАКТИКА\"");
            printLog(String.Format("Выгрузка производится пакетами по {0} записей.", selectSize));
            _worker.ReportProgress(0, new USMTLoaderState { caption = "АДМ. ПРАКТИКА. Запрос количества данных из базы" });
            // The total is used only for the early exit below and as the denominator of the
            // progress percentage.
            int recordCount = new FederalReportDAO(new UnitOfWorkPlatform(6000)).UsmtReportFederalAdministrativeViolationCount(beginDate, endDate, startTimestampAdm);
            int recordI = 0;
            // Because this return comes before the count is set to 0, "no new records" is reported
            // to the caller as -1.
            if (recordCount == 0)
            {
                printLog("Конец выгрузки данных \"АДМ. ПРАКТИКА\" (нет новых записей)");
                return;
            }
            // select is the row offset into the view for the next batch. selectCount holds the
            // size of the last batch, and the loop uses it to decide whether to continue.
            int select = 0;
            int selectCount = this.selectSize;
            admViolationSentCount = 0;
            // Continues while the last batch was full. With selectSize 1000, a batch of 1000 rows
            // continues and a batch of 370 stops. The break at the end of the loop also limits
            // non-expert runs to a single batch.
            while (selectCount == this.selectSize)
            {
                // Batch number shown in the log: offset 2000 with size 1000 is batch 3.
                printLog(String.Format("АДМ. ПРАКТИКА. Запрос пакета №{0} - {1} записей из базы", 
                    (select / this.selectSize) + 1, 
                    this.selectSize));
                List<UsmtFederalAdministrativeViolationView> usmtData = null;
                // This unit of work is replaced several times below. Whichever one is current at
                // the end of the batch is disposed after the block.
                UnitOfWorkPlatform uow = new UnitOfWorkPlatform(6000);
                {
                    // The offset is passed in before it is advanced, so the next batch starts
                    // right after this one.
                    usmtData = new FederalReportDAO(uow).UsmtReportFederalAdministrativeViolation(beginDate, endDate, this.selectSize, startTimestampAdm, select);
                    select += this.selectSize;
                    // A selectSize of exactly 50 sets selectCount to 0, so the loop ends after
                    // this batch even if it was full.
                    if (this.selectSize == 50)
                    {
                        selectCount = 0;
                    }
                    else
                    {
                        selectCount = usmtData.Count;
                    }
                    if (usmtData.Count > 0)
                    {
                        // page counts the records the previous pass consumed from usmtData. They
                        // are removed at the start of the next pass.
                        int page = 0;
                        // The batch is worked through in at most PagesInSelect passes. Each pass
                        // sends at most packageSize records and has its own session and unit of
                        // work.
                        for (int i = 0; i < this.PagesInSelect; i++)
                        {
                            // The previous pass saved its changes at the end of the loop body, so
                            // the old unit of work can be dropped and a fresh one started.
                            uow.Dispose();
                            uow = new UnitOfWorkPlatform(6000);
                            if (page > 0)
                            {
                                // Removes every record the previous pass looked at, including
                                // those skipped as unchanged or not to be sent, because page is
                                // incremented before those checks. Example: 30 skipped and 100
                                // sent gives page 130.
                                usmtData.RemoveRange(0, page);
                            }
                            if (usmtData.Count == 0)
                            {
                                break;
                            }
                            
                            page = 0;
                            int readed = 0;
                            // numSession stays Guid.Empty until a record in this pass is actually
                            // sent. After the loop this decides between CloseSession and
                            // CountTimestamp.
                            Guid numSession = Guid.Empty;
                            long num_Doc = -1;
                            USMTReportFederalAdministrativeViolationSet oldUsmtItem = null;

                            foreach (var data in usmtData)
                            {
                                // readed counts only records that are sent, so skipped records do
                                // not use up the package size. The record that triggers this break
                                // is not counted in page, so it becomes the first record of the
                                // next pass.
                                if (readed == packageSize)
                                {
                                    break;
                                }
                                page++;
                                // A stop request returns at once. The pass's pending unit-of-work
                                // changes are not saved here, and an open session is not closed
                                // here.
                                if (_totalstop)
                                {
                                    return;
                                }
                                try
                                {
                                    // recordI counts every record seen, including skipped ones.
                                    // The progress value is recordI*100/recordCount, so 250 of
                                    // 1000 reports 25.
                                    recordI++;
                                    _worker.ReportProgress(recordI * 100 / recordCount, new USMTLoaderState { caption = String.Format("АДМ. ПРАКТИКА. Загружено {0} из {1}", recordI, recordCount) });

                                    // The tracking-table key and remote document number come from
                                    // GetTypeId, using the source Id and the Adm table type. The
                                    // same value is used as numDoc and as the tracking entity's
                                    // Id.
                                    num_Doc = GetTypeId(data.Id, (int)UsmtTable.Adm);
                                    // With loadOld off, no stored copy is looked up, so every
                                    // record is treated as new and sent with typeDoc 0.
                                    oldUsmtItem = loadOld ? uow.DbSet<USMTReportFederalAdministrativeViolationSet>().FirstOrDefault(x => x.Id == num_Doc) : null;
                                    var isNew = oldUsmtItem == null;

                                    // The resolution article takes precedence over the protocol
                                    // article. If GetAdmArticle returns "не передавать", the
                                    // record is not sent and only advances the timestamp.
                                    String article = GetAdmArticle(data.ArticleViolationsNumberResolution ?? data.ArticleViolationsNumberProtocol);
                                    if (article != "не передавать")
                                    {
                                        // Normalizes the view row the same way the sending code
                                        // below does. This makes the projection compared at 150
                                        // match what was saved when the record was sent. For
                                        // example, GrzCode "7" becomes "07", and a blank
                                        // AuthorizedName becomes null.
                                        if (oldUsmtItem != null)
                                        {
                                            if (data.PersonBirthDate < DateHelper.TaltatorBeginDate)
                                            {
                                                data.PersonBirthDate = DateHelper.TaltatorBeginDate;
                                            }
                                            if (String.IsNullOrWhiteSpace(data.AuthorizedName))
                                            {
                                                data.AuthorizedName = null;
                                            }
                                            if (data.GrzCode != null)
                                            {
                                                data.GrzCode = data.GrzCode.Trim();
                                                if (data.GrzCode.Length < 2)
                                                {
                                                    data.GrzCode = data.GrzCode.PadLeft(2, '0');
                                                }
                                            }
                                            try
                                            {
                                                // Skips the send when the stored copy is not in
                                                // ERROR status and equals a fresh projection of the
                                                // view row. Rows in ERROR status are therefore
                                                // always resent.
                                                if (oldUsmtItem.ConfirmStatus != USMT_CONFIRM_STATUS.ERROR && UsmtObjectsEqual(
                                                    oldUsmtItem,
                                                    CreateAdministrativeViolationFromView(data)))
                                                {
                                                    // maxSendedTimestampAdm only grows. It keeps the
                                                    // largest UpdateTimestamp among the records handled
                                                    // without a send.
                                                    if (!this.maxSendedTimestampAdm.HasValue ||
                                                        this.maxSendedTimestampAdm < data.UpdateTimestamp)
                                                    {
                                                        this.maxSendedTimestampAdm = data.UpdateTimestamp;
                                                    }
                                                    continue;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                // A comparison failure is rethrown as
                                                // ApplicationException. The catch at the end of the
                                                // record loop then hands it to ThrowError with the
                                                // record details.
                                                admViolationSentCount = -1;
                                                throw new ApplicationException("Возникла ошибка при сравнении объектов: " 
                                                    + ex.GetFullMessage());
                                            }
                                        }
                                        // The session is opened lazily on the first record that is
                                        // really sent. A pass in which every record is skipped
                                        // opens no session.
                                        if (readed == 0)
                                        {
                                            numSession = OpenSession(connection);
                                        }
                                        if (recordLogging)
                                        {
                                            this.printLog(String.Format("{2}. Адм. практика №{0} - {1}",
                                                num_Doc,
                                                isNew ? "новая" : "изменение", recordI));
                                        }
                                        readed++;

                                        // Header block for the document. typeDoc is 0 for a record
                                        // with no stored copy and 1 for a changed record. Date and
                                        // time are the moment of sending, not values from the
                                        // record.
                                        SqlCommand cmd = new SqlCommand("Zsp_GeneralDocData", connection);
                                        AddParameter(cmd, "numSession", SqlDbType.UniqueIdentifier, numSession);
                                        AddParameter(cmd, "numDoc", SqlDbType.Decimal, num_Doc);
                                        AddParameter(cmd, "typeBlock", SqlDbType.Decimal, (int)UsmtTable.Adm);
                                        // The region number is formatted to two digits, so 5
                                        // becomes "05".
                                        AddParameter(cmd, "numRegion", String.Format("{0:00}", GetRegionInt((int)Current.RegionCode)));
                                        AddParameter(cmd, "dateDoc", SqlDbType.Date, DateTime.Now.Date);
                                        AddParameter(cmd, "timeDoc", SqlDbType.Time, DateTime.Now.TimeOfDay);
                                        AddParameter(cmd, "typeDoc", SqlDbType.Decimal, isNew ? 0 : 1);
                                        AddParameter(cmd, "operatorName", CheckString(Current.Inspector.FullName, 255));
                                        ExecCommandBase(cmd, numSession, -1);

                                        // Offender block. Official maps to "должностное лицо",
                                        // Individual and Companion both map to "гражданин", and
                                        // Lawyer maps to "ЮЛ". Any other person group throws, and
                                        // the catch below reports it through ThrowError.
                                        cmd = new SqlCommand("Zsp_viol20", connection);
                                        string violType = null;
                                        if (data.PersonGroup_Id == (long)PersonGroup.Official)
                                        {
                                            violType = "должностное лицо";
                                        }
                                        else if (data.PersonGroup_Id == (long)PersonGroup.Individual)
                                        {
                                            violType = "гражданин";
                                        }
                                        else if (data.PersonGroup_Id == (long)PersonGroup.Companion)
                                        {
                                            violType = "гражданин";
                                        }
                                        else if (data.PersonGroup_Id == (long)PersonGroup.Lawyer)
                                        {
                                            violType = "ЮЛ";
                                        }
                                        else
                                        {
                                            throw new NotSupportedException(
                                                $"Неизвестный тип нарушителя: {data.PersonGroupName}");
                                        }
                                        AddParameter(cmd, "typeViol", violType);
                                        // The same clamp as at 132 is repeated because new records
                                        // never passed through that block.
                                        if (data.PersonBirthDate < DateHelper.TaltatorBeginDate)
                                        {
                                            data.PersonBirthDate = DateHelper.TaltatorBeginDate;
                                        }
                                        AddParameter(cmd, "Birthday", SqlDbType.Date, data.PersonBirthDate);
                                        // Each string field goes through CheckString with a
                                        // field-specific length limit: 13 for Ogrn, 12 for Inn, 9
                                        // for Kpp, and 255 for free-text fields.
                                        AddParameter(cmd, "Ogrn", CheckString(data.Ogrn, 13));
                                        AddParameter(cmd, "Inn", CheckString(data.Inn, 12));
                                        AddParameter(cmd, "Birthplace", CheckString(data.PersonBirthPlace, 255));
                                        AddParameter(cmd, "Address", CheckString(data.PersonAddress, 255));
                                        AddParameter(cmd, "Kpp", CheckString(data.Kpp, 9));
                                        if (String.IsNullOrWhiteSpace(data.AuthorizedName))
                                        {
                                            data.AuthorizedName = null;
                                        }
                                        AddParameter(cmd, "legalRep", CheckString(data.AuthorizedName, 255));
                                        // The workplace position takes precedence, and the
                                        // authorized person's position is used only when it is
                                        // null.
                                        AddParameter(cmd, "Position", CheckString(data.WorkplacePosition ?? data.AuthorizedPosition, 255));
                                        AddParameter(cmd, "Fio_name", CheckString(data.PersonName, 255), ParamNull.NOT_NULL);
                                        AddParameter(cmd, "serUd", CheckString(data.CertificateSerie, 2));
                                        AddParameter(cmd, "orgUd", null);
                                        AddParameter(cmd, "numUd", CheckString(data.CertificateNumber, 6));
                                        ExecCommand(cmd, numSession, num_Doc);

                                        // Protocol block. isProtViol is 1 only when a non-blank
                                        // protocol series exists, and the four protocol fields are
                                        // filled only in that case. The second protocol group (NU)
                                        // is always sent as 0 with nulls.
                                        cmd = new SqlCommand("Zsp_viol31", connection);
                                        if (!String.IsNullOrWhiteSpace(data.ProtocolSerie))
                                        {
                                            AddParameter(cmd, "isProtViol", SqlDbType.Decimal, 1);
                                            AddParameter(cmd, "serProtViol", CheckString(data.ProtocolSerie, 40));
                                            AddParameter(cmd, "numProtViol", CheckString(data.ProtocolNumber, 40));
                                            AddParameter(cmd, "dateProtViol", SqlDbType.Date, CorrectDate(data.ProtocolCreatingDatetime));
                                            AddParameter(cmd, "orgProtViol", CheckString(data.InspectorateName, 255));
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "isProtViol", SqlDbType.Decimal, 0);
                                            AddParameter(cmd, "serProtViol", null);
                                            AddParameter(cmd, "numProtViol", null);
                                            AddParameter(cmd, "dateProtViol", null);
                                            AddParameter(cmd, "orgProtViol", null);
                                        }
                                        AddParameter(cmd, "isProtNU", SqlDbType.Decimal, 0);
                                        AddParameter(cmd, "serProtNU", null);
                                        AddParameter(cmd, "numProtNU", null);
                                        AddParameter(cmd, "dateProtNU", null);
                                        AddParameter(cmd, "orgProtoZapr", null);
                                        ExecCommand(cmd, numSession, num_Doc);

                                        // Vehicle block. The type, model and VIN are marked
                                        // NOT_NULL, and the trailer plate fields are always null.
                                        cmd = new SqlCommand("Zsp_viol40", connection);
                                        AddParameter(cmd, "typeName", CheckString(data.CarName, 255), ParamNull.NOT_NULL);
                                        AddParameter(cmd, "model", CheckString(data.MarkName, 255), ParamNull.NOT_NULL);
                                        AddParameter(cmd, "VIN", CheckString(data.WorkNumber, 255), ParamNull.NOT_NULL);
                                        AddParameter(cmd, "typeMach", null);
                                        AddParameter(cmd, "kindMach", null);
                                        // The plate region code is normalized again, as at 140, so
                                        // new records get the same trimmed and zero-padded value
                                        // before GetRegionCode.
                                        if (data.GrzCode != null)
                                        {
                                            data.GrzCode = data.GrzCode.Trim();
                                            if (data.GrzCode.Length < 2)
                                            {
                                                data.GrzCode = data.GrzCode.PadLeft(2, '0');
                                            }
                                        }
                                        AddParameter(cmd, "codeRegion", GetRegionCode(data.GrzCode));
                                        AddParameter(cmd, "serGRZ", CheckString(data.GrzSerie, 2));
                                        AddParameter(cmd, "numGRZ", CheckString(data.GrzNumber, 4));
                                        AddParameter(cmd, "codeRegTr", null);
                                        AddParameter(cmd, "serGRZTr", null);
                                        AddParameter(cmd, "numGRZTr", null);
                                        ExecCommand(cmd, numSession, num_Doc);

                                        // Decision block. The article is limited to 50 characters.
                                        // kindIssueDec is "Передать в суд" only for
                                        // StandardSolution and "Передать по принадлежности" for
                                        // every other solution, including null.
                                        cmd = new SqlCommand("Zsp_viol50", connection);
                                        AddParameter(cmd, "article", CheckString(article, 50));
                                        AddParameter(cmd, "Fine", SqlDbType.Decimal, data.FineSum);
                                        AddParameter(cmd, "kindIssueDec", data.ProtocolSolution_Id == (long)ProtocolSolution.StandardSolution ? "Передать в суд" : "Передать по принадлежности");
                                        AddParameter(cmd, "serDec", null);
                                        AddParameter(cmd, "numDec", null);
                                        AddParameter(cmd, "orgDec", null);
                                        AddParameter(cmd, "dateDec", null);

                                        // The resolution part is filled only when a resolution
                                        // series exists. kindIssueDet is decided in a fixed order:
                                        // an abolition reason other than "Не отменено" wins first,
                                        // then the warning punishment type, then the fine type. If
                                        // none matches, it stays null.
                                        if (!string.IsNullOrWhiteSpace(data.ResolutionSerie))
                                        {
                                            AddParameter(cmd, "isDet", 1);
                                            AddParameter(cmd, "dateDet", SqlDbType.Date, CorrectDate(data.ResolutionCreatingDatetime));
                                            string kindIssueDet = null;
                                            if (data.AbolitionReason != null && data.AbolitionReason != "Не отменено")
                                            {
                                                kindIssueDet = "Прекратить";
                                            }
                                            else if (data.PunishmentType == "Предупреждение")
                                            {
                                                kindIssueDet = "Предупреждение";
                                            }
                                            else if (data.PunishmentType == "Штраф")
                                            {
                                                kindIssueDet = "Штраф";
                                            }
                                            AddParameter(cmd, "kindIssueDet", kindIssueDet);
                                            AddParameter(cmd, "serDer", CheckString(data.ResolutionSerie, 40));
                                            AddParameter(cmd, "numDet", CheckString(data.ResolutionNumber, 40));
                                            AddParameter(cmd, "orgDet", CheckString(data.InspectorateName, 255));
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "isDet", 0);
                                            AddParameter(cmd, "dateDet", SqlDbType.Date, null);
                                            AddParameter(cmd, "kindIssueDet", null);
                                            AddParameter(cmd, "serDer", null);
                                            AddParameter(cmd, "numDet", null);
                                            AddParameter(cmd, "orgDet", null);
                                        }

                                        AddParameter(cmd, "dateTrial", SqlDbType.Date, CorrectDate(data.ConsiderationDate));
                                        // Uses the same order as kindIssueDet, in lower case, but
                                        // defaults to "штраф" when no rule matches. A record with
                                        // no resolution and no punishment type is therefore sent
                                        // as a fine.
                                        string kindIssue = "штраф";
                                        if (data.AbolitionReason != null && data.AbolitionReason != "Не отменено")
                                        {
                                            kindIssue = "прекратить";
                                        }
                                        else if (data.PunishmentType == "Предупреждение")
                                        {
                                            kindIssue = "предупреждение";
                                        }
                                        else if (data.PunishmentType == "Штраф")
                                        {
                                            kindIssue = "штраф";
                                        }
                                        AddParameter(cmd, "kindIssue", kindIssue);
                                        AddParameter(cmd, "isAppeal", 0);
                                        // isCancel uses the same abolition test as above. Any
                                        // reason text other than "Не отменено" counts as
                                        // cancelled.
                                        AddParameter(cmd, "isCancel", SqlDbType.Decimal, data.AbolitionReason != null && data.AbolitionReason != "Не отменено" ? 1 : 0);
                                        AddParameter(cmd, "dateCancel", SqlDbType.Date, CorrectDate(data.AbolitionDate));
                                        AddParameter(cmd, "dateIssue", SqlDbType.Date, CorrectDate(data.ActivateDate));
                                        AddParameter(cmd, "dateExecIssue", SqlDbType.Date, CorrectDate(data.MaxPerfomanceDate));
                                        AddParameter(cmd, "isExecIssue", SqlDbType.Decimal, null);
                                        AddParameter(cmd, "comment", null);
                                        AddParameter(cmd, "isNoUse", 0);
                                        ExecCommand(cmd, numSession, num_Doc);

                                        // Counted only after all five procedures have run without
                                        // an exception.
                                        admViolationSentCount++;
                                        if (!onlyForCheck)
                                        {
                                            // Saves the tracking row with hasError false in the
                                            // current unit of work. In expert mode the unit of
                                            // work is flushed and replaced whenever a sent
                                            // record's recordI is a multiple of 100, for example
                                            // 100 or 200.
                                            SaveAdministrativeViolation(uow, oldUsmtItem, data, num_Doc, recordI, false, numSession);
                                            if (this.fromExpert && recordI % 100 == 0)
                                            {
                                                uow.SaveChangesWithoutCheck();
                                                uow.Dispose();
                                                uow = new UnitOfWorkPlatform(6000);
                                            }
                                        }
                                        // Runs after every sent record with its UpdateTimestamp
                                        // and the new/changed flag, in the same session as the
                                        // procedures above.
                                        UpdateAndCheckCount(connection, numSession, data.UpdateTimestamp, UsmtTable.Adm, isNew);
                                    }
                                    else
                                    {
                                        // Records marked as not to send still advance the
                                        // timestamp, just like unchanged records at 154.
                                        if (!this.maxSendedTimestampAdm.HasValue ||
                                            this.maxSendedTimestampAdm < data.UpdateTimestamp)
                                        {
                                            this.maxSendedTimestampAdm = data.UpdateTimestamp;
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Only USMTWriteException failures, outside check-only mode,
                                    // leave a tracking row in ERROR status and an error entry.
                                    // Every failure is then passed to ThrowError, with the source
                                    // Id, protocol and person name when data is available.
                                    if (!onlyForCheck && ex is USMTWriteException)
                                    {
                                        SaveAdministrativeViolation(uow, oldUsmtItem, data, num_Doc, recordI, true, numSession, ex.GetFullMessage());
                                    }
                                    if (data != null)
                                    {
                                        ThrowError(string.Format("Ошибка при записи Адм. практики Id={0}, №{1} {2}, {3}",
                                            data.Id, data.ProtocolSerie, data.ProtocolNumber, data.PersonName), ex);
                                    }
                                    else
                                    {
                                        ThrowError(string.Empty, ex);
                                    }
                                }
                            }
                            // Saves the pass's tracking changes before the session is closed. A
                            // pass with no sent records calls CountTimestamp instead of
                            // CloseSession.
                            uow.SaveChangesWithoutCheck();
                            if (numSession != Guid.Empty)
                            {
                                CloseSession(connection, numSession);
                            }
                            else
                                CountTimestamp();
                        }
                    }
                }
                // Disposes the unit of work that is current at the end of the batch. Outside
                // expert mode the loop stops here after one batch, whatever selectCount says.
                uow.Dispose();
                if (!this.fromExpert)
                {
                    break;
                }
            }
            printLog("Конец выгрузки данных \"АДМ. ПРАКТИКА\"");
        }

        /// <summary>
        /// Creates or updates the tracking entity for one exported record in the caller's unit of
        /// work, without saving it. When hasError is true it also creates or updates a USMTError
        /// row. Any exception is wrapped in an ApplicationException.
        /// </summary>
        private void SaveAdministrativeViolation(
            UnitOfWorkPlatform uow,
            USMTReportFederalAdministrativeViolationSet oldUsmtItem,
            UsmtFederalAdministrativeViolationView data, long num_Doc, int i, bool hasError, Guid numSession, string errorText = null)
        {
            try
            {
                if (hasError)
                {
                    // Errors are keyed by num_Doc and the table name "AdmViolation". A repeated
                    // failure of the same record updates its existing row instead of adding
                    // another.
                    var usmtErr = uow.DbSet<USMTError>().FirstOrDefault(x => x.RecordId == num_Doc && x.TableName == "AdmViolation");
                    if (usmtErr == null)
                    {
                        usmtErr = new USMTError();
                        uow.DbSet<USMTError>().Add(usmtErr);
                    }
                    usmtErr.TableName = "AdmViolation";
                    usmtErr.RecordId = num_Doc;
                    if (data != null)
                    {
                        usmtErr.PersonName = data.PersonName;
                        usmtErr.Data = "Протокол: " + data.ProtocolSerie + " " + data.ProtocolNumber;
                        usmtErr.OperationType = "Протокол";
                        usmtErr.OperationDate = data.ProtocolCreatingDatetime;
                    }
                    usmtErr.UsmtExportDate = DateTime.Now;
                    // Each failure resets the row to status 0 and refreshes the export date and
                    // error text.
                    usmtErr.Status = 0;
                    usmtErr.ErrorText = errorText;
                    usmtErr.Inspectorate_Id = data.Inspectorate_Id;
                }

                // A record with no stored copy becomes a New row, with ConfirmStatus OK in expert
                // mode and NEW otherwise. An existing row becomes an Edit and goes back to NEW so
                // it waits for confirmation again.
                if (oldUsmtItem == null)
                {
                    oldUsmtItem = new USMTReportFederalAdministrativeViolationSet();
                    if (fromExpert)
                    {
                        oldUsmtItem.ConfirmStatus = USMT_CONFIRM_STATUS.OK;
                    }
                    else
                    {
                        oldUsmtItem.ConfirmStatus = USMT_CONFIRM_STATUS.NEW;
                    }
                    oldUsmtItem.RecordEditType = USMTRecordEditType.New;
                    uow.DbSet<USMTReportFederalAdministrativeViolationSet>().Add(oldUsmtItem);
                }
                else
                {
                    oldUsmtItem.RecordEditType = USMTRecordEditType.Edit;
                    oldUsmtItem.ConfirmStatus = USMT_CONFIRM_STATUS.NEW;
                }
                ((DomainObject)oldUsmtItem).Id = num_Doc;
                oldUsmtItem.PersonGroup_Id = data.PersonGroup_Id;
                oldUsmtItem.PersonGroupName = data.PersonGroupName;
                oldUsmtItem.PersonName = data.PersonName;
                oldUsmtItem.PersonAddress = data.PersonAddress;
                oldUsmtItem.PersonBirthPlace = data.PersonBirthPlace;
                oldUsmtItem.PersonBirthDate = data.PersonBirthDate;
                oldUsmtItem.Inn = data.Inn;
                oldUsmtItem.Ogrn = data.Ogrn;
                oldUsmtItem.Kpp = data.Kpp;
                oldUsmtItem.CertificateSerie = data.CertificateSerie;
                oldUsmtItem.CertificateNumber = data.CertificateNumber;
                oldUsmtItem.WorkplacePosition = data.WorkplacePosition;
                oldUsmtItem.AuthorizedPosition = data.AuthorizedPosition;
                oldUsmtItem.AuthorizedName = data.AuthorizedName;
                oldUsmtItem.ArticleViolationsNumberProtocol = data.ArticleViolationsNumberProtocol;
                oldUsmtItem.ArticleViolationsNumberResolution = data.ArticleViolationsNumberResolution;
                oldUsmtItem.ProtocolSerie = data.ProtocolSerie;
                oldUsmtItem.ProtocolNumber = data.ProtocolNumber;
                oldUsmtItem.ResolutionSerie = data.ResolutionSerie;
                oldUsmtItem.ResolutionNumber = data.ResolutionNumber;
                oldUsmtItem.AbolitionDate = data.AbolitionDate;
                oldUsmtItem.AbolitionReason = data.AbolitionReason;
                oldUsmtItem.FineSum = data.FineSum;
                oldUsmtItem.MaxPerfomanceDate = data.MaxPerfomanceDate;
                oldUsmtItem.PerfomanceDate = data.PerfomanceDate;
                oldUsmtItem.PunishmentType = data.PunishmentType;
                oldUsmtItem.Punishment = data.Punishment;
                oldUsmtItem.ProtocolCreatingDatetime = data.ProtocolCreatingDatetime;
                oldUsmtItem.ResolutionCreatingDatetime = data.ResolutionCreatingDatetime;
                oldUsmtItem.ConsiderationDate = data.ConsiderationDate;
                oldUsmtItem.InspectorateName = data.InspectorateName;
                oldUsmtItem.CarName = data.CarName;
                oldUsmtItem.WorkNumber = data.WorkNumber;
                oldUsmtItem.GrzNumber = data.GrzNumber;
                oldUsmtItem.GrzSerie = data.GrzSerie;
                oldUsmtItem.GrzCode = data.GrzCode;
                oldUsmtItem.MarkName = data.MarkName;
                oldUsmtItem.ProtocolSolution_Id = data.ProtocolSolution_Id;
                oldUsmtItem.PunishmentType_Id = data.PunishmentType_Id;
                oldUsmtItem.PunishmentAbolitionReason_Id = data.PunishmentAbolitionReason_Id;
                oldUsmtItem.Note = data.Note;
                oldUsmtItem.ActivateDate = data.ActivateDate;
                oldUsmtItem.InspectorName = data.InspectorName;
                // The source timestamp and session id are stored. Session_Id is what the status
                // refresh at the start of the export groups unconfirmed rows by.
                oldUsmtItem.UpdateTimestamp = data.UpdateTimestamp;
                oldUsmtItem.UsmtExportDate = DateTime.Now;
                oldUsmtItem.Session_Id = numSession;
                oldUsmtItem.Inspectorate_Id = data.Inspectorate_Id;
                // Set last so that it overrides the status chosen above. An ERROR row is never
                // treated as unchanged at 150, so it is resent on the next run.
                if (hasError)
                {
                    oldUsmtItem.ConfirmStatus = USMT_CONFIRM_STATUS.ERROR;
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при сохранении записи УСМТ.", ex);
            }
        }
    }
}
