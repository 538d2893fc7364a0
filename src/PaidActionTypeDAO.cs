/*
 * Reads PaidActionType records, each linked to a payment group and an action type, either from the
 * database or from an in-memory list. Load reads every record with its PaymentGroup and ActionType
 * into the static PaidAction._list and points _list at that same list, so both refer to one list
 * object until the next Load. The in-memory lookups filter that list and see only what the last
 * Load read. ReturnPaidActionTypes, GetAllByPaymentGroup and the query built by GetAllQueryMain go
 * to the database on each call. Most filters keep only IsActive entries, and several map an
 * operation type or a paid action to action type identifiers held in constant classes.
 */
using System;
using System.Linq;
using System.Data.Entity;
using IS.DaldeNia.Core.Data.Consts;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery.Payment;
using IS.DaldeNia.Platform.DAL.Common.Common.Interface;
using System.Collections.Generic;

namespace IS.DaldeNia.Platform.DAL.Common
{
    /// <summary>
    /// Data access for PaidActionType that pairs the base class's query support with a cached list.
    /// Call Load before any method that reads _list, because those methods filter only the cached
    /// list and run no query of their own.
    /// </summary>
    public class PaidActionTypeDAO : AbstractDAO<PaidActionType>, IPaidActionTypeDAO, IChacheDAO
    {
        /// <summary>
        /// Passes the unit of work to the base class and does nothing else, so the cached list
        /// stays as it was until Load runs.
        /// </summary>
        public PaidActionTypeDAO(UnitOfWorkBase context)
            : base(context)
        {
          
            
        }

        /// <summary>
        /// Reloads the whole table with both navigation properties eagerly included, so the related
        /// payment group and action type come back in the same query as each entry.
        /// </summary>
        public void Load()
        {
            // Writes the static field first and then copies its reference into _list. After this
            // call, _list and PaidAction._list are the same list object, and a later Load replaces
            // it for both.
            PaidAction._list = DbSet.Include(x => x.PaymentGroup).Include(x => x.ActionType).ToList();
            _list = PaidAction._list;
        }

        /// <summary>
        /// Runs the same query as Load but returns a new list on every call and leaves both cached
        /// fields unchanged. Use it when the current database state is needed rather than the
        /// cached one.
        /// </summary>
        public List<PaidActionType> ReturnPaidActionTypes()
        {
            return DbSet.Include(x => x.PaymentGroup).Include(x => x.ActionType).ToList();

        }
        /// <summary>
        /// Base view for the queryable methods. It includes PaymentGroup only, so ActionType is not
        /// eagerly loaded for results of GetAllQueryMain and GetAllByPaymentGroup.
        /// </summary>
        protected override IQueryable<PaidActionType> DbSetView { get { return DbSet.Include(x => x.PaymentGroup); } }

        /// <summary>
        /// Looks the id up in the cached list, not the database. It returns null when no entry
        /// matches, including a record added after the last Load, and returns the first match if
        /// several share an id.
        /// </summary>
        public override PaidActionType GetLocalById(long id)
        {
            return _list.Where(x => x.Id == id).FirstOrDefault();
        }
        

        /// <summary>
        /// Builds the filtered query but does not run it. Entity Framework sends it to the database
        /// only when the caller enumerates the result.
        /// </summary>
        protected override IQueryable<PaidActionType> GetAllQueryMain(BaseQueryParam param)
        {

            // Any other parameter type is rejected with a plain Exception, so passing the wrong
            // query parameter fails here instead of silently giving an unfiltered list.
            if (!(param is PaidActionTypeQueryParam))
            {
                throw new Exception("param не является типом PaidActionTypeQueryParam.");
            }

            // This cast cannot fail, because the type test above has already passed.
            PaidActionTypeQueryParam param2 = (PaidActionTypeQueryParam)param;

            // Starts from DbSetView so that every result carries its PaymentGroup.
            var list = DbSetView;



            // With no PaymentGroupId, the query returns every row of the view. With one, for
            // example PaymentGroupId 2, only rows whose group id equals 2 remain.
            if (param2.PaymentGroupId.HasValue)
            {
                // The lambda captures param2, so the comparison uses the value the parameter holds
                // when the query is executed, not when this line runs.
                list = list.Where(x => x.PaymentGroup.Id == param2.PaymentGroupId);
            }


           


            // Returned as IQueryable, so callers can add further operators such as ordering before
            // anything is sent to the database.
            return list;

        }

        /// <summary>
        /// Database query through DbSetView, executed at once by ToList. An unknown group id gives
        /// an empty list, not null.
        /// </summary>
        public List<PaidActionType> GetAllByPaymentGroup(long idGroup)
        {
            return DbSetView.Where(x => x.PaymentGroup.Id == idGroup).ToList();
        }

        /// <summary>
        /// Returns active cached entries for one action type. Entries whose ActionType_Id is null
        /// never match, because a null nullable long never equals a long value.
        /// </summary>
        public List<PaidActionType> Get(long actionTypeId)
        {
            return _list.Where(x => x.ActionType_Id == actionTypeId && x.IsActive).ToList();
        }

        /// <summary>
        /// Same filter as Get but without the IsActive check. For the same id, the result always
        /// contains everything Get would return, plus any inactive entries.
        /// </summary>
        public List<PaidActionType> GetAllByActionTypeId(long actionTypeId)
        {
            return _list.Where(x => x.ActionType_Id == actionTypeId).ToList();
        }

        /// <summary>
        /// Filters by the entry's own Id rather than ActionType_Id and keeps the entry only if it
        /// is active. The result is a list, which is empty when the id is unknown or the entry is
        /// inactive.
        /// </summary>
        public List<PaidActionType> Get2(long paidactionTypeId)
        {
            return _list.Where(e => e.Id == paidactionTypeId && e.IsActive).ToList();
        }

        /// <summary>
        /// Looks up active entries by action type and KBK code. Both guards return null rather than
        /// an empty list: a null kbk and a kbk with no active match give the same null, so callers
        /// must check for null instead of testing Count.
        /// </summary>
        public List<PaidActionType> GetForAdministrativeViolation(long actionTypeId, string kbk)
        {
            if (kbk != null)
            {
                // KBK is compared with string equality, which is exact and case-sensitive. A code
                // that differs only in case or surrounding spaces finds nothing.
                var list = _list.Where(x => x.ActionType_Id == actionTypeId && x.KBK == kbk && x.IsActive).ToList();
                if (list.Count == 0)
                {
                    // An empty match becomes null here, the same value returned for a null kbk.
                    return null;
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Same lookup as GetForAdministrativeViolation but without the IsActive condition, so an
        /// inactive entry with the matching KBK is still returned. The null results follow the same
        /// rules as the active version.
        /// </summary>
        public List<PaidActionType> GetForAdministrativeViolationWithoutActiveCheck(long actionTypeId, string kbk)
        {
            if (kbk != null)
            {
                var list = _list.Where(x => x.ActionType_Id == actionTypeId && x.KBK == kbk).ToList();
                if (list.Count == 0)
                {
                    return null;
                }
                return list;
            }
            return null;
        }

        /// <summary>
        /// Derives a short category label from the first paid action in the list that maps to one
        /// of the checkup action types. It returns an empty string when none does, including for an
        /// empty list. A null list throws as soon as foreach starts.
        /// </summary>
        public string GetCategoryByPaidActionType(List<PaidAction> list)
        {
            // Starts empty so that the result stays empty when no item matches.
            var grz = "";

            // Items are visited in list order, and that order decides the label when several paid
            // actions are checkups.
            foreach (var paidaction in list)
            {
                // Prefers the loaded PaidActionType navigation and its ActionType_Id. The else
                // branch runs when the navigation is null or has no ActionType_Id, and then
                // compares the PaidActionType_Id foreign key against a different constant class.
                if (paidaction.PaidActionType != null && paidaction.PaidActionType.ActionType_Id.HasValue)
                {
                    // These checks are separate ifs, not else-ifs, so each item is tested against
                    // every checkup constant before the early return below.
                    if (paidaction.PaidActionType.ActionType_Id.Value == PlatformActionTypeConsts.CheckupAI)
                    {
                        grz = "AI";
                    }

                    if (paidaction.PaidActionType.ActionType_Id.Value == PlatformActionTypeConsts.CheckupAII)
                    {
                        grz = "AII";
                    }

                    if (paidaction.PaidActionType.ActionType_Id.Value == PlatformActionTypeConsts.CheckupAIII)
                    {
                        grz = "AIII";
                    }

                    if (paidaction.PaidActionType.ActionType_Id.Value == PlatformActionTypeConsts.CheckupAIV)
                    {
                        grz = "AIV";
                    }

                    if (paidaction.PaidActionType.ActionType_Id.Value == PlatformActionTypeConsts.CheckupB)
                    {
                        grz = "B";
                    }

                    if (paidaction.PaidActionType.ActionType_Id.Value == PlatformActionTypeConsts.CheckupC)
                    {
                        grz = "C";
                    }

                    if (paidaction.PaidActionType.ActionType_Id.Value == PlatformActionTypeConsts.CheckupD)
                    {
                        grz = "D";
                    }

                    if (paidaction.PaidActionType.ActionType_Id.Value == PlatformActionTypeConsts.CheckupE)
                    {
                        grz = "E";
                    }

                    if (paidaction.PaidActionType.ActionType_Id.Value == PlatformActionTypeConsts.CheckupF)
                    {
                        grz = "F";
                    }

                    if (paidaction.PaidActionType.ActionType_Id.Value == PlatformActionTypeConsts.CheckupTrailer)
                    {
                        grz = "ПРИЦЕП";
                    }
                }
                else if (paidaction.PaidActionType_Id.HasValue)
                {
                    // In this branch the paid action type id itself is matched, against
                    // PlatformPaidActionTypeConsts rather than PlatformActionTypeConsts, because
                    // only the foreign key value is available.
                    if (paidaction.PaidActionType_Id.Value == PlatformPaidActionTypeConsts.CheckupAI)
                    {
                        grz = "AI";
                    }

                    if (paidaction.PaidActionType_Id.Value == PlatformPaidActionTypeConsts.CheckupAII)
                    {
                        grz = "AII";
                    }

                    if (paidaction.PaidActionType_Id.Value == PlatformPaidActionTypeConsts.CheckupAIII)
                    {
                        grz = "AIII";
                    }

                    if (paidaction.PaidActionType_Id.Value == PlatformPaidActionTypeConsts.CheckupAIV)
                    {
                        grz = "AIV";
                    }

                    if (paidaction.PaidActionType_Id.Value == PlatformPaidActionTypeConsts.CheckupB)
                    {
                        grz = "B";
                    }

                    if (paidaction.PaidActionType_Id.Value == PlatformPaidActionTypeConsts.CheckupC)
                    {
                        grz = "C";
                    }

                    if (paidaction.PaidActionType_Id.Value == PlatformPaidActionTypeConsts.CheckupD)
                    {
                        grz = "D";
                    }

                    if (paidaction.PaidActionType_Id.Value == PlatformPaidActionTypeConsts.CheckupE)
                    {
                        grz = "E";
                    }

                    if (paidaction.PaidActionType_Id.Value == PlatformPaidActionTypeConsts.CheckupF)
                    {
                        grz = "F";
                    }
                    if (paidaction.PaidActionType_Id.Value == PlatformPaidActionTypeConsts.CheckupTrailer)
                    {
                        grz = "ПРИЦЕП";
                    }
                }

                // Returns as soon as an item yields a label, so a list holding a B checkup
                // followed by a C checkup returns B. grz is never cleared, but only an empty value
                // can carry over to the next item.
                if (!string.IsNullOrWhiteSpace(grz))
                {
                    return grz;
                }
            }

            // Reached only when no item matched, so this always returns the empty string.
            return grz;
        }

        /// <summary>
        /// Translates an operation type id into the active paid action types for the related action
        /// type or types. The branches are checked top to bottom and only the first match runs. An
        /// id that matches no branch returns the empty list created below, never null.
        /// </summary>
        public List<PaidActionType> GetByOperationTypeId(long operationTypeId)
        {

            // Initialised here so that unmatched ids fall through to an empty list.
            List<PaidActionType> list = new List<PaidActionType>();
            if (operationTypeId == PlatformOperationTypeConsts.AggregateTechnicalTest)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.AggregateTechnicalTest && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.AgriculturalTechnicalTest)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.AgriculturalTechnicalTest && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.CarTechnicalTest)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CarTechnicalTest && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.CertificateAboutCertificate)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CertificateAboutCertificate && x.IsActive).ToList();

            }
            else if (operationTypeId == 23L)
            {
                // This branch and several below compare against bare literal ids rather than
                // PlatformOperationTypeConsts members. Each one is reached only if no earlier
                // branch has already taken the id.
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CertificateAboutOperationBan && x.IsActive).ToList();

            }
            else if (operationTypeId == 24L)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CertificateAboutProcess && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.MortalityCause)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.MortalityCause && x.IsActive).ToList();

            }
            else if (operationTypeId == 37L)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.Prescription && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.RoadBuildingTechnicalTest)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.RoadBuildingTechnicalTest && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TractorTechnicalTestAndEquipment)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TractorTechnicalTestAndEquipment && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TrailerTechnicalTest)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TrailerTechnicalTest && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TractorRoadBuildingInstrumentalTechnicalTest)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TractorRoadBuildingInstrumentalTechnicalTest && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TrailerForCarInstrumentalTechnicalTest)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TrailerForCarInstrumentalTechnicalTest && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TractorRoadBuildingInstrumentalTechnicalTestCreativity)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TractorRoadBuildingInstrumentalTechnicalTestCreativity && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TrailerForCarTechnicalTestCreativity)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TrailerForCarTechnicalTestCreativity && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.CopyTractorTechnicalTest)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CopyTractorTechnicalTest && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.CopyTrailerTechnicalTest)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CopyTrailerTechnicalTest && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.Exam)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.Exam && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TheoryExam)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TheoryExam && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.PracticalExam)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.PracticalExam && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TheoryExamOnSafetyUsing)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TheoryExamOnSafetyUsing && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TheoryExamOnPDD)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TheoryExamOnPDD && x.IsActive).ToList();

            }

            else if (operationTypeId == PlatformOperationTypeConsts.ExaminationOfClaims)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.ExaminationOfClaims && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TheoryExamOnSafetyUsingSelfStudy)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TheoryExamOnSafetyUsingSelfStudy && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TheoryExamOnSafetyUsingCarAndequipment)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TheoryExamOnSafetyUsingCarAndequipment && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TheoryExamOnSafetyUsingCarAndequipmentSelfStudy)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TheoryExamOnSafetyUsingCarAndequipmentSelfStudy && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TheoryExamOnPDDSelfStudy)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TheoryExamOnPDDSelfStudy && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.ExamSelfStudy)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.ExamSelfStudy && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.InspectionMachineByPlan)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.InspectionMachineByPlan && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.InspectionMachineWithoutPlan)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.InspectionMachineWithoutPlan && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.InspectionTrailerByPlan)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.InspectionTrailerByPlan && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.InspectionTrailerWithoutPlan)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.InspectionTrailerWithoutPlan && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.AttendInCommision)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.AttendInCommision && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TractorRoadBuildingAfterRepeirTechnicalTest)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TractorRoadBuildingAfterRepeirTechnicalTest && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TrailerAfterRepeirTechnicalTest)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TrailerAfterRepeirTechnicalTest && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.GaveHelpAccountBlankToTraindingOrganization)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.GaveHelpAccountBlankToTraindingOrganization && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.GavePSMBlankToTraindingOrganization)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.GavePSMBlankToTraindingOrganization && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.GaveHelpToPersonAboutRegisterAction)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.GaveHelpToPersonAboutRegisterAction && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.GaveTransitBlankToTraindingOrganization)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.GaveTransitBlankToTraindingOrganization && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.GavePSMEACBlankToTraindingOrganization)
            {
                // The PSM EAC operation reuses the GavePSMBlankToTraindingOrganization action
                // type, so it returns the same entries as the plain PSM blank operation above.
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.GavePSMBlankToTraindingOrganization && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TempRegistrationOperation)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TempRegistrationOperation && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.MortgageOperation)
            {
                // The mortgage operation maps to the one-car mortgage action type. The group
                // mortgage action types are reached through literal ids further down.
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.MortgageOneCarOperation && x.IsActive).ToList();

            }
            else if (operationTypeId == 33L)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.IssueMortgageOneCar && x.IsActive).ToList();

            }
            else if (operationTypeId == 34L)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.MortgageGroupOperation && x.IsActive).ToList();

            }
            else if (operationTypeId == 5L)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.IssueMortgageGroup && x.IsActive).ToList();

            }
            else if (operationTypeId == 25L)
            {
                // One of the branches that merges two action types: entries for either
                // ChangePsmRegistration or IssuePsm are returned together in cache order.
                list = _list.Where(x => (x.ActionType_Id == PlatformActionTypeConsts.ChangePsmRegistration || x.ActionType_Id == PlatformActionTypeConsts.IssuePsm) && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.TaxiResolutionIssue)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.TaxiOperation && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.CheckupOperation)
            {
                // The checkup operation and the checkup duplicate operation below both use
                // IssueOrContinueActOfCheckup, so they return identical lists.
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.IssueOrContinueActOfCheckup && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.CheckupDuplicateOperation)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.IssueOrContinueActOfCheckup && x.IsActive).ToList();

            }
            else if (operationTypeId == 14L)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.ChangePsmDeregistration && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.CarDeregistrationWriteoffOperation)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CarWriteOff && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.IncpectionCarAI)
            {
                // Each vehicle inspection category maps to its matching Checkup action type. These
                // are the same constants that GetCategoryByPaidActionType turns back into labels.
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CheckupAI && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.IncpectionCarAII)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CheckupAII && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.IncpectionCarAIII)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CheckupAIII && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.IncpectionCarAIV)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CheckupAIV && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.IncpectionCarB)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CheckupB && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.IncpectionCarC)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CheckupC && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.IncpectionCarD)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CheckupD && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.IncpectionCarE)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CheckupE && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.IncpectionCarF)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CheckupF && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.IncpectionCarTrailer)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.CheckupTrailer && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.SBOnEstimationResourseAgriculturalCar)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.SBOnEstimationResourseAgriculturalCar && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.SBOnEstimationResourseAPK)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.SBOnEstimationResourseAPK && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.SBOnEstimationResourseRoadBuildingCar)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.SBOnEstimationResourseRoadBuildingCar && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.SBOnEstimationResourseTractor)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.SBOnEstimationResourseTractor && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.AttractionDeregistrationOperation)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.ChangeDratDeregistration && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.IssueCertificateActionsOnAttraction)
            {
                list = _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.IssueCertificateOfActionsOnAttraction && x.IsActive).ToList();

            }
            else if (operationTypeId == PlatformOperationTypeConsts.ExamComplex)
            {
                // The complex exam gathers four action types, the practical exam and three theory
                // exams, into one list ordered as in the cache.
                list = _list.Where(x => (x.ActionType_Id == PlatformActionTypeConsts.PracticalExam || x.ActionType_Id == PlatformActionTypeConsts.TheoryExamOnSafetyUsing || x.ActionType_Id == PlatformActionTypeConsts.TheoryExamOnPDD || x.ActionType_Id == PlatformActionTypeConsts.TheoryExamOnSafetyUsingCarAndequipment) && x.IsActive).ToList();

            }


            // Returns the list from the matching branch, or the initial empty list when no branch
            // matched.
            return list;
        }

        /// <summary>
        /// Keeps active cached entries whose action type id appears in ids. The result follows
        /// cache order, and a repeated id in ids does not repeat entries, because the loop runs
        /// over the cache rather than over ids.
        /// </summary>
        public List<PaidActionType> GetByActionTypes(List<long> ids)
        {

            return _list.Where(x => ids.Contains(x.ActionType_Id.Value) && x.IsActive).ToList();
        }

        public List<PaidActionType> GetForCarRegistration()
        {
            // Returns active entries for SVR issue, GRZ issue or PSM registration change,
            // restricted to payment group 3. All three conditions must hold together.
            return _list.Where(x => (x.ActionType_Id == PlatformActionTypeConsts.IssueSvr || x.ActionType_Id == PlatformActionTypeConsts.IssueGrz || x.ActionType_Id == PlatformActionTypeConsts.ChangePsmRegistration) && x.PaymentGroup_Id == 3 && x.IsActive).ToList();
        }

        public List<PaidActionType> GetForIssueOrReplaceUTM()
        {
            // Returns only active IssueCertificate entries in payment group 3, using the same
            // group filter as GetForCarRegistration.
            return _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.IssueCertificate && x.PaymentGroup_Id == 3 && x.IsActive).ToList();
        }

        public List<PaidActionType> GetForPenalty()
        {
            // Returns active Resolution entries in payment group 1, read from the cache like the
            // other filters, so the result reflects the last Load.
            return _list.Where(x => x.ActionType_Id == PlatformActionTypeConsts.Resolution && x.PaymentGroup_Id == 1 && x.IsActive).ToList();
        }
    }
}
