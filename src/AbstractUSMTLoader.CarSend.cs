/*
 * Sends car records from the statistics store over the given SqlConnection as a fixed sequence of
 * stored procedure calls per record. When onlyForCheck is off, it first has UpdateUSMTCar refresh
 * every session that still has unconfirmed rows, and it gives up if any stay unconfirmed. Records
 * are read in batches of selectSize and sent in packs of up to packageSize. One session is opened
 * at a pack's first sent record and closed after the pack is saved. For cars sent before, the
 * stored copy gives the old value and the view the new value of most paired parameters. Copies
 * that compare equal are skipped.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Consts;
using IS.DaldeNia.Platform.Common;
using System.Xml;
using System.Text.RegularExpressions;
using System.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract partial class AbstractUSMTLoader
    {
        /// <summary>
        ///  загрузка машин
        /// </summary>
        private void SendDataToUSMTCar(SqlConnection connection, DateTime beginDate, DateTime? endDate, out int carSentCount)
        {
            // Starts at -1 and becomes 0 only once batching begins. A caller therefore sees -1
            // when the status check blocked or failed, when the count query found nothing, or when
            // a comparison failed. Otherwise it sees the number of records actually sent.
            carSentCount = -1;
            // The confirmation check runs only for real sends. With onlyForCheck set, the method
            // goes straight to reading and sending records, and it also skips every SaveCar call
            // further down.
            if (!onlyForCheck)
            {
                // _worker gets 0 percent with a caption for the status-check stage; real
                // percentages start only once maxCount is known.
                _worker.ReportProgress(0, new USMTLoaderState() { caption = "МАШИНЫ. Проверка обработки статусов в МСХ." });
                printLog("Загрузка статусов обработки в МСХ по машинам.");
                // Rows whose send is not yet confirmed are loaded through their own unit of work.
                // An empty list means nothing is pending, and the refresh below is skipped
                // entirely.
                List<USMTReportFederalCarSet> sets = new FederalReportDAO(new UnitOfWorkPlatform(6000)).UsmtReportFederalUnconfirmedCars();
                if (sets.Count > 0)
                {
                    try
                    {
                        // Grouping by Session_Id and taking one key per group yields each distinct
                        // session once, in order of first appearance. A session with many
                        // unconfirmed cars is then refreshed a single time: rows in sessions A, A,
                        // B, A, B give the list [A, B].
                        List<Guid?> ids = sets.GroupBy(x => x.Session_Id).Select(x => x.First()).Select(x => x.Session_Id).ToList();
                        printLog("Обновление статусов обработки в МСХ");
                        // The loop variable is a non-nullable Guid, so a null Session_Id in the
                        // list throws during the conversion. The catch below logs that like any
                        // other failure and ends the method.
                        foreach (Guid id in ids)
                        {
                            // Each session gets its own unit of work, created for one
                            // UpdateUSMTCar call and disposed as soon as that call returns.
                            using (var upw = new UnitOfWorkPlatform())
                            {
                                UpdateUSMTCar(upw, connection, id);
                            }
                        }
                        // The unconfirmed rows are read again after the refresh. Any that remain
                        // block this run, which returns with carSentCount still -1, so no new cars
                        // go out while earlier ones are pending.
                        List<USMTReportFederalCarSet> setsNew = new FederalReportDAO(new UnitOfWorkPlatform(6000)).UsmtReportFederalUnconfirmedCars();
                        if (setsNew.Count > 0)
                        {
                            printLog("По машинам имеются необработанные в МСХ записи. Выгрузка будет продолжена после обработки записей в МСХ.");
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure during the refresh ends the method here with carSentCount at
                        // -1 and nothing sent. That includes a failure from UpdateUSMTCar, the
                        // second read or the Guid conversion.
                        printLog("При проверке статусов обработки в МСХ произошла ошибка: " + ExceptionHelper.GetFullMessage(ex));
                        return;
                    }
                }
            }

            printLog("Начало выгрузки данных \"МАШИНЫ\"");
            printLog(string.Format("Выгрузка производится пакетами по {0} записей.", selectSize));

            // The count query is the first call of the send stage, and its caption also goes out
            // at 0 percent.
            _worker.ReportProgress(0, new USMTLoaderState() { caption = "МАШИНЫ. Запрос количества данных из базы" });
            // maxCount is the total used for the progress percentage below. It takes the same four
            // filter values as the batch query, and zero ends the method before any batch is read.
            Int32 maxCount = new FederalReportDAO(new UnitOfWorkPlatform(6000)).UsmtReportFederalCarCount(beginDate, endDate, archiveBeginDate, startTimestampCar);

            // count numbers every record visited across all batches and packs, including skipped
            // and failed ones. It drives the progress report and the periodic flush when
            // fromExpert is set.
            Int32 count = 0;
            if (maxCount == 0)
            {
                // This early return leaves carSentCount at -1, the same value as a blocked or
                // failed status check, although nothing failed.
                printLog("Конец выгрузки данных \"МАШИНЫ\" (нет новых записей)");
                return;
            }
            // firstRow is the offset passed to the batch query. It grows by selectSize on every
            // pass, whether or not the batch was full or fully sent.
            Int32 firstRow = 0;
            // cnt is seeded with selectSize only so that the while condition holds on the first
            // pass; afterwards it holds the size of the batch just read.
            Int32 cnt = selectSize;
            carSentCount = 0;
            // Besides the size test, the break at the bottom of the body ends this loop after its
            // first pass unless fromExpert is set. So one call normally handles a single batch.
            while (cnt == selectSize)
            {
                SqlCommand cmd;
                // The batch number comes from the offset: firstRow 0 gives batch 1, and firstRow
                // 1000 with selectSize 500 gives batch 3.
                printLog(string.Format("МАШИНЫ. Запрос пакета №{0} - {1} записей из базы", (firstRow / selectSize + 1), selectSize));
                List<UsmtFederalCarView> views = null;
                // This unit of work serves only the batch read. It is disposed and replaced at the
                // start of every pack, and whichever instance is current at the end of the while
                // body is disposed there.
                var upw = new UnitOfWorkPlatform(6000);
                // чтение пакета из статистики
                views = new FederalReportDAO(upw).UsmtReportFederalCar(beginDate, endDate, archiveBeginDate, selectSize, startTimestampCar, firstRow);

                // The offset advances right after the read, so the next pass asks for the
                // following batch even if this one was not fully sent.
                firstRow += selectSize;

                // A selectSize of exactly 50 forces cnt to 0, so only one batch is read no matter
                // how many rows it returned.
                if (selectSize == 50)
                {
                    cnt = 0;
                }
                else
                {
                    // Any other size keeps going only after a full batch. For example, 320 rows
                    // with selectSize 500 end the loop after this pass, while 500 rows allow
                    // another one.
                    cnt = views.Count;
                }

                // An empty batch skips the pack loop entirely; the unit of work is still disposed
                // after it.
                if (views.Count > 0)
                {
                    // packCount carries the number of records the previous pack visited, sent or
                    // skipped, so the next pack can drop exactly those from the front of the list.
                    int packCount = 0;
                // читаем порциями
                for (int nextpack = 0; nextpack < PagesInSelect; nextpack++)
                {
                    // Each pack starts with a fresh unit of work. The first iteration disposes the
                    // one used for the batch read, and later iterations dispose the one the
                    // previous pack already saved.
                    upw.Dispose();
                    upw = new UnitOfWorkPlatform(6000);
                    // не используем SKIP, убираем обработанные записи
                    if (packCount>0)
                        views.RemoveRange(0, packCount);
                    // Once earlier packs have consumed the whole batch, the for loop stops before
                    // running all PagesInSelect iterations. For example, 120 records, all sent,
                    // with packs of 50 end after the third pack.
                    if (views.Count == 0)
                        break;

                    // packCount restarts so that it counts only this pack's visited records. At
                    // most PagesInSelect packs run per batch. Records still in views after the
                    // last pack are not sent in this pass, even though firstRow has already moved
                    // past them.
                    packCount = 0;
                    {
                        // packStep counts records actually sent in this pack. Records that end in
                        // continue as unchanged do not raise it, so a pack can visit more than
                        // packageSize records.
                        int packStep = 0;
                        // Guid.Empty marks that no session exists yet for this pack. A session is
                        // opened only for the first record that is actually sent, and this value
                        // decides at the end between CloseSession and CountTimestamp.
                        Guid connSession = Guid.Empty;
                        // num_Doc, set and oldset are declared outside the try, so the catch can
                        // hand the current record's values to SaveCar when writing it with an
                        // error.
                        long num_Doc = -1;
                        // set is the prior send used for old values and is null for a record
                        // treated as new. oldset keeps the stored row even when set is cleared
                        // because the stored row was a failed first send.
                        USMTReportFederalCarSet set = null;
                        USMTReportFederalCarSet oldset = null;
                        foreach (UsmtFederalCarView data in views)
                        {
                            // The identity document series and number start empty for every
                            // record. They stay empty unless the owner is a natural person with a
                            // non-blank document number.
                            String identityDocSerie = String.Empty;
                            String identityDocNumber = String.Empty;

                            // The check comes before packCount++, so the record that would exceed
                            // packageSize is not counted as visited. It stays at the front of the
                            // list for the next pack.
                            if (packStep == packageSize)
                                break;
                            // packCount counts records visited by this pack, whether sent, skipped
                            // or failed. The next pack removes exactly that many from the front of
                            // views.
                            packCount++;
                            // A stop request returns from the whole method at once. The current
                            // pack's unit of work is neither saved nor disposed, an open session
                            // is not closed, and carSentCount keeps the number sent so far.
                            if (_totalstop)
                                return;
                            try
                            {
                                // count rises before the record is processed, so records skipped
                                // as unchanged or failing still advance the progress figure.
                                count++;
                                
                                // The percentage uses integer division: record 250 of 1000 reports
                                // 25, and record 3 of 1000 reports 0.
                                _worker.ReportProgress((count * 100 / maxCount), new USMTLoaderState() { caption = string.Format("МАШИНЫ. Загружено {0} из {1}", count, maxCount) });
                                // Both ids pass the same UsmtTable.Car type to GetTypeId: num_Doc
                                // is built from the record Number and num_Doc2 from Car_Id. A null
                                // in either makes .Value throw, and the record goes to the catch
                                // below.
                                num_Doc = GetTypeId(data.Number.Value, (int)UsmtTable.Car);
                                Int64 num_Doc2 = GetTypeId (data.Car_Id.Value, (int)UsmtTable.Car);
                                
                                // получение данных о машине, отправленные в МСХ ранее
                                set = (loadOld) ? upw.DbSet<USMTReportFederalCarSet>().FirstOrDefault(x => (x.Id == num_Doc && x.Car_Id == data.Car_Id)) : null;
                                // The stored copy is looked up only when loadOld is set, and it
                                // must match both num_Doc and Car_Id. Without loadOld every record
                                // is sent as new, and the unchanged-record skip below never
                                // applies.
                                oldset = set;
                                // если есть полная выгрузка, но с ошибкой, то удаляем и считаем запись новой
                                if (set != null  && set.RecordEditType== USMTRecordEditType.New && set.ConfirmStatus== USMT_CONFIRM_STATUS.ERROR)
                                    set = null;

                                // флаг новая ли запись
                                bool isNew = set == null;

                                // обработка входных данных для машины
                                if (data.VIN != null)
                                {
                                    // Trimming here only feeds the blank test on the next line.
                                    // The value built there uses VINText, not this trimmed VIN.
                                    data.VIN = data.VIN.Trim();
                                }
                                // The sent VIN joins the work number and, when a VIN is present,
                                // the VIN text. WorkNumberText "A123" with a non-blank VIN gives
                                // "A123/" followed by VINText; with a blank VIN it gives just
                                // "A123". This combined value is what set.VIN is compared with
                                // later.
                                data.VIN = data.WorkNumberText + (!string.IsNullOrWhiteSpace(data.VIN) ? "/" + data.VINText : string.Empty);
                                // For a record sent before, the view is normalized the same way
                                // the send steps below normalize it. The object built for the
                                // comparison then carries the values a send would store. Records
                                // without a stored copy skip this block and are always sent.
                                if (oldset != null)
                                {
                                    // Issue dates before 1959-01-01 are replaced with
                                    // DateHelper.TaltatorBeginDate, the same as at the PSM send below.
                                    if (data.CurrentPsmIssueDate < new DateTime(1959, 1, 1))
                                    {
                                        data.CurrentPsmIssueDate = DateHelper.TaltatorBeginDate;
                                    }

                                    // The discard PSM date gets the same floor because it becomes
                                    // the old dateIssuePSM when a new record's current and discard
                                    // PSM differ.
                                    if (data.DiscardPsmIssueDate < new DateTime(1959, 1, 1))
                                    {
                                        data.DiscardPsmIssueDate = DateHelper.TaltatorBeginDate;
                                    }

                                    // A missing registration certificate date takes the
                                    // registration date, as the Zsp_Tech22 step does later, where
                                    // dateCertReg is sent as not null.
                                    if (!data.SvrIssueDate.HasValue)
                                    {
                                        data.SvrIssueDate = data.RegistrationDate;
                                    }
                                    // Only these four constraint types get a default reason. They
                                    // are the same four that fill the orgSeq, orgLimDisp, orgLimTO
                                    // and orgLimRegAct parameters of Zsp_Tech24.
                                    if ((data.ConstraintTypeName == CarConstrainTypeConsts.GetConstraintName(CarConstrainTypeConsts.Arrest)) ||
                                        (data.ConstraintTypeName == CarConstrainTypeConsts.GetConstraintName(CarConstrainTypeConsts.Registration)) ||
                                        (data.ConstraintTypeName == CarConstrainTypeConsts.GetConstraintName(CarConstrainTypeConsts.Deregistration)) ||
                                        (data.ConstraintTypeName == CarConstrainTypeConsts.GetConstraintName(CarConstrainTypeConsts.Checkup)))
                                    {
                                        if (string.IsNullOrWhiteSpace(data.ConstraintReason))
                                        {
                                            // The placeholder is the same text the Zsp_Tech24 step
                                            // writes, so the compared object and the sent data
                                            // agree.
                                            data.ConstraintReason = "НЕ УКАЗАН";
                                        }
                                    }
                                    // регион, равный 0, равнозначен отсутствию знака, отправляем код региона организации
                                    if ((CorrectDate(data.GrzIssueDate) == null) || (CorrectDate(data.GrzIssueDate) <= new DateTime(1994, 1, 1)))
                                    {
                                        // A plate with no issue date, or with one on or before 1
                                        // January 1994, gets region 0. An issue date of 1993-06-01
                                        // gives 0, while 1995-02-01 keeps the region as read.
                                        data.GrzRegion = 0;
                                    }
                                    // The pattern is uppercased before it is matched against the
                                    // uppercased series, so any of the listed letters in either
                                    // case sets region 0. For example, the series "ЙХ" matches on
                                    // Й.
                                    if (!string.IsNullOrWhiteSpace(data.GrzSerie) && Regex.Match(data.GrzSerie.ToUpper(), "[йицгшщзъфыплджэячьбюё]".ToUpper()).Success)
                                    {
                                        data.GrzRegion = 0;
                                    }
                                    // Only a region that is still null falls back to the
                                    // organization region. A 0 set by the two checks above is
                                    // kept, so 0 and a real code are sent differently.
                                    if (!data.GrzRegion.HasValue)
                                    {
                                        // GetRegionInt turns the organization region into the int
                                        // kept in GrzRegion; the same call also produces numRegion
                                        // in the send header.
                                        data.GrzRegion = GetRegionInt((int)Current.RegionCode);
                                    }
                                    // The birth-date rule applies to natural persons only; for
                                    // every other person group BirthDate is sent as read.
                                    if (data.PersonGroup_Id == (long)TaltatorPersonGroup.FL)
                                    {
                                        // A birth date on or before TaltatorBeginDate counts as unknown
                                        // and is sent as null.
                                        if (!data.BirthDate.HasValue || data.BirthDate <= DateHelper.TaltatorBeginDate)
                                        {
                                            data.BirthDate = null;
                                        }
                                    }
                                    if (data.PersonGroup_Id == (long)TaltatorPersonGroup.FL)
                                    {
                                        // определяем серию и номер удостоверения
                                        if (!string.IsNullOrWhiteSpace(data.IdentityDocumentNumber))
                                        {
                                            // Document type 21 with at least five characters once
                                            // spaces are removed is split by position. "45 06
                                            // 123456" becomes "4506123456", with series "4506" and
                                            // number "123456". Shorter values fall through to the
                                            // word split below.
                                            if ((data.IdentityDocumentTypeCode == 21) && (data.IdentityDocumentNumber.Replace(" ", "").Length >= 5))
                                            {
                                                // The stored document number itself loses its spaces
                                                // here, so later steps and the recomputation in the
                                                // owner block see the compact form.
                                                data.IdentityDocumentNumber = data.IdentityDocumentNumber.Replace(" ", "");
                                                identityDocSerie = data.IdentityDocumentNumber.Substring(0, 4);
                                                identityDocNumber = data.IdentityDocumentNumber.Substring(4);
                                            }
                                            else
                                            {
                                                // Other types are split at the first space once runs
                                                // of spaces are shortened. The two Replace passes
                                                // turn runs of up to four spaces into one: "AB
                                                // 123" becomes "AB 123", while five spaces leave
                                                // two.
                                                data.IdentityDocumentNumber = data.IdentityDocumentNumber.Trim();
                                                data.IdentityDocumentNumber = data.IdentityDocumentNumber.Replace("  ", " ");
                                                data.IdentityDocumentNumber = data.IdentityDocumentNumber.Replace("  ", " ");
                                                // Splitting on a plain space yields empty entries
                                                // for leftover double spaces. Those entries only
                                                // affect the length test, because the number is
                                                // rebuilt from the whole string.
                                                var arr = Regex.Split(data.IdentityDocumentNumber, " ");
                                                if (arr.Length > 1)
                                                {
                                                    // With two or more parts, the first word is the
                                                    // series and everything after it, with spaces
                                                    // removed, is the number: "AB 123 456" gives series
                                                    // "AB" and number "123456".
                                                    identityDocSerie = arr[0].Trim();
                                                    identityDocNumber = data.IdentityDocumentNumber.Remove(0, identityDocSerie.Length).Trim().Replace(" ", "");
                                                }
                                                else
                                                {
                                                    identityDocSerie = String.Empty;
                                                    // A single word has no series, so "123456" gives an
                                                    // empty series and the number "123456".
                                                    identityDocNumber = data.IdentityDocumentNumber.Replace(" ", "");
                                                }

                                            }
                                        }

                                        // A missing document issue date becomes TaltatorBeginDate
                                        // because the date is sent as not null.
                                        if (data.IdentityDocumentIssueDate == null)
                                        {
                                            data.IdentityDocumentIssueDate = DateHelper.TaltatorBeginDate;
                                        }
                                    }
                                    // The next checkup date is filled only when a checkup series
                                    // exists, the same condition that guards Zsp_Tech52 later. A
                                    // checkup on 2021-03-15 with no next date gives 2022-03-15.
                                    if (data.CheckupSerie != null)
                                    {
                                        if (data.NextCheckupDate == null && data.CheckupDate != null)
                                        {
                                            data.NextCheckupDate = data.CheckupDate.Value.AddYears(1);
                                        }

                                       
                                    }
                                    // The comparison builds a car object from the normalized view
                                    // together with the identity series and number computed above.
                                    // Any exception is rethrown as an ApplicationException. The
                                    // outer catch passes that to ThrowError without calling
                                    // SaveCar, because it is not a USMTWriteException.
                                    try
                                    {
                                        // A stored copy with status ERROR never counts as
                                        // unchanged, so a failed send is repeated even when
                                        // nothing changed. Only an equal copy with any other
                                        // status lets the record be skipped.
                                        if ( oldset.ConfirmStatus != USMT_CONFIRM_STATUS.ERROR &&
                                            UsmtObjectsEqual(oldset, CreateCarFromView(data, identityDocSerie, identityDocNumber)))
                                        {
                                            // A skipped record still raises maxSendedTimestampCar
                                            // to its UpdateTimestamp when that is newer. It counts
                                            // as handled for the timestamp, although no session is
                                            // opened and packStep and carSentCount stay as they
                                            // were.
                                            if (maxSendedTimestampCar.HasValue == false || maxSendedTimestampCar < data.UpdateTimestamp)
                                            {
                                                // maxSendedTimestampCar only ever rises; an equal or
                                                // older timestamp leaves it unchanged.
                                                maxSendedTimestampCar = data.UpdateTimestamp;
                                            }
                                            // continue skips the send, but packCount and count
                                            // were already raised, so the next pack still drops
                                            // this record from the list.
                                            continue;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // carSentCount goes back to -1 before the rethrow,
                                        // discarding the partial count of this run.
                                        carSentCount = -1;
                                        throw new ApplicationException("Возникла ошибка при сравнении объектов: " + ExceptionHelper.GetFullMessage(ex));
                                    }
                                }
                                // открытие сессии на первую передачу
                                if (packStep == 0)
                                {
                                    // открытие соединения со статистикой
                                    // открытие сессии
                                    connSession = OpenSession(connection);
                                }
                                // Per-record logging is optional. The line shows the running
                                // count, num_Doc, and whether the record is a first send or a
                                // change.
                                if (recordLogging)
                                {
                                    printLog(string.Format("{2}. Машина №{0} - {1}", num_Doc, (isNew ? "новая" : "изменение"), count));
                                }
                                // The series and number used for the comparison are cleared here
                                // and recomputed in the natural-person owner block. Legal-entity
                                // records therefore reach SaveCar with both empty.
                                identityDocSerie = String.Empty;
                                identityDocNumber = String.Empty;
                                // packStep rises before any procedure runs, so a record that fails
                                // partway still counts toward packageSize.
                                packStep++;
                                // Every sent record opens with this header call, which carries the
                                // session and both document ids. This call runs through
                                // ExecCommandBase with -1, while every later call for the record
                                // goes through ExecCommand with num_Doc and num_Doc2.
                                cmd = new SqlCommand("Zsp_GeneralDocData", connection);   //загрузка информации о самом пакете
                                AddParameter(cmd, "numSession", SqlDbType.UniqueIdentifier, connSession); //номер сессии
                                AddParameter(cmd, "numDoc", SqlDbType.Decimal, num_Doc); //номер машины
                                AddParameter(cmd, "numDoc2", SqlDbType.VarChar, num_Doc2); //номер машины
                                AddParameter(cmd, "typeBlock", SqlDbType.Decimal, 1); //тип блока, машины=1
                                // The region is formatted with two digits, so region 5 becomes
                                // "05" and 77 stays "77".
                                AddParameter(cmd, "numRegion", string.Format("{0:00}", GetRegionInt((int)Current.RegionCode)));
                                // Date and time come from the local clock at send time, not from
                                // the record, in two separate reads.
                                AddParameter(cmd, "dateDoc", SqlDbType.Date, DateTime.Now.Date); //дата записи
                                AddParameter(cmd, "timeDoc", SqlDbType.Time, DateTime.Now.TimeOfDay); //время записи
                                // typeDoc is 0 for a record treated as new and 1 for a change. A
                                // stored copy that was a failed first send counts as new here
                                // because set was cleared.
                                AddParameter(cmd, "typeDoc", SqlDbType.Decimal, isNew ? 0 : 1); //тип записи
                                AddParameter(cmd, "operatorName", CheckString(Current.Inspector.FullName, 255)); //ФИО инспектора РЭГ
                                ExecCommandBase(cmd, connSession, -1);



                                // Zsp_Tech19 carries the registration state; its sizeArray of 0
                                // means no array calls follow it.
                                cmd = new SqlCommand("Zsp_Tech19", connection);
                                AddParameter(cmd, "dateReg", SqlDbType.Date, CorrectDate(data.RegistrationDate), ParamNull.NOT_NULL); //дата постановки на учет
                                AddParameter(cmd, "dateDereg", SqlDbType.Date, CorrectDate(data.DeregistrationDate)); //дата снятия с учета
                                AddParameter(cmd, "typeReg", "Постоянная"); //вид регистрации
                                AddParameter(cmd, "regAction", CheckString(data.OperationType, 50), ParamNull.NOT_NULL); //регистрационное действие
                                // For archive records the registration action date is the
                                // deregistration date, otherwise the operation date. Either way it
                                // is marked not null.
                                if (data.IsArchive == true)
                                {
                                    AddParameter(cmd, "dateRegAction", SqlDbType.Date, CorrectDate(data.DeregistrationDate), ParamNull.NOT_NULL); //дата регистрационного действия
                                }
                                else
                                {
                                    AddParameter(cmd, "dateRegAction", SqlDbType.Date, CorrectDate(data.OperationDate), ParamNull.NOT_NULL); //дата регистрационного действия
                                }
                                // isCheft is 1 whenever a theft date exists. isDiscard is 1 only
                                // when IsWriteOff is exactly "да", so any other text, including
                                // null, gives 0.
                                AddParameter(cmd, "isCheft", SqlDbType.Decimal, data.DateStealing.HasValue ? 1 : 0); //является ли машина угнанной
                                AddParameter(cmd, "isDiscard", SqlDbType.Decimal, data.IsWriteOff == "да" ? 1 : 0); //является ли машина утилизированной
                                AddParameter(cmd, "sizeArray", SqlDbType.Int, 0); //количество экземпляров ПСМ - ТС на учете  
                                ExecCommand(cmd, connSession, num_Doc, num_Doc2);

                                cmd = new SqlCommand("Zsp_Tech20", connection);
                                AddParameter(cmd, "typeName", CheckString(data.CarName, 255), ParamNull.NOT_NULL); //заводское наименование (модель, тип ТС)
                                AddParameter(cmd, "model", CheckString(data.Mark, 255), ParamNull.NOT_NULL); //общеупотребительное наименование (марка)
                                // Missing years and years before 1930 are sent as null. For
                                // example, 1929 gives null, and 1985 is passed through
                                // GetIntWithMaxLenght with four digits.
                                if (data.IssueYear == null || data.IssueYear < 1930)
                                {
                                    AddParameter(cmd, "vintage", null); //год изготовления
                                }
                                else
                                {
                                    AddParameter(cmd, "vintage", SqlDbType.Decimal, GetIntWithMaxLenght( data.IssueYear,4)); //год изготовления
                                }

                                // This is the first use of the old/new pairing that most later
                                // parameters repeat. A new record sends the current value as old
                                // and null as new. A known record sends the current value on both
                                // sides when it is unchanged, or the stored value as old and the
                                // current one as new when it changed.
                                if (set == null)
                                {
                                    AddParameter(cmd, "VIN", CheckString(data.VIN, 255), ParamNull.NOT_NULL); //VIN
                                    // A new record sends no new VIN, so the procedure sees only
                                    // the current combined VIN on the old side.
                                    AddParameter(cmd, "VINnew", null);
                                }
                                else
                                {
                                    // set.VIN is compared with the combined VIN built above. A
                                    // stored "A1/X" and a current "A1/Y" send VIN "A1/X" and
                                    // VINnew "A1/Y".
                                    if (set.VIN == data.VIN)
                                    {
                                        AddParameter(cmd, "VIN", CheckString(data.VIN, 255), ParamNull.NOT_NULL);
                                        AddParameter(cmd, "VINnew", CheckString(data.VIN, 255), ParamNull.NOT_NULL);
                                    }
                                    else
                                    {
                                        AddParameter(cmd, "VIN", CheckString(set.VIN, 255), ParamNull.NOT_NULL);
                                        AddParameter(cmd, "VINnew", CheckString(data.VIN, 255), ParamNull.NOT_NULL);
                                    }
                                }

                                // Records whose CarName contains "ПРИЦЕП" send no engine number. A
                                // null CarName throws here, and the record goes to the catch.
                                if (data.CarName.Contains("ПРИЦЕП"))
                                {
                                    AddParameter(cmd, "numEngine", null); //номер двигателя
                                }
                                else
                                {
                                    // Engine, gearbox and chassis numbers use their text variants,
                                    // passed through CheckString with limits 40, 40 and 255.
                                    AddParameter(cmd, "numEngine", CheckString(data.EngineNumberText, 40)); //номер двигателя
                                }
                                
                                AddParameter(cmd, "numGearbox", CheckString(data.TransmissionNumberText, 40)); //номер коробки передач
                                AddParameter(cmd, "numChasses", CheckString(data.MainAxleNumberText, 255)); //номер шасси
                                if (set == null)
                                {
                                    AddParameter(cmd, "color", CheckString(data.Color, 255)); //цвет
                                    AddParameter(cmd, "colorNew", null);
                                } 
                                else 
                                {
                                    // Color uses the same pairing as the VIN, but neither side is
                                    // marked not null.
                                    if (set.Color == data.Color)
                                    {
                                        AddParameter(cmd, "color", CheckString(data.Color, 255)); //цвет
                                        AddParameter(cmd, "colorNew", CheckString(data.Color, 255)); //цвет
                                    }
                                    else
                                    {
                                        AddParameter(cmd, "color", CheckString(set.Color, 255)); //цвет
                                        AddParameter(cmd, "colorNew", CheckString(data.Color, 255)); //цвет
                                    }
                                }

                                // A blank mover type, or the word "ОТСУТСТВУЕТ" in any case, sends
                                // the fixed no-engine text. Any other value goes through
                                // GetMoverType.
                                if (string.IsNullOrWhiteSpace(data.MoverType) || data.MoverType.ToUpper() == "ОТСУТСТВУЕТ")
                                {
                                    AddParameter(cmd, "kindMover", "Отсутствует (для прицепов)"); //тип и модель двигателя
                                }
                                else
                                {
                                    AddParameter(cmd, "kindMover", GetMoverType(data.MoverType)); //тип и модель двигателя
                                }
                                // Missing power values are sent as the text "0" rather than null,
                                // since both parameters are marked not null.
                                AddParameter(cmd, "motorKW", CheckString((data.EnginePowerKW ?? 0).ToString(), 255), ParamNull.NOT_NULL); //номинальная мощность двигателя КВт/об/мин
                                AddParameter(cmd, "motorHP", CheckString((data.EnginePowerLS ?? 0).ToString(), 255), ParamNull.NOT_NULL); //номинальная мощность двигателя л.с/об/мин
                                
                                // Mass and engine volume go through GetIntWithMaxLenght with 8 and
                                // 7 digits, and speed goes through GetDecimalWithMaxLenght with 7.
                                AddParameter(cmd, "constrMass", SqlDbType.Decimal, GetIntWithMaxLenght( data.Mass, 8)); //конструктивная масса, кг
                                
                                AddParameter(cmd, "maxSpeed", SqlDbType.Decimal, GetDecimalWithMaxLenght(data.MaxSpeed, 7)); //максимальная скорость, км/ч
                                // Dimensions are null only when all three values are null or zero.
                                // Otherwise they are joined with the current culture's number
                                // format, and a null among them prints as empty: 4, null and 2
                                // give "4 x  x 2".
                                if (data.Length.GetValueOrDefault() == 0 && data.Width.GetValueOrDefault() == 0 && data.Height.GetValueOrDefault() == 0)
                                    AddParameter(cmd, "dimentions", null); //габаритные размеры, м
                                else
                                    AddParameter(cmd, "dimentions", string.Format("{0} x {1} x {2}", data.Length, data.Width, data.Height)); //габаритные размеры, м
                                AddParameter(cmd, "volumeMotor", SqlDbType.Decimal, GetIntWithMaxLenght(data.EngineVolume, 7)); //рабочий объем двигателя, куб. см
                                
                                // A null category is replaced by the fixed not-applicable text,
                                // but an empty string is sent as it is.
                                AddParameter(cmd, "catMach", data.Category ?? "не предусмотрено (для прицепов и т.п.)"); //категории ТС, на которые распространяются требования ведомства
                                
                                AddParameter(cmd, "osnChangeVIN", null); //основания изменения VIN кода или номера кузова
                                // sizeArray tells the procedure how many Zsp_Tech20Arr calls
                                // follow: 1 when the factory name is present, else 0. Zsp_Tech20
                                // is executed in both branches, so the array call always comes
                                // after its header.
                                if (!string.IsNullOrWhiteSpace(data.OriginFactoryName))
                                {
                                    AddParameter(cmd, "sizeArray", SqlDbType.Int, 1); //количество экземпляров заводского шильдика
                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);


                                    cmd = new SqlCommand("Zsp_Tech20Arr", connection);
                                    AddParameter(cmd, "factory", CheckString(data.OriginFactoryName, 255), ParamNull.NOT_NULL); //завод-изготовитель
                                    AddParameter(cmd, "adrFactory", CheckString(data.OriginFactoryAddress, 255)); //адрес завода изготовителя
                                    // Only the factory name is marked not null; the address may be
                                    // missing.
                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);
                                }
                                else
                                {
                                    AddParameter(cmd, "sizeArray", SqlDbType.Int, 0); //количество экземпляров заводского шильдика
                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);
                                }

                                // Zsp_Tech21 gathers the certificate and PSM data. It is executed
                                // only after the PSM flags further down have been added.
                                cmd = new SqlCommand("Zsp_Tech21", connection);

                                AddParameter(cmd, "specNotes", CheckString(data.SpecialNotes, 255)); //особые отметки


                                #region Заполнение информации о Сертификатах соответствия/Одобрении типа ТС

                                // Тип документа о качестве | сертификат, ошибки быть не должно. Решено отправлять только заполненные данные
                                AddParameter(cmd, "typeDocAprv", !string.IsNullOrWhiteSpace(data.CertificateNumber) ? "сертификат" : null);
                                AddParameter(cmd, "numDocAprv", CheckString(data.CertificateNumber, 40)); //номер документа об одобрении типа транспортного средства
                                // Issuer and date are sent even when there is no certificate
                                // number; only the type parameter depends on that number.
                                AddParameter(cmd, "OrgDocAprv", CheckString(data.CertificateIssued, 255)); //кем выдан сертификат
                                AddParameter(cmd, "dateDocAprv", SqlDbType.Date, CorrectDate(data.CertificateIssueDate)); //дата выдачи сертификата

                                #endregion
                                #region Заполнение информации о  ПСМ
                                // A five-character PSM series is split into its first two
                                // characters and the two after the separator, so "12 AB" gives
                                // "12" and "AB". Any other length leaves the first part empty and
                                // passes the whole series through CheckString with limit 2.
                                string psmSerie_p1 = string.Empty;
                                string psmSerie_p2 = string.Empty;
                                if (!string.IsNullOrWhiteSpace(data.CurrentPsmSerie) && data.CurrentPsmSerie.Length == 5)
                                {
                                    // Substring(3, 2) skips the character at index 2, so the five
                                    // characters are read as two pairs around one separator.
                                    psmSerie_p1 = CheckString(data.CurrentPsmSerie.Substring(0, 2), 2);
                                    psmSerie_p2 = CheckString(data.CurrentPsmSerie.Substring(3, 2), 2);
                                }
                                else
                                {
                                    psmSerie_p2 = CheckString(data.CurrentPsmSerie, 2);
                                }

                                // The discard PSM series is split by the same rule, so that its
                                // second part can be compared with psmSerie_p2.
                                string discardSerie_p1 = string.Empty;
                                string discardSerie_p2 = string.Empty;
                                if (!string.IsNullOrWhiteSpace(data.DiscardPsmSerie) && data.DiscardPsmSerie.Length == 5)
                                {
                                    discardSerie_p1 = CheckString(data.DiscardPsmSerie.Substring(0, 2), 2);
                                    discardSerie_p2 = CheckString(data.DiscardPsmSerie.Substring(3, 2), 2);
                                }
                                else
                                {
                                    discardSerie_p2 = CheckString(data.DiscardPsmSerie, 2);
                                }
                                // symCountry carries only the current series' first part, which
                                // stays empty unless that series has exactly five characters.
                                AddParameter(cmd, "symCountry", psmSerie_p1); //PSMOLD.PSMSR1,PSMG.PSMSR1 индекс страны серии ПСМ
                                // Outside fromExpert mode, series and number get old/new pairs
                                // built from the discard PSM or the stored copy. In fromExpert
                                // mode only current values go out.
                                if (!fromExpert)
                                {
                                    if (set == null)
                                    {
                                        // For a record treated as new, a PSM that differs from the
                                        // discard PSM in series part or number is sent as a change
                                        // from the discard PSM. Discard "AA" 111111 and current
                                        // "BB" 222222 send serPSM "AA" and serPSMnew "BB". Equal
                                        // ones send the current series with a null new value.
                                        if ((psmSerie_p2 != discardSerie_p2) || (data.CurrentPsmNumber != data.DiscardPsmNumber))
                                        {
                                            AddParameter(cmd, "serPSM", discardSerie_p2, ParamNull.NOT_NULL);
                                            AddParameter(cmd, "serPSMnew", psmSerie_p2);
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "serPSM", psmSerie_p2, ParamNull.NOT_NULL);
                                            AddParameter(cmd, "serPSMnew", null);
                                        }
                                    }
                                    else
                                        if (set.CurrentPsmSerie == data.CurrentPsmSerie)  //PSMOLD.PSMSR2,PSMG.PSMSR2 две буквы серии ПСМ 
                                        {
                                            // This comparison uses the full stored and current
                                            // series, but both parameters carry only the second
                                            // part.
                                            AddParameter(cmd, "serPSM", psmSerie_p2, ParamNull.NOT_NULL); 

                                            AddParameter(cmd, "serPSMnew", psmSerie_p2, ParamNull.NOT_NULL); 
                                        }
                                        else
                                        {
                                            // The stored series is cut by the same five-character
                                            // rule, so a stored "12 AB" gives "AB" as the old
                                            // value.
                                            string oldPSMSerie = string.Empty;
                                            if (!string.IsNullOrWhiteSpace(set.CurrentPsmSerie) && set.CurrentPsmSerie.Length == 5)
                                            {
                                                oldPSMSerie = CheckString(set.CurrentPsmSerie.Substring(3, 2), 2);
                                            }
                                            else
                                            {
                                                oldPSMSerie = CheckString(set.CurrentPsmSerie, 2);
                                            }

                                            AddParameter(cmd, "serPSM", oldPSMSerie, ParamNull.NOT_NULL); //PSMOLD.PSMSR2,PSMG.PSMSR2 две буквы серии ПСМ   
                                            AddParameter(cmd, "serPSMnew", psmSerie_p2, ParamNull.NOT_NULL); //PSMOLD.PSMSR2,PSMG.PSMSR2 две буквы серии ПСМ   
                                        }

                                    // The PSM number follows the same three cases as the series.
                                    // It is compared with the discard number for a new record and
                                    // with the stored number otherwise, and both sides pass
                                    // through CheckString with limit 6.
                                    if (set == null)
                                    {
                                        if ((psmSerie_p2 != discardSerie_p2) || (data.CurrentPsmNumber != data.DiscardPsmNumber))
                                        {
                                            AddParameter(cmd, "numPSM", CheckString(data.DiscardPsmNumber, 6), ParamNull.NOT_NULL);
                                            AddParameter(cmd, "numPSMnew", CheckString(data.CurrentPsmNumber, 6));
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "numPSM", CheckString(data.CurrentPsmNumber, 6), ParamNull.NOT_NULL);
                                            AddParameter(cmd, "numPSMnew", null);
                                        }
                                    }
                                    else
                                        if (set.CurrentPsmNumber == data.CurrentPsmNumber)  //PSMOLD.PSMNM,PSMG.PSMNM номер ПСМ
                                        {
                                            AddParameter(cmd, "numPSM", CheckString(data.CurrentPsmNumber, 6), ParamNull.NOT_NULL); 

                                            AddParameter(cmd, "numPSMnew", CheckString(data.CurrentPsmNumber, 6), ParamNull.NOT_NULL); 
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "numPSM", CheckString(set.CurrentPsmNumber, 6), ParamNull.NOT_NULL); //PSMOLD.PSMNM,PSMG.PSMNM номер ПСМ
                                            AddParameter(cmd, "numPSMnew", CheckString(data.CurrentPsmNumber, 6), ParamNull.NOT_NULL); //PSMOLD.PSMNM,PSMG.PSMNM номер ПСМ
                                        }
                                }
                                else
                                {
                                    // In fromExpert mode the discard PSM and the stored copy play
                                    // no part, and both new values are null.
                                    AddParameter(cmd, "serPSM", psmSerie_p2, ParamNull.NOT_NULL); //номер серии ПСМ
                                    AddParameter(cmd, "serPSMnew", null);

                                    AddParameter(cmd, "numPSM", CheckString(data.CurrentPsmNumber, 6), ParamNull.NOT_NULL); //номер ПСМ
                                    AddParameter(cmd, "numPSMnew", null);
                                }

                                // The issuing body is paired in the same way in both modes,
                                // including fromExpert.
                                if (set == null)
                                {
                                    AddParameter(cmd, "orgIssuePSM", CheckString(data.CurrentPsmIssued, 255), ParamNull.NOT_NULL);
                                    AddParameter(cmd, "orgIssuePSMnew", null);
                                }
                                else
                                    if (set.CurrentPsmIssued == data.CurrentPsmIssued)  //SUIDObr,SUIDProd где и кем выдано СТС
                                    {
                                        AddParameter(cmd, "orgIssuePSM", CheckString(data.CurrentPsmIssued, 255), ParamNull.NOT_NULL); //SUIDObr,SUIDProd где и кем выдано СТС

                                        AddParameter(cmd, "orgIssuePSMnew", CheckString(data.CurrentPsmIssued, 255), ParamNull.NOT_NULL);
                                    }
                                    else
                                    {
                                        AddParameter(cmd, "orgIssuePSM", CheckString(set.CurrentPsmIssued, 255), ParamNull.NOT_NULL); //SUIDObr,SUIDProd где и кем выдано СТС
                                        AddParameter(cmd, "orgIssuePSMnew", CheckString(data.CurrentPsmIssued, 255), ParamNull.NOT_NULL);
                                    }
                                // The 1959 floor is applied again here because the normalization
                                // block ran only for records with a stored copy. For those records
                                // a second pass changes nothing.
                                if (data.CurrentPsmIssueDate < new DateTime(1959, 1, 1))
                                {
                                    data.CurrentPsmIssueDate = DateHelper.TaltatorBeginDate;
                                }

                                if (data.DiscardPsmIssueDate < new DateTime(1959, 1, 1))
                                {
                                    data.DiscardPsmIssueDate = DateHelper.TaltatorBeginDate;
                                }

                                // Issue dates follow the series and number: for a new record whose
                                // PSM differs from the discard PSM, the discard date is the old
                                // value and the current date the new one.
                                if (!fromExpert)
                                {
                                    if (set == null)
                                    {
                                        if ((psmSerie_p2 != discardSerie_p2) || (data.CurrentPsmNumber != data.DiscardPsmNumber))
                                        {
                                            AddParameter(cmd, "dateIssuePSM", SqlDbType.Date, CorrectDate(data.DiscardPsmIssueDate), ParamNull.NOT_NULL); //PSMOLD.PSMsOGD,PSMG.PSMsOGD дата выдачи СТС
                                            AddParameter(cmd, "dateIssuePSMnew", SqlDbType.Date, CorrectDate(data.CurrentPsmIssueDate)); //PSMOLD.PSMsOGD,PSMG.PSMsOGD дата выдачи СТС
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "dateIssuePSM", SqlDbType.Date, CorrectDate(data.CurrentPsmIssueDate), ParamNull.NOT_NULL); //PSMOLD.PSMsOGD,PSMG.PSMsOGD дата выдачи СТС
                                            AddParameter(cmd, "dateIssuePSMnew", null); //PSMOLD.PSMsOGD,PSMG.PSMsOGD дата выдачи СТС
                                        }
                                    }
                                    else
                                        if (set.CurrentPsmIssueDate == data.CurrentPsmIssueDate)  //PSMOLD.PSMsOGD,PSMG.PSMsOGD дата выдачи СТС
                                        {
                                            AddParameter(cmd, "dateIssuePSM", SqlDbType.Date, CorrectDate(data.CurrentPsmIssueDate), ParamNull.NOT_NULL); 

                                            AddParameter(cmd, "dateIssuePSMnew", SqlDbType.Date, CorrectDate(data.CurrentPsmIssueDate), ParamNull.NOT_NULL); 
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "dateIssuePSM", SqlDbType.Date, CorrectDate(set.CurrentPsmIssueDate), ParamNull.NOT_NULL); 
                                            AddParameter(cmd, "dateIssuePSMnew", SqlDbType.Date, CorrectDate(data.CurrentPsmIssueDate), ParamNull.NOT_NULL); 
                                        }
                                }
                                else
                                {
                                    // fromExpert again sends only the current date, with the 1959
                                    // floor already applied.
                                    AddParameter(cmd, "dateIssuePSM", SqlDbType.Date, CorrectDate(data.CurrentPsmIssueDate), ParamNull.NOT_NULL); //дата выдачи ПСМ
                                    AddParameter(cmd, "dateIssuePSMnew", null); 
                                }

                                // The test here compares whole series strings, unlike the pairing
                                // above. When series and number both equal the discard PSM, all
                                // four flags are 0. Otherwise, a PSM issued after the registration
                                // date counts as a duplicate with old return, for example
                                // 2020-05-10 after 2020-03-01. An issue on or before that date, or
                                // a missing date, counts as a new issue. isCheft is always 0.
                                if ((data.CurrentPsmSerie == data.DiscardPsmSerie) && (data.CurrentPsmNumber == data.DiscardPsmNumber))
                                {
                                    AddParameter(cmd, "isCheft", SqlDbType.Decimal, 0);
                                    AddParameter(cmd, "isNewIssue", SqlDbType.Decimal, 0);
                                    AddParameter(cmd, "isDublicate", SqlDbType.Decimal, 0);
                                    AddParameter(cmd, "isOldReturn", SqlDbType.Decimal, 0);
                                }
                                else
                                {
                                    if ((data.PsmIssueDate != null) && (data.RegistrationDate != null) && (data.PsmIssueDate.Value.Date > data.RegistrationDate.Value.Date))
                                    {
                                        AddParameter(cmd, "isCheft", SqlDbType.Decimal, 0);
                                        AddParameter(cmd, "isNewIssue", SqlDbType.Decimal, 0);
                                        AddParameter(cmd, "isDublicate", SqlDbType.Decimal, 1);
                                        AddParameter(cmd, "isOldReturn", SqlDbType.Decimal, 1);
                                    }
                                    else
                                    {
                                        AddParameter(cmd, "isCheft", SqlDbType.Decimal, 0);
                                        AddParameter(cmd, "isNewIssue", SqlDbType.Decimal, 1);
                                        AddParameter(cmd, "isDublicate", SqlDbType.Decimal, 0);
                                        AddParameter(cmd, "isOldReturn", SqlDbType.Decimal, 0);
                                    }
                                }
                                // foundNewIssue is always null in the PSM block.
                                AddParameter(cmd, "foundNewIssue", null);
                                #endregion
                                ExecCommand(cmd, connSession, num_Doc, num_Doc2);


                                #region Заполнение информации о Сертификатах соответствия/Одобрении типа ТС

                                // Zsp_Tech22 sends the registration certificate, with series,
                                // number, issuing body and date each paired against the stored
                                // copy.
                                cmd = new SqlCommand("Zsp_Tech22", connection);
                                if (set == null)
                                {
                                    // The series passes through CheckString with limit 2 and is
                                    // marked not null in every branch of the pairing; the number
                                    // below uses limit 6.
                                    AddParameter(cmd, "serCertReg", CheckString(data.SvrSerie, 2), ParamNull.NOT_NULL); //серия свидетельства о регистрации
                                    AddParameter(cmd, "serCertRegNew", null);
                                }
                                else
                                    if (set.SvrSerie == data.SvrSerie)
                                    {
                                        AddParameter(cmd, "serCertReg", CheckString(data.SvrSerie, 2), ParamNull.NOT_NULL); //серия свидетельства о регистрации

                                        AddParameter(cmd, "serCertRegNew", CheckString(data.SvrSerie, 2), ParamNull.NOT_NULL); //серия свидетельства о регистрации
                                    }
                                    else
                                    {
                                        AddParameter(cmd, "serCertReg", CheckString(set.SvrSerie, 2), ParamNull.NOT_NULL); //серия свидетельства о регистрации
                                        AddParameter(cmd, "serCertRegNew", CheckString(data.SvrSerie, 2), ParamNull.NOT_NULL); //серия свидетельства о регистрации
                                    }
                                if (set == null)
                                {
                                    AddParameter(cmd, "numCertReg", CheckString(data.SvrNumber, 6), ParamNull.NOT_NULL); //номер свидетельства о регистрации
                                    AddParameter(cmd, "numCertRegNew", null); //номер свидетельства о регистрации
                                }
                                else
                                    if (set.SvrNumber == data.SvrNumber)
                                    {
                                        AddParameter(cmd, "numCertReg", CheckString(data.SvrNumber, 6), ParamNull.NOT_NULL); //номер свидетельства о регистрации
                                        AddParameter(cmd, "numCertRegNew", CheckString(data.SvrNumber, 6), ParamNull.NOT_NULL); //номер свидетельства о регистрации
                                    }
                                    else
                                    {
                                        AddParameter(cmd, "numCertReg", CheckString(set.SvrNumber, 6), ParamNull.NOT_NULL); //номер свидетельства о регистрации
                                        AddParameter(cmd, "numCertRegNew", CheckString(data.SvrNumber, 6), ParamNull.NOT_NULL); //номер свидетельства о регистрации
                                    }
                                if (set == null)
                                {
                                    // The certificate's issuing body is Inspectorate, the same
                                    // field the plate block sends as the plate's issuing body.
                                    AddParameter(cmd, "orgCertReg", CheckString(data.Inspectorate, 255), ParamNull.NOT_NULL); //орган, выдавший свидетельство о регистрации
                                    AddParameter(cmd, "orgCertRegNew", null); //орган, выдавший свидетельство о регистрации
                                }
                                else
                                    if (set.Inspectorate == data.Inspectorate)
                                    {
                                        AddParameter(cmd, "orgCertReg", CheckString(data.Inspectorate, 255), ParamNull.NOT_NULL); //орган, выдавший свидетельство о регистрации

                                        AddParameter(cmd, "orgCertRegNew", CheckString(data.Inspectorate, 255), ParamNull.NOT_NULL); //орган, выдавший свидетельство о регистрации
                                    }
                                    else
                                    {
                                        AddParameter(cmd, "orgCertReg", CheckString(set.Inspectorate, 255), ParamNull.NOT_NULL); //орган, выдавший свидетельство о регистрации
                                        AddParameter(cmd, "orgCertRegNew", CheckString(data.Inspectorate, 255), ParamNull.NOT_NULL); //орган, выдавший свидетельство о регистрации
                                    }
                                // The certificate date defaults to the registration date before
                                // both the pairing and the flag test below use it.
                                if (!data.SvrIssueDate.HasValue)
                                {
                                    data.SvrIssueDate = data.RegistrationDate;
                                }

                                if (set == null)
                                {
                                    AddParameter(cmd, "dateCertReg", SqlDbType.Date, CorrectDate(data.SvrIssueDate), ParamNull.NOT_NULL); //дата выдачи свидетельства о регистрации
                                    AddParameter(cmd, "dateCertRegNew", null); //дата выдачи свидетельства о регистрации
                                }
                                else
                                    if (set.SvrIssueDate == data.SvrIssueDate)
                                    {
                                        AddParameter(cmd, "dateCertReg", SqlDbType.Date, CorrectDate(data.SvrIssueDate), ParamNull.NOT_NULL); //дата выдачи свидетельства о регистрации

                                        AddParameter(cmd, "dateCertRegNew", SqlDbType.Date, CorrectDate(data.SvrIssueDate), ParamNull.NOT_NULL); //дата выдачи свидетельства о регистрации

                                    }
                                    else
                                    {
                                        AddParameter(cmd, "dateCertReg", SqlDbType.Date, CorrectDate(set.SvrIssueDate), ParamNull.NOT_NULL); //дата выдачи свидетельства о регистрации

                                        AddParameter(cmd, "dateCertRegNew", SqlDbType.Date, CorrectDate(data.SvrIssueDate), ParamNull.NOT_NULL); //дата выдачи свидетельства о регистрации

                                    }

                                // A certificate issued after the registration date counts as a
                                // duplicate with old return, for example 2021-01-20 after
                                // 2020-11-02. An issue on the same day or earlier counts as a new
                                // issue. Because of the default above, a missing certificate date
                                // also counts as a new issue.
                                if (data.SvrIssueDate.HasValue && data.RegistrationDate.HasValue && (data.SvrIssueDate.Value.Date > data.RegistrationDate.Value.Date))
                                {
                                    AddParameter(cmd, "isCheft", SqlDbType.Decimal, 0);
                                    AddParameter(cmd, "isNewIssue", SqlDbType.Decimal, 0);
                                    AddParameter(cmd, "isDublicate", SqlDbType.Decimal, 1);
                                    AddParameter(cmd, "isOldReturn", SqlDbType.Decimal, 1);
                                }
                                else
                                {
                                    AddParameter(cmd, "isCheft", SqlDbType.Decimal, 0);
                                    AddParameter(cmd, "isNewIssue", SqlDbType.Decimal, 1);
                                    AddParameter(cmd, "isDublicate", SqlDbType.Decimal, 0);
                                    AddParameter(cmd, "isOldReturn", SqlDbType.Decimal, 0);
                                }

                                AddParameter(cmd, "notesCertReg", CheckString(data.SvrNotes, 255)); //PSMOLD.PSMTor,PSMG.PSMTor Рег.№ ТОР
                                AddParameter(cmd, "foundNewIssue", SqlDbType.Decimal, null);

                                ExecCommand(cmd, connSession, num_Doc, num_Doc2);
                                #endregion
                                //инфориамция о типах
                                cmd = new SqlCommand("Zsp_Tech23", connection);
                                // Type, kind and subkind come from the three mark groups through
                                // GetType, GetKind and GetSubkind. The dictionary, federal and
                                // model variants are always null.
                                AddParameter(cmd, "typeMach", GetType(data.MarkGroup1));
                                AddParameter(cmd, "kindMach", GetKind(data.MarkGroup2));
                                AddParameter(cmd, "subkindMach", GetSubkind(data.MarkGroup3));

                                AddParameter(cmd, "typeMachDic", null);
                                AddParameter(cmd, "kindMachDic", null);
                                AddParameter(cmd, "subkindMachDic", null);

                                AddParameter(cmd, "fedModel", null);

                                AddParameter(cmd, "typeMachFed", null); //тип ТС по справочнику ГАИ
                                AddParameter(cmd, "kindMachFed", null); //ТС по справочнику ГАИ 
                                AddParameter(cmd, "subkindMachFed", null); //подвид ТС по справочнику ГАИ

                                ExecCommand(cmd, connSession, num_Doc, num_Doc2);

                                #region Информация о порядке пользования транспортным средством
                                // Zsp_Tech24 always gets the general constraint dates. Exactly one
                                // of the four blocks below is then filled, chosen by
                                // ConstraintTypeName, and the others send 0 and nulls. A type that
                                // matches none of the four fills no block.
                                cmd = new SqlCommand("Zsp_Tech24", connection);
                                AddParameter(cmd, "dateExpBeg", SqlDbType.Date, CorrectDate(data.ConstraintDate)); //дата начала действия (длительного) запрета на учетные регистрационные действия
                                AddParameter(cmd, "dateExpEnd", SqlDbType.Date, CorrectDate(data.ConstraintRemovalDate)); //дата снятия (длительного) запрета на учетные регистрационные действия
                                
                                if (data.ConstraintTypeName == CarConstrainTypeConsts.GetConstraintName(CarConstrainTypeConsts.Arrest))
                                {
                                    AddParameter(cmd, "isSeq", 1); //запрет на регистрационные действия (налагается по факту ареста)
                                    // The arrest block reuses the general constraint dates as its
                                    // own start and end; the other three blocks do the same.
                                    AddParameter(cmd, "dateSeqBeg", SqlDbType.Date, CorrectDate(data.ConstraintDate)); //дата начала действия запрета на регистрационные действия (по факту ареста)
                                    AddParameter(cmd, "dateSeqEnd", SqlDbType.Date, CorrectDate(data.ConstraintRemovalDate)); //дата снятия запрета на регистрационные действия (по факту ареста)
                                    // The reason default is applied again for records without a
                                    // stored copy, since the normalization block ran only for
                                    // known records.
                                    if (string.IsNullOrWhiteSpace(data.ConstraintReason))
                                    {
                                        data.ConstraintReason = "НЕ УКАЗАН";
                                    }
                                    AddParameter(cmd, "orgSeq", data.ConstraintReason); //орган, с решением которого уставлен этот запрет
                                }
                                else
                                {
                                    AddParameter(cmd, "isSeq", 0); //запрет на регистрационные действия (налагается по факту ареста)
                                    AddParameter(cmd, "dateSeqBeg", null); //дата начала действия запрета на регистрационные действия (по факту ареста)
                                    AddParameter(cmd, "dateSeqEnd", null); //дата снятия запрета на регистрационные действия (по факту ареста)
                                    AddParameter(cmd, "orgSeq", null); //орган, с решением которого уставлен этот запрет
                                }


                                if (data.ConstraintTypeName == CarConstrainTypeConsts.GetConstraintName(CarConstrainTypeConsts.Deregistration))
                                {
                                    AddParameter(cmd, "isLimDisp", 1); //ограничение на распоряжение транспортным средством (запрет на снятие с учета)
                                    AddParameter(cmd, "dateDispBeg", SqlDbType.Date, CorrectDate(data.ConstraintDate)); //дата начала действия ограничения на распоряжение
                                    AddParameter(cmd, "dateDispEnd", SqlDbType.Date, CorrectDate(data.ConstraintRemovalDate)); //дата действия ограничения на распоряжение
                                    if (string.IsNullOrWhiteSpace(data.ConstraintReason))
                                    {
                                        data.ConstraintReason = "НЕ УКАЗАН";
                                    }
                                    AddParameter(cmd, "orgLimDisp", data.ConstraintReason); //орган, с решением которого наложено ограничение на распоряжение
                                }
                                else
                                {
                                    AddParameter(cmd, "isLimDisp", 0); //ограничение на распоряжение транспортным средством (запрет на снятие с учета)
                                    AddParameter(cmd, "dateDispBeg", null); //дата начала действия ограничения на распоряжение
                                    AddParameter(cmd, "dateDispEnd", null); //дата действия ограничения на распоряжение
                                    AddParameter(cmd, "orgLimDisp", null); //орган, с решением которого наложено ограничение на распоряжение
                                }


                                if (data.ConstraintTypeName == CarConstrainTypeConsts.GetConstraintName(CarConstrainTypeConsts.Checkup))
                                {
                                    AddParameter(cmd, "isLimTO", 1); //есть ограничение на проведении ТО
                                    AddParameter(cmd, "dateTOBeg", SqlDbType.Date, CorrectDate(data.ConstraintDate)); //дата начала действия ограничения на проведение ТО
                                    AddParameter(cmd, "dateTOEnd", SqlDbType.Date, CorrectDate(data.ConstraintRemovalDate)); //дата действия ограничения на проведение ТО
                                    if (string.IsNullOrWhiteSpace(data.ConstraintReason))
                                    {
                                        data.ConstraintReason = "НЕ УКАЗАН";
                                    }
                                    AddParameter(cmd, "orgLimTO", data.ConstraintReason); //орган, с решением которого наложено ограничение на проведение ТО
                                }
                                else
                                {
                                    AddParameter(cmd, "isLimTO", 0); //есть ограничение на проведении ТО
                                    AddParameter(cmd, "dateTOBeg", null); ////дата начала действия ограничения на проведение ТО
                                    AddParameter(cmd, "dateTOEnd", null); ////дата действия ограничения на проведение ТО
                                    AddParameter(cmd, "orgLimTO", null); //орган, с решением которого наложено ограничение на проведение ТО
                                }


                                if (data.ConstraintTypeName == CarConstrainTypeConsts.GetConstraintName(CarConstrainTypeConsts.Registration))
                                {
                                    AddParameter(cmd, "isLimRegAction", 1); //есть ограничение на регистрационные действия
                                    AddParameter(cmd, "dateRegActBeg", SqlDbType.Date, CorrectDate(data.ConstraintDate)); //дата начала ограничения на регистрационные действия
                                    AddParameter(cmd, "dateRegActEnd", SqlDbType.Date, CorrectDate(data.ConstraintRemovalDate)); //дата окончания ограничения на регистрационные действия
                                    if (string.IsNullOrWhiteSpace(data.ConstraintReason))
                                    {
                                        data.ConstraintReason = "НЕ УКАЗАН";
                                    }
                                    AddParameter(cmd, "orgLimRegAct", data.ConstraintReason); //орган, с решением которого наложено ограничение на регистрационные действия
                                }
                                else
                                {
                                    AddParameter(cmd, "isLimRegAction", 0); //есть ограничение на регистрационные действия
                                    AddParameter(cmd, "dateRegActBeg", null); //дата начала ограничения на регистрационные действия
                                    AddParameter(cmd, "dateRegActEnd", null); //дата окончания ограничения на регистрационные действия
                                    AddParameter(cmd, "orgLimRegAct", null); //орган, с решением которого наложено ограничение на регистрационные действия
                                }


                                ExecCommand(cmd, connSession, num_Doc, num_Doc2);

                                #endregion
                                #region Знак на ТС
                                // Zsp_Tech25 sends the plates. The region rules repeat the
                                // normalization block for records without a stored copy, in the
                                // same order: a missing or early date, or a listed letter, forces
                                // 0 before the null fallback applies.
                                cmd = new SqlCommand("Zsp_Tech25", connection);
                                if ((CorrectDate(data.GrzIssueDate) == null) || (CorrectDate(data.GrzIssueDate) <= new DateTime(1994, 1, 1)))
                                {
                                    data.GrzRegion = 0;
                                }
                                if (!string.IsNullOrWhiteSpace(data.GrzSerie) && Regex.Match(data.GrzSerie.ToUpper(), "[йицгшщзъфыплджэячьбюё]".ToUpper()).Success)
                                {
                                    data.GrzRegion = 0;
                                }
                                // Local copies keep the sent values apart from data; only the
                                // transit issuing body depends on a condition.
                                string tranzitSerie = null;
                                int? tranzitCode = null;
                                int? tranzitNumber = null;
                                DateTime? tranzitIssueDate = null;
                                string tranzitInspectorate = null;
                                string grzSerie = null;
                                string grzNumber = null;
                                DateTime? grzIssueDate = null;
                                string grzInspectorate = null;
                                int? grzCode = null;

                                // регион, равный 0, равнозначен отсутствию знака, отправляем код региона организации
                                if (data.GrzRegion == null)
                                {
                                    data.GrzRegion = GetRegionInt((int)Current.RegionCode);
                                }

                                // A transit plate exists only when both its number and a non-blank
                                // series are present. A series without a number, or a number
                                // without a series, counts as no transit plate.
                                bool tranzit = data.TranzitNumber != null && !string.IsNullOrWhiteSpace(data.TranzitSerie);
                                tranzitCode = data.TranzitCode;
                                tranzitSerie = data.TranzitSerie;
                                tranzitNumber = data.TranzitNumber;
                                tranzitIssueDate = data.TranzitIssueDate;
                                // The transit issuing body reuses Inspectorate, the same body as
                                // the permanent plate, and is null when there is no transit plate.
                                tranzitInspectorate = tranzit ? data.Inspectorate : null;
                                grzSerie = data.GrzSerie;
                                grzNumber = data.GrzNumber;
                                grzIssueDate = data.GrzIssueDate;
                                grzInspectorate = data.Inspectorate;
                                grzCode = data.GrzRegion;

                                // For a record treated as new, only the old-side parameters are
                                // filled. With a transit plate, the transit plate is marked issued
                                // ("выдан") and the permanent one handed in ("сдан"). Without one,
                                // the permanent plate is issued and every transit parameter is
                                // null.
                                if (set == null)
                                {
                                    if (tranzit)
                                    {
                                        AddParameter(cmd, "stGRZTr", "выдан");//состояние временного знака
                                        AddParameter(cmd, "stGRZTrNew", null);//состояние временного знака
                                        AddParameter(cmd, "stGRZ", "сдан");//состояние постоянного знака
                                        AddParameter(cmd, "stGRZNew", null);//состояние постоянного знака
                                        // Codes are padded to two digits and numbers to four, so
                                        // code 7 becomes "07" and number 42 becomes "0042".
                                        AddParameter(cmd, "codeRegTr", tranzitCode.HasValue ? string.Format("{0:00}", tranzitCode) : null);//временный код региона
                                        AddParameter(cmd, "codeRegTrNew", null);//временный код региона
                                        AddParameter(cmd, "serGRZTr", tranzitSerie);//временная серия знака
                                        AddParameter(cmd, "serGRZTrNew", null);//временная серия знака
                                        AddParameter(cmd, "numGRZTr", tranzitNumber.HasValue ? string.Format("{0:0000}", tranzitNumber) : null);//временный номер знака
                                        AddParameter(cmd, "numGRZTrNew", null);//временный номер знака
                                        AddParameter(cmd, "dateGRZTr", SqlDbType.Date, tranzitIssueDate);//дата выдачи временного знака
                                        AddParameter(cmd, "dateGRZTrNew", null);//дата выдачи временного знака
                                        AddParameter(cmd, "orgGRZTr", tranzitInspectorate);//орган, выдавший временный знак
                                        AddParameter(cmd, "orgGRZTrNew", null);//орган, выдавший временный знак
                                        AddParameter(cmd, "serGRZ", CheckString(grzSerie, 2)); //серия знака
                                        AddParameter(cmd, "serGRZnew", null); //серия знака
                                        AddParameter(cmd, "numGRZ", CheckString(grzNumber, 4)); //номер знака
                                        AddParameter(cmd, "numGRZnew", null); //номер знака
                                        AddParameter(cmd, "dateGRZ", SqlDbType.Date, CorrectDate(grzIssueDate)); //дата выдачи знака
                                        AddParameter(cmd, "dateGRZnew", null); //дата выдачи знака
                                        AddParameter(cmd, "orgGRZ", grzInspectorate); //орган, выдавший знак
                                        AddParameter(cmd, "orgGRZnew", null); //орган, выдавший знак
                                        AddParameter(cmd, "codeRegion", grzCode.HasValue ? string.Format("{0:00}", grzCode) : null); //идентификатор региона выдачи знака
                                        AddParameter(cmd, "codeRegionNew", null); //идентификатор региона выдачи знака
                                    }
                                    else
                                    {
                                        AddParameter(cmd, "stGRZTr", null);//состояние временного знака
                                        AddParameter(cmd, "stGRZTrNew", null);//состояние временного знака
                                        AddParameter(cmd, "stGRZ", "выдан");//состояние постоянного знака
                                        AddParameter(cmd, "stGRZNew", null);//состояние постоянного знака
                                        AddParameter(cmd, "codeRegTr", null);//временный код региона
                                        AddParameter(cmd, "codeRegTrNew", null);//временный код региона
                                        AddParameter(cmd, "serGRZTr", null);//временная серия знака
                                        AddParameter(cmd, "serGRZTrNew", null);//временная серия знака
                                        AddParameter(cmd, "numGRZTr", null);//временный номер знака
                                        AddParameter(cmd, "numGRZTrNew", null);//временный номер знака
                                        AddParameter(cmd, "dateGRZTr", null);//дата выдачи временного знака
                                        AddParameter(cmd, "dateGRZTrNew", null);//дата выдачи временного знака
                                        AddParameter(cmd, "orgGRZTr", null);//орган, выдавший временный знак
                                        AddParameter(cmd, "orgGRZTrNew", null);//орган, выдавший временный знак
                                        AddParameter(cmd, "serGRZ", CheckString(grzSerie, 2)); //серия знака
                                        AddParameter(cmd, "serGRZnew", null); //серия знака
                                        AddParameter(cmd, "numGRZ", CheckString(grzNumber, 4)); //номер знака
                                        AddParameter(cmd, "numGRZnew", null); //номер знака
                                        AddParameter(cmd, "dateGRZ", SqlDbType.Date, CorrectDate(grzIssueDate)); //дата выдачи знака
                                        AddParameter(cmd, "dateGRZnew", null); //дата выдачи знака
                                        AddParameter(cmd, "orgGRZ", grzInspectorate); //орган, выдавший знак
                                        AddParameter(cmd, "orgGRZnew", null); //орган, выдавший знак
                                        AddParameter(cmd, "codeRegion", grzCode.HasValue ? string.Format("{0:00}", grzCode) : null); //идентификатор региона выдачи знака
                                        AddParameter(cmd, "codeRegionNew", null); //идентификатор региона выдачи знака
                                    }
                                }
                                else
                                {
                                    // wasTranzit applies the same two-field test to the stored
                                    // copy. For a known record, every plate field sends the stored
                                    // value as old and the current value as new, with no unchanged
                                    // comparison. The four states are then picked from the pair of
                                    // wasTranzit and tranzit.
                                    bool wasTranzit = set.TranzitNumber != null && !string.IsNullOrWhiteSpace(set.TranzitSerie);

                                    AddParameter(cmd, "serGRZ", CheckString(set.GrzSerie, 2)); //серия знака
                                    AddParameter(cmd, "serGRZnew", CheckString(grzSerie, 2)); //серия знака
                                    AddParameter(cmd, "numGRZ", CheckString(set.GrzNumber, 4)); //номер знака
                                    AddParameter(cmd, "numGRZnew", CheckString(grzNumber, 4)); //номер знака
                                    AddParameter(cmd, "dateGRZ", SqlDbType.Date, CorrectDate(set.GrzIssueDate)); //дата выдачи знака
                                    AddParameter(cmd, "dateGRZnew", SqlDbType.Date, CorrectDate(grzIssueDate)); //дата выдачи знака
                                    AddParameter(cmd, "orgGRZ", set.Inspectorate); //орган, выдавший знак
                                    AddParameter(cmd, "orgGRZnew", grzInspectorate); //орган, выдавший знак
                                    AddParameter(cmd, "codeRegion", set.GrzRegion.HasValue ? string.Format("{0:00}", set.GrzRegion) : null); //идентификатор региона выдачи знака
                                    AddParameter(cmd, "codeRegionNew", grzCode.HasValue ? string.Format("{0:00}", grzCode) : null); //идентификатор региона выдачи знака

                                    AddParameter(cmd, "codeRegTr", set.TranzitCode.HasValue ? string.Format("{0:00}", set.TranzitCode) : null);//временный код региона
                                    AddParameter(cmd, "codeRegTrNew", tranzitCode.HasValue ? string.Format("{0:00}", tranzitCode) : null);//временный код региона
                                    AddParameter(cmd, "serGRZTr", set.TranzitSerie);//временная серия знака
                                    AddParameter(cmd, "serGRZTrNew", tranzitSerie);//временная серия знака
                                    AddParameter(cmd, "numGRZTr", set.TranzitNumber.HasValue ? string.Format("{0:0000}", set.TranzitNumber) : null);//временный номер знака
                                    AddParameter(cmd, "numGRZTrNew", tranzitNumber.HasValue ? string.Format("{0:0000}", tranzitNumber) : null);//временный номер знака
                                    AddParameter(cmd, "dateGRZTr", SqlDbType.Date, set.TranzitIssueDate);//дата выдачи временного знака
                                    AddParameter(cmd, "dateGRZTrNew", SqlDbType.Date, tranzitIssueDate);//дата выдачи временного знака
                                    AddParameter(cmd, "orgGRZTr", wasTranzit ? set.Inspectorate : null);//орган, выдавший временный знак
                                    AddParameter(cmd, "orgGRZTrNew", tranzitInspectorate);//орган, выдавший временный знак
                                    // Transit before and now keeps the transit plate issued and
                                    // the permanent one handed in on both sides. Transit only now
                                    // moves from permanent issued to transit issued. Transit only
                                    // before moves back to permanent issued. Neither keeps
                                    // permanent issued on both sides.
                                    if (tranzit)
                                    {
                                        if (wasTranzit)
                                        {
                                            AddParameter(cmd, "stGRZTr", "выдан");//состояние временного знака
                                            AddParameter(cmd, "stGRZTrNew", "выдан");//состояние временного знака
                                            AddParameter(cmd, "stGRZ", "сдан");//состояние постоянного знака
                                            AddParameter(cmd, "stGRZNew", "сдан");//состояние постоянного знака
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "stGRZTr", null);//состояние временного знака
                                            AddParameter(cmd, "stGRZTrNew", "выдан");//состояние временного знака
                                            AddParameter(cmd, "stGRZ", "выдан");//состояние постоянного знака
                                            AddParameter(cmd, "stGRZNew", "сдан");//состояние постоянного знака
                                        }
                                    }
                                    else
                                    {
                                        if (wasTranzit)
                                        {
                                            AddParameter(cmd, "stGRZTr", "выдан");//состояние временного знака
                                            AddParameter(cmd, "stGRZTrNew", null);//состояние временного знака
                                            AddParameter(cmd, "stGRZ", "сдан");//состояние постоянного знака
                                            AddParameter(cmd, "stGRZNew", "выдан");//состояние постоянного знака
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "stGRZTr", null);//состояние временного знака
                                            AddParameter(cmd, "stGRZTrNew", null);//состояние временного знака
                                            AddParameter(cmd, "stGRZ", "выдан");//состояние постоянного знака
                                            AddParameter(cmd, "stGRZNew", "выдан");//состояние постоянного знака
                                        }
                                    }
                                }
                                #endregion

                                ExecCommand(cmd, connSession, num_Doc, num_Doc2);

                                #region Документы, подтверждающие право собственности на ТС
                                // Ownership documents arrive as XML text in the view. A blank
                                // value sends only the Zsp_Tech28 header, with zero items.
                                string ownershipDocumentXml = data.OwnershipDocument;
                                if (string.IsNullOrWhiteSpace(ownershipDocumentXml))
                                {
                                    cmd = new SqlCommand("Zsp_Tech28", connection);
                                    AddParameter(cmd, "sizeArray", 0);
                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);
                                }
                                else
                                {
                                    var xml = new XmlDocument();
                                    // A null XmlResolver keeps LoadXml from resolving external
                                    // entities or DTDs. Malformed text throws XmlException, which
                                    // the outer catch passes to ThrowError.
                                    xml.XmlResolver = null;
                                    xml.LoadXml(ownershipDocumentXml);
                                    // GetElementsByTagName matches item elements at any depth.
                                    // Their count becomes sizeArray, so the header announces
                                    // exactly as many Zsp_Tech28Arr calls as the loop makes.
                                    XmlNodeList itemNodes = xml.GetElementsByTagName("item");
                                    cmd = new SqlCommand("Zsp_Tech28", connection);
                                    AddParameter(cmd, "sizeArray", itemNodes.Count);
                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);

                                    foreach (var el in itemNodes)
                                    {
                                        // Each item's text is a list separated by "|#|" and read
                                        // by position: 0 document name, 1 number, 2 issuer, 3
                                        // date. "Contract|#|15|#|Office|#|01.02.2020" has four
                                        // parts, and an item with fewer parts throws
                                        // IndexOutOfRangeException.
                                        var vals = ((XmlNode)el).InnerText.Split(new string[] { "|#|" }, StringSplitOptions.None);

                                        cmd = new SqlCommand("Zsp_Tech28Arr", connection);
                                        AddParameter(cmd, "serDoc", null);
                                        // serDoc is always null, because the item text has no
                                        // series field.
                                        AddParameter(cmd, "numDocSobstv", CheckString(vals[1], 60)); //номер документа
                                        AddParameter(cmd, "OrgIssueDoc", CheckString(vals[2], 255)); //кем выдан документ
                                        DateTime? dateDoc;
                                        if (!string.IsNullOrWhiteSpace(vals[3]))
                                        {
                                            // Convert.ToDateTime parses with the current culture,
                                            // so the date text must match it. A blank date is sent
                                            // as null.
                                            dateDoc = Convert.ToDateTime(vals[3]);
                                        }
                                        else
                                        {
                                            dateDoc = null;
                                        }
                                        AddParameter(cmd, "dateDoc", SqlDbType.Date, CorrectDate(dateDoc)); //дата выдачи документа
                                        // The document name is the only item field marked not
                                        // null.
                                        AddParameter(cmd, "typeDoc", CheckString(vals[0], 255), ParamNull.NOT_NULL); //наименование документа
                                        ExecCommand(cmd, connSession, num_Doc, num_Doc2);
                                    }
                                }
                                #endregion

                                #region Агрегаты
                                // Aggregates use the same header-then-items scheme with Zsp_Tech29
                                // and Zsp_Tech29Arr. The three engine figures on the header are
                                // always null.
                                string aggregateDocumentXml = data.AggregateDocument;
                                if (string.IsNullOrWhiteSpace(aggregateDocumentXml))
                                {                                        
                                    cmd = new SqlCommand("Zsp_Tech29", connection);
                                    AddParameter(cmd, "motorKWnew", null); //мощность двигателя КПП согласно документу, кВт
                                    AddParameter(cmd, "motorHPnew", null); //мощность двигателя КПП согласно документу, л.с.
                                    AddParameter(cmd, "motorVolume", null); //объем двигателя КПП согласно документу, м3
                                    AddParameter(cmd, "sizeArray", 0);
                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);
                                }
                                else
                                {
                                    var xml = new XmlDocument();
                                    xml.XmlResolver = null;
                                    xml.LoadXml(aggregateDocumentXml);
                                    XmlNodeList itemNodes = xml.GetElementsByTagName("item");

                                    cmd = new SqlCommand("Zsp_Tech29", connection);
                                    AddParameter(cmd, "motorKWnew", null); //мощность двигателя КПП согласно документу, кВт
                                    AddParameter(cmd, "motorHPnew", null); //мощность двигателя КПП согласно документу, л.с.
                                    AddParameter(cmd, "motorVolume", null); //объем двигателя КПП согласно документу, м3
                                    AddParameter(cmd, "sizeArray", itemNodes.Count);
                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);


                                    foreach (var el in itemNodes)
                                    {
                                        // Aggregate items need at least five parts: 0 aggregate
                                        // type through GetAggregateType, 1 document kind, 2
                                        // number, 3 issuing place and 4 date. Index 4 is read
                                        // before index 1, so a four-part item throws on the date.
                                        var vals = ((XmlNode)el).InnerText.Split(new string[] { "|#|" }, StringSplitOptions.None);

                                        cmd = new SqlCommand("Zsp_Tech29Arr", connection);
                                        AddParameter(cmd, "nameAgr", CheckString(GetAggregateType(vals[0]), 50)); //тип агрегата
                                        AddParameter(cmd, "serDoc", null); //серия документа об агрегате
                                        // The document number passes through CheckString with
                                        // limit 6, and the kind and issuing place with limit 50.
                                        AddParameter(cmd, "numDocAgr", CheckString(vals[2], 6)); //номер документа об агрегате
                                        AddParameter(cmd, "dateDoc", SqlDbType.Date, (!string.IsNullOrWhiteSpace(vals[4]) ? CorrectDate(Convert.ToDateTime(vals[4])) : null)); //дата выдачи документа об агрегате
                                        AddParameter(cmd, "numAgr", null); //маркировка агрегата
                                        // Every aggregate document is sent as a new issue, with
                                        // the duplicate, old-return, theft and isNew flags all at
                                        // 0.
                                        AddParameter(cmd, "isOldReturn", 0); //1 если возврат старой ПСМ | 0 не возврат
                                        AddParameter(cmd, "isDublicate", 0); //1 если дубликат | если 0
                                        AddParameter(cmd, "kindDoc", CheckString(vals[1], 50)); //вид документа
                                        AddParameter(cmd, "isCheft", 0); //1 если в розыске | 0 уже нашли
                                        AddParameter(cmd, "isNewIssue", 1); //1 новая ПСМ | 0 если замена
                                        AddParameter(cmd, "isNew", 0);
                                        AddParameter(cmd, "OrgIssueDoc", CheckString(vals[3], 50)); //где выдан документ об агрегате
                                        AddParameter(cmd, "foundNewIssue", null);
                                        ExecCommand(cmd, connSession, num_Doc, num_Doc2);
                                    }
                                }

                                cmd = new SqlCommand("Zsp_Tech30", connection);
                                // The owner type compares PersonGroup_Id with the literal 1. The
                                // branch below tests TaltatorPersonGroup.FL instead to choose
                                // between the natural-person and legal-entity procedures.
                                AddParameter(cmd, "typeOwner", data.PersonGroup_Id == 1 ? "ФЛ" : "ЮЛ"); //ЮЛ/ФЛ признак собственника

                                ExecCommand(cmd, connSession, num_Doc, num_Doc2);
                                // Natural persons go through Zsp_Tech31, then either their own
                                // registration and address calls or, in leasing, the leasing
                                // company's. Every other group takes the legal-entity path.
                                if (data.PersonGroup_Id == (long)TaltatorPersonGroup.FL)
                                {//ФЛ

                                    cmd = new SqlCommand("Zsp_Tech31", connection);
                                    // Surname and first name are marked not null; the middle name
                                    // may be missing.
                                    AddParameter(cmd, "Family", CheckString(data.Surname, 255), ParamNull.NOT_NULL); //фамилия ФЛ
                                    AddParameter(cmd, "Name", CheckString(data.Firstname, 255), ParamNull.NOT_NULL); //имя ФЛ
                                    AddParameter(cmd, "Otch", CheckString(data.Middlename, 255)); //Отчество ФЛ
                                    // Any value other than "Ж", including null, is sent as male.
                                    AddParameter(cmd, "Sex", data.Sex == "Ж" ? "Женский" : "Мужской"); //пол
                                    // Birth dates on or before TaltatorBeginDate are cleared again
                                    // here for records that skipped the normalization block.
                                    if (data.BirthDate == null || data.BirthDate <= DateHelper.TaltatorBeginDate)
                                    {
                                        data.BirthDate = null;
                                    }
                                    AddParameter(cmd, "Birthday", SqlDbType.Date, data.BirthDate); //дата рождения
                                    AddParameter(cmd, "placeBirthday", CheckString(data.BirthPlace, 255)); //место рождения
                                    // A missing citizenship code becomes 0 before the lookup, so
                                    // GetCitizenship receives "0".
                                    AddParameter(cmd, "citizenship", GetCitizenship(data.CitizenshipCode.GetValueOrDefault().ToString())); //гражданство

                                    if (set == null)
                                    {
                                        // Document type codes are formatted with two digits before
                                        // the lookup, so 21 stays "21" and 3 becomes "03".
                                        AddParameter(cmd, "typeDoc", GetIdentityDocumentType(string.Format("{0:00}", data.IdentityDocumentTypeCode)));
                                        AddParameter(cmd, "typeDocNew", null);
                                    }
                                    else
                                        if (set.IdentityDocumentTypeCode == data.IdentityDocumentTypeCode)
                                        {
                                            AddParameter(cmd, "typeDoc", GetIdentityDocumentType( string.Format("{0:00}", data.IdentityDocumentTypeCode)));
                                            AddParameter(cmd, "typeDocNew", GetIdentityDocumentType( string.Format("{0:00}", data.IdentityDocumentTypeCode)));
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "typeDoc", GetIdentityDocumentType( string.Format("{0:00}", set.IdentityDocumentTypeCode)));
                                            AddParameter(cmd, "typeDocNew", GetIdentityDocumentType( string.Format("{0:00}", data.IdentityDocumentTypeCode)));
                                        }
                                    // The series and number are recomputed with the same rules as
                                    // in the normalization block, because they were cleared before
                                    // the send. For type 21 the number already lost its spaces,
                                    // which gives the same split.
                                    if (!string.IsNullOrWhiteSpace(data.IdentityDocumentNumber))
                                    {
                                        if ((data.IdentityDocumentTypeCode == 21) && (data.IdentityDocumentNumber.Replace(" ", "").Length >= 5))
                                        {
                                            data.IdentityDocumentNumber = data.IdentityDocumentNumber.Replace(" ", "");
                                            identityDocSerie = data.IdentityDocumentNumber.Substring(0, 4);
                                            identityDocNumber = data.IdentityDocumentNumber.Substring(4);
                                        }
                                        else
                                        {
                                            data.IdentityDocumentNumber = data.IdentityDocumentNumber.Trim();
                                            data.IdentityDocumentNumber = data.IdentityDocumentNumber.Replace("  ", " ");
                                            data.IdentityDocumentNumber = data.IdentityDocumentNumber.Replace("  ", " ");
                                            var arr = Regex.Split(data.IdentityDocumentNumber, " ");
                                            if (arr.Length > 1)
                                            {
                                                identityDocSerie = arr[0].Trim();
                                                identityDocNumber = data.IdentityDocumentNumber.Remove(0, identityDocSerie.Length).Trim().Replace(" ", "");
                                            }
                                            else
                                            {
                                                identityDocSerie = string.Empty;
                                                identityDocNumber = data.IdentityDocumentNumber.Replace(" ", "");
                                            }
                                        }
                                    }
                                   
                                    
                                    // The series pairing compares the stored IdentityDocumentSerie
                                    // with the freshly computed series, not with a field of data.
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "serDoc", identityDocSerie, ParamNull.NOT_NULL);
                                        AddParameter(cmd, "serDocNew", null);
                                    }
                                    else if (set.IdentityDocumentSerie == identityDocSerie)
                                    {
                                        AddParameter(cmd, "serDoc", identityDocSerie, ParamNull.NOT_NULL);
                                        AddParameter(cmd, "serDocNew", identityDocSerie, ParamNull.NOT_NULL);
                                    }
                                    else
                                    {
                                        AddParameter(cmd, "serDoc", set.IdentityDocumentSerie, ParamNull.NOT_NULL);
                                        AddParameter(cmd, "serDocNew", identityDocSerie, ParamNull.NOT_NULL);
                                    }

                                    // The number is passed through CheckString with limit 25 only
                                    // when it is sent; the comparison with the stored number uses
                                    // the full computed value.
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "numDocUdost", CheckString(identityDocNumber, 25), ParamNull.NOT_NULL);
                                        AddParameter(cmd, "numDocNew", null);
                                    }
                                    else
                                        if (set.IdentityDocumentNum == identityDocNumber)
                                        {
                                            AddParameter(cmd, "numDocUdost", CheckString(identityDocNumber, 25), ParamNull.NOT_NULL);

                                            AddParameter(cmd, "numDocNew", CheckString(identityDocNumber, 25), ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "numDocUdost", CheckString(set.IdentityDocumentNum, 25), ParamNull.NOT_NULL);

                                            AddParameter(cmd, "numDocNew", CheckString(identityDocNumber, 25), ParamNull.NOT_NULL);
                                        }
                                    // As at the top, a missing issue date becomes TaltatorBeginDate
                                    // because the date is not null.
                                    if (data.IdentityDocumentIssueDate == null)
                                    {
                                        data.IdentityDocumentIssueDate = DateHelper.TaltatorBeginDate;
                                    }

                                    // The issue date is sent without CorrectDate, unlike most
                                    // other dates, and after the TaltatorBeginDate default above.
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "dateDoc", SqlDbType.Date, data.IdentityDocumentIssueDate, ParamNull.NOT_NULL); //дата выдачи док-та, удост личность
                                        AddParameter(cmd, "dateDocNew", null);
                                    }
                                    else
                                        if (set.IdentityDocumentIssueDate == data.IdentityDocumentIssueDate)
                                        {
                                            AddParameter(cmd, "dateDoc", SqlDbType.Date, data.IdentityDocumentIssueDate, ParamNull.NOT_NULL); //дата выдачи док-та, удост личность

                                            AddParameter(cmd, "dateDocNew", SqlDbType.Date, data.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "dateDoc", SqlDbType.Date, set.IdentityDocumentIssueDate, ParamNull.NOT_NULL); //дата выдачи док-та, удост личность

                                            AddParameter(cmd, "dateDocNew", SqlDbType.Date, data.IdentityDocumentIssueDate, ParamNull.NOT_NULL);
                                        }

                                    if (set == null)
                                    {
                                        AddParameter(cmd, "orgDoc", CheckString(data.IdentityDocumentIssued, 255)); //кем выдан док-т, удост личность
                                        AddParameter(cmd, "orgDocNew", null);
                                    }
                                    else
                                        if (set.IdentityDocumentIssued == data.IdentityDocumentIssued)
                                        {
                                            AddParameter(cmd, "orgDoc", CheckString(data.IdentityDocumentIssued, 255)); //кем выдан док-т, удост личность
                                            AddParameter(cmd, "orgDocNew", CheckString(data.IdentityDocumentIssued, 255));
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "orgDoc", CheckString(set.IdentityDocumentIssued, 255)); //кем выдан док-т, удост личность
                                            AddParameter(cmd, "orgDocNew", CheckString(data.IdentityDocumentIssued, 255));
                                        }

                                    if (set == null)
                                    {
                                        // The owner address is marked not null on both sides of
                                        // the pairing.
                                        AddParameter(cmd, "adrFull", CheckString(data.Address, 255), ParamNull.NOT_NULL); //адрес регистрации владельца
                                        AddParameter(cmd, "adrFullNew", null);
                                    }
                                    else
                                        if (set.Address == data.Address)
                                        {
                                            AddParameter(cmd, "adrFull", CheckString(data.Address, 255), ParamNull.NOT_NULL); //адрес регистрации владельца

                                            AddParameter(cmd, "adrFullNew", CheckString(data.Address, 255), ParamNull.NOT_NULL); //адрес регистрации владельца
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "adrFull", CheckString(set.Address, 255), ParamNull.NOT_NULL); //адрес регистрации владельца
                                            AddParameter(cmd, "adrFullNew", CheckString(data.Address, 255), ParamNull.NOT_NULL); //адрес регистрации владельца
                                        }
                                    // INN and SNILS pass through CheckString with limits 12 and 11
                                    // and are not required.
                                    AddParameter(cmd, "INN", CheckString(data.Inn, 12)); //ИНН владельца
                                    AddParameter(cmd, "SNILS", CheckString(data.Snils, 11)); //СНИЛС владельца
                                    // Only the exact values "ИП" and "КФХ" set a category. "КФХ"
                                    // is sent as "КФХ(ФХ)", and anything else as null.
                                    if (data.PhysicalPersonTypeName == "ИП")
                                    {
                                        AddParameter(cmd, "catFL", "ИП"); //категория владелца - ФЛ (ИП, ФХ)
                                    }
                                    else if (data.PhysicalPersonTypeName == "КФХ")
                                    {
                                        AddParameter(cmd, "catFL", "КФХ(ФХ)"); //категория владелца - ФЛ (ИП, ФХ)
                                    }
                                    else
                                    {
                                        AddParameter(cmd, "catFL", null); //категория владелца - ФЛ (ИП, ФХ)
                                    }
                                    AddParameter(cmd, "Tel", CheckString(data.PhoneNumber, 255)); //телефон владельца
                                    // Apk is 1 only when IsApk is exactly "да".
                                    AddParameter(cmd, "Apk", data.IsApk == "да" ? 1 : 0);
                                    AddParameter(cmd, "codeKLADR", null); //код по КЛАДР
                                    AddParameter(cmd, "codeKLADRNew", null); //код по КЛАДР
                                    AddParameter(cmd, "email", CheckString(data.Email, 255)); //e-mail владельца                            
                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);

                                    // Without leasing, the owner is registered as ФЛ and the
                                    // person data is sent a second time under another procedure
                                    // name. With leasing, the leasing company is registered as ЮЛ
                                    // with an empty address.
                                    if (data.IsInLeasing != "да")
                                    {
                                        SqlCommand cmdOwnerType = new SqlCommand("Zsp_Tech40", connection);
                                        // Zsp_Tech40 takes only the ownership type: ФЛ here, and
                                        // ЮЛ in the leasing and legal-entity branches.
                                        AddParameter(cmdOwnerType, "typeSobs", "ФЛ");//признак регистрации юр или физ  лиц
                                        ExecCommand(cmdOwnerType, connSession, num_Doc, num_Doc2);

                                        // Changing CommandText reuses the Zsp_Tech31 command with
                                        // all its parameters, so Zsp_Tech41 receives exactly the
                                        // person data just sent. This call uses the ExecCommand
                                        // overload that takes false in place of num_Doc2.
                                        cmd.CommandText = "Zsp_Tech41";
                                        ExecCommand(cmd, connSession, num_Doc, false);

                                        // Zsp_Tech42 takes the owner address with current values
                                        // only, with no old/new pairs.
                                        cmd = new SqlCommand("Zsp_Tech42", connection);
                                        AddParameter(cmd, "Subject", CheckString(data.Region, 60)); //субъект

                                        AddParameter(cmd, "Area", CheckString(data.RegionDistrict, 60)); //район
                                        AddParameter(cmd, "settlement", CheckString(data.Village, 60)); //насел. пункт
                                        AddParameter(cmd, "street", CheckString(data.Street, 60)); //улица
                                        AddParameter(cmd, "Index", CheckString(data.ZipCode, 6)); //индекс
                                        AddParameter(cmd, "City", CheckString(data.City, 60)); //город
                                        AddParameter(cmd, "House", CheckString(data.HouseNumber, 60)); //дом
                                        AddParameter(cmd, "Build", CheckString(data.Building, 60)); //корпус
                                        AddParameter(cmd, "Flat", CheckString(data.ApartmentNumber, 60)); //квартира
                                        // The region code here comes from the owner's RegionCode
                                        // through GetRegionCode, while numRegion in the header
                                        // comes from the organization region through GetRegionInt.
                                        AddParameter(cmd, "codeSubject", GetRegionCode(data.RegionCode)); //код региона
                                        AddParameter(cmd, "cityArea", CheckString(data.CityDistrict, 60)); //внутригородской район
                                        AddParameter(cmd, "territory", null); //территория
                                        AddParameter(cmd, "constr", null); //строение

                                        ExecCommand(cmd, connSession, num_Doc, num_Doc2);
                                    }
                                    else
                                    {
                                        cmd = new SqlCommand("Zsp_Tech40", connection);
                                        AddParameter(cmd, "typeSobs", "ЮЛ");//признак регистрации юр или физ  лиц
                                        ExecCommand(cmd, connSession, num_Doc, num_Doc2);


                                        cmd = new SqlCommand("Zsp_Tech44", connection);
                                        // The leasing company's details replace the person's in
                                        // Zsp_Tech44. Its address is paired with the stored
                                        // LeasingCompanyAddress, while the email and office stay
                                        // null.
                                        AddParameter(cmd, "fullName", CheckString(data.LeasingCompany, 255), ParamNull.NOT_NULL);  //полное наименование владельца
                                        AddParameter(cmd, "shortName", null);  //сокращенное наименование владельца

                                        if (set == null)
                                        {
                                            AddParameter(cmd, "adrFull", CheckString(data.LeasingCompanyAddress, 255), ParamNull.NOT_NULL);  //полный адрес юр. лица или адрес юр лица для физ.лица
                                            AddParameter(cmd, "adrFullNew", null);  //полный адрес юр. лица или адрес юр лица для физ.лица
                                        }
                                        else
                                            if (set.LeasingCompanyAddress == data.LeasingCompanyAddress)
                                            {
                                                AddParameter(cmd, "adrFull", CheckString(data.LeasingCompanyAddress, 255), ParamNull.NOT_NULL);  //полный адрес юр. лица или адрес юр лица для физ.лица

                                                AddParameter(cmd, "adrFullNew", CheckString(data.LeasingCompanyAddress, 255), ParamNull.NOT_NULL);  //полный адрес юр. лица или адрес юр лица для физ.лица
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "adrFull", CheckString(set.LeasingCompanyAddress, 255), ParamNull.NOT_NULL);  //полный адрес юр. лица или адрес юр лица для физ.лица
                                                AddParameter(cmd, "adrFullNew", CheckString(data.LeasingCompanyAddress, 255), ParamNull.NOT_NULL);  //полный адрес юр. лица или адрес юр лица для физ.лица
                                            }
                                        // The leasing company's INN, OGRN and KPP are all marked
                                        // not null and pass through CheckString with limits 12, 13
                                        // and 9.
                                        AddParameter(cmd, "INN", CheckString(data.LeasingCompanyInn, 12), ParamNull.NOT_NULL);  //инн
                                        AddParameter(cmd, "OGRN", CheckString(data.LeasingCompanyOgrn, 13), ParamNull.NOT_NULL);  //огрн
                                        AddParameter(cmd, "KPP", CheckString(data.LeasingCompanyKpp, 9), ParamNull.NOT_NULL);  //кпп
                                        AddParameter(cmd, "Tel", CheckString(data.LeasingCompanyPhoneNumber, 255));  //телефон
                                        // LeasingCompanyIsApk is compared with true, so a null
                                        // counts as 0. The person's IsApk, by contrast, is text
                                        // tested for "да".
                                        AddParameter(cmd, "Apk", data.LeasingCompanyIsApk == true ? 1 : 0);  //признак участникам апк
                                        AddParameter(cmd, "codeKLADR", null);  //код по кладр
                                        AddParameter(cmd, "codeKLADRNew", null);  //код по кладр
                                        AddParameter(cmd, "email", null);  //email владельца
                                        AddParameter(cmd, "Flat", null); //офис
                                        ExecCommand(cmd, connSession, num_Doc, num_Doc2);

                                        // In the leasing case, Zsp_Tech45 is sent with every
                                        // address part null.
                                        cmd = new SqlCommand("Zsp_Tech45", connection);
                                        AddParameter(cmd, "Subject", null); //субъект
                                        AddParameter(cmd, "Area", null); //район
                                        AddParameter(cmd, "settlement", null); //насел. пункт
                                        AddParameter(cmd, "street", null); //улица
                                        AddParameter(cmd, "Index", null); //индекс
                                        AddParameter(cmd, "City", null); //город
                                        AddParameter(cmd, "House", null); //дом
                                        AddParameter(cmd, "Build", null); //корпус
                                        AddParameter(cmd, "codeSubject", null); //код региона
                                        AddParameter(cmd, "cityArea", null); //внутригородской район
                                        AddParameter(cmd, "territory", null); //территория
                                        AddParameter(cmd, "constr", null); //строение
                                        ExecCommand(cmd, connSession, num_Doc, num_Doc2);


                                    }

                                    // Zsp_Tech32 sends the natural person's address with the
                                    // old/new pairing for each part, whichever ownership branch
                                    // ran above.
                                    cmd = new SqlCommand("Zsp_Tech32", connection);

                                    if (set == null)
                                    {
                                        AddParameter(cmd, "Subject", CheckString(data.Region, 60)); //Субъект
                                        AddParameter(cmd, "SubjectNew", null); //Субъект
                                    }
                                    else
                                        if (set.Region == data.Region)
                                        {
                                            AddParameter(cmd, "Subject", CheckString(data.Region, 60)); //Субъект
                                            AddParameter(cmd, "SubjectNew", CheckString(data.Region, 60)); //Субъект
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "Subject", CheckString(set.Region, 60)); //Субъект
                                            AddParameter(cmd, "SubjectNew", CheckString(data.Region, 60)); //Субъект
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "Area", CheckString(data.RegionDistrict, 60)); //Район
                                        AddParameter(cmd, "AreaNew", null); //Район
                                    }
                                    else
                                        if (set.RegionDistrict == data.RegionDistrict)
                                        {
                                            AddParameter(cmd, "Area", CheckString(data.RegionDistrict, 60)); //Район
                                            AddParameter(cmd, "AreaNew", CheckString(data.RegionDistrict, 60)); //Район
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "Area", CheckString(set.RegionDistrict, 60)); //Район
                                            AddParameter(cmd, "AreaNew", CheckString(data.RegionDistrict, 60)); //Район
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "settlement", CheckString(data.Village, 60)); //Насел. пункт
                                        AddParameter(cmd, "settlementNew", null); //Насел. пункт
                                    }
                                    else
                                        if (set.Village == data.Village)
                                        {
                                            AddParameter(cmd, "settlement", CheckString(data.Village, 60)); //Насел. пункт
                                            AddParameter(cmd, "settlementNew", CheckString(data.Village, 60)); //Насел. пункт
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "settlement", CheckString(set.Village, 60)); //Насел. пункт
                                            AddParameter(cmd, "settlementNew", CheckString(data.Village, 60)); //Насел. пункт
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "street", CheckString(data.Street, 60)); //Улица
                                        AddParameter(cmd, "streetNew", null); //Улица
                                    }
                                    else
                                        if (set.Street == data.Street)
                                        {
                                            AddParameter(cmd, "street", CheckString(data.Street, 60)); //Улица
                                            AddParameter(cmd, "streetNew", CheckString(data.Street, 60)); //Улица
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "street", CheckString(set.Street, 60)); //Улица
                                            AddParameter(cmd, "streetNew", CheckString(data.Street, 60)); //Улица
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "Index", CheckString(data.ZipCode, 6)); //Индекс владельца
                                        AddParameter(cmd, "IndexNew", null); //Индекс владельца
                                    }
                                    else
                                    {
                                        // The index is the only part that is not compared first. A
                                        // known record always sends the stored index as old and
                                        // the current one as new, which matches the unchanged case
                                        // when the two are equal.
                                        AddParameter(cmd, "Index", CheckString(set.ZipCode, 6)); //Индекс владельца
                                        AddParameter(cmd, "IndexNew", CheckString(data.ZipCode, 6)); //Индекс владельца
                                    }

                                    if (set == null)
                                    {
                                        AddParameter(cmd, "City", CheckString(data.City, 60)); //Город
                                        AddParameter(cmd, "CityNew", null); //Город
                                    }
                                    else
                                        if (set.City == data.City)
                                        {
                                            AddParameter(cmd, "City", CheckString(data.City, 60)); //Город
                                            AddParameter(cmd, "CityNew", CheckString(data.City, 60)); //Город
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "City", CheckString(set.City, 60)); //Город
                                            AddParameter(cmd, "CityNew", CheckString(data.City, 60)); //Город
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "House", CheckString(data.HouseNumber, 60)); //Дом
                                        AddParameter(cmd, "HouseNew", null); //Дом
                                    }
                                    else
                                        if (set.HouseNumber == data.HouseNumber)
                                        {
                                            AddParameter(cmd, "House", CheckString(data.HouseNumber, 60)); //Дом
                                            AddParameter(cmd, "HouseNew", CheckString(data.HouseNumber, 60)); //Дом
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "House", CheckString(set.HouseNumber, 60)); //Дом
                                            AddParameter(cmd, "HouseNew", CheckString(data.HouseNumber, 60)); //Дом
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "Build", CheckString(data.Building, 60)); //Корпус владельца
                                        AddParameter(cmd, "BuildNew", null); //Корпус владельца
                                    }
                                    else
                                        if (set.Building == data.Building)
                                        {
                                            AddParameter(cmd, "Build", CheckString(data.Building, 60)); //Корпус владельца
                                            AddParameter(cmd, "BuildNew", CheckString(data.Building, 60)); //Корпус владельца
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "Build", CheckString(set.Building, 60)); //Корпус владельца
                                            AddParameter(cmd, "BuildNew", CheckString(data.Building, 60)); //Корпус владельца
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "Flat", CheckString(data.ApartmentNumber, 60)); //Квартира владельца
                                        AddParameter(cmd, "FlatNew", null); //Квартира владельца
                                    }
                                    else
                                        if (set.ApartmentNumber == data.ApartmentNumber)
                                        {
                                            AddParameter(cmd, "Flat", CheckString(data.ApartmentNumber, 60)); //Квартира владельца
                                            AddParameter(cmd, "FlatNew", CheckString(data.ApartmentNumber, 60)); //Квартира владельца
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "Flat", CheckString(set.ApartmentNumber, 60)); //Квартира владельца
                                            AddParameter(cmd, "FlatNew", CheckString(data.ApartmentNumber, 60)); //Квартира владельца
                                        }
                                    if (set == null)
                                    {
                                        // Region codes are compared raw and converted through
                                        // GetRegionCode only when they are sent.
                                        AddParameter(cmd, "codeSubject", GetRegionCode(data.RegionCode)); //Код региона
                                        AddParameter(cmd, "codeSubjectNew", null); //Код региона
                                    }
                                    else
                                        if (set.RegionCode == data.RegionCode)
                                        {
                                            AddParameter(cmd, "codeSubject", GetRegionCode(data.RegionCode)); //Код региона
                                            AddParameter(cmd, "codeSubjectNew", GetRegionCode(data.RegionCode)); //Код региона
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "codeSubject", GetRegionCode(set.RegionCode)); //Код региона
                                            AddParameter(cmd, "codeSubjectNew", GetRegionCode(data.RegionCode)); //Код региона
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "cityArea", CheckString(data.CityDistrict, 60)); //Внутригородской район
                                        AddParameter(cmd, "cityAreaNew", null); //Внутригородской район
                                    }
                                    else
                                        if (set.CityDistrict == data.CityDistrict)
                                        {
                                            AddParameter(cmd, "cityArea", CheckString(data.CityDistrict, 60)); //Внутригородской район
                                            AddParameter(cmd, "cityAreaNew", CheckString(data.CityDistrict, 60)); //Внутригородской район
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "cityArea", CheckString(set.CityDistrict, 60)); //Внутригородской район
                                            AddParameter(cmd, "cityAreaNew", CheckString(data.CityDistrict, 60)); //Внутригородской район
                                        }
                                    // Territory and building parts have no source field and are
                                    // null on both sides.
                                    AddParameter(cmd, "territory", null); //Территория
                                    AddParameter(cmd, "territoryNew", null); //Территория
                                    AddParameter(cmd, "constr", null); //Строение корпус владельца
                                    AddParameter(cmd, "constrNew", null); //Строение корпус владельца
                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);


                                }
                                else //ЮЛ

                                {
                                    // Legal entities go through Zsp_Tech33 with the name, address
                                    // pairing, and INN, OGRN and KPP, all three marked not null.
                                    cmd = new SqlCommand("Zsp_Tech33", connection);
                                    AddParameter(cmd, "fullName", CheckString(data.PersonName, 255), ParamNull.NOT_NULL); //полное наименование владельца
                                    AddParameter(cmd, "shortName", null); //сокращенное наименование владельца
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "adrFull", CheckString(data.Address, 255), ParamNull.NOT_NULL); //полный адрес юр. лица или адрес юр лица для физ.лица
                                        AddParameter(cmd, "adrFullNew", null); //полный адрес юр. лица или адрес юр лица для физ.лица
                                    }
                                    else
                                        if (set.Address == data.Address)
                                        {
                                            AddParameter(cmd, "adrFull", CheckString(data.Address, 255), ParamNull.NOT_NULL); //полный адрес юр. лица или адрес юр лица для физ.лица

                                            AddParameter(cmd, "adrFullNew", CheckString(data.Address, 255), ParamNull.NOT_NULL); //полный адрес юр. лица или адрес юр лица для физ.лица
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "adrFull", CheckString(set.Address, 255), ParamNull.NOT_NULL); //полный адрес юр. лица или адрес юр лица для физ.лица

                                            AddParameter(cmd, "adrFullNew", CheckString(data.Address, 255), ParamNull.NOT_NULL); //полный адрес юр. лица или адрес юр лица для физ.лица
                                        }
                                    AddParameter(cmd, "INN", CheckString(data.Inn, 12), ParamNull.NOT_NULL); //инн
                                    AddParameter(cmd, "OGRN", CheckString(data.Ogrn, 13), ParamNull.NOT_NULL); //огрн
                                    AddParameter(cmd, "KPP", CheckString(data.Kpp, 9), ParamNull.NOT_NULL); //кпп
                                    AddParameter(cmd, "Tel", CheckString(data.PhoneNumber, 255)); //телефон
                                    AddParameter(cmd, "Apk", data.IsApk == "да" ? 1 : 0);
                                    AddParameter(cmd, "codeKLADR", null); //код по кладр
                                    AddParameter(cmd, "codeKLADRNew", null); //код по кладр
                                    AddParameter(cmd, "email", CheckString(data.Email, 255)); //email владельца
                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);

                                    // Without leasing, the entity itself fills Zsp_Tech44 and
                                    // Zsp_Tech45. With leasing, the leasing company fills
                                    // Zsp_Tech44 and Zsp_Tech45 is empty.
                                    if (data.IsInLeasing != "да")
                                    {
                                        cmd = new SqlCommand("Zsp_Tech40", connection);
                                        AddParameter(cmd, "typeSobs", "ЮЛ");//признак регистрации юр или физ  лиц
                                        ExecCommand(cmd, connSession, num_Doc, num_Doc2);


                                        cmd = new SqlCommand("Zsp_Tech44", connection);
                                        AddParameter(cmd, "fullName", CheckString(data.PersonName, 255), ParamNull.NOT_NULL);  //полное наименование владельца
                                        AddParameter(cmd, "shortName", null);  //сокращенное наименование владельца


                                        // The old address is whichever address the stored copy
                                        // last carried: the leasing company address if that copy
                                        // was in leasing, else its own address. For a record
                                        // treated as new, adr stays empty and is not used.
                                        string adr = "";
                                        if (set != null)
                                        {
                                            if (set.IsInLeasing == "да")
                                            {
                                                adr = set.LeasingCompanyAddress;
                                            }
                                            else
                                            {
                                                adr = set.Address;
                                            }
                                        }

                                        if (set == null)
                                        {
                                            // A new record sends its own address. A known one is
                                            // compared with adr rather than set.Address, so
                                            // leaving leasing pairs the old leasing address with
                                            // the entity's current address.
                                            AddParameter(cmd, "adrFull", CheckString(data.Address, 255), ParamNull.NOT_NULL);  //полный адрес юр. лица или адрес юр лица для физ.лица
                                            AddParameter(cmd, "adrFullNew", null);  //полный адрес юр. лица или адрес юр лица для физ.лица
                                        }
                                        else
                                            if (adr == data.Address)
                                            {
                                                AddParameter(cmd, "adrFull", CheckString(data.Address, 255), ParamNull.NOT_NULL);  //полный адрес юр. лица или адрес юр лица для физ.лица

                                                AddParameter(cmd, "adrFullNew", CheckString(data.Address, 255), ParamNull.NOT_NULL);  //полный адрес юр. лица или адрес юр лица для физ.лица
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "adrFull", CheckString(adr, 255), ParamNull.NOT_NULL);  //полный адрес юр. лица или адрес юр лица для физ.лица
                                                AddParameter(cmd, "adrFullNew", CheckString(data.Address, 255), ParamNull.NOT_NULL);  //полный адрес юр. лица или адрес юр лица для физ.лица
                                            }

                                        AddParameter(cmd, "INN", CheckString(data.Inn, 12), ParamNull.NOT_NULL);  //инн
                                        AddParameter(cmd, "OGRN", CheckString(data.Ogrn, 13), ParamNull.NOT_NULL);  //огрн
                                        AddParameter(cmd, "KPP", CheckString(data.Kpp, 9), ParamNull.NOT_NULL);  //кпп
                                        AddParameter(cmd, "Tel", CheckString(data.PhoneNumber, 255));  //телефон
                                        AddParameter(cmd, "Apk", data.IsApk == "да" ? 1 : 0);
                                        AddParameter(cmd, "codeKLADR", null);  //код по кладр
                                        AddParameter(cmd, "codeKLADRNew", null);  //код по кладр
                                        AddParameter(cmd, "email", CheckString(data.Email, 255));  //email владельца
                                        // Here the apartment number is sent as the office, while
                                        // the leasing case sends null.
                                        AddParameter(cmd, "Flat", CheckString(data.ApartmentNumber, 60)); //офис
                                        ExecCommand(cmd, connSession, num_Doc, num_Doc2);

                                        cmd = new SqlCommand("Zsp_Tech45", connection);
                                        AddParameter(cmd, "Subject", CheckString(data.Region, 60)); //субъект
                                        AddParameter(cmd, "Area", CheckString(data.RegionDistrict, 60)); //район
                                        AddParameter(cmd, "settlement", CheckString(data.Village, 60)); //насел. пункт
                                        AddParameter(cmd, "street", CheckString(data.Street, 60)); //улица
                                        AddParameter(cmd, "Index", CheckString(data.ZipCode, 6)); //индекс
                                        AddParameter(cmd, "City", CheckString(data.City, 60)); //город
                                        AddParameter(cmd, "House", CheckString(data.HouseNumber, 60)); //дом
                                        AddParameter(cmd, "Build", CheckString(data.Building, 60)); //корпус
                                        AddParameter(cmd, "codeSubject", GetRegionCode(data.RegionCode)); //код региона
                                        AddParameter(cmd, "cityArea", CheckString(data.CityDistrict, 60)); //внутригородской район
                                        AddParameter(cmd, "territory", null); //территория
                                        AddParameter(cmd, "constr", null); //строение
                                        ExecCommand(cmd, connSession, num_Doc, num_Doc2);


                                    }
                                    else
                                    {
                                        cmd = new SqlCommand("Zsp_Tech40", connection);
                                        AddParameter(cmd, "typeSobs", "ЮЛ");//признак регистрации юр или физ  лиц
                                        ExecCommand(cmd, connSession, num_Doc, num_Doc2);


                                        cmd = new SqlCommand("Zsp_Tech44", connection);
                                        AddParameter(cmd, "fullName", CheckString(data.LeasingCompany, 255), ParamNull.NOT_NULL);  //полное наименование владельца
                                        AddParameter(cmd, "shortName", null);  //сокращенное наименование владельца

                                        // The same choice of old address is made here and compared
                                        // with the current leasing company address. Entering
                                        // leasing therefore pairs the entity's old address with
                                        // the leasing address.
                                        string adr = "";
                                        if (set != null)
                                        {
                                            if (set.IsInLeasing == "да")
                                            {
                                                adr = set.LeasingCompanyAddress;
                                            }
                                            else
                                            {
                                                adr = set.Address;
                                            }
                                        }

                                        if (set == null)
                                        {
                                            AddParameter(cmd, "adrFull", CheckString(data.LeasingCompanyAddress, 255), ParamNull.NOT_NULL);  //полный адрес юр. лица или адрес юр лица для физ.лица
                                            AddParameter(cmd, "adrFullNew", null);  //полный адрес юр. лица или адрес юр лица для физ.лица
                                        }
                                        else
                                            if (adr == data.LeasingCompanyAddress)
                                            {
                                                AddParameter(cmd, "adrFull", CheckString(data.LeasingCompanyAddress, 255), ParamNull.NOT_NULL);  //полный адрес юр. лица или адрес юр лица для физ.лица

                                                AddParameter(cmd, "adrFullNew", CheckString(data.LeasingCompanyAddress, 255), ParamNull.NOT_NULL);  //полный адрес юр. лица или адрес юр лица для физ.лица
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "adrFull", CheckString(adr, 255), ParamNull.NOT_NULL);  //полный адрес юр. лица или адрес юр лица для физ.лица

                                                AddParameter(cmd, "adrFullNew", CheckString(data.LeasingCompanyAddress, 255), ParamNull.NOT_NULL);  //полный адрес юр. лица или адрес юр лица для физ.лица
                                            }

                                        AddParameter(cmd, "INN", CheckString(data.LeasingCompanyInn, 12), ParamNull.NOT_NULL);  //инн
                                        AddParameter(cmd, "OGRN", CheckString(data.LeasingCompanyOgrn, 13), ParamNull.NOT_NULL);  //огрн
                                        AddParameter(cmd, "KPP", CheckString(data.LeasingCompanyKpp, 9), ParamNull.NOT_NULL);  //кпп
                                        AddParameter(cmd, "Tel", CheckString(data.LeasingCompanyPhoneNumber, 255));  //телефон
                                        AddParameter(cmd, "Apk", data.LeasingCompanyIsApk == true ? 1 : 0);  //признак участникам апк
                                        AddParameter(cmd, "codeKLADR", null);  //код по кладр
                                        AddParameter(cmd, "codeKLADRNew", null);  //код по кладр
                                        AddParameter(cmd, "email", null);  //email владельца
                                        AddParameter(cmd, "Flat", null); //офис
                                        ExecCommand(cmd, connSession, num_Doc, num_Doc2);


                                        cmd = new SqlCommand("Zsp_Tech45", connection);
                                        AddParameter(cmd, "Subject", null); //субъект
                                        AddParameter(cmd, "Area", null); //район
                                        AddParameter(cmd, "settlement", null); //насел. пункт
                                        AddParameter(cmd, "street", null); //улица
                                        AddParameter(cmd, "Index", null); //индекс
                                        AddParameter(cmd, "City", null); //город
                                        AddParameter(cmd, "House", null); //дом
                                        AddParameter(cmd, "Build", null); //корпус
                                        AddParameter(cmd, "codeSubject", null); //код региона
                                        AddParameter(cmd, "cityArea", null); //внутригородской район
                                        AddParameter(cmd, "territory", null); //территория
                                        AddParameter(cmd, "constr", null); //строение
                                        ExecCommand(cmd, connSession, num_Doc, num_Doc2);

                                    }

                                    // Zsp_Tech34 repeats the address pairing for legal entities,
                                    // with differently named new-value parameters such as
                                    // RaionNew, NasPunktNew and TownNew.
                                    cmd = new SqlCommand("Zsp_Tech34", connection);

                                    if (set == null)
                                    {
                                        AddParameter(cmd, "Subject", CheckString(data.Region, 60)); //Код региона
                                        AddParameter(cmd, "SubjectNew", null); //Код региона
                                    }
                                    else
                                        if (set.Region == data.Region)
                                        {
                                            AddParameter(cmd, "Subject", CheckString(data.Region, 60)); //Код региона
                                            AddParameter(cmd, "SubjectNew", CheckString(data.Region, 60)); //Код региона
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "Subject", CheckString(set.Region, 60)); //Код региона
                                            AddParameter(cmd, "SubjectNew", CheckString(data.Region, 60)); //Код региона
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "Area", CheckString(data.RegionDistrict, 60)); //Район
                                        AddParameter(cmd, "RaionNew", null); //Район
                                    }
                                    else
                                        if (set.RegionDistrict == data.RegionDistrict)
                                        {
                                            AddParameter(cmd, "Area", CheckString(data.RegionDistrict, 60)); //Район
                                            AddParameter(cmd, "RaionNew", CheckString(data.RegionDistrict, 60)); //Район
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "Area", CheckString(set.RegionDistrict, 60)); //Район
                                            AddParameter(cmd, "RaionNew", CheckString(data.RegionDistrict, 60)); //Район
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "settlement", CheckString(data.Village, 60)); //Насел. пункт
                                        AddParameter(cmd, "NasPunktNew", null); //Насел. пункт
                                    }
                                    else
                                        if (set.Village == data.Village)
                                        {
                                            AddParameter(cmd, "settlement", CheckString(data.Village, 60)); //Насел. пункт
                                            AddParameter(cmd, "NasPunktNew", CheckString(data.Village, 60)); //Насел. пункт
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "settlement", CheckString(set.Village, 60)); //Насел. пункт
                                            AddParameter(cmd, "NasPunktNew", CheckString(data.Village, 60)); //Насел. пункт
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "street", CheckString(data.Street, 60)); //Улица
                                        AddParameter(cmd, "StreetNew", null); //Улица
                                    }
                                    else
                                        if (set.Street == data.Street)
                                        {
                                            AddParameter(cmd, "street", CheckString(data.Street, 60)); //Улица
                                            AddParameter(cmd, "StreetNew", CheckString(data.Street, 60));//Улица
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "street", CheckString(set.Street, 60)); //Улица
                                            AddParameter(cmd, "StreetNew", CheckString(data.Street, 60));//Улица
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "Index", CheckString(data.ZipCode, 6)); //Индекс владельца
                                        AddParameter(cmd, "IndexNew", null);
                                    }
                                    else
                                        if (set.ZipCode == data.ZipCode)
                                        {
                                            AddParameter(cmd, "Index", CheckString(data.ZipCode, 6)); //Индекс владельца
                                            AddParameter(cmd, "IndexNew", CheckString(data.ZipCode, 6));//Индекс владельца
                                        }
                                        else
                                        {
                                            // When the index changed, the old value is sent as
                                            // text, but the new one goes through GetNumericValue
                                            // with limit 6. It is sent as a number, or as null
                                            // when no value comes back.
                                            AddParameter(cmd, "Index", CheckString(set.ZipCode, 6)); //Индекс владельца
                                            int? idx;
                                            idx = GetNumericValue(data.ZipCode, 6);
                                            if (idx.HasValue)
                                            {
                                                AddParameter(cmd, "IndexNew", idx.Value);
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "IndexNew", null);
                                            }
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "City", CheckString(data.City, 60)); //Город
                                        AddParameter(cmd, "TownNew", null); //Город
                                    }
                                    else
                                        if (set.City == data.City)
                                        {
                                            AddParameter(cmd, "City", CheckString(data.City, 60)); //Город
                                            AddParameter(cmd, "TownNew", CheckString(data.City, 60)); //Город
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "City", CheckString(set.City, 60)); //Город
                                            AddParameter(cmd, "TownNew", CheckString(data.City, 60)); //Город
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "House", CheckString(data.HouseNumber, 60)); //Дом
                                        AddParameter(cmd, "HouseNew", null); //Дом
                                    }
                                    else
                                        if (set.HouseNumber == data.HouseNumber)
                                        {
                                            AddParameter(cmd, "House", CheckString(data.HouseNumber, 60)); //Дом
                                            AddParameter(cmd, "HouseNew", CheckString(data.HouseNumber, 60)); //Дом
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "House", CheckString(set.HouseNumber, 60)); //Дом
                                            AddParameter(cmd, "HouseNew", CheckString(data.HouseNumber, 60)); //Дом
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "Build", CheckString(data.Building, 60)); //Корпус владельца
                                        AddParameter(cmd, "KorpusNew", null); //Корпус владельца
                                    }
                                    else
                                        if (set.Building == data.Building)
                                        {
                                            AddParameter(cmd, "Build", CheckString(data.Building, 60)); //Корпус владельца
                                            AddParameter(cmd, "KorpusNew", CheckString(data.Building, 60)); //Корпус владельца
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "Build", CheckString(set.Building, 60)); //Корпус владельца
                                            AddParameter(cmd, "KorpusNew", CheckString(data.Building, 60)); //Корпус владельца
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "Flat", CheckString(data.ApartmentNumber, 60)); //Квартира владельца
                                        AddParameter(cmd, "FlatNew", null); //Квартира владельца
                                    }
                                    else
                                        if (set.ApartmentNumber == data.ApartmentNumber)
                                        {
                                            AddParameter(cmd, "Flat", CheckString(data.ApartmentNumber, 60)); //Квартира владельца
                                            AddParameter(cmd, "FlatNew", CheckString(data.ApartmentNumber, 60)); //Квартира владельца
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "Flat", CheckString(set.ApartmentNumber, 60)); //Квартира владельца
                                            AddParameter(cmd, "FlatNew", CheckString(data.ApartmentNumber, 60)); //Квартира владельца
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "codeSubject", GetRegionCode(data.RegionCode)); //Код региона
                                        AddParameter(cmd, "CodeSubjNew", null); //Код региона
                                    }
                                    else
                                        if (set.RegionCode == data.RegionCode)
                                        {
                                            AddParameter(cmd, "codeSubject", GetRegionCode(data.RegionCode)); //Код региона
                                            AddParameter(cmd, "CodeSubjNew", GetRegionCode(data.RegionCode)); //Код региона
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "codeSubject", GetRegionCode(set.RegionCode)); //Код региона
                                            AddParameter(cmd, "CodeSubjNew", GetRegionCode(data.RegionCode)); //Код региона
                                        }
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "cityArea", CheckString(data.CityDistrict, 60)); //Внутригородской район
                                        AddParameter(cmd, "WnRajonNew", null); //Внутригородской район
                                    }
                                    else
                                        if (set.CityDistrict == data.CityDistrict)
                                        {
                                            AddParameter(cmd, "cityArea", CheckString(data.CityDistrict, 60)); //Внутригородской район
                                            AddParameter(cmd, "WnRajonNew", CheckString(data.CityDistrict, 60)); //Внутригородской район
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "cityArea", CheckString(set.CityDistrict, 60)); //Внутригородской район
                                            AddParameter(cmd, "WnRajonNew", CheckString(data.CityDistrict, 60)); //Внутригородской район
                                        }
                                    AddParameter(cmd, "territory", null); //Территория
                                    AddParameter(cmd, "TerrNew", null); //Территория
                                    AddParameter(cmd, "constr", null); //Строение корпус владельца
                                    AddParameter(cmd, "StroiNew", null); //Строение корпус владельца
                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);
                                }
                                #endregion

                                #region Информация о результатах технического осмотра ТС
                                // Zsp_Tech51 is sent for every record, even one without checkup
                                // data, and its flags come only from CheckupResultId.
                                cmd = new SqlCommand("Zsp_Tech51", connection);
                                AddParameter(cmd, "orgTO", CheckString(data.CheckupInspectorateName, 255)); //наименование организации, проводящей ТО
                                AddParameter(cmd, "fioTO", CheckString(data.CheckupInspectorName, 255)); //ФИО инспектора, проводящего ТО
                                AddParameter(cmd, "positionTO", CheckString(data.CheckupInspectorPost, 255)); //должность инспектора, проводящего ТО
                                AddParameter(cmd, "dateTO", SqlDbType.Date, CorrectDate(data.CheckupDate)); //дата ТО
                                // isPass is 1 only for Positive. isOffer is 0 for the four listed
                                // refusal or stop results and 1 for any other result, Positive
                                // included.
                                AddParameter(cmd, "isPass", SqlDbType.Decimal, data.CheckupResultId == (long)TaltatorCheckupResult.Positive ? 1 : 0); //ТО пройдено
                                AddParameter(cmd, "isOffer", SqlDbType.Decimal, data.CheckupResultId == (long)TaltatorCheckupResult.StopInspectionFailureMenu
                                    || data.CheckupResultId == (long)TaltatorCheckupResult.StopRegisteredGrzAndGrzOrganizationIsNotAvailable
                                    || data.CheckupResultId == (long)TaltatorCheckupResult.Отказался || data.CheckupResultId == (long)TaltatorCheckupResult.ИнсекПервичныйОтказ0 ? 0 : 1);

                                ExecCommand(cmd, connSession, num_Doc, num_Doc2);

                                // The diagnostic card block runs only when a checkup series
                                // exists.
                                if (data.CheckupSerie != null)
                                {
                                    cmd = new SqlCommand("Zsp_Tech52", connection);
                                    // The same one-year default as in the normalization block,
                                    // repeated for records without a stored copy.
                                    if (data.NextCheckupDate == null && data.CheckupDate != null)
                                    {
                                        data.NextCheckupDate = data.CheckupDate.Value.AddYears(1);
                                    }
                                    AddParameter(cmd, "dateTOExp", SqlDbType.Date, CorrectDate(data.NextCheckupDate)); //срок действия ДК

                                    if (set == null)
                                    {
                                        // Card series and number carry no not-null mark and pass
                                        // through CheckString with limits 2 and 6.
                                        AddParameter(cmd, "serTOCert", CheckString(data.CheckupSerie, 2)); //серия карты
                                        AddParameter(cmd, "serTOCertNew", null);
                                    }
                                    else
                                        if (set.CheckupSerie == data.CheckupSerie)
                                        {
                                            AddParameter(cmd, "serTOCert", CheckString(data.CheckupSerie, 2)); //серия карты
                                            AddParameter(cmd, "serTOCertNew", CheckString(data.CheckupSerie, 2));
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "serTOCert", CheckString(set.CheckupSerie, 2)); //серия карты
                                            AddParameter(cmd, "serTOCertNew", CheckString(data.CheckupSerie, 2));
                                        }

                                    if (set == null)
                                    {
                                        AddParameter(cmd, "numTOCert", CheckString(data.CheckupNumber, 6)); //номер карты
                                        AddParameter(cmd, "numTOCertNew", null); //номер карты
                                    }
                                    else
                                        if (set.CheckupNumber == data.CheckupNumber)
                                        {
                                            AddParameter(cmd, "numTOCert", CheckString(data.CheckupNumber, 6)); //номер карты
                                            AddParameter(cmd, "numTOCertNew", CheckString(data.CheckupNumber, 6));
                                        }
                                        else
                                        {
                                            AddParameter(cmd, "numTOCert", CheckString(set.CheckupNumber, 6)); //номер карты
                                            AddParameter(cmd, "numTOCertNew", CheckString(data.CheckupNumber, 6));
                                        }
                                    #region Дубликат
                                    // A checkup operation equal to DOC_OLD_RETURN_ID marks the
                                    // card as a duplicate with old return; any other operation
                                    // marks it as a new issue.
                                    if (data.CheckupOperationType_Id == (Int64)CarActionConsts.DOC_OLD_RETURN_ID)
                                    {
                                        AddParameter(cmd, "isCheft", 0); //1 если в розыске | 0 уже нашли
                                        AddParameter(cmd, "isNewIssue", 0); //1 новая ПСМ | если 0 
                                        AddParameter(cmd, "isDublicate", 1); //1 если дубликат | если 0
                                        AddParameter(cmd, "isOldReturn", 1); //1 если возврат старой ПСМ | 0 не возврат

                                    }
                                    else
                                    {
                                        AddParameter(cmd, "isCheft", 0); //1 если в розыске | 0 уже нашли
                                        AddParameter(cmd, "isNewIssue", 1); //1 новая ПСМ | если 0 
                                        AddParameter(cmd, "isDublicate", 0); //1 если дубликат | если 0
                                        AddParameter(cmd, "isOldReturn", 0); //1 если возврат старой ПСМ | 0 не возврат
                                    }
                                    #endregion
                                    AddParameter(cmd, "foundNewIssue", null);


                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);
                                }

                                // The act and order calls are sent only for results outside
                                // Positive and the four listed refusal or stop results. That is
                                // exactly when isPass is 0 and isOffer is 1.
                                if ((data.CheckupResultId != (long)TaltatorCheckupResult.Positive) && (data.CheckupResultId != (long)TaltatorCheckupResult.StopInspectionFailureMenu)
                                        && (data.CheckupResultId != (long)TaltatorCheckupResult.StopRegisteredGrzAndGrzOrganizationIsNotAvailable)
                                        && (data.CheckupResultId != (long)TaltatorCheckupResult.Отказался)
                                        && (data.CheckupResultId != (long)TaltatorCheckupResult.ИнсекПервичныйОтказ0))
                                {
                                    cmd = new SqlCommand("Zsp_Tech53", connection);
                                    // isAct is always 1, and the act date is the checkup date.
                                    AddParameter(cmd, "isAct", 1);//1 -акт,  0 - ведомость
                                    AddParameter(cmd, "dateAct", SqlDbType.Date, CorrectDate(data.CheckupDate));//дата акта/ведомости
                                    // The three ИнсекПервичныйОтказ results numbered 14, 13 and 12
                                    // set isNoDuty, isNoDoc and isMismatch, one each. isNoTB is 1
                                    // for every other result that reaches this block.
                                    AddParameter(cmd, "isNoDuty", data.CheckupResultId == (long)TaltatorCheckupResult.ИнсекПервичныйОтказ14 ? 1 : 0);//1 если не исполнена обязанность предоставить машину
                                    AddParameter(cmd, "isNoDoc", data.CheckupResultId == (long)TaltatorCheckupResult.ИнсекПервичныйОтказ13 ? 1 : 0);//1 если нет необходимых документов
                                    AddParameter(cmd, "isMismatch", data.CheckupResultId == (long)TaltatorCheckupResult.ИнсекПервичныйОтказ12 ? 1 : 0);//1 если обнаружены ошибки
                                    AddParameter(cmd, "isNoTB", ((data.CheckupResultId == (long)TaltatorCheckupResult.ИнсекПервичныйОтказ12)
                                        || (data.CheckupResultId == (long)TaltatorCheckupResult.ИнсекПервичныйОтказ13)
                                        || (data.CheckupResultId == (long)TaltatorCheckupResult.ИнсекПервичныйОтказ14)) ? 0 : 1);//1 если найден тех.брак
                                    // A blank act number is sent as null; any other value passes
                                    // through CheckString with limit 40.
                                    if (string.IsNullOrWhiteSpace(data.CheckupNumberOfAct))
                                    {
                                        AddParameter(cmd, "numActTO", null);//номер акта
                                    }
                                    else
                                    {
                                        AddParameter(cmd, "numActTO", CheckString(data.CheckupNumberOfAct.ToString(), 40));//номер акта
                                    }
                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);

                                    cmd = new SqlCommand("Zsp_Tech54", connection);
                                    // Zsp_Tech54 always sends 0 for both flags.
                                    AddParameter(cmd, "isOrder", 0);//1 - заказ-наряд   0 - путевка
                                    AddParameter(cmd, "isOrgIssue", 0);//1 - орган выдачи   0 - пост
                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);

                                }
                                #endregion

                                #region Информация о страховании гражданской ответственности
                                // Insurance data is sent only when HasOsago is exactly "да".
                                // Otherwise neither Zsp_Tech60 nor Zsp_Tech61 runs for the record.
                                if (data.HasOsago == "да")
                                {
                                    //передавался ли ранее полис ОСАГО
                                    var hasOldIssue = set != null && set.OsagoSerie != null;

                                    // hasOldIssue is true only when a stored copy had an insurance
                                    // series. For a known record without one, every old-side
                                    // parameter is null and the new side carries the current
                                    // values.
                                    cmd = new SqlCommand("Zsp_Tech60", connection);
                                    AddParameter(cmd, "isMTPL", 1); //признак наличия ОСАГО
                                    // A new record sends the policy on the old side with null new
                                    // values, as in the rest of the send.
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "serMTPL", CheckString(data.OsagoSerie, 60), ParamNull.NOT_NULL); //серия и номер полиса ОСАГО
                                        AddParameter(cmd, "serMTPLnew", null); //серия и номер полиса ОСАГО
                                    }
                                    else
                                        if (set.OsagoSerie == data.OsagoSerie)
                                        {
                                            // An unchanged series with a previous policy is sent
                                            // on both sides. Unchanged without a previous policy
                                            // means both series are null, so the old side stays
                                            // null.
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "serMTPL", CheckString(data.OsagoSerie, 60), ParamNull.NOT_NULL); //серия и номер полиса ОСАГО
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "serMTPL", null);
                                            }

                                            // The new side always carries the current series,
                                            // passed through CheckString with limit 60 and marked
                                            // not null.
                                            AddParameter(cmd, "serMTPLnew", CheckString(data.OsagoSerie, 60), ParamNull.NOT_NULL); //серия и номер полиса ОСАГО
                                        }
                                        else
                                        {
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "serMTPL", CheckString(set.OsagoSerie, 60), ParamNull.NOT_NULL); //серия и номер полиса ОСАГО
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "serMTPL", null);
                                            }

                                            AddParameter(cmd, "serMTPLnew", CheckString(data.OsagoSerie, 60), ParamNull.NOT_NULL); //серия и номер полиса ОСАГО
                                        }

                                    // The number, dates, company, address and note repeat the same
                                    // three-way pattern, with hasOldIssue deciding whether the old
                                    // side is filled.
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "numMTPL", CheckString(data.OsagoNumber, 60), ParamNull.NOT_NULL); //номер полиса ОСАГО
                                        AddParameter(cmd, "numMTPLnew", null); //номер полиса ОСАГО
                                    }
                                    else
                                        if (set.OsagoNumber == data.OsagoNumber)
                                        {
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "numMTPL", CheckString(data.OsagoNumber, 60), ParamNull.NOT_NULL); //номер полиса ОСАГО
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "numMTPL", null);
                                            }

                                            AddParameter(cmd, "numMTPLnew", CheckString(data.OsagoNumber, 60), ParamNull.NOT_NULL); //номер полиса ОСАГО
                                        }
                                        else
                                        {
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "numMTPL", CheckString(set.OsagoNumber, 60), ParamNull.NOT_NULL); //номер полиса ОСАГО
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "numMTPL", null);
                                            }

                                            AddParameter(cmd, "numMTPLnew", CheckString(data.OsagoNumber, 60), ParamNull.NOT_NULL); //номер полиса ОСАГО
                                        }

                                    if (set == null)
                                    {
                                        AddParameter(cmd, "dateBeg", SqlDbType.Date, CorrectDate(data.OsagoStartDate), ParamNull.NOT_NULL); //Дата выдачи полиса ОСАГО
                                        AddParameter(cmd, "dateBegNew", null); //Дата выдачи полиса ОСАГО
                                    }
                                    else
                                        if (set.OsagoStartDate == data.OsagoStartDate)
                                        {
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "dateBeg", SqlDbType.Date, CorrectDate(data.OsagoStartDate), ParamNull.NOT_NULL); //Дата выдачи полиса ОСАГО
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "dateBeg", null);
                                            }

                                            AddParameter(cmd, "dateBegNew", SqlDbType.Date, CorrectDate(data.OsagoStartDate), ParamNull.NOT_NULL); //Дата выдачи полиса ОСАГО
                                        }
                                        else
                                        {
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "dateBeg", SqlDbType.Date, CorrectDate(set.OsagoStartDate), ParamNull.NOT_NULL); //Дата выдачи полиса ОСАГО
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "dateBeg", null);
                                            }

                                            AddParameter(cmd, "dateBegNew", SqlDbType.Date, CorrectDate(data.OsagoStartDate), ParamNull.NOT_NULL); //Дата выдачи полиса ОСАГО
                                        }

                                    if (set == null)
                                    {
                                        AddParameter(cmd, "dateEnd", SqlDbType.Date, CorrectDate(data.OsagoEndDate), ParamNull.NOT_NULL); //Окончание срока действия Полиса
                                        AddParameter(cmd, "dateEndNew", null); //Окончание срока действия Полиса
                                    }
                                    else
                                        if (set.OsagoEndDate == data.OsagoEndDate)
                                        {
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "dateEnd", SqlDbType.Date, CorrectDate(data.OsagoEndDate), ParamNull.NOT_NULL); //Окончание срока действия Полиса
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "dateEnd", null);
                                            }

                                            AddParameter(cmd, "dateEndNew", SqlDbType.Date, CorrectDate(data.OsagoEndDate), ParamNull.NOT_NULL); //Окончание срока действия Полиса
                                        }
                                        else
                                        {
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "dateEnd", SqlDbType.Date, CorrectDate(set.OsagoEndDate), ParamNull.NOT_NULL); //Окончание срока действия Полиса
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "dateEnd", null);
                                            }

                                            AddParameter(cmd, "dateEndNew", SqlDbType.Date, CorrectDate(data.OsagoEndDate), ParamNull.NOT_NULL); //Окончание срока действия Полиса
                                        }
                                    // dateUseBeg mirrors the policy start date but carries no
                                    // not-null mark.
                                    if (set == null)
                                    {
                                        AddParameter(cmd, "dateUseBeg", SqlDbType.Date, CorrectDate(data.OsagoStartDate)); //начало использования ТС, указанной в полиса
                                        AddParameter(cmd, "dateUseBegNew", null); //начало использования ТС, указанной в полиса
                                    }
                                    else
                                        if (set.OsagoStartDate == data.OsagoStartDate)
                                        {
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "dateUseBeg", SqlDbType.Date, CorrectDate(data.OsagoStartDate)); //начало использования ТС, указанной в полиса
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "dateUseBeg", null);
                                            }

                                            AddParameter(cmd, "dateUseBegNew", SqlDbType.Date, CorrectDate(data.OsagoStartDate)); //начало использования ТС, указанной в полиса
                                        }
                                        else
                                        {
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "dateUseBeg", SqlDbType.Date, CorrectDate(set.OsagoStartDate)); //начало использования ТС, указанной в полиса
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "dateUseBeg", null);
                                            }

                                            AddParameter(cmd, "dateUseBegNew", SqlDbType.Date, CorrectDate(data.OsagoStartDate)); //начало использования ТС, указанной в полиса
                                        }

                                    if (set == null)
                                    {
                                        AddParameter(cmd, "company", CheckString(data.InsuranceCompanyName, 255), ParamNull.NOT_NULL); //Страховая компания
                                        AddParameter(cmd, "companyNew", null); //Страховая компания
                                    }
                                    else
                                        if (set.InsuranceCompanyName == data.InsuranceCompanyName)
                                        {
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "company", CheckString(data.InsuranceCompanyName, 255), ParamNull.NOT_NULL); //Страховая компания
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "company", null);
                                            }

                                            AddParameter(cmd, "companyNew", CheckString(data.InsuranceCompanyName, 255), ParamNull.NOT_NULL); //Страховая компания
                                        }
                                        else
                                        {
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "company", CheckString(set.InsuranceCompanyName, 255), ParamNull.NOT_NULL); //Страховая компания
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "company", null);
                                            }

                                            AddParameter(cmd, "companyNew", CheckString(data.InsuranceCompanyName, 255), ParamNull.NOT_NULL); //Страховая компания
                                        }

                                    if (set == null)
                                    {
                                        // The insurer address is optional on both sides.
                                        AddParameter(cmd, "adress", CheckString(data.InsuranceCompanyAddress, 255)); //Адрес страховой компании
                                        AddParameter(cmd, "adressNew", null); //Адрес страховой компании
                                    }
                                    else
                                        if (set.InsuranceCompanyAddress == data.InsuranceCompanyAddress)
                                        {
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "adress", CheckString(data.InsuranceCompanyAddress, 255)); //Адрес страховой компании
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "adress", null);
                                            }

                                            AddParameter(cmd, "adressNew", CheckString(data.InsuranceCompanyAddress, 255)); //Адрес страховой компании
                                        }
                                        else
                                        {
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "adress", CheckString(set.InsuranceCompanyAddress, 255)); //Адрес страховой компании
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "adress", null);
                                            }

                                            AddParameter(cmd, "adressNew", CheckString(data.InsuranceCompanyAddress, 255)); //Адрес страховой компании
                                        }

                                    if (set == null)
                                    {
                                        AddParameter(cmd, "comment", CheckString(data.OsagoNote, 255)); //Примечание
                                        AddParameter(cmd, "commentNew", null); //Примечание
                                    }
                                    else
                                        if (set.OsagoNote == data.OsagoNote)
                                        {
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "comment", CheckString(data.OsagoNote, 255)); //Примечание
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "comment", null); //Примечание
                                            }

                                            AddParameter(cmd, "commentNew", CheckString(data.OsagoNote, 255)); //Примечание
                                        }
                                        else
                                        {
                                            if (hasOldIssue)
                                            {
                                                AddParameter(cmd, "comment", CheckString(set.OsagoNote, 255)); //Примечание
                                            }
                                            else
                                            {
                                                AddParameter(cmd, "comment", null); //Примечание
                                            }

                                            AddParameter(cmd, "commentNew", CheckString(data.OsagoNote, 255)); //Примечание
                                        }

                                    // The end-of-use dates are always null.
                                    AddParameter(cmd, "dateUseEnd", null);
                                    AddParameter(cmd, "dateUseEndNew", null);

                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);


                                    // Zsp_Tech61 always sends the same fixed driver values, with
                                    // isNew 0.
                                    cmd = new SqlCommand("Zsp_Tech61", connection);
                                    AddParameter(cmd, "FioUd", CheckString("Не указано", 255));  //фио водителя
                                    AddParameter(cmd, "serUd", CheckString("АА", 40));  //серия удст личности
                                    AddParameter(cmd, "numUd", CheckString("000000", 40));  //номер удост личности
                                    AddParameter(cmd, "isNew", 0);  //1 новая, 0 уже была в транзакции
                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);
                                }
                                #endregion

                                #region Информация о лизинге ТС и о лицах,привлеченных к управлению ТС по доверенностям
                                // Leasing data goes out only when IsInLeasing is exactly "да". The
                                // owner text joins company and address, so company "X" and address
                                // "Y" give "X, Адрес: Y", which then passes through CheckString
                                // with limit 255.
                                if (data.IsInLeasing == "да") //есть лизинг
                                {
                                    cmd = new SqlCommand("Zsp_Tech70", connection);
                                    // leasingFrom and dateBeginLeasing both carry the leasing
                                    // start date.
                                    AddParameter(cmd, "leasingFrom", SqlDbType.Date, CorrectDate(data.LeasingStartDate)); //дата начала лизинга
                                    AddParameter(cmd, "leasingTo", SqlDbType.Date, CorrectDate(data.LeasingEndDate)); //дата окончания лизинга
                                    AddParameter(cmd, "leasingOwner", CheckString(string.Format("{0}, Адрес: {1}", data.LeasingCompany, data.LeasingCompanyAddress), 255)); //сведения о лизинговой компании
                                    AddParameter(cmd, "dateBeginLeasing", SqlDbType.Date, CorrectDate(data.LeasingStartDate)); //дата начала лизинга
                                    AddParameter(cmd, "isLeasing", 1); //признак того что есть лизинг
                                    // The comment joins the contract number and the note the same
                                    // way.
                                    AddParameter(cmd, "comment", CheckString(string.Format("№ дог.: {0}, Примечание: {1}", data.LeasingContractNumber, data.LeasingNote), 255)); //Примечание
                                    ExecCommand(cmd, connSession, num_Doc, num_Doc2);
                                }
                                #endregion

                                // carSentCount rises only after every procedure for the record has
                                // run without an exception.
                                carSentCount++;

                                // With onlyForCheck set, nothing is stored locally for sent
                                // records, even though all procedures have run.
                                if (!onlyForCheck)
                                {
                                    //сохранение машины
                                    SaveCar(upw, set, data, num_Doc, identityDocSerie, identityDocNumber, count, false, connSession, oldset, null);
                                    // With fromExpert, a sent record whose count is a multiple of
                                    // 100, such as 100 or 200, flushes the unit of work. Skipped
                                    // records can step over a multiple. Without fromExpert,
                                    // changes build up until the end of the pack.
                                    if (fromExpert && (count % 100 == 0))
                                    {
                                        // The new instance receives the following SaveCar calls
                                        // and the end-of-pack save.
                                        upw.SaveChangesWithoutCheck();
                                        upw.Dispose();
                                        upw = new UnitOfWorkPlatform(6000);
                                    }
                                }

                                // UpdateAndCheckCount runs for every sent record with its
                                // UpdateTimestamp and isNew, in onlyForCheck mode as well.
                                UpdateAndCheckCount(connection, connSession, data.UpdateTimestamp, UsmtTable.Car, isNew);
                            }
                            catch (Exception ex)
                            {
                                // Only a USMTWriteException stores the record through SaveCar,
                                // with the error flag and message. Other exceptions, including the
                                // wrapped comparison failure, go straight to ThrowError.
                                if (!onlyForCheck && ex is USMTWriteException)
                                {
                                    //сохранение машины с ошибкой
                                    SaveCar(upw, set, data, num_Doc, identityDocSerie, identityDocNumber, count, true, connSession, oldset, ExceptionHelper.GetFullMessage(ex));
                                }
                                // data is null only when the batch list itself holds a null entry,
                                // and then the message is empty.
                                if (data != null)
                                {
                                    // The message carries the record Number, not num_Doc, followed
                                    // by the full exception text.
                                    ThrowError(string.Format("Ошибка при записи машины №{0}; {1}", data.Number, ExceptionHelper.GetFullMessage(ex)), ex);
                                }
                                else
                                {
                                    ThrowError(string.Empty, ex);
                                }
                            }
                        }
                        // After a pack, the unit of work is saved once for all its SaveCar calls.
                        // A pack that opened a session closes it. A pack that never did, for
                        // example one whose records were all skipped as unchanged, calls
                        // CountTimestamp instead.
                        upw.SaveChangesWithoutCheck();
                        if (connSession != Guid.Empty)
                        {
                            CloseSession(connection, connSession);
                        }
                        else
                        {
                            CountTimestamp();
                        }
                    }
                }
                }

                // The unit of work from the last pack is disposed here, and the next pass creates
                // a new one for its batch read.
                upw.Dispose();
                // Without fromExpert, the while loop ends after the first batch whatever its size,
                // so a single call handles at most that batch.
                if (!fromExpert)
                {
                    break;
                }
            }
            printLog("Конец выгрузки данных \"МАШИНЫ\"");
        }
    }
}
