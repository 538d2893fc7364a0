/*
 * Writes driver certificate records into the USMT federal report tables, then applies the federal
 * side's answers back to temporary certificate records. SaveCetificate stages one record in the
 * caller's unit of work. It either fills the main columns as a new record or fills the *_new
 * shadow columns of an existing one. When the caller flags a failure, it also logs a USMTError row
 * keyed by document number. CreateCertificateFromView builds the same mapping into a detached
 * object and does not touch the unit of work. UpdateUSMTCertificateTemp reads result rows for a
 * session, sets each matching temp certificate's confirm status, promotes shadow values after a
 * confirmed edit, collects error text, and saves after each record, whereas SaveCetificate leaves
 * saving to its caller.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data.SqlClient;

using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract partial class AbstractUSMTLoader
    {
        /// <summary>
        /// Creates the or modify the data sending to federal by UMST's modul
        /// </summary>
        private void SaveCetificate(UnitOfWorkPlatform uow, USMTReportFederalCertificateSet oldUsmtItem, UsmtFederalCertificateView data, long num_Doc, string serie, string number, int i, bool hasError, Guid numSession, USMTReportFederalCertificateSet oldItemReal, string errorText = null)
        {
            // Every failure inside is rethrown as ApplicationException with the original as inner
            // exception, so callers see one exception type per record. Nothing is saved here; all
            // changes stay pending in uow until the caller saves.
            try
            {
                // The error row is looked up by the pair (num_Doc, "Certificate"). Repeated
                // failures for one document therefore overwrite a single row instead of adding
                // duplicates.
                if (hasError)
                {
                    var usmtError = uow.DbSet<USMTError>().FirstOrDefault(x => x.RecordId == num_Doc && x.TableName == "Certificate");
                    if (usmtError == null)
                    {
                        // The new row is added before its fields are filled. The assignments below
                        // apply to the same object whether it was found or just added.
                        usmtError = new USMTError();
                        uow.DbSet<USMTError>().Add(usmtError);
                    }

                    // TableName and RecordId are rewritten even on a found row; for a newly
                    // created row this is where its key is set.
                    usmtError.TableName = "Certificate";
                    usmtError.RecordId = num_Doc;
                    // Person and certificate text is filled only when view data is given;
                    // otherwise an existing row keeps its earlier values. Example: "Ivanov",
                    // "Ivan", "Ivanovich" give PersonName "Ivanov Ivan Ivanovich". A null part is
                    // concatenated as an empty string, which leaves a double space.
                    if (data != null)
                    {
                        usmtError.PersonName = data.Surname + " " + data.Firstname + " " + data.Middlename;
                        usmtError.Data = "Удостоверение: " + data.Serie + " " + data.NumberText;
                        usmtError.OperationType = "Выдача/замена";
                        usmtError.OperationDate = data.OperationDate;
                    }
                    // Export date, status and text are reset on every failure, so the row
                    // describes the latest attempt. errorText is null when the caller omits it.
                    usmtError.UsmtExportDate = DateTime.Now;
                    usmtError.Status = 0;
                    usmtError.ErrorText = errorText;
                    usmtError.Inspectorate_Id = data.Inspectorate_Id;
                }

                // isCreate depends only on oldItemReal, not on oldUsmtItem. A record is added to
                // the set only when no stored record exists. Passing oldItemReal with a null
                // oldUsmtItem reuses and overwrites that stored record instead of inserting a
                // second one with the same Id.
                var isCreate = oldItemReal == null;

                // A null oldUsmtItem sends the incoming values into the main columns. Otherwise
                // the current values are kept and the incoming ones go into the *_new columns; the
                // temp-certificate path below promotes such columns only once the federal side
                // confirms.
                if (oldUsmtItem == null)//Добавление новой записи
                {
                    // A reused stored record has its main columns overwritten and is marked New
                    // again, just like a freshly created one.
                    oldUsmtItem = oldItemReal ?? new USMTReportFederalCertificateSet();
                    // fromExpert, a field of this class, marks new records as confirmed at once;
                    // otherwise they start as NEW and wait for a federal answer.
                    if (fromExpert)
                    {
                        oldUsmtItem.ConfirmStatus = USMT_CONFIRM_STATUS.OK;
                    }
                    else
                    {
                        oldUsmtItem.ConfirmStatus = USMT_CONFIRM_STATUS.NEW;
                    }

                    oldUsmtItem.Surname = data.Surname;
                    oldUsmtItem.Firstname = data.Firstname;
                    oldUsmtItem.Middlename = data.Middlename;
                    oldUsmtItem.Address = data.Address;
                    // Serie and number come from the parameters rather than from data, so they can
                    // differ from the view's own identity document values.
                    oldUsmtItem.IdentityDocumentSerie = serie;
                    oldUsmtItem.IdentityDocumentNum = number;
                    oldUsmtItem.IdentityDocumentTypeCode = data.IdentityDocumentTypeCode;
                    oldUsmtItem.IdentityDocumentIssueDate = data.IdentityDocumentIssueDate;
                    oldUsmtItem.IdentityDocumentIssued = data.IdentityDocumentIssued;
                    oldUsmtItem.IsTemp = data.IsTemp;
                    oldUsmtItem.Serie = data.Serie;
                    oldUsmtItem.Number = data.Number;
                    oldUsmtItem.OperationDate = data.OperationDate;
                    oldUsmtItem.EndDate = data.EndDate;
                    oldUsmtItem.InspectorateName = data.InspectorateName;
                    oldUsmtItem.AI = data.AI;
                    oldUsmtItem.AII = data.AII;
                    oldUsmtItem.AIII = data.AIII;
                    oldUsmtItem.AIV = data.AIV;
                    oldUsmtItem.B = data.B;
                    oldUsmtItem.C = data.C;
                    oldUsmtItem.D = data.D;
                    oldUsmtItem.E = data.E;
                    oldUsmtItem.F = data.F;
                    oldUsmtItem.SpecialNotes = data.SpecialNotes;
                    oldUsmtItem.RecordEditType = USMTRecordEditType.New;

                    if (isCreate)
                    {
                        uow.DbSet<USMTReportFederalCertificateSet>().Add(oldUsmtItem);
                    }
                }
                else//Редактирование существующей записи
                {
                    oldUsmtItem.Surname_new = data.Surname;
                    oldUsmtItem.Firstname_new = data.Firstname;
                    oldUsmtItem.Middlename_new = data.Middlename;
                    oldUsmtItem.Address_new = data.Address;
                    oldUsmtItem.IdentityDocumentSerie_new = serie;
                    oldUsmtItem.IdentityDocumentNum_new = number;
                    oldUsmtItem.IdentityDocumentTypeCode_new = data.IdentityDocumentTypeCode;
                    oldUsmtItem.IdentityDocumentIssueDate_new = data.IdentityDocumentIssueDate;
                    oldUsmtItem.IdentityDocumentIssued_new = data.IdentityDocumentIssued;
                    oldUsmtItem.IsTemp_new = data.IsTemp;
                    oldUsmtItem.Serie_new = data.Serie;
                    oldUsmtItem.Number_new = data.Number;
                    oldUsmtItem.OperationDate_new = data.OperationDate;
                    oldUsmtItem.EndDate_new = data.EndDate;
                    oldUsmtItem.InspectorateName_new = data.InspectorateName;
                    oldUsmtItem.AI_new = data.AI;
                    oldUsmtItem.AII_new = data.AII;
                    oldUsmtItem.AIII_new = data.AIII;
                    oldUsmtItem.AIV_new = data.AIV;
                    oldUsmtItem.B_new = data.B;
                    oldUsmtItem.C_new = data.C;
                    oldUsmtItem.D_new = data.D;
                    oldUsmtItem.E_new = data.E;
                    oldUsmtItem.F_new = data.F;
                    oldUsmtItem.SpecialNotes_new = data.SpecialNotes;
                    // An edit always resets the status to NEW, even when fromExpert is set, so a
                    // changed record waits for confirmation again.
                    oldUsmtItem.ConfirmStatus = USMT_CONFIRM_STATUS.NEW;
                    oldUsmtItem.RecordEditType = USMTRecordEditType.Edit;
                }

                // These fields have no *_new shadow and are written straight into the main columns
                // in both branches, so changes to them take effect before any confirmation. Id is
                // forced to num_Doc, the same key the error row uses.
                oldUsmtItem.Id = num_Doc;
                oldUsmtItem.Person_Id = data.Person_Id;
                oldUsmtItem.Inspectorate_Id = data.Inspectorate_Id;
                oldUsmtItem.InspectorName = data.InspectorName;
                oldUsmtItem.BirthDate = data.BirthDate;
                oldUsmtItem.BirthPlace = data.BirthPlace;
                oldUsmtItem.Region = data.Region;
                oldUsmtItem.RegionDistrict = data.RegionDistrict;
                oldUsmtItem.Inn = data.Inn;
                oldUsmtItem.Medical = data.Medical;
                oldUsmtItem.BaseDocuments = data.BaseDocuments;
                oldUsmtItem.IsDisposed = data.IsDisposed;
                oldUsmtItem.IdentityDocumentTypeName = data.IdentityDocumentTypeName;
                oldUsmtItem.IdentityDocumentNumber = data.IdentityDocumentNumber;
                oldUsmtItem.Village = data.Village;
                oldUsmtItem.City = data.City;
                oldUsmtItem.CityDistrict = data.CityDistrict;
                oldUsmtItem.Street = data.Street;
                oldUsmtItem.HouseNumber = data.HouseNumber;
                oldUsmtItem.ApartmentNumber = data.ApartmentNumber;
                oldUsmtItem.Building = data.Building;
                oldUsmtItem.ZipCode = data.ZipCode;
                oldUsmtItem.RegionCode = data.RegionCode;
                oldUsmtItem.Sex = data.Sex;
                oldUsmtItem.CitizenshipCode = data.CitizenshipCode;
                oldUsmtItem.IsDeprivation = data.IsDeprivation;
                oldUsmtItem.DeprivationActivateDate = data.DeprivationActivateDate;
                oldUsmtItem.DeprivationEndDate = data.DeprivationEndDate;
                oldUsmtItem.OperationType_Id = data.OperationType_Id;
                oldUsmtItem.UpdateTimestamp = data.UpdateTimestamp;
                oldUsmtItem.UsmtExportDate = DateTime.Now;

                oldUsmtItem.SerieCertificateBefore = data.SerieCertificateBefore;
                oldUsmtItem.NumberCertificateBefore = data.NumberCertificateBefore;
                oldUsmtItem.IssueDateCertificateBefore = data.IssueDateCertificateBefore;

                // Tags the record with the export session passed in by the caller.
                oldUsmtItem.Session_Id = numSession;

                // This is applied last so that ERROR overrides the OK or NEW chosen above in
                // either branch.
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

        /// <summary>
        /// Builds a detached record with the same field mapping as SaveCetificate's new-record
        /// branch. It is never added to the unit of work, its Id is 0 and its Session_Id is null,
        /// so the caller decides whether and how to store it. ConfirmStatus is the literal 0 rather
        /// than a named status.
        /// </summary>
        private USMTReportFederalCertificateSet CreateCertificateFromView(UsmtFederalCertificateView data, string serie, string number)
        {
            var oldUsmtItem = new USMTReportFederalCertificateSet
                                  {
                                      ConfirmStatus = 0,

                                      Surname = data.Surname,
                                      Firstname = data.Firstname,
                                      Middlename = data.Middlename,
                                      Address = data.Address,
                                      IdentityDocumentSerie = serie,
                                      IdentityDocumentNum = number,
                                      IdentityDocumentTypeCode = data.IdentityDocumentTypeCode,
                                      IdentityDocumentIssueDate = data.IdentityDocumentIssueDate,
                                      IdentityDocumentIssued = data.IdentityDocumentIssued,
                                      IsTemp = data.IsTemp,
                                      Serie = data.Serie,
                                      Number = data.Number,
                                      OperationDate = data.OperationDate,
                                      EndDate = data.EndDate,
                                      InspectorateName = data.InspectorateName,
                                      AI = data.AI,
                                      AII = data.AII,
                                      AIII = data.AIII,
                                      AIV = data.AIV,
                                      B = data.B,
                                      C = data.C,
                                      D = data.D,
                                      E = data.E,
                                      F = data.F,
                                      SpecialNotes = data.SpecialNotes,

                                      RecordEditType = USMTRecordEditType.New
                                  };

            oldUsmtItem.Id = 0;
            oldUsmtItem.Person_Id = data.Person_Id;
            oldUsmtItem.Inspectorate_Id = data.Inspectorate_Id;
            oldUsmtItem.InspectorName = data.InspectorName;
            oldUsmtItem.BirthDate = data.BirthDate;
            oldUsmtItem.BirthPlace = data.BirthPlace;
            oldUsmtItem.Region = data.Region;
            oldUsmtItem.RegionDistrict = data.RegionDistrict;
            oldUsmtItem.Inn = data.Inn;
            oldUsmtItem.Medical = data.Medical;
            oldUsmtItem.BaseDocuments = data.BaseDocuments;
            oldUsmtItem.IsDisposed = data.IsDisposed;
            oldUsmtItem.IdentityDocumentTypeName = data.IdentityDocumentTypeName;
            oldUsmtItem.IdentityDocumentNumber = data.IdentityDocumentNumber;
            oldUsmtItem.Village = data.Village;
            oldUsmtItem.City = data.City;
            oldUsmtItem.CityDistrict = data.CityDistrict;
            oldUsmtItem.Street = data.Street;
            oldUsmtItem.HouseNumber = data.HouseNumber;
            oldUsmtItem.ApartmentNumber = data.ApartmentNumber;
            oldUsmtItem.Building = data.Building;
            oldUsmtItem.ZipCode = data.ZipCode;
            oldUsmtItem.RegionCode = data.RegionCode;
            oldUsmtItem.Sex = data.Sex;
            oldUsmtItem.CitizenshipCode = data.CitizenshipCode;
            oldUsmtItem.IsDeprivation = data.IsDeprivation;
            oldUsmtItem.DeprivationActivateDate = data.DeprivationActivateDate;
            oldUsmtItem.DeprivationEndDate = data.DeprivationEndDate;
            oldUsmtItem.OperationType_Id = data.OperationType_Id;
            oldUsmtItem.UpdateTimestamp = data.UpdateTimestamp;
            oldUsmtItem.UsmtExportDate = DateTime.Now;

            oldUsmtItem.SerieCertificateBefore = data.SerieCertificateBefore;
            oldUsmtItem.NumberCertificateBefore = data.NumberCertificateBefore;
            oldUsmtItem.IssueDateCertificateBefore = data.IssueDateCertificateBefore;

            oldUsmtItem.Session_Id = null;

            return oldUsmtItem;
        }
        /// <summary>
        /// Updates the data status that sending to federal by UMST's modul for temp certificatn
        /// </summary>
        private void UpdateUSMTCertificateTemp(UnitOfWorkPlatform uow, SqlConnection connection, Guid sessionId)
        {
            // Rows come from GetResults with selector 1 and are read by column position: 0 is the
            // document key, 3 a nullable error flag and 4 an integer status. The casts require
            // column 4 to hold a boxed int and column 3 a boxed bool or null.
            var results = GetResults(connection, sessionId, 1);

            foreach (var row in results)
            {
                // A null key becomes an empty string, and every non-digit is then stripped.
                // Example: "TC-000125" gives "000125" and Num_Doc 125. A key with no digits leaves
                // an empty string, and long.Parse then throws FormatException. Nothing here
                // catches it, so the loop ends, though earlier records are already saved.
                var Num_Doc_str = row[0] != null ? row[0].ToString() : "";
                Num_Doc_str = new Regex("[^\\d]").Replace(Num_Doc_str, "");
                var Num_Doc = long.Parse(Num_Doc_str);

                var status = (int)row[4];

                bool? hasError = (bool?)row[3];

                // Only the statuses ERROR and OK are applied. A row with any other status leaves
                // its temp certificate untouched, and nothing is saved for it.
                if (status == USMT_CONFIRM_STATUS.ERROR || status == USMT_CONFIRM_STATUS.OK)
                {
                    // When no temp certificate has this Id, the row is skipped without any record
                    // or error entry.
                    var oldTempCertificate = uow.DbSet<USMTReportFederalTempCertificateSet>().FirstOrDefault(x => x.Id == Num_Doc);

                    if (oldTempCertificate != null)
                    {
                        // An explicit flag wins over the status column: true gives ERROR and false
                        // gives OK, whatever the status says. A null flag copies the status
                        // unchanged. Example: status OK with flag true ends as ERROR and is logged
                        // below.
                        if (hasError.HasValue)
                        {
                            oldTempCertificate.ConfirmStatus = hasError.Value ? USMT_CONFIRM_STATUS.ERROR : USMT_CONFIRM_STATUS.OK;
                        }
                        else
                        {
                            oldTempCertificate.ConfirmStatus = status;
                        }
                        // On success the transfer date is stamped with local time. For an edit,
                        // each *_new value replaces its main column and the shadow is cleared, so
                        // the confirmed values become current and the next edit starts from empty
                        // shadows. A shadow that was null writes null into its main column. New
                        // records have no shadows to promote.
                        if (oldTempCertificate.ConfirmStatus == USMT_CONFIRM_STATUS.OK)
                        {
                            oldTempCertificate.LastSuccessfulTransferDate = DateTime.Now;

                            if (oldTempCertificate.RecordEditType == USMTRecordEditType.Edit)
                            {
                                oldTempCertificate.Surname = oldTempCertificate.Surname_new;
                                oldTempCertificate.Surname_new = null;
                                oldTempCertificate.Firstname = oldTempCertificate.Firstname_new;
                                oldTempCertificate.Firstname_new = null;
                                oldTempCertificate.Middlename = oldTempCertificate.Middlename_new;
                                oldTempCertificate.Middlename_new = null;
                                oldTempCertificate.Address = oldTempCertificate.Address_new;
                                oldTempCertificate.Address_new = null;
                                oldTempCertificate.IdentityDocumentSerie = oldTempCertificate.IdentityDocumentSerie_new;
                                oldTempCertificate.IdentityDocumentSerie_new = null;
                                oldTempCertificate.IdentityDocumentNum = oldTempCertificate.IdentityDocumentNum_new;
                                oldTempCertificate.IdentityDocumentNum_new = null;
                                oldTempCertificate.IdentityDocumentTypeCode = oldTempCertificate.IdentityDocumentTypeCode_new;
                                oldTempCertificate.IdentityDocumentTypeCode_new = null;
                                oldTempCertificate.IdentityDocumentIssueDate = oldTempCertificate.IdentityDocumentIssueDate_new;
                                oldTempCertificate.IdentityDocumentIssueDate_new = null;
                                oldTempCertificate.IdentityDocumentIssued = oldTempCertificate.IdentityDocumentIssued_new;
                                oldTempCertificate.IdentityDocumentIssued_new = null;
                                oldTempCertificate.IsTemp = oldTempCertificate.IsTemp_new;
                                oldTempCertificate.IsTemp_new = null;
                                oldTempCertificate.Serie = oldTempCertificate.Serie_new;
                                oldTempCertificate.Serie_new = null;
                                oldTempCertificate.Number = oldTempCertificate.Number_new;
                                oldTempCertificate.Number_new = null;
                                oldTempCertificate.OperationDate = oldTempCertificate.OperationDate_new;
                                oldTempCertificate.OperationDate_new = null;
                                oldTempCertificate.EndDate = oldTempCertificate.EndDate_new;
                                oldTempCertificate.EndDate_new = null;
                                oldTempCertificate.InspectorateName = oldTempCertificate.InspectorateName_new;
                                oldTempCertificate.InspectorateName_new = null;
                                oldTempCertificate.AI = oldTempCertificate.AI_new;
                                oldTempCertificate.AI_new = null;
                                oldTempCertificate.AII = oldTempCertificate.AII_new;
                                oldTempCertificate.AII_new = null;
                                oldTempCertificate.AIII = oldTempCertificate.AIII_new;
                                oldTempCertificate.AIII_new = null;
                                oldTempCertificate.AIV = oldTempCertificate.AIV_new;
                                oldTempCertificate.AIV_new = null;
                                oldTempCertificate.B = oldTempCertificate.B_new;
                                oldTempCertificate.B_new = null;
                                oldTempCertificate.C = oldTempCertificate.C_new;
                                oldTempCertificate.C_new = null;
                                oldTempCertificate.D = oldTempCertificate.D_new;
                                oldTempCertificate.D_new = null;
                                oldTempCertificate.E = oldTempCertificate.E_new;
                                oldTempCertificate.E_new = null;
                                oldTempCertificate.F = oldTempCertificate.F_new;
                                oldTempCertificate.F_new = null;
                                oldTempCertificate.SpecialNotes = oldTempCertificate.SpecialNotes_new;
                                oldTempCertificate.SpecialNotes_new = null;
                            }
                        }

                        // Error logging follows SaveCetificate but uses the "TempCertificate" key.
                        // It builds the text from the stored record rather than a view, so name
                        // and certificate reflect the current main columns; after a failed edit,
                        // those are the values from before the edit.
                        if (oldTempCertificate.ConfirmStatus == USMT_CONFIRM_STATUS.ERROR)
                        {
                            var usmtError = uow.DbSet<USMTError>().FirstOrDefault(x => x.RecordId == Num_Doc && x.TableName == "TempCertificate");
                            if (usmtError == null)
                            {
                                usmtError = new USMTError();
                                uow.DbSet<USMTError>().Add(usmtError);
                            }

                            usmtError.TableName = "TempCertificate";
                            usmtError.RecordId = Num_Doc;
                            usmtError.PersonName = oldTempCertificate.Surname + " " + oldTempCertificate.Firstname + " " + oldTempCertificate.Middlename;
                            usmtError.Data = "Удостоверение: " + oldTempCertificate.Serie + " " + oldTempCertificate.NumberText;
                            usmtError.OperationType = "Выдача/замена";
                            usmtError.OperationDate = oldTempCertificate.OperationDate;
                            // GetResults with selector 2 is read again for each failed record.
                            // Every error row whose key, stripped to digits, equals Num_Doc adds
                            // its column 4 text followed by "; ". Example: matching messages "A"
                            // and "B" give "A; B; ". With no match the text is an empty string,
                            // not null. An error key without digits throws as described above.
                            var errorRows = GetResults(connection, sessionId, 2);
                            string errorText = "";
                            foreach (var errorRow in errorRows)
                            {
                                var errorRowKey = errorRow[0] != null ? errorRow[0].ToString() : "";
                                errorRowKey = new Regex("[^\\d]").Replace(errorRowKey, "");
                                if (long.Parse(errorRowKey) == Num_Doc)
                                {
                                    errorText += errorRow[4] != null ? errorRow[4].ToString() + "; " : "";
                                }
                            }
                            usmtError.ErrorText = errorText;
                            usmtError.UsmtExportDate = DateTime.Now;
                            // Status is written as 3 here, whereas SaveCetificate writes 0, so
                            // rows from the two paths can be told apart.
                            usmtError.Status = 3;
                            usmtError.Inspectorate_Id = oldTempCertificate.Inspectorate_Id;
                        }

                        // Changes are saved once per certificate inside the loop. Records
                        // processed before a later exception stay stored, and each save also
                        // flushes the status, promotion and error row of this record together.
                        uow.SaveChangesWithoutCheck();
                    }
                }
            }
        }
    }
}
