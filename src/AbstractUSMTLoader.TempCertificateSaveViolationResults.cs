/*
 * Writes temporary certificate records into a staging set and applies transfer results back onto
 * administrative violation records. SaveCertificateTemp fills a record in one of two ways. It
 * either fills the base fields of a new or reused entity, or it fills the parallel "_new" fields
 * of an existing one. It then copies the shared fields, stamps the session and export time and can
 * log an error row. CreateTempCertificateFromView builds a detached, already-confirmed record from
 * the same view. UpdateUSMTAdministrativeViolation reads result rows for a session, matches them
 * to violations by the digits of their key, sets confirm status and collects error texts. Only it
 * saves, once per violation; the certificate methods leave saving to their caller.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.SqlClient;

using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract partial class AbstractUSMTLoader
    {
        /// <summary>
        /// When oldUsmtItem is null this is a first write and the base fields are filled; otherwise
        /// the "_new" fields of oldUsmtItem are filled. oldItemReal, when given, is the entity
        /// reused on the first-write path instead of creating one. Nothing is saved here.
        /// </summary>
        private void SaveCertificateTemp(UnitOfWorkPlatform uow, USMTReportFederalTempCertificateSet oldUsmtItem, UsmtFederalCertificateView data,
            long num_Doc, string serie, string number, int i, bool hasError, Guid numSession,
            USMTReportFederalTempCertificateSet oldItemReal, string errorText = null)
        {
            // Any exception, including one from the lookups or field copies, is rethrown as
            // ApplicationException with the original as inner exception, so callers see one
            // exception type.
            try
            {
                if (hasError)
                {
                    // The error row is found by RecordId and the table name "TempCertificate". A
                    // repeated failure for the same document therefore updates one row rather than
                    // adding another.
                    USMTError item = uow.DbSet<USMTError>().FirstOrDefault(x => x.RecordId == num_Doc && x.TableName == "TempCertificate");
                    if (item == null)
                    {
                        item = new USMTError();
                        // The new row is added before its fields are set; being tracked by the
                        // unit of work, the values assigned afterwards are persisted when the
                        // caller saves.
                        uow.DbSet<USMTError>().Add(item);
                    }
                    item.TableName = "TempCertificate";
                    item.RecordId = num_Doc;
                    if (data != null)
                    {
                        // String concatenation turns null parts into empty strings, so a missing
                        // middle name leaves a trailing space, e.g. "Ivanov Ivan ".
                        item.PersonName = data.Surname + " " + data.Firstname + " " + data.Middlename;
                        item.Data = "Удостоверение: " + data.Serie + " " + data.NumberText;
                        item.OperationType = "Выдача/замена";
                        item.OperationDate = data.OperationDate;
                    }
                    item.UsmtExportDate = DateTime.Now;
                    item.Status = 0;
                    item.ErrorText = errorText;
                    item.Inspectorate_Id = data.Inspectorate_Id;
                }

                // Computed before oldUsmtItem can be reassigned below; it decides whether the
                // entity must be added to the set. A supplied oldItemReal is reused and not added
                // again.
                bool isNew = oldItemReal == null;

                if (oldUsmtItem == null)
                {
                    oldUsmtItem = oldItemReal ?? new USMTReportFederalTempCertificateSet();
                    // The class-level fromExpert flag picks the starting status: records from that
                    // source start confirmed, others start as new records awaiting confirmation.
                    if (fromExpert)
                    {
                        oldUsmtItem.ConfirmStatus = (int)USMTRecordConfirmStatus.IsConfirm;
                    }
                    else
                    {
                        oldUsmtItem.ConfirmStatus = (int)USMTRecordConfirmStatus.NewRecord;
                    }

                    oldUsmtItem.Surname = data.Surname;
                    oldUsmtItem.Firstname = data.Firstname;
                    oldUsmtItem.Middlename = data.Middlename;
                    oldUsmtItem.Address = data.Address;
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

                    // Marked as New even when oldItemReal is reused, because on this path the base
                    // fields were just overwritten.
                    oldUsmtItem.RecordEditType = (int)USMTRecordEditType.New;
                    if (isNew)
                    {
                        // Added only when no entity was supplied. Id is set further down, after
                        // the entity is already tracked.
                        uow.DbSet<USMTReportFederalTempCertificateSet>().Add(oldUsmtItem);

                    }

                }
                else
                {
                    // On the edit path the old values stay in the base fields and incoming values
                    // go into the "_new" counterparts, so both versions are held side by side.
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
                    // The edit path always resets status to NewRecord, whatever fromExpert says,
                    // so an edited record goes back for confirmation.
                    oldUsmtItem.ConfirmStatus = (int)USMTRecordConfirmStatus.NewRecord;
                    oldUsmtItem.RecordEditType = (int)USMTRecordEditType.Edit;
                }

                // These fields have no "_new" counterpart and are overwritten on both paths. Id
                // takes num_Doc, which is also the key used for the error row above.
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
                oldUsmtItem.UpdateTimestamp = data.UpdateTimestamp;

                // The export time is the local clock at the moment of writing, not a value from
                // the view.
                oldUsmtItem.UsmtExportDate = DateTime.Now;

                // Ties the record to the load session passed in by the caller.
                oldUsmtItem.Session_Id = numSession;
                // Applied last so it overrides any status chosen above. For example, with
                // fromExpert true and hasError true, the status ends as TransferError, not
                // IsConfirm.
                if (hasError) oldUsmtItem.ConfirmStatus = (int)USMTRecordConfirmStatus.TransferError;
            }
            catch (Exception ex)
            {
                throw new ApplicationException("Ошибка при сохранении записи УСМТ.", ex);
            }
        }



        /// <summary>
        /// Builds a fresh record that is not added to any set, with Id 0 and no session. Its status
        /// is IsConfirm regardless of fromExpert, and it is never marked as an edit. The caller
        /// decides whether to attach it.
        /// </summary>
        private USMTReportFederalTempCertificateSet CreateTempCertificateFromView(UsmtFederalCertificateView data, string serie, string number)
        {
            var oldUsmtItem = new USMTReportFederalTempCertificateSet
            {
                ConfirmStatus = (int)USMTRecordConfirmStatus.IsConfirm,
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
                C =  data.C,
                D = data.D,
                E = data.E,
                F = data.F,
                SpecialNotes = data.SpecialNotes,
                RecordEditType = (int)USMTRecordEditType.New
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
            oldUsmtItem.UpdateTimestamp = data.UpdateTimestamp;

            oldUsmtItem.UsmtExportDate = DateTime.Now;

            oldUsmtItem.Session_Id = null;

            return oldUsmtItem;
        }


        /// <summary>
        /// Processes each row that GetResults returns for this session with argument 1; columns 0,
        /// 3 and 4 carry the key, an optional error flag and a status.
        /// </summary>
        private void UpdateUSMTAdministrativeViolation(UnitOfWorkPlatform uow, SqlConnection connection, Guid sessionId)
        {
            foreach (object[] row in GetResults(connection, sessionId, 1))
            {
                string recordKey;
                // Non-digit characters are stripped before parsing, e.g. "AV-000123" becomes
                // "000123" and then 123. A null or digit-free key leaves an empty string, and
                // long.Parse then throws FormatException, which ends the loop.
                recordKey = row[0] != null ? row[0].ToString() : "";
                System.Text.RegularExpressions.Regex nonDigits = new System.Text.RegularExpressions.Regex("[^\\d]");
                recordKey = nonDigits.Replace(recordKey, "");
                long num_Doc = long.Parse(recordKey);
                int resultStatus = (int)row[4];
                bool? isError = (bool?)row[3];
                // Rows with any status other than ERROR or OK are skipped, and so are keys with no
                // matching violation.
                if (resultStatus == USMT_CONFIRM_STATUS.ERROR || resultStatus == USMT_CONFIRM_STATUS.OK)
                {
                    var violation = uow.DbSet<USMTReportFederalAdministrativeViolationSet>().FirstOrDefault(x => x.Id == num_Doc);
                    if (violation != null)
                    {
                        // When the error flag is present it alone decides between TransferError
                        // and IsConfirm; otherwise the raw status value from the row is stored
                        // unchanged.
                        if (isError.HasValue)
                        {
                            violation.ConfirmStatus = isError.Value ? (int)USMTRecordConfirmStatus.TransferError : (int)USMTRecordConfirmStatus.IsConfirm;
                        }
                        else
                            violation.ConfirmStatus = resultStatus;

                        // The successful-transfer date moves only on confirmation, so it keeps the
                        // last good transfer across later failures.
                        if (violation.ConfirmStatus == (int)USMTRecordConfirmStatus.IsConfirm)
                            violation.LastSuccessfulTransferDate = DateTime.Now;
                        if (violation.ConfirmStatus == (int)USMTRecordConfirmStatus.TransferError)
                        {
                            // Same find-or-add pattern as for certificates, keyed by RecordId and
                            // the table name "AdmViolation".
                            USMTError usmtError = uow.DbSet<USMTError>().FirstOrDefault(x => x.RecordId == num_Doc && x.TableName == "AdmViolation");
                            if (usmtError == null)
                            {
                                usmtError = new USMTError();
                                uow.DbSet<USMTError>().Add(usmtError);
                            }
                            usmtError.TableName = "AdmViolation";
                            usmtError.RecordId = num_Doc;
                            usmtError.PersonName = violation.PersonName;
                            usmtError.Data = "Протокол: " + violation.ProtocolSerie + " " + violation.ProtocolNumber;
                            usmtError.OperationType = "Протокол";
                            usmtError.OperationDate = violation.ProtocolCreatingDatetime;
                            // The argument-2 result set is fetched again for each failing
                            // violation. Every row whose key digits parse to num_Doc contributes
                            // its column-4 text.
                            List<object[]> errorRows = GetResults(connection, sessionId, 2);
                            string errors = "";
                            foreach (object[] errorRow in errorRows)
                            {
                                string errorRowKey;
                                errorRowKey = errorRow[0] != null ? errorRow[0].ToString() : "";
                                System.Text.RegularExpressions.Regex errorRowNonDigits = new System.Text.RegularExpressions.Regex("[^\\d]");
                                errorRowKey = errorRowNonDigits.Replace(errorRowKey, "");
                                if (long.Parse(errorRowKey) == num_Doc)
                                {
                                    // Messages are joined with "; " and a trailing separator, e.g.
                                    // "A" and "B" give "A; B; "; null messages add nothing.
                                    errors += errorRow[4] != null ? errorRow[4].ToString() + "; " : "";
                                }
                            }
                            usmtError.ErrorText = errors;
                            usmtError.UsmtExportDate = DateTime.Now;
                            // Status is set to the numeric value of IsConfirm.
                            usmtError.Status = (int)USMTRecordConfirmStatus.IsConfirm;
                            usmtError.Inspectorate_Id = violation.Inspectorate_Id;
                        }
                        // Saved once per matched violation inside the loop, so violations already
                        // handled stay saved if a later row throws.
                        uow.SaveChangesWithoutCheck();
                    }
                }
            }
        }
    }
}
