/*
 * Stages one car record from a UsmtFederalCarView onto a USMTReportFederalCarSet entity in the
 * unit of work, and can also stage a matching USMTError row. When no working entity is passed in,
 * the incoming values go into the primary columns and the record is marked New. When a working
 * entity is passed in, the columns that have an _new twin get the incoming values there and the
 * record is marked Edit. In both cases the remaining columns are overwritten, the record is
 * stamped with the export time and the session id, and ERROR is set last when hasError is true. No
 * commit call is made here, so persisting the staged changes is left to whoever owns uow.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public abstract partial class AbstractUSMTLoader
    {
        /// <summary>
        /// The two entity parameters choose the path. A non-null oldUsmtItem selects the Edit path.
        /// Otherwise an existing oldItemReal is reused, or a new entity is created when oldItemReal
        /// is also null. For example, passing null and null creates and adds a new entity, while
        /// passing null and an existing row refills that row as New without adding it again. The
        /// serie and number arguments, not fields of data, supply the identity document series and
        /// number. Any exception inside is rethrown wrapped, so callers see a single exception
        /// type.
        /// </summary>
        private void SaveCar(UnitOfWorkPlatform uow, USMTReportFederalCarSet oldUsmtItem, UsmtFederalCarView data,
                             long num_Doc, string serie, string number, int i, bool hasError,
                             Guid numSession, USMTReportFederalCarSet oldItemReal, string errorText = null)
        {
            try
            {
                // The error row is staged before the car record, so the ERROR status set at the
                // end of the method lines up with a USMTError entry for the same num_Doc.
                if (hasError)
                {
                    // There is at most one error row per record and table name here. A rerun for
                    // the same num_Doc refills the first matching row instead of adding another,
                    // so older error text is replaced.
                    var err = uow.DbSet<USMTError>().FirstOrDefault(x => x.RecordId == num_Doc && x.TableName =="Car");
                    if (err == null)
                    {
                        // A new error row is added to the set at once, and its fields are then
                        // filled on the tracked instance below.
                        err = new USMTError();
                        uow.DbSet<USMTError>().Add(err);
                    }
                    err.TableName = "Car";
                    err.RecordId = num_Doc;
                    // These descriptive fields are only refreshed when data is present. A reused
                    // error row with null data keeps the values from its earlier run.
                    if (data != null)
                    {
                        //добавление сведений об ошибке
                        err.PersonName = data.PersonName;
                        // The label reads "state registration plate:" followed by IssuedGrz. A
                        // null IssuedGrz leaves just the label.
                        err.Data = "Гос.рег.знак: " + data.IssuedGrz;
                        // IsArchive is compared with true, so both null and false give the second
                        // text. "Снята с учета" means deregistered, and "Постановка/Изменение"
                        // means registration or change.
                        err.OperationType = data.IsArchive == true ? "Снята с учета" : "Постановка/Изменение";
                        err.OperationDate = data.OperationDate;
                    }
                    // DateTime.Now is local server time, and the same clock stamps the car record
                    // further down.
                    err.UsmtExportDate = DateTime.Now;
                    // Status is reset to 0 on every pass, so a reused error row counts as fresh
                    // again after each failed load.
                    err.Status = 0;
                    err.ErrorText = errorText;
                    // This line sits outside the null check above and reads data directly, as the
                    // rest of the method also does. A call with a null data therefore ends in the
                    // wrapping ApplicationException from the catch block.
                    err.Inspectorate_Id = data.Inspectorate_Id;
                }
                // isNew depends only on oldItemReal, not on oldUsmtItem. It decides whether the
                // entity needs adding to the set on the New path.
                bool isNew = oldItemReal == null;
                // A null oldUsmtItem means there is no pending edit to compare against, so the
                // incoming values become the record's primary values.
                if (oldUsmtItem == null)
                {
                    // An existing oldItemReal is reused and refilled rather than duplicated. Its
                    // previous primary values in the columns below are overwritten.
                    oldUsmtItem = oldItemReal != null ? oldItemReal : new USMTReportFederalCarSet();

                    // fromExpert is a loader-wide flag. When it is set, a new record is accepted
                    // directly as OK rather than waiting as NEW. A later hasError still replaces
                    // either status with ERROR.
                    if (fromExpert)
                    {
                        oldUsmtItem.ConfirmStatus = USMT_CONFIRM_STATUS.OK;
                    }
                    else
                    {
                        oldUsmtItem.ConfirmStatus = USMT_CONFIRM_STATUS.NEW;
                    }
                    //список полей для связи с ТС
                    oldUsmtItem.VIN = data.VIN;
                    oldUsmtItem.Color = data.Color;

                    // These groups (passport, registration certificate, identity document,
                    // address, checkup, OSAGO, plate and transit plate) are the columns that have
                    // an _new twin. The Edit branch writes the same groups into the twins instead.
                    oldUsmtItem.CurrentPsmSerie = data.CurrentPsmSerie;
                    oldUsmtItem.CurrentPsmNumber = data.CurrentPsmNumber;
                    oldUsmtItem.CurrentPsmIssued = data.CurrentPsmIssued;
                    oldUsmtItem.CurrentPsmIssueDate = data.CurrentPsmIssueDate;

                    oldUsmtItem.SvrNumber = data.SvrNumber;
                    oldUsmtItem.SvrSerie = data.SvrSerie;
                    oldUsmtItem.Inspectorate = data.Inspectorate;
                    oldUsmtItem.SvrIssueDate = data.SvrIssueDate;

                    oldUsmtItem.IdentityDocumentTypeCode = data.IdentityDocumentTypeCode;
                    // The serie and number parameters are stored here rather than values from
                    // data, so the caller decides how the identity document is split.
                    oldUsmtItem.IdentityDocumentSerie = serie;
                    oldUsmtItem.IdentityDocumentNum = number;
                    oldUsmtItem.IdentityDocumentIssueDate = data.IdentityDocumentIssueDate;
                    oldUsmtItem.IdentityDocumentIssued = data.IdentityDocumentIssued;
                    oldUsmtItem.Address = data.Address;
                    oldUsmtItem.LeasingCompanyAddress = data.LeasingCompanyAddress;
                    oldUsmtItem.IsInLeasing = data.IsInLeasing;
                    oldUsmtItem.Region = data.Region;
                    oldUsmtItem.RegionDistrict = data.RegionDistrict;
                    oldUsmtItem.Village = data.Village;
                    oldUsmtItem.Street = data.Street;
                    oldUsmtItem.ZipCode = data.ZipCode;
                    oldUsmtItem.RegionCode = data.RegionCode;
                    oldUsmtItem.City = data.City;
                    oldUsmtItem.CityDistrict = data.CityDistrict;
                    oldUsmtItem.HouseNumber = data.HouseNumber;
                    oldUsmtItem.ApartmentNumber = data.ApartmentNumber;
                    oldUsmtItem.Building = data.Building;

                    oldUsmtItem.CheckupSerie = data.CheckupSerie;
                    oldUsmtItem.CheckupNumber = data.CheckupNumber;

                    oldUsmtItem.OsagoSerie = data.OsagoSerie;
                    oldUsmtItem.OsagoNumber = data.OsagoNumber;
                    oldUsmtItem.OsagoStartDate = data.OsagoStartDate;
                    oldUsmtItem.OsagoEndDate = data.OsagoEndDate;
                    oldUsmtItem.InsuranceCompanyName = data.InsuranceCompanyName;
                    oldUsmtItem.InsuranceCompanyAddress = data.InsuranceCompanyAddress;
                    oldUsmtItem.OsagoNote = data.OsagoNote;

                    oldUsmtItem.GrzNumber = data.GrzNumber;
                    oldUsmtItem.GrzSerie = data.GrzSerie;
                    oldUsmtItem.GrzRegion = data.GrzRegion;

                    oldUsmtItem.TranzitSerie = data.TranzitSerie;
                    oldUsmtItem.TranzitNumber = data.TranzitNumber;
                    oldUsmtItem.TranzitCode = data.TranzitCode;

                    // RecordEditType New is set even when an existing oldItemReal is refilled,
                    // because this branch treats the record as having no pending edit.
                    oldUsmtItem.RecordEditType = USMTRecordEditType.New;

                    // Only the entity created a line above is added. An oldItemReal passed in is
                    // just modified, so the set never gets a second copy of it.
                    if (isNew)
                    {
                        uow.DbSet<USMTReportFederalCarSet>().Add(oldUsmtItem);
                    }
                }
                else
                {
                    //уже есть какие то записи с этим id, если такой id есть в базе, тогда новые данные заносим в xx_new поля
                    oldUsmtItem.GrzNumber_new = data.GrzNumber;
                    // The primary plate and other grouped columns keep their earlier values on
                    // this path, so old and new values can be shown side by side.
                    oldUsmtItem.GrzSerie_new = data.GrzSerie;
                    oldUsmtItem.GrzRegion_new = data.GrzRegion;

                    oldUsmtItem.TranzitSerie_new = data.TranzitSerie;
                    oldUsmtItem.TranzitNumber_new = data.TranzitNumber;
                    oldUsmtItem.TranzitCode_new = data.TranzitCode;

                    //список полей для связи с ТС
                    oldUsmtItem.VIN_new = data.VIN;
                    oldUsmtItem.Color_new = data.Color;

                    oldUsmtItem.CurrentPsmSerie_new = data.CurrentPsmSerie;
                    oldUsmtItem.CurrentPsmNumber_new = data.CurrentPsmNumber;
                    oldUsmtItem.CurrentPsmIssued_new = data.CurrentPsmIssued;
                    oldUsmtItem.CurrentPsmIssueDate_new = data.CurrentPsmIssueDate;

                    oldUsmtItem.SvrNumber_new = data.SvrNumber;
                    oldUsmtItem.SvrSerie_new = data.SvrSerie;
                    oldUsmtItem.Inspectorate_new = data.Inspectorate;
                    oldUsmtItem.SvrIssueDate_new = data.SvrIssueDate;

                    oldUsmtItem.IdentityDocumentTypeCode_new = data.IdentityDocumentTypeCode;
                    oldUsmtItem.IdentityDocumentSerie_new = serie;
                    oldUsmtItem.IdentityDocumentNum_new = number;
                    oldUsmtItem.IdentityDocumentIssueDate_new = data.IdentityDocumentIssueDate;
                    oldUsmtItem.IdentityDocumentIssued_new = data.IdentityDocumentIssued;
                    oldUsmtItem.Address_new = data.Address;
                    oldUsmtItem.LeasingCompanyAddress_new = data.LeasingCompanyAddress;
                    oldUsmtItem.IsInLeasing_new = data.IsInLeasing;
                    oldUsmtItem.Region_new = data.Region;
                    oldUsmtItem.RegionDistrict_new = data.RegionDistrict;
                    oldUsmtItem.Village_new = data.Village;
                    oldUsmtItem.Street_new = data.Street;
                    oldUsmtItem.ZipCode_new = data.ZipCode;
                    oldUsmtItem.RegionCode_new = data.RegionCode;
                    oldUsmtItem.City_new = data.City;
                    oldUsmtItem.CityDistrict_new = data.CityDistrict;
                    oldUsmtItem.HouseNumber_new = data.HouseNumber;
                    oldUsmtItem.ApartmentNumber_new = data.ApartmentNumber;
                    oldUsmtItem.Building_new = data.Building;

                    oldUsmtItem.CheckupSerie_new = data.CheckupSerie;
                    oldUsmtItem.CheckupNumber_new = data.CheckupNumber;

                    oldUsmtItem.OsagoSerie_new = data.OsagoSerie;
                    oldUsmtItem.OsagoNumber_new = data.OsagoNumber;
                    oldUsmtItem.OsagoStartDate_new = data.OsagoStartDate;
                    oldUsmtItem.OsagoEndDate_new = data.OsagoEndDate;
                    oldUsmtItem.InsuranceCompanyName_new = data.InsuranceCompanyName;
                    oldUsmtItem.InsuranceCompanyAddress_new = data.InsuranceCompanyAddress;
                    oldUsmtItem.OsagoNote_new = data.OsagoNote;

                    // An edit always returns to NEW, even when fromExpert is set, so a changed
                    // record needs confirming again. The hasError check at the end can still turn
                    // it into ERROR.
                    oldUsmtItem.ConfirmStatus = USMT_CONFIRM_STATUS.NEW;
                    oldUsmtItem.RecordEditType = USMTRecordEditType.Edit;
                }

                // From here on both paths write straight into the primary columns. Columns without
                // an _new twin take the incoming value even on the Edit path, so their earlier
                // values are not kept. Id is set to num_Doc, the same key used for the error row.
                oldUsmtItem.Id = num_Doc;
                // Car, registration operation and person ids come straight from the view, and they
                // are refreshed on every load of this num_Doc.
                oldUsmtItem.IsActiveCarOperation = data.IsActiveCarOperation;
                oldUsmtItem.Car_Id = data.Car_Id;
                oldUsmtItem.IsGetByGRZ = data.IsGetByGRZ;
                oldUsmtItem.GetByGRZReason = data.GetByGRZReason;
                oldUsmtItem.RegistrationOperation_Id = data.RegistrationOperation_Id;
                oldUsmtItem.Number = data.Number;
                oldUsmtItem.PersonNumber = data.PersonNumber;
                oldUsmtItem.PersonVersion = data.PersonVersion;
                oldUsmtItem.Person_Id = data.Person_Id;
                oldUsmtItem.Mark = data.Mark;
                oldUsmtItem.MarkGroup_Id = data.MarkGroup_Id;
                oldUsmtItem.MarkGroupName = data.MarkGroupName;
                oldUsmtItem.CarName = data.CarName;
                oldUsmtItem.IssueYear = data.IssueYear;
                oldUsmtItem.InUse = data.InUse;

                // Unit numbers, dimensions, deregistration data and issued or discarded documents
                // have no _new twin. A later load replaces them without any side-by-side
                // comparison.
                oldUsmtItem.EngineNumber = data.EngineNumber;
                oldUsmtItem.WorkNumber = data.WorkNumber;
                oldUsmtItem.TransmissionNumber = data.TransmissionNumber;
                oldUsmtItem.MainAxleNumber = data.MainAxleNumber;
                oldUsmtItem.OtherAxleNumbers = data.OtherAxleNumbers;
                oldUsmtItem.RegistrationDate = data.RegistrationDate;
                oldUsmtItem.Category = data.Category;
                oldUsmtItem.EngineModel = data.EngineModel;
                oldUsmtItem.EnginePowerLS = data.EnginePowerLS;
                oldUsmtItem.EnginePowerKW = data.EnginePowerKW;
                oldUsmtItem.EngineVolume = data.EngineVolume;
                oldUsmtItem.IssuedGrz = data.IssuedGrz;
                oldUsmtItem.IssuedSvr = data.IssuedSvr;
                oldUsmtItem.IssuedPsm = data.IssuedPsm;
                oldUsmtItem.SubtypeType = data.SubtypeType;
                oldUsmtItem.PsmNumber = data.PsmNumber;
                oldUsmtItem.PsmSerie = data.PsmSerie;
                oldUsmtItem.DiscardSvr = data.DiscardSvr;
                oldUsmtItem.DiscardPsm = data.DiscardPsm;
                oldUsmtItem.DiscardSvrSerie = data.DiscardSvrSerie;
                oldUsmtItem.DiscardSvrNumber = data.DiscardSvrNumber;
                oldUsmtItem.DiscardSvrIssued = data.DiscardSvrIssued;
                oldUsmtItem.DiscardSvrIssueDate = data.DiscardSvrIssueDate;
                oldUsmtItem.DiscardPsmSerie = data.DiscardPsmSerie;
                oldUsmtItem.DiscardPsmNumber = data.DiscardPsmNumber;
                oldUsmtItem.DiscardPsmIssued = data.DiscardPsmIssued;
                oldUsmtItem.DiscardPsmIssueDate = data.DiscardPsmIssueDate;
                oldUsmtItem.OwnershipDocument = data.OwnershipDocument;
                oldUsmtItem.Note = data.Note;
                oldUsmtItem.SpecialNotes = data.SpecialNotes;
                oldUsmtItem.SvrNotes = data.SvrNotes;
                oldUsmtItem.OriginFactoryName = data.OriginFactoryName;
                oldUsmtItem.OriginFactoryAddress = data.OriginFactoryAddress;
                oldUsmtItem.CertificateNumber = data.CertificateNumber;
                oldUsmtItem.CertificateIssued = data.CertificateIssued;
                oldUsmtItem.CertificateIssueDate = data.CertificateIssueDate;
                oldUsmtItem.Certificate = data.Certificate;
                oldUsmtItem.ChangeDate = data.ChangeDate;
                oldUsmtItem.ChangeReason = data.ChangeReason;
                oldUsmtItem.PsmIssueDate = data.PsmIssueDate;
                oldUsmtItem.GrzIssueDate = data.GrzIssueDate;
                oldUsmtItem.DeregistrationDate = data.DeregistrationDate;
                oldUsmtItem.DeregistrationReason_Id = data.DeregistrationReason_Id;
                oldUsmtItem.IsWriteOff = data.IsWriteOff;
                oldUsmtItem.DeregistrationReason = data.DeregistrationReason;
                // IsArchive is copied as the nullable value from the view, and it is the same flag
                // that chose the operation text on the error row.
                oldUsmtItem.IsArchive = data.IsArchive;
                oldUsmtItem.MaxSpeed = data.MaxSpeed;
                oldUsmtItem.Mass = data.Mass;
                oldUsmtItem.Length = data.Length;
                oldUsmtItem.Width = data.Width;
                oldUsmtItem.Height = data.Height;
                oldUsmtItem.MoverType = data.MoverType;
                oldUsmtItem.Inspectorate_Id = data.Inspectorate_Id;
                oldUsmtItem.InspectorateCode = data.InspectorateCode;
                oldUsmtItem.IsInMortgage = data.IsInMortgage;
                // checkup
                oldUsmtItem.IsInConstraint = data.IsInConstraint;
                oldUsmtItem.HasCheckup = data.HasCheckup;
                oldUsmtItem.ActivityType_Id = data.ActivityType_Id;
                oldUsmtItem.CheckupDate = data.CheckupDate;
                oldUsmtItem.CheckupSpecialMarks = data.CheckupSpecialMarks;
                oldUsmtItem.NextCheckupDate = data.NextCheckupDate;
                oldUsmtItem.CheckupResult = data.CheckupResult;
                oldUsmtItem.CheckupResultId = data.CheckupResultId;
                oldUsmtItem.CheckupSerieNumber = data.CheckupSerieNumber;
                oldUsmtItem.CheckupNumberOfAct = data.CheckupNumberOfAct;
                oldUsmtItem.CheckupInspectorName = data.CheckupInspectorName;
                oldUsmtItem.CheckupInspectorPost = data.CheckupInspectorPost;
                oldUsmtItem.CheckupInspectorateName = data.CheckupInspectorateName;
                oldUsmtItem.CheckupOperationType_Id = data.CheckupOperationType_Id;
                // Leasing
                oldUsmtItem.LeasingCompany = data.LeasingCompany;
                oldUsmtItem.LeasingCompanyInn = data.LeasingCompanyInn;
                oldUsmtItem.LeasingCompanyOgrn = data.LeasingCompanyOgrn;
                oldUsmtItem.LeasingCompanyKpp = data.LeasingCompanyKpp;
                oldUsmtItem.LeasingCompanyPhoneNumber = data.LeasingCompanyPhoneNumber;
                oldUsmtItem.LeasingCompanyIsApk = data.LeasingCompanyIsApk;
                oldUsmtItem.LeasingIsMortgagee = data.LeasingIsMortgagee;
                oldUsmtItem.LeasingContractNumber = data.LeasingContractNumber;
                oldUsmtItem.LeasingStartDate = data.LeasingStartDate;
                oldUsmtItem.LeasingEndDate = data.LeasingEndDate;
                oldUsmtItem.LeasingNote = data.LeasingNote;
                oldUsmtItem.LeasingRemovalDate = data.LeasingRemovalDate;
                oldUsmtItem.LeasingRemovalReason = data.LeasingRemovalReason;
                // Constraint
                oldUsmtItem.ConstraintDate = data.ConstraintDate;
                oldUsmtItem.ConstraintReason = data.ConstraintReason;
                oldUsmtItem.ConstraintTypeName = data.ConstraintTypeName;
                oldUsmtItem.ConstraintRemovalDate = data.ConstraintRemovalDate;
                oldUsmtItem.ConstraintRemovalReason = data.ConstraintRemovalReason;
                // Osago
                oldUsmtItem.Osago = data.Osago;
                // Mortgage
                oldUsmtItem.MortgageDate = data.MortgageDate;
                oldUsmtItem.MortgageContractNumber = data.MortgageContractNumber;
                oldUsmtItem.MortgageAgreementPrice = data.MortgageAgreementPrice;
                oldUsmtItem.MortgageAgreementDate = data.MortgageAgreementDate;
                oldUsmtItem.MortgageAgreementEndDate = data.MortgageAgreementEndDate;
                oldUsmtItem.MortgageeName = data.MortgageeName;
                oldUsmtItem.MortgageRemovalDate = data.MortgageRemovalDate;
                oldUsmtItem.MortgageRemovalReason = data.MortgageRemovalReason;
                oldUsmtItem.DepositorSerieNumber = data.DepositorSerieNumber;
                oldUsmtItem.MortgageeSerieNumber = data.MortgageeSerieNumber;
                oldUsmtItem.MortgageInspectorateName = data.MortgageInspectorateName;
                oldUsmtItem.MortgageType = data.MortgageType;
                oldUsmtItem.AggregateDocument = data.AggregateDocument;
                oldUsmtItem.IsTempCheckup = data.IsTempCheckup;
                oldUsmtItem.Mark_Id = data.Mark_Id;
                oldUsmtItem.IsReregistration = data.IsReregistration;
                oldUsmtItem.MortgageeAddress = data.MortgageeAddress;
                oldUsmtItem.DepositorSerie = data.DepositorSerie;
                oldUsmtItem.DepositorNumber = data.DepositorNumber;
                oldUsmtItem.HasOsago = data.HasOsago;
                oldUsmtItem.OperationType = data.OperationType;
                oldUsmtItem.OperationType_Id = data.OperationType_Id;
                oldUsmtItem.OperationDate = data.OperationDate;
                // Owner personal and organisation details are stored flat on the car record, not
                // linked through a separate person row.
                oldUsmtItem.Surname = data.Surname;
                oldUsmtItem.Firstname = data.Firstname;
                oldUsmtItem.Middlename = data.Middlename;
                oldUsmtItem.Sex = data.Sex;
                oldUsmtItem.BirthDate = data.BirthDate;
                oldUsmtItem.BirthPlace = data.BirthPlace;
                oldUsmtItem.Citizenship = data.Citizenship;
                oldUsmtItem.CitizenshipCode = data.CitizenshipCode;
                oldUsmtItem.IdentityDocumentTypeName = data.IdentityDocumentTypeName;
                oldUsmtItem.IdentityDocumentNumber = data.IdentityDocumentNumber;
                oldUsmtItem.PhysicalPersonGroup = data.PhysicalPersonGroup;
                oldUsmtItem.PhoneNumber = data.PhoneNumber;
                oldUsmtItem.IsApk = data.IsApk;
                oldUsmtItem.Kpp = data.Kpp;
                oldUsmtItem.PersonGroup_Id = data.PersonGroup_Id;
                oldUsmtItem.PersonName = data.PersonName;
                oldUsmtItem.Inn = data.Inn;
                oldUsmtItem.Ogrn = data.Ogrn;
                oldUsmtItem.PersonGroupName = data.PersonGroupName;
                oldUsmtItem.ActivityTypeName = data.ActivityTypeName;
                oldUsmtItem.Email = data.Email;
                oldUsmtItem.Snils = data.Snils;
                oldUsmtItem.PhysicalPersonTypeName = data.PhysicalPersonTypeName;
                oldUsmtItem.MarkGroup1 = data.MarkGroup1;
                oldUsmtItem.MarkGroup2 = data.MarkGroup2;
                oldUsmtItem.MarkGroup3 = data.MarkGroup3;
                oldUsmtItem.InspectorName = data.InspectorName;
                oldUsmtItem.DateStealing = data.DateStealing;
                oldUsmtItem.IsInStealing = data.IsInStealing;
                oldUsmtItem.NotPresented = data.NotPresented;
                oldUsmtItem.NotPresentedPreparation = data.NotPresentedPreparation;
                oldUsmtItem.NotPresentedDismantling = data.NotPresentedDismantling;
                oldUsmtItem.TranzitIssueDate = data.TranzitIssueDate;
                // UpdateTimestamp comes from the source view, while UsmtExportDate records when
                // this load touched the row.
                oldUsmtItem.UpdateTimestamp = data.UpdateTimestamp;
                oldUsmtItem.UsmtExportDate = DateTime.Now;
                // Session_Id ties every record written in one load run to the same numSession,
                // including rows refilled on the Edit path.
                oldUsmtItem.Session_Id = numSession;

                // This check comes last on purpose. Putting it earlier would let the OK or NEW
                // assignments above overwrite ERROR.
                if (hasError) //прогружаются со статусом ошибка
                {
                    oldUsmtItem.ConfirmStatus = USMT_CONFIRM_STATUS.ERROR;
                }
            }
            catch (Exception ex)
            {
                // The message means "Error while saving the USMT record." The original exception
                // is kept as the inner exception for diagnosis.
                throw new ApplicationException("Ошибка при сохранении записи УСМТ.", ex);
            }
        }
    }
}
