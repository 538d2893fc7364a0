/*
 * Fixed ids of action types, numbered 1 to 70 with no gaps, for code that must name a particular
 * type instead of looking it up. Each value must keep matching its stored row; renumbering a
 * constant silently points code at another type. Where a name also appears in
 * PlatformOperationTypeConsts the ids still differ, so one id must never be computed from the
 * other.
 */
namespace IS.DaldeNia.Core.Data.Consts
{
    /// <summary>
    /// Ids of the action types (ActionTypeSet) that fee types belong to.
    /// </summary>
    public static class PlatformActionTypeConsts
    {
        /// <summary>
        /// The ten checkup categories take 1 to 10, the same numbers PlatformPaidActionTypeConsts
        /// gives its checkup fee types, so CheckupB is 5 in both.
        /// </summary>
        public const long CheckupAI = 1;
        public const long CheckupAII = 2;
        public const long CheckupAIII = 3;
        public const long CheckupAIV = 4;
        public const long CheckupB = 5;
        public const long CheckupC = 6;
        public const long CheckupD = 7;
        public const long CheckupE = 8;
        public const long CheckupF = 9;
        public const long CheckupTrailer = 10;
        /// <summary>
        /// From here many names recur in PlatformOperationTypeConsts with no fixed gap between the
        /// ids. AggregateTechnicalTest is 11 here and 41 there, but RoadBuildingTechnicalTest is 19
        /// here and 46 there. The gap shrinks because CertificateAboutOperationBan,
        /// CertificateAboutProcess and Prescription have no operation of the same name.
        /// </summary>
        public const long AggregateTechnicalTest = 11;
        public const long AgriculturalTechnicalTest = 12;
        public const long CarTechnicalTest = 13;
        public const long CertificateAboutCertificate = 14;
        public const long CertificateAboutOperationBan = 15;
        public const long CertificateAboutProcess = 16;
        public const long MortalityCause = 17;
        public const long Prescription = 18;
        public const long RoadBuildingTechnicalTest = 19;
        public const long TractorTechnicalTestAndEquipment = 20;
        public const long TrailerTechnicalTest = 21;
        public const long TractorRoadBuildingInstrumentalTechnicalTest = 22;
        public const long TrailerForCarInstrumentalTechnicalTest = 23;
        public const long TractorRoadBuildingInstrumentalTechnicalTestCreativity = 24;
        public const long TrailerForCarTechnicalTestCreativity = 25;
        public const long CopyTractorTechnicalTest = 26;
        public const long CopyTrailerTechnicalTest = 27;
        public const long Exam = 28;
        public const long TheoryExam = 29;
        public const long PracticalExam = 30;
        public const long TheoryExamOnSafetyUsing = 31;
        public const long TheoryExamOnPDD = 32;
        public const long ExaminationOfClaims = 33;
        public const long TheoryExamOnSafetyUsingSelfStudy = 34;
        public const long TheoryExamOnSafetyUsingCarAndequipment = 35;
        public const long TheoryExamOnSafetyUsingCarAndequipmentSelfStudy = 36;
        public const long TheoryExamOnPDDSelfStudy = 37;
        public const long ExamSelfStudy = 38;
        /// <summary>
        /// The four inspections, by plan or without plan, are 39 to 42 here, while
        /// PlatformOperationTypeConsts numbers them 66 to 69.
        /// </summary>
        public const long InspectionMachineByPlan = 39;
        public const long InspectionMachineWithoutPlan = 40;
        public const long InspectionTrailerByPlan = 41;
        public const long InspectionTrailerWithoutPlan = 42;
        public const long AttendInCommision = 43;
        public const long TractorRoadBuildingAfterRepeirTechnicalTest = 44;
        public const long TrailerAfterRepeirTechnicalTest = 45;
        public const long GaveHelpAccountBlankToTraindingOrganization = 46;
        public const long GavePSMBlankToTraindingOrganization = 47;
        public const long GaveHelpToPersonAboutRegisterAction = 48;
        public const long GaveTransitBlankToTraindingOrganization = 49;
        public const long TempRegistrationOperation = 50;
        /// <summary>
        /// Mortgage actions come in pairs of an operation and an issue: 51 and 52 for one car, 53
        /// and 54 for a group. PlatformOperationTypeConsts has only a single MortgageOperation, 79.
        /// </summary>
        public const long MortgageOneCarOperation = 51;
        public const long IssueMortgageOneCar = 52;
        public const long MortgageGroupOperation = 53;
        public const long IssueMortgageGroup = 54;
        public const long ChangePsmRegistration = 55;
        public const long IssuePsm = 56;
        public const long TaxiOperation = 57;
        public const long IssueOrContinueActOfCheckup = 58;
        public const long ChangePsmDeregistration = 59;
        public const long CarWriteOff = 60;
        public const long SBOnEstimationResourseAgriculturalCar = 61;
        public const long SBOnEstimationResourseAPK = 62;
        public const long SBOnEstimationResourseRoadBuildingCar = 63;
        public const long SBOnEstimationResourseTractor = 64;
        public const long ChangeDratDeregistration = 65;
        public const long IssueCertificate = 66;
        public const long IssueCertificateOfActionsOnAttraction = 67;
        public const long IssueSvr = 68;
        public const long IssueGrz = 69;
        /// <summary>
        /// Resolution is 70 here but 12 in PlatformSpecialDocumentTypeConsts, so an action type id
        /// cannot stand in for a form type id.
        /// </summary>
        public const long Resolution = 70;
    }
}
