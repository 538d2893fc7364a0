/*
 * Builds federal car report items from view rows, and applies the confirmation results of a
 * session to temporary-registration records. CreateCarFromView copies the view row almost field
 * for field into a new USMTReportFederalCarSet, using the caller's identity document series and
 * number, and marks the item as new, unconfirmed, without an Id and without a session.
 * UpdateUSMTTempRegistration reads status rows from result 1 of GetResults and matches each one by
 * the digits of its key to a USMTReportFederalTempRegSet. It then sets the record's confirm
 * status; for an OK edit it moves the staged *_new values into the current fields, and for an
 * error it writes a USMTError row whose text comes from result 2. Every matched record is saved
 * through the unit of work on its own before the next status row is read.
 */
#region Using Directives

using System;
using System.Linq;
using System.Data.Common;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Drawing;
using IS.DaldeNia.Platform.Core.Data;


using Newtonsoft.Json;
using System.Data.Entity.Core.Objects;
using System.Transactions;
#endregion

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract partial class AbstractUSMTLoader
    {
        /// <summary>
        /// Builds an unsaved report item from a view row; serie and number replace the view's
        /// identity document series and number, and the method does not read the database or change
        /// it.
        /// </summary>
        private USMTReportFederalCarSet CreateCarFromView(UsmtFederalCarView data, string serie, string number)
        {
            // Starts the item as unconfirmed (ConfirmStatus 0) and as a New edit, so it has no
            // staged *_new values to promote later; the rest of the fields are copied straight
            // from the view.
            var item = new USMTReportFederalCarSet
            {
                ConfirmStatus = 0,
                VIN = data.VIN,
                Color = data.Color,
                CurrentPsmSerie = data.CurrentPsmSerie,
                CurrentPsmNumber = data.CurrentPsmNumber,
                CurrentPsmIssued = data.CurrentPsmIssued,
                CurrentPsmIssueDate = data.CurrentPsmIssueDate,
                SvrNumber = data.SvrNumber,
                SvrSerie = data.SvrSerie,
                Inspectorate = data.Inspectorate,
                SvrIssueDate = data.SvrIssueDate,
                IdentityDocumentTypeCode = data.IdentityDocumentTypeCode,
                IdentityDocumentSerie = serie,
                IdentityDocumentNum = number,
                IdentityDocumentIssueDate = data.IdentityDocumentIssueDate,
                IdentityDocumentIssued = data.IdentityDocumentIssued,
                Address = data.Address,
                LeasingCompanyAddress = data.LeasingCompanyAddress,
                Region = data.Region,
                RegionDistrict = data.RegionDistrict,
                Village = data.Village,
                Street = data.Street,
                ZipCode = data.ZipCode,
                RegionCode = data.RegionCode,
                City = data.City,
                CityDistrict = data.CityDistrict,                
                HouseNumber = data.HouseNumber,
                ApartmentNumber= data.ApartmentNumber,
                Building = data.Building,
                CheckupSerie = data.CheckupSerie,
                CheckupNumber = data.CheckupNumber,
                OsagoSerie = data.OsagoSerie,
                OsagoNumber = data.OsagoNumber,
                OsagoStartDate = data.OsagoStartDate,
                OsagoEndDate = data.OsagoEndDate,
                InsuranceCompanyName = data.InsuranceCompanyName,
                InsuranceCompanyAddress = data.InsuranceCompanyAddress,
                OsagoNote = data.OsagoNote,
                RecordEditType = USMTRecordEditType.New
            };
            // Id is set to 0 and Session_Id to null at the end, so the item carries no stored key
            // or session from the view until a caller assigns them.
            item.Id = 0;
            item.IsActiveCarOperation = data.IsActiveCarOperation;
            item.Car_Id = data.Car_Id;
            item.IsGetByGRZ = data.IsGetByGRZ;
            item.GetByGRZReason = data.GetByGRZReason;
            item.RegistrationOperation_Id = data.RegistrationOperation_Id;
            item.Number = data.Number;
            item.PersonNumber = data.PersonNumber;
            item.PersonVersion = data.PersonVersion;
            item.Person_Id = data.Person_Id;
            item.Mark = data.Mark;
            item.MarkGroup_Id = data.MarkGroup_Id;
            item.MarkGroupName = data.MarkGroupName;
            item.CarName = data.CarName;
            item.IssueYear = data.IssueYear;
            item.InUse = data.InUse;
            item.EngineNumber = data.EngineNumber;
            item.WorkNumber = data.WorkNumber;
            item.TransmissionNumber = data.TransmissionNumber;
            item.MainAxleNumber = data.MainAxleNumber;
            item.OtherAxleNumbers = data.OtherAxleNumbers;
            item.RegistrationDate = data.RegistrationDate;
            item.Category = data.Category;
            item.EngineModel = data.EngineModel;
            item.EnginePowerLS = data.EnginePowerLS;
            item.EnginePowerKW = data.EnginePowerKW;
            item.EngineVolume = data.EngineVolume;
            item.IssuedGrz = data.IssuedGrz;
            item.IssuedSvr = data.IssuedSvr;
            item.IssuedPsm = data.IssuedPsm;
            item.GrzNumber = data.GrzNumber;
            item.GrzSerie = data.GrzSerie;
            item.GrzRegion = data.GrzRegion;
            item.SubtypeType = data.SubtypeType;
            item.PsmNumber = data.PsmNumber;
            item.PsmSerie = data.PsmSerie;
            item.DiscardSvr = data.DiscardSvr;
            item.DiscardPsm = data.DiscardPsm;
            item.DiscardSvrSerie = data.DiscardSvrSerie;
            item.DiscardSvrNumber = data.DiscardSvrNumber;
            item.DiscardSvrIssued = data.DiscardSvrIssued;
            item.DiscardSvrIssueDate = data.DiscardSvrIssueDate;
            item.DiscardPsmSerie = data.DiscardPsmSerie;
            item.DiscardPsmNumber = data.DiscardPsmNumber;
            item.DiscardPsmIssued = data.DiscardPsmIssued;
            item.DiscardPsmIssueDate = data.DiscardPsmIssueDate;
            item.OwnershipDocument = data.OwnershipDocument;
            item.Note = data.Note;
            item.SpecialNotes = data.SpecialNotes;
            item.SvrNotes = data.SvrNotes;
            item.OriginFactoryName = data.OriginFactoryName;
            item.OriginFactoryAddress = data.OriginFactoryAddress;
            item.CertificateNumber = data.CertificateNumber;
            item.CertificateIssued = data.CertificateIssued;
            item.CertificateIssueDate = data.CertificateIssueDate;
            item.Certificate = data.Certificate;
            item.ChangeDate = data.ChangeDate;
            item.ChangeReason = data.ChangeReason;
            item.PsmIssueDate = data.PsmIssueDate;
            item.GrzIssueDate = data.GrzIssueDate;
            item.DeregistrationDate = data.DeregistrationDate;
            item.DeregistrationReason_Id = data.DeregistrationReason_Id;
            item.IsWriteOff = data.IsWriteOff;
            item.DeregistrationReason = data.DeregistrationReason;
            item.IsArchive = data.IsArchive;
            item.MaxSpeed = data.MaxSpeed;
            item.Mass = data.Mass;
            item.Length = data.Length;
            item.Width = data.Width;
            item.Height = data.Height;
            item.MoverType = data.MoverType;
            item.Inspectorate_Id = data.Inspectorate_Id;
            item.InspectorateCode = data.InspectorateCode;
            item.IsInMortgage = data.IsInMortgage;
            item.IsInLeasing = data.IsInLeasing;
            item.IsInConstraint = data.IsInConstraint;
            item.HasCheckup = data.HasCheckup;
            item.ActivityType_Id = data.ActivityType_Id;
            item.CheckupDate = data.CheckupDate;
            item.CheckupSpecialMarks = data.CheckupSpecialMarks;
            item.NextCheckupDate = data.NextCheckupDate;
            item.CheckupResult = data.CheckupResult;
            item.CheckupResultId = data.CheckupResultId;
            item.CheckupSerieNumber = data.CheckupSerieNumber;
            item.CheckupNumberOfAct = data.CheckupNumberOfAct;
            item.CheckupInspectorName = data.CheckupInspectorName;
            item.CheckupInspectorPost = data.CheckupInspectorPost;
            item.CheckupInspectorateName = data.CheckupInspectorateName;
            item.CheckupOperationType_Id = data.CheckupOperationType_Id;
            item.LeasingCompany = data.LeasingCompany;
            item.LeasingCompanyInn = data.LeasingCompanyInn;
            item.LeasingCompanyOgrn = data.LeasingCompanyOgrn;
            item.LeasingCompanyKpp = data.LeasingCompanyKpp;
            item.LeasingCompanyPhoneNumber = data.LeasingCompanyPhoneNumber;
            item.LeasingCompanyIsApk = data.LeasingCompanyIsApk;
            item.LeasingIsMortgagee = data.LeasingIsMortgagee;
            item.LeasingContractNumber = data.LeasingContractNumber;
            item.LeasingStartDate = data.LeasingStartDate;
            item.LeasingEndDate = data.LeasingEndDate;
            item.LeasingNote = data.LeasingNote;
            item.LeasingRemovalDate = data.LeasingRemovalDate;
            item.LeasingRemovalReason = data.LeasingRemovalReason;
            item.ConstraintDate = data.ConstraintDate;
            item.ConstraintReason = data.ConstraintReason;
            item.ConstraintTypeName = data.ConstraintTypeName;
            item.ConstraintRemovalDate = data.ConstraintRemovalDate;
            item.ConstraintRemovalReason = data.ConstraintRemovalReason;
            item.Osago = data.Osago;
            item.MortgageDate = data.MortgageDate;
            item.MortgageContractNumber = data.MortgageContractNumber;
            item.MortgageAgreementPrice = data.MortgageAgreementPrice;
            item.MortgageAgreementDate = data.MortgageAgreementDate;
            item.MortgageAgreementEndDate = data.MortgageAgreementEndDate;
            item.MortgageeName = data.MortgageeName;
            item.MortgageRemovalDate = data.MortgageRemovalDate;
            item.MortgageRemovalReason = data.MortgageRemovalReason;
            item.DepositorSerieNumber = data.DepositorSerieNumber;
            item.MortgageeSerieNumber = data.MortgageeSerieNumber;
            item.MortgageInspectorateName = data.MortgageInspectorateName;
            item.MortgageType = data.MortgageType;
            item.AggregateDocument = data.AggregateDocument;
            item.IsTempCheckup = data.IsTempCheckup;
            item.Mark_Id = data.Mark_Id;
            item.IsReregistration = data.IsReregistration;
            item.MortgageeAddress = data.MortgageeAddress;
            item.DepositorSerie = data.DepositorSerie;
            item.DepositorNumber = data.DepositorNumber;
            item.HasOsago = data.HasOsago;
            item.OperationType = data.OperationType;
            item.OperationType_Id = data.OperationType_Id;
            item.OperationDate = data.OperationDate;
            item.Surname = data.Surname;
            item.Firstname = data.Firstname;
            item.Middlename = data.Middlename;
            item.Sex = data.Sex;
            item.BirthDate = data.BirthDate;
            item.BirthPlace = data.BirthPlace;
            item.Citizenship = data.Citizenship;
            item.CitizenshipCode = data.CitizenshipCode;
            item.IdentityDocumentTypeName = data.IdentityDocumentTypeName;
            // IdentityDocumentNumber is copied from the view, while IdentityDocumentNum above
            // comes from the number parameter, so the two can hold different values on the same
            // item.
            item.IdentityDocumentNumber = data.IdentityDocumentNumber;
            item.PhysicalPersonGroup = data.PhysicalPersonGroup;
            item.PhoneNumber = data.PhoneNumber;
            item.IsApk = data.IsApk;
            item.Kpp = data.Kpp;
            item.PersonGroup_Id = data.PersonGroup_Id;
            item.PersonName = data.PersonName;
            item.Inn = data.Inn;
            item.Ogrn = data.Ogrn;
            item.PersonGroupName = data.PersonGroupName;
            item.ActivityTypeName = data.ActivityTypeName;
            item.Email = data.Email;
            item.Snils = data.Snils;
            item.PhysicalPersonTypeName = data.PhysicalPersonTypeName;
            // The three MarkGroup columns are copied one to one with no merging; MarkGroup_Id and
            // MarkGroupName are set separately above.
            item.MarkGroup1 = data.MarkGroup1;
            item.MarkGroup2 = data.MarkGroup2;
            item.MarkGroup3 = data.MarkGroup3;
            item.InspectorName = data.InspectorName;
            item.DateStealing = data.DateStealing;
            item.IsInStealing = data.IsInStealing;
            item.NotPresented = data.NotPresented;
            item.NotPresentedPreparation = data.NotPresentedPreparation;
            item.NotPresentedDismantling = data.NotPresentedDismantling;
            item.TranzitSerie = data.TranzitSerie;
            item.TranzitNumber = data.TranzitNumber;
            item.TranzitCode = data.TranzitCode;
            item.TranzitIssueDate = data.TranzitIssueDate;
            // UpdateTimestamp keeps the view's value, while UsmtExportDate on the next line is
            // stamped with local time when the item is built, not when it is saved.
            item.UpdateTimestamp = data.UpdateTimestamp;
            item.UsmtExportDate = DateTime.Now;
            item.Session_Id = null;
            return item;
            

        }

        // обновление сведений заявки на выпуск временной регистрации от ЦОДД
        private void UpdateUSMTTempRegistration(UnitOfWorkPlatform uow, SqlConnection connection, Guid sessionId)
        {
            //сведения об отправке выпуска ВР
            var statusRows = GetResults(connection, sessionId, 1);

            // Each result row is handled and saved independently. The key is read from column 0,
            // the error flag from column 3 and status from column 4. Column 4 is cast directly to
            // int, so a null or non-int value throws.
            foreach (var item in statusRows)
            {
                // A null key becomes an empty string, and after the digits are stripped long.Parse
                // throws on it; a key with no digits at all throws the same way.
                var docNum = item[0] != null ? item[0].ToString() : "";
                // Keeps only the digits of the key, so a key such as "TR-00123" becomes "00123"
                // and parses to id 123.
                docNum = new System.Text.RegularExpressions.Regex("[^\\d]").Replace(docNum, "");
                long id = long.Parse(docNum);
                int confirmStatus = (int)item[4];
                bool? isError = (bool?)item[3];
                // Rows whose status is neither ERROR nor OK are skipped with no lookup and no
                // save, even when the error flag in column 3 is set.
                if (confirmStatus == USMT_CONFIRM_STATUS.ERROR || confirmStatus == USMT_CONFIRM_STATUS.OK)
                {
                    // Looks up the temporary-registration record by the parsed id; if none is
                    // found the row is dropped silently and nothing is saved for it.
                    var tempreg = uow.DbSet<USMTReportFederalTempRegSet>().Where(x => x.Id == id).FirstOrDefault();
                    if (tempreg != null)
                    {
                        // An explicit error flag takes precedence over the numeric status:
                        // true maps to 4 and false maps to 3. The row's own status is used only
                        // when the flag is null. So a row reported as 4 with isError = false
                        // ends up as 3.
                        if (isError.HasValue)
                            tempreg.ConfirmStatus = isError.Value ? USMT_CONFIRM_STATUS.ERROR : USMT_CONFIRM_STATUS.OK;
                        else
                            tempreg.ConfirmStatus = confirmStatus;

                        // LastSuccessfulTransferDate changes only on success; an error leaves the
                        // date of the last successful transfer in place.
                        if (tempreg.ConfirmStatus == USMT_CONFIRM_STATUS.OK)
                            tempreg.LastSuccessfulTransferDate = DateTime.Now;
                        // Staged values are promoted only for Edit records that were confirmed OK.
                        // Each current field takes its *_new value as it is, so a staged null
                        // clears the current field, and the staged field is then cleared. New
                        // records, and edits that failed, keep their staged values.
                        if (tempreg.ConfirmStatus == USMT_CONFIRM_STATUS.OK && tempreg.RecordEditType == USMTRecordEditType.Edit)
                        {
                            // Each field pair below follows the same pattern: copy the staged
                            // value, then null the staged field so a later OK result cannot apply
                            // it twice.
                            tempreg.WorkNumber = tempreg.WorkNumber_new;
                            tempreg.WorkNumber_new = null;

                            tempreg.Color = tempreg.Color_new;
                            tempreg.Color_new = null;

                            tempreg.DiscardSvrSerie = tempreg.DiscardSvrSerie_new;
                            tempreg.DiscardSvrSerie_new = null;

                            tempreg.DiscardSvrNumber = tempreg.DiscardSvrNumber_new;
                            tempreg.DiscardSvrNumber_new = null;

                            tempreg.DiscardSvrIssued = tempreg.DiscardSvrIssued_new;
                            tempreg.DiscardSvrIssued_new = null;

                            tempreg.DiscardSvrIssueDate = tempreg.DiscardSvrIssueDate_new;
                            tempreg.DiscardSvrIssueDate_new = null;

                            // The serie, region and number of the plate are promoted together, so
                            // the three current values stay consistent with one another.
                            tempreg.GrzSerie = tempreg.GrzSerie_new;
                            tempreg.GrzSerie_new = null;

                            tempreg.GrzRegion = tempreg.GrzRegion_new;
                            tempreg.GrzRegion_new = null;

                            tempreg.GrzNumber = tempreg.GrzNumber_new;
                            tempreg.GrzNumber_new = null;

                            tempreg.RegistrationDate = tempreg.RegistrationDate_new;
                            tempreg.RegistrationDate_new = null;

                            tempreg.Inspectorate = tempreg.Inspectorate_new;
                            tempreg.Inspectorate_new = null;

                            // The identity document fields move as a group; the promoted series
                            // and number replace whatever CreateCarFromView or an earlier
                            // promotion stored.
                            tempreg.IdentityDocumentTypeCode = tempreg.IdentityDocumentTypeCode_new;
                            tempreg.IdentityDocumentTypeCode_new = null;

                            tempreg.IdentityDocumentSerie = tempreg.IdentityDocumentSerie_new;
                            tempreg.IdentityDocumentSerie_new = null;

                            tempreg.IdentityDocumentNum = tempreg.IdentityDocumentNum_new;
                            tempreg.IdentityDocumentNum_new = null;

                            tempreg.IdentityDocumentIssueDate = tempreg.IdentityDocumentIssueDate_new;
                            tempreg.IdentityDocumentIssueDate_new = null;

                            tempreg.IdentityDocumentIssued = tempreg.IdentityDocumentIssued_new;
                            tempreg.IdentityDocumentIssued_new = null;

                            // The address is promoted part by part, from the full address string
                            // through region, settlement and street down to zip and region code.
                            tempreg.Address = tempreg.Address_new;
                            tempreg.Address_new = null;

                            tempreg.Region = tempreg.Region_new;
                            tempreg.Region_new = null;

                            tempreg.RegionDistrict = tempreg.RegionDistrict_new;
                            tempreg.RegionDistrict_new = null;

                            tempreg.Village = tempreg.Village_new;
                            tempreg.Village_new = null;

                            tempreg.City = tempreg.City_new;
                            tempreg.City_new = null;

                            tempreg.CityDistrict = tempreg.CityDistrict_new;
                            tempreg.CityDistrict_new = null;

                            tempreg.Street = tempreg.Street_new;
                            tempreg.Street_new = null;

                            tempreg.HouseNumber = tempreg.HouseNumber_new;
                            tempreg.HouseNumber_new = null;

                            tempreg.ApartmentNumber = tempreg.ApartmentNumber_new;
                            tempreg.ApartmentNumber_new = null;

                            tempreg.Building = tempreg.Building_new;
                            tempreg.Building_new = null;

                            tempreg.ZipCode = tempreg.ZipCode_new;
                            tempreg.ZipCode_new = null;

                            tempreg.RegionCode = tempreg.RegionCode_new;
                            tempreg.RegionCode_new = null;

                            // The checkup and OSAGO fields are the last staged values promoted;
                            // any field without a *_new pair is left unchanged by an edit.
                            tempreg.CheckupSerie = tempreg.CheckupSerie_new;
                            tempreg.CheckupSerie_new = null;

                            tempreg.CheckupNumber = tempreg.CheckupNumber_new;
                            tempreg.CheckupNumber_new = null;

                            tempreg.OsagoSerie = tempreg.OsagoSerie_new;
                            tempreg.OsagoSerie_new = null;

                            tempreg.OsagoNumber = tempreg.OsagoNumber_new;
                            tempreg.OsagoNumber_new = null;

                            tempreg.OsagoStartDate = tempreg.OsagoStartDate_new;
                            tempreg.OsagoStartDate_new = null;

                            tempreg.OsagoEndDate = tempreg.OsagoEndDate_new;
                            tempreg.OsagoEndDate_new = null;

                            tempreg.InsuranceCompanyName = tempreg.InsuranceCompanyName_new;
                            tempreg.InsuranceCompanyName_new = null;

                            tempreg.InsuranceCompanyAddress = tempreg.InsuranceCompanyAddress_new;
                            tempreg.InsuranceCompanyAddress_new = null;
                        }

                        //Отступление от принципа ПЛЕС.
                        //Работа с ошибками происходит в виде прямой вставки/обновления выравнивая себя в транзакции
                        //Причина: Логика по работе с ошибками пересекается с действиями в транзакции (очень много). Так если делать по основному принципу, пришлось бы делать несколько версий SaveChanges с динамическим созданием TransactionScope
                        if (tempreg.ConfirmStatus == USMT_CONFIRM_STATUS.ERROR)
                        {
                            // Upserts one error row per record, keyed by RecordId and the fixed
                            // table name "TempReg"; an existing row is reused and all of its
                            // fields below are overwritten.
                            var usmtError = uow.DbSet<USMTError>().Where(x => x.RecordId == id && x.TableName == "TempReg").FirstOrDefault();
                            if (usmtError == null)
                            {
                                usmtError = new USMTError();
                                // The new row is added to the set before it is filled; the
                                // assignments below land on the same tracked object and are
                                // persisted by the save at the end of the record.
                                uow.DbSet<USMTError>().Add(usmtError);
                            }
                            usmtError.TableName = "TempReg";
                            usmtError.RecordId = id;

                            usmtError.PersonName = tempreg.PersonName;
                            // Data is the fixed prefix followed by IssuedGrz; a null IssuedGrz
                            // leaves only the prefix, because string concatenation treats null as
                            // empty.
                            usmtError.Data = "Гос.рег.знак: " + tempreg.IssuedGrz;
                            usmtError.OperationDate = tempreg.OperationDate;
                            usmtError.OperationType = "Врем. рег.";

                            // Result 2 is requested again for every record that ends in error, and
                            // it is filtered by the same digit-stripped key that the status rows
                            // use.
                            var errorRows = GetResults(connection, sessionId, 2);
                            var errorText = "";
                            foreach (var errorRow in errorRows)
                            {
                                var errorRowKey = errorRow[0] != null ? errorRow[0].ToString() : "";
                                errorRowKey = new System.Text.RegularExpressions.Regex("[^\\d]").Replace(errorRowKey, "");
                                // Every error row's key is parsed, even for rows that belong to
                                // other records, so one key without digits throws and stops the
                                // whole update.
                                if (long.Parse(errorRowKey) == id)
                                {
                                    // Messages are joined in row order, each followed by "; ". For
                                    // example, two rows for id 123 with texts A and B give "A; B;
                                    // ". A null message adds nothing, and a record with no
                                    // matching rows gets an empty ErrorText.
                                    errorText += errorRow[4] != null ? errorRow[4].ToString() + "; " : "";
                                }
                            }
                            usmtError.ErrorText = errorText;
                            usmtError.UsmtExportDate = DateTime.Now;
                            // Status is set to 3 on every write, whether the error row is new or
                            // reused, and Inspectorate_Id follows the record's current
                            // inspectorate.
                            usmtError.Status = 3;
                            usmtError.Inspectorate_Id = tempreg.Inspectorate_Id;
                        }

                        //комитим измения
                        uow.SaveChangesWithoutCheck();
                    }
                }
            }
        }




    }
}
